/*
 * Copies one model's serial number, product id and product name into a DownloadDeviceEvent. It
 * posts the event through ApiPost.Post and returns the reply as a JObject, or null on a null reply
 * or any logged exception.
 */
using System;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using com.honeywell.usp.message.operations.devicemanagement;
using WebRole1.UIModels.GetDeviceModel;
using WebApplication.Utilities;
using WebRole1.Helpers;

namespace WebRole1.BusinessLayers.DeviceHandler
{
    public class DownloadDeviceEventApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //To download the device event and send the response
        public JObject DownloadDeviceDatalog(DownloadDeviceEventModel downloadDeviceEventModel)
        {
            try
            {
                DownloadDeviceEvent downloadDeviceEvent = new DownloadDeviceEvent();
                
                // The loop adds no entries; it only fills whatever DeviceCommonInfo entries the
                // new request already holds, giving each the same three values.
                for(int i=0;i< downloadDeviceEvent.DeviceCommonInfo.Count;i++)
                {
                    downloadDeviceEvent.DeviceCommonInfo[i].SerialNumber = downloadDeviceEventModel.SerialNumber;
                    downloadDeviceEvent.DeviceCommonInfo[i].ProductId = downloadDeviceEventModel.ProductId;
                    downloadDeviceEvent.DeviceCommonInfo[i].ProductName = downloadDeviceEventModel.ProductName;
                }
                // Uses ApiPost.Post with no request id, unlike the datalog handlers that call
                // SendMessage with a guid.
                var result = ApiPost.Post<DownloadDeviceEvent, DownloadDeviceDatalogResponse>(downloadDeviceEvent);

                if (result != null)
                {
                    // Serializing and reparsing turns the typed reply into a JObject for the
                    // caller.
                    return JObject.Parse(JsonConvert.SerializeObject(result));
                }
            }
            catch (Exception exception)
            {
                logger.LoggEntry(exception, "DownloadDeviceEvent Exception: " + exception.Message);
            }

            return null;
        }
    }
}
