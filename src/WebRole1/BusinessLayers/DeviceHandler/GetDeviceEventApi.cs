/*
 * Fetches a page of device events. The model's serial number and product type, plus its paging
 * values wrapped in a new BasicQueryCondition, go into a GetDeviceEvents message sent by
 * ApiPost.SendMessage. The reply comes back as a JObject, and null stands for both a missing reply
 * and a failure.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using WebRole1.UIModels.GetDeviceModel;

namespace WebRole1.BusinessLayers.DeviceHandler
{
    public class GetDeviceEventApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public JObject GetDeviceEvent(GetDeviceEventModel getDeviceEventModel)
        {
            try
            {
                GetDeviceEvents getDeviceEvents = new GetDeviceEvents();
                getDeviceEvents.SerialNumber = getDeviceEventModel.SerialNumber;
                getDeviceEvents.ProductType = getDeviceEventModel.ProductType;
                // Paging is passed through untouched: this method neither defaults nor limits
                // StartIndex or RequiredCount.
                getDeviceEvents.QueryCondition = new BasicQueryCondition();
                getDeviceEvents.QueryCondition.StartIndex = getDeviceEventModel.StartIndex;
                getDeviceEvents.QueryCondition.IsRequireTotalCount = getDeviceEventModel.IsRequireTotalCount;
                getDeviceEvents.QueryCondition.RequiredCount = getDeviceEventModel.RequiredCount;
                GetDeviceEventsResponse getDeviceEventsResponse = WebApplication.Utilities.ApiPost.SendMessage<GetDeviceEvents, GetDeviceEventsResponse>(getDeviceEvents);
                if (getDeviceEventsResponse != null)
                {
                    // JObject.Parse of the serialized reply gives the caller a JSON tree with the
                    // reply's property names.
                    return JObject.Parse(JsonConvert.SerializeObject(getDeviceEventsResponse));
                }
            }
            catch (Exception ex)
            {
                // The exception is logged here and not rethrown, so callers learn of it only
                // through the null return.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetDeviceEvent", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetDeviceEventApi.cs", 43, "getDeviceEvents Exception: " + ex.Message, "");
            }
            return null;
        }
    }
}
