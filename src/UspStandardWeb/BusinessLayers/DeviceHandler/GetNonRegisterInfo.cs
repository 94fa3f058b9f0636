/*
 * Retrieves the list of unregistered devices by sending an empty GetNonregisteredDevices request
 * through ApiPost and returning the reply as JSON. It takes no input. Failures are logged and
 * swallowed, so null stands for both an error and no reply.
 */
using System;
using System.Reflection;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class GetNonRegisterInfo
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Get non register info
        /// </summary>
        /// <returns></returns>
        public JObject GetNonRegisterDevice()
        {
            try
            {
                // No fields are set on the request before it is sent, so every call sends the same
                // message.
                GetNonregisteredDevices getNonRegisterDevicesRequest = new GetNonregisteredDevices();

                GetNonregisteredDevicesResponse objGetNonRegisterDevice = ApiPost.SendMessage<GetNonregisteredDevices, GetNonregisteredDevicesResponse>(getNonRegisterDevicesRequest);
                if (objGetNonRegisterDevice != null)
                {
                    // Serializing and parsing yields a JObject mirroring the reply's JSON form.
                    return JObject.Parse(JsonConvert.SerializeObject(objGetNonRegisterDevice));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "GetNonRegisterDevice", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetNonRegisterInfo.cs", 33,
                    "GetNonRegisterDevice  Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }

    }


}
