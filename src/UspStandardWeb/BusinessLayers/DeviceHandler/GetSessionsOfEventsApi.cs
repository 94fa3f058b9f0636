/*
 * Turns a UI query model for device event sessions into a GetSessionsOfEvents request, posts it
 * through ApiPost.SendMessage and hands the typed reply back as a JObject. The model's serial
 * number, product type and time zone go straight onto the request. Its paging and time-window
 * fields go into a new BasicQueryCondition, and its AlarmStatus, DeviceHistoryEventType and Worker
 * lists are appended item by item. A null reply and any exception both end in a null return, with
 * the exception logged first, so callers cannot tell a failed post from an empty outcome.
 */
using System;
using System.Net.Http;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;
using System.Reflection;
using log4net;
using Newtonsoft.Json;

using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.device.generic;
using UspStandardWeb.UIModels.GetDeviceModel;
using WebApplication.Utilities;
using com.honeywell.usp.common.applicationlogger;


namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class GetSessionsOfEventsApi
    {

        /// <summary>
        /// log4net logger named after this class, resolved once through reflection when the type is
        /// first used.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(
                                               MethodBase.GetCurrentMethod().DeclaringType);

        public JObject GetSessionsOfEvents(GetSessionsOfEventsModel objgetSessionsOfEventsModel)
        {
            try
            {
                GetSessionsOfEvents objEventsRes = new GetSessionsOfEvents();

                //For SerialNumber 
                objEventsRes.SerialNumber = objgetSessionsOfEventsModel.SerialNumber;

                objEventsRes.ProductType = objgetSessionsOfEventsModel.ProductType;

                //For QueryCondition
                objEventsRes.QueryCondition = new BasicQueryCondition();
                // Paging and time-window values are copied as they come, with no check that
                // StartTime precedes StopTime or that the counts are positive, so the service
                // receives whatever the UI sent.
                objEventsRes.QueryCondition.IsRequireTotalCount = objgetSessionsOfEventsModel.IsRequireTotalCount;
                objEventsRes.QueryCondition.StartIndex = objgetSessionsOfEventsModel.StartIndex;


                objEventsRes.QueryCondition.StartTime = objgetSessionsOfEventsModel.StartTime;


                objEventsRes.QueryCondition.RequiredCount = objgetSessionsOfEventsModel.RequiredCount;


                objEventsRes.QueryCondition.StopTime = objgetSessionsOfEventsModel.StopTime;


                objEventsRes.TimeZone = objgetSessionsOfEventsModel.TimeZone;

                //For AlarmStatus
                if (objgetSessionsOfEventsModel.AlarmStatus != null && objgetSessionsOfEventsModel.AlarmStatus.Count > 0)
                {
                    // Each filter list is copied only when it is non-null and non-empty, since
                    // reading Count on a null list would throw; items keep their order, so
                    // ["A","B"] becomes two entries A then B.
                    for (int i = 0; i < objgetSessionsOfEventsModel.AlarmStatus.Count; i++)
                    {
                        objEventsRes.AlarmStatus.Add(objgetSessionsOfEventsModel.AlarmStatus[i]);
                    }
                }
                if (objgetSessionsOfEventsModel.DeviceHistoryEventType != null && objgetSessionsOfEventsModel.DeviceHistoryEventType.Count > 0)
                {
                    //For DeviceHistoryEventType

                    for (int i = 0; i < objgetSessionsOfEventsModel.DeviceHistoryEventType.Count; i++)
                    {

                        objEventsRes.DeviceHistoryEventType.Add(objgetSessionsOfEventsModel.DeviceHistoryEventType[i]);
                    }

                }
                if (objgetSessionsOfEventsModel.Worker != null && objgetSessionsOfEventsModel.Worker.Count > 0)
                {
                    for (int i = 0; i < objgetSessionsOfEventsModel.Worker.Count; i++)
                    {
                        objEventsRes.Worker.Add(objgetSessionsOfEventsModel.Worker[i]);
                    }
                }

                
                // Posts the request and blocks for the typed response; unlike GetSummaryOfEvent,
                // no token argument is passed here.
                var response = ApiPost.SendMessage<GetSessionsOfEvents,GetSessionsOfEventsResponse>(objEventsRes);
                if (response != null)
                {
                    // The response object is serialized to JSON text and parsed again, so callers
                    // get a loose JObject rather than the typed response.
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception from building, posting or converting lands here; it is logged at
                // ERROR with the method name and exception message, and control then falls through
                // to the null return below.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "",
                                                "GetSessionsOfEvents",
                                                @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\GetSessionsOfEventsApi.cs",
                                                79,
                                                "GetSessionsOfEvents" + @" Exception: " + ex.Message);
            }
            return null;
        }

    }




}
