/*
 * Asks the device management service for downloadable test results of one device, covering the
 * calibration-history and base test types, and tags the reply with a fresh GUID token. The request
 * is built from the UI model and sent through ApiPost together with the GUID. The serialized
 * response then gets a "DownloadTestResultToken" property holding that same GUID. Exceptions are
 * logged and swallowed, so null means either failure or no reply.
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
using WebRole1.UIModels.GetDeviceModel;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class DownloadDeviceTestResltApi
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This method will DownloadDeviceTestReslt
        /// </summary>
        /// <param name="downloadDeviceDatalogModel"></param>
        /// <returns></returns>
        public JObject DownloadDeviceTestReslt(DownloadDeviceDatalogModel downloadDeviceDatalogModel)
        {
            try
            {
                DownloadDeviceTestResult objDownloadDeviceTestResult = new DownloadDeviceTestResult();
                DeviceCommonInfo deviceCommonInfo = new DeviceCommonInfo();
                deviceCommonInfo.SerialNumber = downloadDeviceDatalogModel.SerialNumber;
                deviceCommonInfo.ProductName = downloadDeviceDatalogModel.ProductName;
                deviceCommonInfo.ProductId = downloadDeviceDatalogModel.ProductId;
                // The request carries a list of devices, but only this one entry is added, so each
                // call covers a single device.
                objDownloadDeviceTestResult.DeviceCommonInfo.Add(deviceCommonInfo);
                // Both test types go out as their integer enum values, calibration history first
                // and base second.
                objDownloadDeviceTestResult.DeviceTestType.Add(Convert.ToInt32(DeviceTestType.CalibrationHistory));
                objDownloadDeviceTestResult.DeviceTestType.Add(Convert.ToInt32(DeviceTestType.Base));

                // A new GUID is made on every call; the same value is handed to SendMessage and
                // returned to the caller.
                Guid uniqueId = new Guid();
                uniqueId = Guid.NewGuid();
                DownloadDeviceTestResultResponse objFirmwareResponse = ApiPost.SendMessage<DownloadDeviceTestResult, DownloadDeviceTestResultResponse>(objDownloadDeviceTestResult, uniqueId);

                if (objFirmwareResponse != null)
                {
                    JObject jObject = JObject.Parse(JsonConvert.SerializeObject(objFirmwareResponse));
                    // JObject.Add throws if the response already has a property of this name,
                    // which here would end in the catch and a null return.
                    jObject.Add("DownloadTestResultToken", uniqueId);
                    return jObject;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "DownloadDeviceTestReslt", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\DownloadDeviceTestResltApi.cs", 49, "AbortDownloadRequest Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }
    }

}
