using System;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.systemsettings;
using com.honeywell.usp.message.operations.systemsettings;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.SystemSettingHandler
{
    /// <summary>
    /// Sends the system settings the page posts back to the backend service and hands its reply
    /// back as JSON.
    /// </summary>
    public class SetSystemSettingsApi
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The posted object carries the settings under "SystemSettings", in the shape
        /// GetSystemSettingsApi hands them out. Null means either an empty response or a failed
        /// call; the exception is only logged.
        /// </summary>
        public JObject SetSystemSettingsData(JObject systemSettingsData)
        {
            try
            {
                var response = ApiPost.SendMessage<SetSystemSettings, CommonResponse>(new SetSystemSettings()
                {
                    SystemSettings = systemSettingsData["SystemSettings"].ToObject<SystemSettings>()
                });
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.WARN, ex, 0, "", System.Reflection.MethodBase.GetCurrentMethod().Name, "", 0, "SetSystemSettingsApi Exception: " + ex.Message);
            }
            return null;
        }
    }
}
