/*
 * Asks the device management service for the latest firmware for a device described by a JSON
 * object, and returns the reply as JSON. The incoming JSON is turned into DeviceCommonInfo by
 * name-matching deserialization and placed in the request before sending. Exceptions, including a
 * failed conversion, are logged and swallowed, ending in null.
 */
using System;
using System.Reflection;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.devicemanagement;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class GetLatestFirmwareVersion
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Get latest firmware Device
        /// </summary>
        /// <returns></returns>
        public JObject GetLatestFirmwareDevice(JObject deviceInfo)
        {
            try
            {
                GetLatestFirmware objGetLatestFirmware = new GetLatestFirmware();
                objGetLatestFirmware.DeviceCommonInfo = new DeviceCommonInfo();
                objGetLatestFirmware.DeviceCommonInfo.FirmwareVersion = new FirmwareVersion();
                // ToObject maps the JSON properties onto DeviceCommonInfo by name, and this is the
                // DeviceCommonInfo the request is sent with. Whatever deviceInfo holds, including
                // any firmware version, is therefore what the service receives.
                objGetLatestFirmware.DeviceCommonInfo = deviceInfo.ToObject<DeviceCommonInfo>();

                GetLatestFirmwareResponse objGetNonRegisterDevice = ApiPost.SendMessage<GetLatestFirmware, GetLatestFirmwareResponse>(objGetLatestFirmware);
                // A null reply falls through to the final null return.
                if (objGetNonRegisterDevice != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(objGetNonRegisterDevice));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "GetLatestFirmwareDevice", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetLatestFirmwareVersion.cs", 36,
                    "GetNonRegisterDevice  Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }

    }

}
