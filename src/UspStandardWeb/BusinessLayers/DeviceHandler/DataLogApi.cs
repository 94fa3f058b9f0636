/*
 * Turns browser JSON and request objects into data-log queries sent through ApiPost.SendMessage,
 * and returns the replies as JObjects. GetDataLogFilters copies paging, sort and select-all
 * settings out of a loose JObject and rebuilds its filter list. GetDataLog reshapes a list of log
 * records into a record array plus a list of summary column names. Failures are logged and
 * reported as null.
 */
using com.honeywell.usp.message.operations.database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using WebApplication.Utilities;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.deviceupload;
using com.honeywell.usp.message.models.device.generic;
using System.Linq;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class DataLogApi
    {
        private static readonly log4net.ILog logger =
           log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public JObject GetDataLogFilters(JObject getDataLog)
        {
            try
            {
                var getDatalogFilters = new UploadDeviceDataRequest();
                // Keys are read case-sensitively and with mixed casing ("PageSize" but "sortBy"
                // and "sortvalue"). A missing numeric or boolean key yields 0 or false, because
                // Convert maps the null token to its default. A missing string key throws on
                // ToString, and the method then returns null from the catch.
                getDatalogFilters.StartIndex = Convert.ToInt32(getDataLog["StartIndex"]);
                getDatalogFilters.pageSize = Convert.ToInt32(getDataLog["PageSize"]);
                getDatalogFilters.LogType = getDataLog["LogType"].ToString();
                getDatalogFilters.SortBy = getDataLog["sortBy"].ToString();
                getDatalogFilters.Sortvalue = getDataLog["sortvalue"].ToString();
                getDatalogFilters.FilterRequest = new FilterRequest();
                getDatalogFilters.IsSelectAll = Convert.ToBoolean(getDataLog["IsSelectAll"]);

                var parseMsg = getDataLog.SelectToken("FilterRequest");
                // A missing FilterRequest makes SelectToken return null, and the loop then throws;
                // this ends in the catch with a null result. Each element must carry FieldName and
                // FieldValue.
                foreach (var token in parseMsg)
                    {
                        var filters = new Filter();
                        // The match is exact and case-sensitive; an InventoryListFilter value is
                        // kept whole, so any commas inside it stay.
                        if (token["FieldName"].ToString().Equals("InventoryListFilter"))
                        {
                            filters.FilterName = token["FieldName"].ToString();
                            filters.FilterValues.Add(token["FieldValue"].ToString());
                        }
                        else
                        {
                            filters.FilterName = token["FieldName"].ToString();
                            // Other values are split on commas without trimming: "A, B" gives "A"
                            // and " B", and an empty string gives one empty value.
                            filters.FilterValues.AddRange(token["FieldValue"].ToString().Split(','));
                        }
                        getDatalogFilters.FilterRequest.Filter.Add(filters);
                }
                var response = ApiPost.SendMessage<UploadDeviceDataRequest, UploadDeviceDataResponse>(getDatalogFilters);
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
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetDataLogFilters", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\DataLogApi.cs", 67, string.Format("GetDataLogFiltersResponse Exception: {0}", ex.Message), string.Empty);
            }
            return null;
        }

        public JObject GetDataLog(GetDataLog getDataLog)
        {
            try
            {
                // A null reply is treated as no records, so the result still holds an empty
                // DatalogResponse array.
                var dataLogs = ApiPost.SendMessage<GetDataLog, List<GetDataLogResponse>>(getDataLog);
                var jObject = new JObject();
                var dataLogRespones = new JArray();
                if (dataLogs != null)
                {
                    dataLogs.ForEach(response =>
                    {
                        var dataLogResponse = new JObject();
                        dataLogResponse["LogTime"] = response.LogTime;
                        if (response.DataLogSummary != null)
                        {
                            var dataLogSummaryObject = new JObject();
                            response.DataLogSummary.ForEach(dataLogSummary =>
                            {
                                // Summary pairs become properties of one object; a repeated key
                                // overwrites the earlier value.
                                dataLogSummaryObject[dataLogSummary.Key] = dataLogSummary.Value;
                            });
                            dataLogResponse["DataLogSummary"] = dataLogSummaryObject;
                        }
                        dataLogRespones.Add(dataLogResponse);
                    });
                }

                jObject["DatalogResponse"] = dataLogRespones;
                // "DataLogSummary" is only added when the service returned at least one record.
                if (dataLogRespones.Any())
                {
                    var dataLogSummaryKeys = new JArray();
                    // Column names come only from the first record's summary. If that record has
                    // none, the name list is empty even when later records have summaries.
                    // Example: a first summary {Temp, Volt} gives ["Temp","Volt"].
                    foreach (var property in ((dataLogRespones[0]["DataLogSummary"] as JObject) ?? new JObject()).Properties())
                    {
                        dataLogSummaryKeys.Add(property.Name);
                    }
                    jObject["DataLogSummary"] = dataLogSummaryKeys;
                }
                // Serializing and re-parsing returns a fresh copy of the assembled tree.
                return JObject.Parse(JsonConvert.SerializeObject(jObject));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetDataLog", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\DataLogApi.cs", 120, string.Format("GetDataLogFiltersResponse Exception: {0}", ex.Message), string.Empty);
            }
            return null;
        }

    }
}
