/*
 * Fetches the system settings with an empty GetSystemSettings request via ApiPost.SendMessage and
 * returns the typed response converted to a JObject, or null when the reply is null or the call
 * throws.
 */
using com.honeywell.usp.message.operations.systemsettings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using WebApplication.Utilities;
using com.honeywell.usp.common.applicationlogger;
using System.Reflection;
using log4net;

namespace UspStandardWeb.BusinessLayers.SystemSettingHandler
{
    public class GetSystemSettingsApi
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public Newtonsoft.Json.Linq.JObject GetSystemSettingsData()
        {
            try
            {
                var response = ApiPost.SendMessage<GetSystemSettings, GetSystemSettingsResponse>(new GetSystemSettings());
                // Serializing and reparsing turns the response into a generic JSON tree;
                // exceptions from sending or converting are logged as warnings and also end in
                // null.
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.WARN, ex, 0, "", System.Reflection.MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\SystemSettingHandler\\GetSystemSettingsApi.cs", 34, "GetSystemSettingsApi Exception: " + ex.Message);
            }
            return null;
        }
    }
}
