/*
 * Maps a datalog query model onto a GetDeviceDatalog message, sends it with ApiPost.SendMessage
 * and returns the reply as a JObject. The serial number and product type pick the device, and a
 * fresh BasicQueryCondition carries the model's paging values unchanged. A null reply and any
 * exception both yield null.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using System;
using System.Reflection;
using System.Web;
using WebRole1.UIModels.GetDeviceModel;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using com.honeywell.usp.message.operations.database;

namespace WebRole1.BusinessLayers.DeviceHandler
{
    public class GetDeviceDatalogApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public JObject GetDeviceDatalog(GetDeviceDatalogModel getDeviceDatalogModel)
        {
            try
            {
                GetDeviceDatalog getDeviceDatalog = new GetDeviceDatalog();
                getDeviceDatalog.SerialNumber = getDeviceDatalogModel.SerialNumber;
                getDeviceDatalog.ProductType = getDeviceDatalogModel.ProductType;
                // StartIndex, IsRequireTotalCount and RequiredCount are copied as given, with no
                // range or sign check in this method.
                getDeviceDatalog.QueryCondition = new BasicQueryCondition();
                getDeviceDatalog.QueryCondition.StartIndex = getDeviceDatalogModel.StartIndex;
                getDeviceDatalog.QueryCondition.IsRequireTotalCount = getDeviceDatalogModel.IsRequireTotalCount;
                getDeviceDatalog.QueryCondition.RequiredCount = getDeviceDatalogModel.RequiredCount;
                GetDeviceDatalogResponse getDeviceDatalogResponse = WebApplication.Utilities.ApiPost.SendMessage<GetDeviceDatalog, GetDeviceDatalogResponse>(getDeviceDatalog);
                if (getDeviceDatalogResponse != null)
                {
                    // The typed reply is serialized and parsed back, so the caller gets plain JSON
                    // rather than the message class.
                    return JObject.Parse(JsonConvert.SerializeObject(getDeviceDatalogResponse));
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and control falls through to the null
                // return below.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetDeviceDatalog", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetDeviceDatalogApi.cs", 44, "getDeviceDatalog Exception: " + ex.Message, "");
            }
            return null;
        }
    }
}
