/*
 * Fetches session logs for one device and returns the reply as JSON. It copies serial number,
 * product type and time zone from the UI model into a GetSessionLogs request. The paging and time
 * fields go into a fresh BasicQueryCondition: total-count flag, start index, start and stop time,
 * required count and event time. A null model or any send failure is logged and swallowed, ending
 * in null.
 */
using System;
using System.Reflection;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UspStandardWeb.UIModels.GetDeviceModel;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class GetSessionLogsApi
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This method will GetSessionLogs
        /// </summary>
        /// <param name="objgetSessionLogsModel"></param>
        /// <returns></returns>
        public JObject GetSessionLogs(GetSessionLogsModel objgetSessionLogsModel)
        {
            try
            {
                GetSessionLogs objGetSessionLogs = new GetSessionLogs();
                objGetSessionLogs.SerialNumber = objgetSessionLogsModel.SerialNumber;
                objGetSessionLogs.ProductType = objgetSessionLogsModel.ProductType;
                // The query condition is created new on every call, so no paging values carry over
                // between calls.
                objGetSessionLogs.QueryCondition = new BasicQueryCondition();
                objGetSessionLogs.QueryCondition.IsRequireTotalCount = objgetSessionLogsModel.IsRequireTotalCount;
                objGetSessionLogs.QueryCondition.StartIndex = objgetSessionLogsModel.StartIndex;

                objGetSessionLogs.QueryCondition.StartTime = objgetSessionLogsModel.StartTime;
                objGetSessionLogs.QueryCondition.RequiredCount = objgetSessionLogsModel.RequiredCount;
                objGetSessionLogs.QueryCondition.StopTime = objgetSessionLogsModel.StopTime;
                // EventTime is explicitly cast to long to fit the query condition; this is the
                // only conversion applied, and every other field is copied as it is.
                objGetSessionLogs.QueryCondition.EventTime = (long)objgetSessionLogsModel.EventTime;
                // TimeZone is set on the request itself, not on the query condition.
                objGetSessionLogs.TimeZone = objgetSessionLogsModel.TimeZone;
                GetSessionLogsResponse objGetSessionLogsResponse = ApiPost.SendMessage<GetSessionLogs, GetSessionLogsResponse>(objGetSessionLogs);

                // A null reply falls through to the final null return.
                if (objGetSessionLogsResponse != null)
                    return JObject.Parse(JsonConvert.SerializeObject(objGetSessionLogsResponse));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "GetSessionLogs", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetSessionLogsApi.cs", 49, "GetSessionLogs Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }
    }

}
