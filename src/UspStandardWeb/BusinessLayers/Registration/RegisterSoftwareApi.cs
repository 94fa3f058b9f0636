using System;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.operations.systemsettings;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.Registration
{
    /// <summary>
    /// Sends the software registration the page posts to the backend service, which checks it
    /// with the licence server.
    /// </summary>
    public class RegisterSoftwareApi
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns the service's reply as JSON, or null when it gives none or the call throws.
        /// </summary>
        public JObject RegisterSoftwareData(JObject registrationData)
        {
            try
            {
                var response = ApiPost.SendMessage<RegisterSoftware, CommonResponse>(new RegisterSoftware()
                {
                    RegistrationKey = Convert.ToString(registrationData["RegistrationKey"]),
                    Email = Convert.ToString(registrationData["Email"])
                });
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.WARN, ex, 0, "", System.Reflection.MethodBase.GetCurrentMethod().Name, "", 0, "RegisterSoftwareData Exception: " + ex.Message);
            }
            return null;
        }
    }
}
