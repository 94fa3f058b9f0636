/*
 * Registers a batch of devices from a loosely typed JObject built by the UI. The
 * "Autoregistration" value is read as a boolean, and the "registerdevicelist" array is parsed from
 * its string form. Each entry is then mapped to a DeviceCommonInfo, with ProductId parsed as long
 * and ProductType parsed as int, and added to one RegisterDevices request that is posted through
 * ApiPost.SendMessage. Any missing or malformed value throws, and the catch logs it and returns
 * null, so either the whole batch is sent or nothing is.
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
    public class RegisterDeviceInfo
    {
        private static readonly ILog logger = LogManager.GetLogger(
                                             MethodBase.GetCurrentMethod().DeclaringType);


        public JObject RegisterDevice(JObject RegisterDevice)
        {
            try
            {
                RegisterDevices objRegisterDevice = new RegisterDevices();


                // The flag goes through its string form before the boolean conversion: true or
                // "true" becomes true, but a missing key yields an empty string, which fails to
                // parse and aborts the whole registration.
                objRegisterDevice.AutomaticallyRegister = Convert.ToBoolean(Convert.ToString(RegisterDevice["Autoregistration"]));


                // The list is reparsed from its string text, so it must be a JSON array; a missing
                // key or a non-array value throws before any device is added.
                JArray RegisterDeviceData = JArray.Parse(Convert.ToString(RegisterDevice["registerdevicelist"]));

                for (int count = 0; count < RegisterDeviceData.Count; count++)
                {
                    string strserialnumber = Convert.ToString(RegisterDeviceData[count]["SerialNumber"]);




                    DeviceCommonInfo devicecommoninfo = new DeviceCommonInfo();

                    devicecommoninfo.SerialNumber = Convert.ToString(RegisterDeviceData[count]["SerialNumber"]);

                    // Numeric fields are parsed from text: "1001" becomes 1001L, while an empty or
                    // non-numeric value throws a FormatException and no request is sent.
                    devicecommoninfo.ProductId = Convert.ToInt64(Convert.ToString(RegisterDeviceData[count]["ProductId"]));

                    devicecommoninfo.ProductName = Convert.ToString(RegisterDeviceData[count]["ProductName"]);

                    devicecommoninfo.ModelName = Convert.ToString(RegisterDeviceData[count]["ModelName"]);

                    devicecommoninfo.ProductType = Convert.ToInt32(Convert.ToString(RegisterDeviceData[count]["ProductType"]));




                    objRegisterDevice.DeviceCommonInfo.Add(devicecommoninfo);

                }





                // All devices go in one request, so the service sees the batch in the array's
                // original order.
                var response =
                    ApiPost.SendMessage<RegisterDevices,CommonResponse>(objRegisterDevice);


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

                // Logged at ERROR with the exception message; the method then returns null through
                // the statement after the catch.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0,
                    "",
                    "RegisterDevice",
                    @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\RegisterDeviceInfo.cs",
                    52,
                    "RegisterDeviceInfo " + @" Exception: " + ex.Message);
            }
            return null;
        }

    }

}
