/*
 * Sends a serial-number username and password reset command to one device and returns the
 * service's reply as a JObject. The device's identity fields are copied into a DeviceCommonInfo
 * nested in a SendCommandToDevice request. A firmware version is attached only when one is
 * supplied. The request is posted through ApiPost.SendMessage together with a newly generated
 * Guid. A null reply or any exception yields null, and the exception is logged first.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;

using System.Reflection;
using log4net;
using Newtonsoft.Json;

using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.device.generic;


using UspStandardWeb.UIModels.GetDeviceModel;
using WebApplication.Utilities;
using com.honeywell.usp.common.applicationlogger;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class ResetDevicePasswordApi
    {

        private static readonly ILog logger = LogManager.GetLogger(
                                               MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// firmwareVersion is optional; when it is omitted, the request's FirmwareVersion is left
        /// at whatever value the DeviceCommonInfo constructor gives it.
        /// </summary>
        public JObject ResetDevicePassword(string serialNumber, long productId,
            int productType, string productName, string modelName, FirmwareVersion firmwareVersion = null)
        {

            try
            {
                SendCommandToDevice objSendCommand = new SendCommandToDevice();
                objSendCommand.DeviceCommandDetails = new DeviceCommandDetails();


                // The command type fixes the operation to a password reset; the other fields only
                // identify the target device.
                objSendCommand.DeviceCommandDetails.DeviceCommandType = DeviceCommandType.SerialNumber_UsernamePasswordReset;

                objSendCommand.DeviceCommandDetails.DeviceCommonInfo = new DeviceCommonInfo();

                objSendCommand.DeviceCommandDetails.DeviceCommonInfo.SerialNumber = serialNumber;
                objSendCommand.DeviceCommandDetails.DeviceCommonInfo.ProductId = productId;
                objSendCommand.DeviceCommandDetails.DeviceCommonInfo.ProductName = productName;
                objSendCommand.DeviceCommandDetails.DeviceCommonInfo.ModelName = modelName;
                objSendCommand.DeviceCommandDetails.DeviceCommonInfo.ProductType = productType;

                // Only a non-null firmware version is copied, so a caller passing null does not
                // overwrite the default.
                if (firmwareVersion != null)
                {
                    objSendCommand.DeviceCommandDetails.DeviceCommonInfo.FirmwareVersion = firmwareVersion;
                }


                // A new Guid is generated on every call, so two resets of the same device are sent
                // with different identifiers.
                Guid myuuid = Guid.NewGuid();

                // Blocking post of the command; the typed response is null when the service
                // returns nothing, which is handled below.
                var response =
                    ApiPost.SendMessage<SendCommandToDevice,SendCommandToDeviceResponse>(objSendCommand,myuuid);

                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at ERROR with the exception message, and the method returns
                // null after the catch.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "",
                                                "ResetDevicePassword",
                                                @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\ResetDevicePasswordApi.cs",
                                                47,
                                                "ResetDevicePassword " + @" Exception: " + ex.Message);
            }
            return null;



        }
    }
}
