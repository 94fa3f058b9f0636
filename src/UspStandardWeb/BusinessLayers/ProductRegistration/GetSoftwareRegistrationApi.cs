using System;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.operations.systemsettings;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.ProductRegistration
{
    /// <summary>
    /// Reads the software registration from the backend service and asks it for an upgrade.
    /// </summary>
    public class GetSoftwareRegistrationApi
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns the registration as JSON, or null when the service gives none or the call throws.
        /// </summary>
        public JObject GetSoftwareRegistrationData()
        {
            try
            {
                var response = ApiPost.SendMessage<GetSoftwareRegistration, GetSoftwareRegistrationResponse>(new GetSoftwareRegistration());
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.WARN, ex, 0, "", System.Reflection.MethodBase.GetCurrentMethod().Name, "", 0, "GetSoftwareRegistrationData Exception: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns the service's reply to the upgrade request as JSON, or null as above.
        /// </summary>
        public JObject UpgradeSoftwareVersion()
        {
            try
            {
                var response = ApiPost.SendMessage<UpgradeSoftware, CommonResponse>(new UpgradeSoftware());
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.WARN, ex, 0, "", System.Reflection.MethodBase.GetCurrentMethod().Name, "", 0, "UpgradeSoftwareVersion Exception: " + ex.Message);
            }
            return null;
        }
    }
}
