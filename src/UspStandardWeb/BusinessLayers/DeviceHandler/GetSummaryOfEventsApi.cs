/*
 * Builds a GetSummaryOfEvents request from a UI model, posts it through ApiPost.SendMessage with
 * an optional token, and returns the typed reply converted to a JObject. The serial number,
 * product type and time zone are copied directly onto the request. The paging and time-window
 * fields go into a fresh BasicQueryCondition, and the AlarmStatus, DeviceHistoryEventType and
 * Worker filter lists are appended in order. A null reply returns null, and so does any exception
 * once it has been logged, so a null result alone does not reveal the cause.
 */
using System;
using System.Net.Http;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using WebApplication.Utilities;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.device.generic;
using UspStandardWeb.UIModels.GetDeviceModel;
using com.honeywell.usp.common.applicationlogger;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class GetSummaryOfEventsApi
    {

        private static readonly ILog logger = LogManager.GetLogger(
                                               MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// tokenValue defaults to null and is handed unchanged to ApiPost.SendMessage; this is the
        /// only method here that forwards a caller-supplied token.
        /// </summary>
        public JObject GetSummaryOfEvent(GetSummaryOfEventsModel objGetSummaryOfEventsModel,string tokenValue = null)
        {
            
            try
            {
                
                GetSummaryOfEvents objGetSummaryOfEvents = new GetSummaryOfEvents();

                //For SerialNumber 
                objGetSummaryOfEvents.SerialNumber = objGetSummaryOfEventsModel.SerialNumber;


                // A new query condition is built on every call, so paging and time-window values
                // never carry over from an earlier request.
                objGetSummaryOfEvents.QueryCondition = new BasicQueryCondition();
                objGetSummaryOfEvents.QueryCondition.IsRequireTotalCount = objGetSummaryOfEventsModel.IsRequireTotalCount;
                objGetSummaryOfEvents.QueryCondition.StartIndex = objGetSummaryOfEventsModel.StartIndex;


                objGetSummaryOfEvents.QueryCondition.StartTime = objGetSummaryOfEventsModel.StartTime;


                objGetSummaryOfEvents.QueryCondition.RequiredCount = objGetSummaryOfEventsModel.RequiredCount;


                objGetSummaryOfEvents.QueryCondition.StopTime = objGetSummaryOfEventsModel.StopTime;

               
                objGetSummaryOfEvents.ProductType = objGetSummaryOfEventsModel.ProductType;

                objGetSummaryOfEvents.TimeZone = objGetSummaryOfEventsModel.TimeZone;

                // Each filter list is skipped when it is null or empty and otherwise appended in
                // its original order; this loop runs before the post, so a list with three
                // statuses sends all three.
                if (objGetSummaryOfEventsModel.AlarmStatus != null && objGetSummaryOfEventsModel.AlarmStatus.Count > 0)
                {
                    for (int i = 0; i < objGetSummaryOfEventsModel.AlarmStatus.Count; i++)
                    {
                        objGetSummaryOfEvents.AlarmStatus.Add(objGetSummaryOfEventsModel.AlarmStatus[i]);
                    }
                }
                if (objGetSummaryOfEventsModel.DeviceHistoryEventType != null && objGetSummaryOfEventsModel.DeviceHistoryEventType.Count > 0)
                {
                    //For DeviceHistoryEventType

                    for (int i = 0; i < objGetSummaryOfEventsModel.DeviceHistoryEventType.Count; i++)
                    {

                        objGetSummaryOfEvents.DeviceHistoryEventType.Add(objGetSummaryOfEventsModel.DeviceHistoryEventType[i]);
                    }

                }
                if (objGetSummaryOfEventsModel.Worker != null && objGetSummaryOfEventsModel.Worker.Count > 0)
                {
                    for (int i = 0; i < objGetSummaryOfEventsModel.Worker.Count; i++)
                    {
                        objGetSummaryOfEvents.Worker.Add(objGetSummaryOfEventsModel.Worker[i]);
                    }
                }
               
                // The request and the token go to the service in a single blocking call; a null
                // response is handled below rather than treated as an error.
                var response = ApiPost.SendMessage<GetSummaryOfEvents, GetSummaryOfEventsResponse>(objGetSummaryOfEvents, tokenValue);
                if (response != null)
                {
                    // Serializing and reparsing the response gives the caller a JObject view with
                    // the response's serialized property names.
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
                else
                {
                    return null;
                }



            }
            catch (Exception ex)
            {
                // Failures at any step, including a null model argument, are logged at ERROR with
                // the exception message and then yield the null return after the try block.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "",
                                                "GetSummaryOfEvent",
                                                @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\GetSummaryOfEventsApi.cs",
                                                80,
                                                "GetSummaryOfEvent" + @" Exception: " + ex.Message);
            }
            return null;
        }

      
      
    }


  
}
