/*
 * Saves a passcode for a device from a JObject holding SerialNumber, Passcode and DeviceStatus
 * strings, and returns the service's reply as a JObject. All three fields are read before anything
 * else. A blank serial number is logged and rejected without a call, and a blank status defaults
 * to offline. The request is then posted through ApiPost.SendMessage, and success, a null reply
 * and exceptions are each logged separately. Every path except a non-null reply returns null.
 */
namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using com.honeywell.usp.message.operations.database;
    using com.honeywell.usp.message.models.common;
    using com.honeywell.usp.message.models.device.generic;
    using WebApplication.Utilities;
    using com.honeywell.usp.common.applicationlogger;

    public class SaveIdoxPasscode
    {
        /// <summary>
        /// Status value sent when the caller gives no DeviceStatus.
        /// </summary>
        private const int DeviceOffline = 1;

        /// <summary>
        /// Save idox passcode created by user.
        /// </summary>
        /// <param name="idoxPasscodeJson">An idox passcode object having serialNumber, passcode and deviceStatus.</param>
        /// <returns></returns>
        public JObject Save(JObject idoxPasscodeJson)
        {
            // These reads happen outside the try block, so a null idoxPasscodeJson throws straight
            // to the caller; a missing key reads as an empty string.
            string serialNumber = Convert.ToString(idoxPasscodeJson["SerialNumber"]);
            string passcode = Convert.ToString(idoxPasscodeJson["Passcode"]);
            string deviceStatus = Convert.ToString(idoxPasscodeJson["DeviceStatus"]);

            // Only the serial number is required; an empty Passcode is still sent as it is.
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "",
                                "Save", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\SaveIdoxPasscode.cs", 27, "idoxPasscodeDetails are empty.");

                return null;
            }

            try
            {
                // DeviceStatus "" becomes 1, "0" becomes 0, and "abc" makes int.Parse throw, which
                // the catch below logs and turns into null.
                var response = ApiPost.SendMessage<IdoxPasscodeDetails,  CommonResponse>
                    (new IdoxPasscodeDetails
                    {
                        SerialNumber = serialNumber,
                        Passcode = passcode,
                        DeviceStatus = string.IsNullOrWhiteSpace(deviceStatus) ? DeviceOffline : int.Parse(deviceStatus)
                    });



                // A non-null reply is logged as a success before being converted, regardless of
                // what the response reports inside.
                if (response != null)
                {
                    ApplicationLogger.Instance.LogEntry(LogLevel.SUCCESS, null, 0, "",
                                    "Save", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\SaveIdoxPasscode.cs", 46, "Passcode saved successfully.");

                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
                else
                {
                    // A null reply is logged here and falls through to the final null return.
                    ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "",
                                    "Save", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\SaveIdoxPasscode.cs", 52, "Passcode save failed.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing the status, posting or converting the reply are logged
                // at ERROR with the exception message.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "",
                                "Save", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\SaveIdoxPasscode.cs", 56
                                                , "SaveIdoxPasscode failed with message: " + ex.Message);
            }

            // Shared exit for a null reply and for a caught exception.
            return null;
        }
    }
}
