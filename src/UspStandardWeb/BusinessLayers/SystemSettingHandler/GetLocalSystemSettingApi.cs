/*
 * Fetches the local system settings by sending an empty GetLocalSystemSetting request through
 * ApiPost.SendMessage and hands the typed response back as a JSON object tree; a null response or
 * any exception yields null instead.
 */
using System;
using System.Runtime.CompilerServices;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.systemsettings;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.SystemSettingHandler
{
    public class GetLocalSystemSettingApi
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public Newtonsoft.Json.Linq.JObject GetLocalSystemSettingData()
        {
            try
            {
                var response = ApiPost.SendMessage<GetLocalSystemSetting, GetLocalSystemSettingResponse>(new GetLocalSystemSetting());
                // Round-trips the typed response through Json.NET serialization so callers receive
                // a JObject; a null response skips this and falls through to return null.
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.WARN, ex, 0, "", System.Reflection.MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\SystemSettingHandler\\GetLocalSystemSettingApi.cs", 34, "GetSystemSettingsApi Exception: " + ex.Message);
            }
            return null;
        }
    }
}
