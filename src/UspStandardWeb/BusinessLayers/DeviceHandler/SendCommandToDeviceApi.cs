/*
 * Builds device commands, posts them through ApiPost.SendMessage and returns each reply as a
 * JObject that also carries the GUID the request was sent with. The command methods fill a new
 * SendCommandToDevice with a command type and the device's identity fields in DeviceCommonInfo.
 * Each then hands it to the static SendCommandToDevice, which creates the GUID, posts the message
 * and adds a token property whose name depends on the command type. The command methods catch any
 * exception, log it at FATAL and return null. GetSensorDetails instead posts its own request type
 * directly and returns the typed response.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.devicemanagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UspStandardWeb.Models;
using WebApplication.Utilities;
using log4net;
using UspStandardWeb.BusinessLayers.DeviceHandler;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class SendCommandToDeviceApi
    {
        /// <summary>
        /// A single log4net logger, named after the declaring class and shared by all instances.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sends SYNC_DATE_TIME with the given time value and time zone, and the time zone becomes
        /// an empty string when the caller omits it. That command type falls to the last branch of
        /// SendCommandToDevice, so the reply carries "syncdatetimeToken".
        /// </summary>
        public JObject SyncDateTime(string SerialNumber, long ProductId, string ProductName, int ProductType, string ModelName, long datetime,string timezone="")
        {
            try
            {
                var cmd = new SendCommandToDevice();
                cmd.DeviceCommandDetails = new DeviceCommandDetails();
                cmd.DeviceCommandDetails.DeviceCommandType = DeviceCommandType.SYNC_DATE_TIME;
                cmd.DeviceCommandDetails.DeviceCommonInfo = new DeviceCommonInfo();
                cmd.DeviceCommandDetails.DeviceCommonInfo.SerialNumber = SerialNumber;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductId = ProductId;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductName = ProductName;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductType = ProductType;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ModelName = ModelName;
                cmd.DeviceCommandDetails.SetDeviceTime = datetime;
                cmd.DeviceCommandDetails.SetDeviceTimeZone = timezone;

                return SendCommandToDevice(cmd);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so callers get null here just as they do
                // when the post yields no result.
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", MethodBase.GetCurrentMethod().Name, "", 0, "SyncDateTime  Exception: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Works like SyncDateTime but also sets Language and uses OUTOFBOX_MODE, so the reply
        /// carries "outOfBoxModeToken" instead.
        /// </summary>
        public JObject OutOFBox(string SerialNumber, long ProductId, string ProductName, int ProductType, int language, string ModelName, long datetime,string timezone="")
        {
            try
            {
                var cmd = new SendCommandToDevice();
                cmd.DeviceCommandDetails = new DeviceCommandDetails();
                cmd.DeviceCommandDetails.DeviceCommandType = DeviceCommandType.OUTOFBOX_MODE;
                cmd.DeviceCommandDetails.DeviceCommonInfo = new DeviceCommonInfo();
                cmd.DeviceCommandDetails.DeviceCommonInfo.SerialNumber = SerialNumber;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductId = ProductId;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductName = ProductName;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductType = ProductType;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ModelName = ModelName;
                cmd.DeviceCommandDetails.SetDeviceTime = datetime;
                cmd.DeviceCommandDetails.SetDeviceTimeZone = timezone;
                cmd.DeviceCommandDetails.Language = language;
                
                return SendCommandToDevice(cmd);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", MethodBase.GetCurrentMethod().Name, "", 0, "SyncDateTime  Exception: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Copies the device identity and the new PCB serial number from the request, and the reply
        /// is tagged "updatepcbToken". A null request throws inside the try, so it is logged and
        /// null is returned.
        /// </summary>
        public JObject UpdatePCBSerialNumber(UpdatePCBSerialNumberRequest updatePCBSerialNumberRequest)
        {
            try
            {
                var cmd = new SendCommandToDevice();
                cmd.DeviceCommandDetails = new DeviceCommandDetails();
                cmd.DeviceCommandDetails.DeviceCommandType = DeviceCommandType.UPDATE_PCB_SERIAL_NUMBER;
                cmd.DeviceCommandDetails.DeviceCommonInfo = new DeviceCommonInfo();
                cmd.DeviceCommandDetails.DeviceCommonInfo.SerialNumber = updatePCBSerialNumberRequest.SerialNumber;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductId = updatePCBSerialNumberRequest.ProductId;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductName = updatePCBSerialNumberRequest.ProductName;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductType = updatePCBSerialNumberRequest.ProductType;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ModelName = updatePCBSerialNumberRequest.ModelName;
                cmd.DeviceCommandDetails.UpdatedPCBSerialNumber = updatePCBSerialNumberRequest.UpdatedPCBSerialNumber;
                
                return SendCommandToDevice(cmd);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", MethodBase.GetCurrentMethod().Name, "", 0, "UpdatePCBSerialNumber  Exception: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Sends only the identity fields with EXIT_SHIPPING_MODE, and the reply is tagged
        /// "exitShippingModeToken".
        /// </summary>
        public JObject ExitShippingMode(ExitShippingModeRequest exitShippingModeRequest)
        {
            try
            {
                var cmd = new SendCommandToDevice();
                cmd.DeviceCommandDetails = new DeviceCommandDetails();
                cmd.DeviceCommandDetails.DeviceCommandType = DeviceCommandType.EXIT_SHIPPING_MODE;
                cmd.DeviceCommandDetails.DeviceCommonInfo = new DeviceCommonInfo();
                cmd.DeviceCommandDetails.DeviceCommonInfo.SerialNumber = exitShippingModeRequest.SerialNumber;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductId = exitShippingModeRequest.ProductId;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductName = exitShippingModeRequest.ProductName;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductType = exitShippingModeRequest.ProductType;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ModelName = exitShippingModeRequest.ModelName;
                
                return SendCommandToDevice(cmd);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", MethodBase.GetCurrentMethod().Name, "", 0, "ExitShippingMode  Exception: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Does not go through SendCommandToDevice: it posts a BumpCalSensorDetailsRequest and
        /// returns the typed response unchanged, with no token added. There is no try/catch, so
        /// exceptions from the request or the post reach the caller.
        /// </summary>
        public BumpCalSensorDetailsResponse GetSensorDetails(GetBumpCalDetailsRequest getBumpCalDetails)
        {

            // A fresh GUID per call is passed to ApiPost with the message, and this method does
            // not return it.
            Guid my_uuid_v;
            my_uuid_v = Guid.NewGuid();

            var req = new BumpCalSensorDetailsRequest()
            {
                DeviceCommonInfo = new DeviceCommonInfo()
                {
                    ModelName = getBumpCalDetails.ModelName,
                    ProductName = getBumpCalDetails.ModelName,
                    ProductId = getBumpCalDetails.ProductId,
                    ProductType = getBumpCalDetails.ProductType,
                    SerialNumber = getBumpCalDetails.SerialNumber
                }
            };

            var response = ApiPost.SendMessage<BumpCalSensorDetailsRequest, BumpCalSensorDetailsResponse>(req, my_uuid_v);

            

            return response;
        }

        public JObject UpdateBumpCalDetails(UpdateBumpCalDetailsRequest updateBumpCalDetails)
        {
            try
            {
                var cmd = new SendCommandToDevice();
                cmd.DeviceCommandDetails = new DeviceCommandDetails();
                // TestType is cast straight to DeviceCommandType with no range check, so its
                // numeric value chooses the command. If it maps to STARTCAL or STARTBUMP, the
                // reply gets "updatestartCalBumpToken". Any other value ends in the last branch
                // and gets "syncdatetimeToken".
                cmd.DeviceCommandDetails.DeviceCommandType = (DeviceCommandType)updateBumpCalDetails.TestType;
                cmd.DeviceCommandDetails.DeviceCommonInfo = new DeviceCommonInfo();
                cmd.DeviceCommandDetails.DeviceCommonInfo.SerialNumber = updateBumpCalDetails.SerialNumber;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductId = updateBumpCalDetails.ProductId;
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductType = updateBumpCalDetails.ProductType;
                // The chained assignment sets both ProductName and ModelName to the request's
                // ModelName.
                cmd.DeviceCommandDetails.DeviceCommonInfo.ProductName = cmd.DeviceCommandDetails.DeviceCommonInfo.ModelName = updateBumpCalDetails.ModelName;

                // Appends to the existing SensorDetails list, copying each incoming sensor field
                // by field into a new BumpCalSensorDetail. If either list is null the call throws,
                // and the catch below logs it and returns null.
                cmd.DeviceCommandDetails.SensorDetails.AddRange(updateBumpCalDetails.SensorDetails.Select(x =>
                {
                    return new BumpCalSensorDetail()
                    {
                        ID = x.ID,
                        Name = x.Name,
                        Unit = x.Unit,
                        Value= x.Value,
                        Threshold = x.Threshold
                    };
                }));

                return SendCommandToDevice(cmd);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", MethodBase.GetCurrentMethod().Name, "", 0, "UpdateBumpCal  Exception: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Generates a new GUID, posts the command with it, and if a result comes back adds exactly
        /// one token property holding that GUID. This gives the caller the identifier the request
        /// was sent with. A null result returns null. Exceptions are not caught here, so they reach
        /// the wrapper methods' catch blocks.
        /// </summary>
        public static JObject SendCommandToDevice(SendCommandToDevice sendCommandToDevice)
        {
            Guid my_uuid_v;
            my_uuid_v = Guid.NewGuid();
            var result = ApiPost.SendMessage<SendCommandToDevice, SendCommandToDeviceResponse>(sendCommandToDevice, my_uuid_v);
            if (result != null)
            {
                // The branch is picked only by command type. For example, ExitShippingMode sends
                // EXIT_SHIPPING_MODE, which skips the first two tests, matches the third and
                // returns the response fields plus "exitShippingModeToken": the GUID.
                if (sendCommandToDevice.DeviceCommandDetails.DeviceCommandType == DeviceCommandType.UPDATE_PCB_SERIAL_NUMBER)
                {
                    // Serialising and then re-parsing turns the typed response into a JObject that
                    // can take an extra property. Add throws if the response already has a
                    // property with the token's name.
                    JObject jsonObject = JObject.Parse(JsonConvert.SerializeObject(result));
                    jsonObject.Add("updatepcbToken", my_uuid_v);
                    return jsonObject;
                }
                else if (sendCommandToDevice.DeviceCommandDetails.DeviceCommandType == DeviceCommandType.STARTCAL || sendCommandToDevice.DeviceCommandDetails.DeviceCommandType == DeviceCommandType.STARTBUMP)
                {
                    // Reached only through UpdateBumpCalDetails, whose TestType is the only source
                    // of STARTCAL or STARTBUMP in these methods.
                    JObject jsonObject = JObject.Parse(JsonConvert.SerializeObject(result));
                    jsonObject.Add("updatestartCalBumpToken", my_uuid_v);
                    return jsonObject;
                }
                else if (sendCommandToDevice.DeviceCommandDetails.DeviceCommandType == DeviceCommandType.EXIT_SHIPPING_MODE)
                {
                    JObject jsonObject = JObject.Parse(JsonConvert.SerializeObject(result));
                    jsonObject.Add("exitShippingModeToken", my_uuid_v);
                    return jsonObject;
                }
                else if (sendCommandToDevice.DeviceCommandDetails.DeviceCommandType == DeviceCommandType.OUTOFBOX_MODE)
                {
                    JObject jsonObject = JObject.Parse(JsonConvert.SerializeObject(result));
                    jsonObject.Add("outOfBoxModeToken", my_uuid_v);
                    return jsonObject;
                }
                else
                {
                    // Covers SYNC_DATE_TIME and every type not tested above, including bump/cal
                    // test types other than STARTCAL and STARTBUMP.
                    JObject jsonObject = JObject.Parse(JsonConvert.SerializeObject(result));
                    jsonObject.Add("syncdatetimeToken", my_uuid_v);
                    return jsonObject;
                }
            }
            // The post returned null, so the caller gets null with no token and no log entry from
            // this method.
            return null;
        }
    }
}
