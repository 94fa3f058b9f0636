/*
 * Asks the service which event filters are valid for a device over a paged time window and returns
 * the reply as a JObject. The model's serial number and product type go onto a
 * GetValidFiltersOfEvents request, and its paging and time-window fields go into a new
 * BasicQueryCondition. No alarm-status, event-type, worker or time-zone values are sent, unlike
 * the sessions and summary requests. A null reply or any exception yields null, and the exception
 * is logged first.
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
    public class GetValidFiltersOfEventsApi
    {

        private static readonly ILog logger = LogManager.GetLogger(
                                               MethodBase.GetCurrentMethod().DeclaringType);



        /// <summary>
        /// Gets the valid event filters for the given device.
        /// </summary>
        /// <param name="objGetValid">Device and query condition details</param>
        /// <returns></returns>
        public JObject GetValidFiltersOfEvent(GetValidFiltersOfEventModel objGetValid)
        {
            try
            {
                GetValidFiltersOfEvents objGetValidFilters = new GetValidFiltersOfEvents();
                objGetValidFilters.SerialNumber = objGetValid.SerialNumber;
                objGetValidFilters.ProductType = objGetValid.ProductType;
                // The query condition is created fresh for each call; start index, required count
                // and the time bounds are copied unchecked from the model.
                objGetValidFilters.QueryCondition = new BasicQueryCondition();
                objGetValidFilters.QueryCondition.IsRequireTotalCount = objGetValid.IsRequireTotalCount;
                objGetValidFilters.QueryCondition.StartIndex = objGetValid.StartIndex;


                objGetValidFilters.QueryCondition.StartTime = objGetValid.StartTime;


                objGetValidFilters.QueryCondition.RequiredCount = objGetValid.RequiredCount;


                objGetValidFilters.QueryCondition.StopTime = objGetValid.StopTime;

                
                // Blocking post with no token argument; the typed response is null when the
                // service gives no result.
                var response = ApiPost.SendMessage<GetValidFiltersOfEvents,GetValidFiltersOfEventsResponse>(objGetValidFilters);

                if (response != null)
                {
                    // The typed response is serialized to JSON text and parsed back so the caller
                    // receives a JObject.
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // A null model or any failure while posting or converting is logged at ERROR with
                // the exception message, then the method returns null below.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "",
                                                "GetValidFiltersOfEvent",
                                                @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\GetValidFiltersOfEventsApi.cs",
                                                48,
                                                "GetValidFiltersOfEvent" + @" Exception: " + ex.Message);
            }

            return null;
        }


    }

}
