/*
 * Turns a download request model into a DownloadDeviceTestResult message, posts it through
 * ApiPost.Post and returns the reply as a JObject. The model's serial number, product id and
 * product name are copied onto every entry of the message's DeviceCommonInfo list. A null reply
 * and any exception both end in a null return, so callers cannot tell them apart.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.devicemanagement;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using System.Web;
using WebRole1.UIModels.GetDeviceModel;

namespace WebRole1.BusinessLayers.DeviceHandler
{
    public class DownloadDeviceTestResultApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public JObject DownloadDeviceDatalog(DownloadDeviceTestModel downloadDeviceTestModel)
        {
            try
            {
                DownloadDeviceTestResult downloadDeviceTestResult = new DownloadDeviceTestResult();
                // Only entries the new message already holds are filled. Nothing is added here, so
                // if the list is empty, none of the model's values are sent.
                for (int i = 0; i < downloadDeviceTestResult.DeviceCommonInfo.Count; i++)
                {
                    downloadDeviceTestResult.DeviceCommonInfo[i].SerialNumber = downloadDeviceTestModel.SerialNumber;
                    downloadDeviceTestResult.DeviceCommonInfo[i].ProductId = downloadDeviceTestModel.ProductId;
                    downloadDeviceTestResult.DeviceCommonInfo[i].ProductName = downloadDeviceTestModel.ProductName;
                }

                DownloadDeviceTestResultResponse downloadDeviceTestResultResponse = WebApplication.Utilities.ApiPost.Post<DownloadDeviceTestResult, DownloadDeviceTestResultResponse>(downloadDeviceTestResult);
                if (downloadDeviceTestResultResponse != null)
                {
                    // Serializing the typed reply and parsing it again turns it into a JObject
                    // with the same JSON shape.
                    return JObject.Parse(JsonConvert.SerializeObject(downloadDeviceTestResultResponse));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "DownloadDeviceDatalog", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\DownloadDeviceTestResultApi.cs", 43, "downloadDeviceTestResult Exception: " + ex.Message, "");
            }
            return null;
        }

    }
}
