/*
 * Sends an ExtendSession message with no fields set and returns the common response as a JObject.
 * No user is named in the request itself.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.user;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.UserHandler
{
    public class ExtendSessionApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public JObject ExtendSessionUser()
        {
            try
            {
                var response = ApiPost.SendMessage<ExtendSession, com.honeywell.usp.message.models.common.CommonResponse>(new ExtendSession
                {
                });

                // The reply is serialized to JSON text and parsed back into a JObject. Null is
                // returned when the reply is null or when an exception was caught and logged at
                // Critical level.
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Critical, ex, 0, "", nameof(ExtendSessionUser),
         "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\UserHandler\\ExtendSessionApi.cs"
              , 36,"Extend Session Exception: " + ex.Message);
            }

            return null;
        }
    }
}
