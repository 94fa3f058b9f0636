/*
 * Serves report requests over a SignalR hub. A client calls Send with a JSON string, and its
 * ReportType field picks a generator. Every result or error goes back only to the calling
 * connection through broadcastMessage. The event-log path makes one summary call that yields a
 * list of entries, then one sessions call per entry, and gathers the answers into a single message
 * sent after the last entry. Custom report types go to a CSV generator whose string result is
 * returned as it is. Most failures come back as JSON objects carrying an ErrorCode, but input
 * parsing outside a try block throws out of the hub method.
 */
using log4net;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UspStandardWeb.Controllers.ApiControllers;
using UspStandardWeb.BusinessLayers.DataHandler;
using UspStandardWeb.BusinessLayers.DeviceHandler;
using com.honeywell.usp.message.operations.database;
using System.Reflection;
using UspStandardWeb.UIModels.GetDeviceModel;

namespace UspStandardWeb.SignalR
{
    /// <summary>
    /// Hub whose public Send method is the only entry point clients invoke; the generators below
    /// reply through Clients.Caller, so other connections never see a report.
    /// </summary>
    public class REPORThub : Hub
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        GetDeviceListAPIController cal = new GetDeviceListAPIController();
        /// <summary>
        /// Work list for Send; each request is appended, processed and then removed within the same
        /// call.
        /// </summary>
        JArray requestlist = new JArray();
        /// <summary>
        /// Converts between long timestamps and DateTime values in the event-log loop.
        /// </summary>
        Models.CommonClass objCommon = new Models.CommonClass();
        /// <summary>
        /// Takes the raw JSON text of one report request and routes it by its ReportType.
        /// </summary>
        public void Send(string request)
        {
            JObject objreq = new JObject();
            requestlist.Add(request);
            for (int i = 0; i < requestlist.Count; i++)
            {
                // Convert.ToString on a string JValue yields the raw text, which is then parsed as
                // an object; malformed JSON throws out of Send unhandled.
                JObject report = JObject.Parse(Convert.ToString(requestlist[i]));
                string ReportType = Convert.ToString(report["ReportType"]);
                // Matching is exact and case-sensitive, so clients must send these strings
                // verbatim, including the spelling "Lastest".
                switch (ReportType)
                {
                    case "Event Log":
                        GenerateEventLogReport(report);
                        break;
                    case "Lastest Test For Active Device":
                    case "DevicesNeitherBumpedNorCalibratedAfterDate":
                    case "DevicesNeitherBumpedNorCalibratedWithinInterval":
                    case "NonActiveDevices":
                    case "AllDevicesEvents":
                        GenerateCustomReport(report);
                        break;

                    // Unknown types get ErrorCode "2" as a string, with the rejected type echoed
                    // back so the client can tell which request failed.
                    default:
                        objreq.Add("ErrorCode", "2");
                        objreq.Add("ReportType", ReportType);
                        objreq.Add("DataResponse", "Unsupported Report");
                        Clients.Caller.broadcastMessage(objreq);
                        break;
                }
                // Drops the processed entry from the work list.
                requestlist[i].Remove();
            }
        }
        #region EVENTLOG
        /// <summary>
        /// Builds a summary request from the client filters, then fetches sessions for each
        /// returned summary entry and sends all of them as one DataResponse array.
        /// </summary>
        private void GenerateEventLogReport(JObject report)
        {
            JArray RecordData = new JArray();
            GetSummaryOfEventsModel objGsoe = new GetSummaryOfEventsModel();
            var DeviceHistoryEventType = new List<string>();
            JObject reportReq = report;
            // A missing key yields a null token and Convert.ToString(null) gives "", so absent and
            // empty both mean no event-type filter.
            if (!Convert.ToString(reportReq["DeviceHistoryEventType"]).Equals(""))
                DeviceHistoryEventType = Convert.ToString(reportReq["DeviceHistoryEventType"]).Split(',').ToList<string>();
            List<int> DeviceHistoryEventTypeNew = new List<int>();
            if (DeviceHistoryEventType.Count > 0)
            {
                foreach (var s in DeviceHistoryEventType)
                {
                    // Each comma-separated item must be an integer: "3,7" gives [3,7], surrounding
                    // spaces are accepted, but "3,,7" throws a FormatException that nothing here
                    // catches.
                    DeviceHistoryEventTypeNew.Add(Convert.ToInt32(s));
                }
            }

            var Worker = new List<string>();
            if (!Convert.ToString(reportReq["Worker"]).Equals(""))
                Worker = Convert.ToString(reportReq["Worker"]).Split(',').ToList<string>();

            var AlarmStatus = new List<string>();
            if (!Convert.ToString(reportReq["AlarmStatus"]).Equals(""))
                AlarmStatus = Convert.ToString(reportReq["AlarmStatus"]).Split(',').ToList<string>();
            List<int> AlarmStatusNew = new List<int>();
            if (AlarmStatus.Count > 0)
            {
                foreach (var s in AlarmStatus)
                {
                    AlarmStatusNew.Add(Convert.ToInt32(s));
                }
            }

            string ReportType = Convert.ToString(reportReq["ReportType"]);
            objGsoe.SerialNumber = Convert.ToString(reportReq["SerialNumber"]);
            // These scalar fields are required: a missing key becomes "", which Convert.ToInt32,
            // ToInt64 and ToBoolean reject with an exception.
            objGsoe.ProductType = Convert.ToInt32(Convert.ToString(reportReq["ProductType"]));
            objGsoe.StartTime = Convert.ToInt64(Convert.ToString(reportReq["StartTime"]));
            objGsoe.StopTime = Convert.ToInt64(Convert.ToString(reportReq["StopTime"]));
            objGsoe.IsRequireTotalCount = Convert.ToBoolean(Convert.ToString(reportReq["IsRequireTotalCount"]));
            objGsoe.StartIndex = Convert.ToInt32(Convert.ToString(reportReq["StartIndex"]));
            objGsoe.RequiredCount = Convert.ToInt32(Convert.ToString(reportReq["RequiredCount"]));
            objGsoe.AlarmStatus = AlarmStatusNew;
            objGsoe.DeviceHistoryEventType = DeviceHistoryEventTypeNew;
            objGsoe.Worker = Worker;
            objGsoe.TimeZone = Convert.ToInt32(Convert.ToString(reportReq["TimeZone"]));
            // The token is passed only to the summary call; the per-entry sessions call takes
            // none.
            string tkn = Convert.ToString(reportReq["token"]);

            GetSummaryOfEventsApi api = new GetSummaryOfEventsApi();
            var svcRes1 = api.GetSummaryOfEvent(objGsoe, tkn);
            var getSummaryOfEvents = new JArray();
            var resObj = new JObject();
            string ReportHeading = null;
            string ReportHeaderLogo = null;
            if (svcRes1 != null)
            {
                // Display settings are optional; any failure reading them leaves heading and logo
                // null, and they are sent as null.
                try
                {
                    var rds = svcRes1["ReportDisplaySetting"].ToObject<com.honeywell.usp.message.operations.database.ReportDisplaySetting>();
                    if (rds != null)
                    {
                        ReportHeading = rds.ReportHeading;
                        ReportHeaderLogo = rds.ReportHeaderLogo;
                    }
                }
                catch { }
            }
            // An empty SummaryOfEvents text from a non-null response ends the report at once with
            // an empty DataResponse and no ErrorCode field.
            if (svcRes1 != null && Convert.ToString(svcRes1["SummaryOfEvents"]) != "")
            {

                getSummaryOfEvents = JArray.Parse(Convert.ToString(svcRes1["SummaryOfEvents"]));
            }
            else if (svcRes1 != null)
            {
                logger.Info("getSessionsOfEvents Exception: null response from API");
                JObject errRes = JObject.Parse("{\"ErrorCode\":999999}");
                resObj.Add("ReportType", ReportType);
                resObj.Add("StartTime", report["StartTime"]);
                resObj.Add("EndTime", report["StopTime"]);
                resObj.Add("SerialNumber", report["SerialNumber"]);
                resObj.Add("userId", report["userId"]);
                resObj.Add("sessionsummary", report["SessionSummary"]);
                resObj.Add("calibrationbumptest_data", report["CalibrationBumpTest_Data"]);
                resObj.Add("DataResponse", RecordData);
                resObj.Add("ReportHeading", ReportHeading);
                resObj.Add("ReportHeaderLogo", ReportHeaderLogo);

                Clients.Caller.broadcastMessage(resObj);
                return;
            }

            // A null service response also arrives here with an empty array and falls to the error
            // branch below, as does a summary of "[]".
            if (getSummaryOfEvents.Count > 0)
            {
                for (int u = 0; u < getSummaryOfEvents.Count; u++)
                {
                    // Each summary entry carries its own timestamp as a long.
                    long date_send = Convert.ToInt64(getSummaryOfEvents[u]["DateTime"]);
                    DateTime date_min = objCommon.convertLongToDate(date_send);
                    // Day bounds of the entry's date: an entry at 14:30 gives 00:00:00 and
                    // 23:59:59 of that same day.
                    DateTime tmMin = new DateTime(date_min.Year, date_min.Month, date_min.Day, 00, 00, 00);
                    DateTime tmMax = new DateTime(date_min.Year, date_min.Month, date_min.Day, 23, 59, 59);
                    date_min = date_min.AddHours(23);
                    date_min = date_min.AddMinutes(59);
                    date_min = date_min.AddSeconds(59);
                    // Both bounds are divided by 1000 after conversion.
                    long Startdate_object_send = objCommon.convertDateToLong(tmMin) / 1000;
                    long Enddate_object_send = objCommon.convertDateToLong(tmMax) / 1000;
                    try
                    {
                        JObject reportParse = report;
                        GetSessionsOfEventsApi apio = new GetSessionsOfEventsApi();
                        GetSessionsOfEventsModel objGetSummaryOfEvents = new GetSessionsOfEventsModel();
                        objGetSummaryOfEvents.SerialNumber = Convert.ToString(report["SerialNumber"]);
                        objGetSummaryOfEvents.ProductType = Convert.ToInt32(Convert.ToString(report["ProductType"]));
                        // The sessions window starts at the entry's raw timestamp and ends at the
                        // last second of that calendar day, taken from the divided bound.
                        objGetSummaryOfEvents.StartTime = date_send;
                        objGetSummaryOfEvents.StopTime = Enddate_object_send;
                        objGetSummaryOfEvents.IsRequireTotalCount = Convert.ToBoolean(Convert.ToString(report["IsRequireTotalCount"]));
                        objGetSummaryOfEvents.StartIndex = Convert.ToInt32(Convert.ToString(report["StartIndex"]));
                        objGetSummaryOfEvents.RequiredCount = Convert.ToInt32(Convert.ToString(report["RequiredCount"]));
                        objGetSummaryOfEvents.AlarmStatus = AlarmStatusNew;
                        objGetSummaryOfEvents.DeviceHistoryEventType = DeviceHistoryEventTypeNew;
                        objGetSummaryOfEvents.Worker = Worker;
                        objGetSummaryOfEvents.TimeZone = Convert.ToInt32(Convert.ToString(reportParse["TimeZone"]));
                        resObj = apio.GetSessionsOfEvents(objGetSummaryOfEvents);

                        // Stores a parsed copy, so the metadata added to resObj on the last pass
                        // does not appear inside the RecordData entries.
                        var resz = Newtonsoft.Json.Linq.JObject.Parse(Convert.ToString(resObj));
                        RecordData.Add(resz);
                        if (resObj != null)
                        {
                            // Only the last entry triggers the send, so the client gets one
                            // message whose DataResponse holds the sessions of every entry,
                            // alongside the last entry's own fields.
                            if (getSummaryOfEvents.Count - 1 == u)
                            {
                                string reportId = Convert.ToString(Guid.NewGuid());
                                resObj.Add("ReportType", ReportType);
                                resObj.Add("StartTime", reportParse["StartTime"]);
                                resObj.Add("EndTime", reportParse["StopTime"]);
                                resObj.Add("SerialNumber", reportParse["SerialNumber"]);
                                resObj.Add("userId", reportParse["userId"]);
                                resObj.Add("ReportHeading", ReportHeading);
                                resObj.Add("ReportHeaderLogo", ReportHeaderLogo);
                                resObj.Add("sessionsummary", reportParse["SessionSummary"]);
                                resObj.Add("calibrationbumptest_data", reportParse["CalibrationBumpTest_Data"]);
                                resObj.Add("DataResponse", RecordData);
                                Clients.Caller.broadcastMessage(resObj);
                            }
                        }
                        else
                        {
                            logger.Info("getSessionsOfEvents Exception: null response from API");
                            JObject errRes = JObject.Parse("{\"ErrorCode\":999999}");
                            resObj.Add("ReportType", ReportType);
                            resObj.Add("StartTime", reportParse["StartTime"]);
                            resObj.Add("EndTime", reportParse["StopTime"]);
                            resObj.Add("SerialNumber", reportParse["SerialNumber"]);
                            resObj.Add("userId", reportParse["userId"]);
                            resObj.Add("ReportHeading", ReportHeading);
                            resObj.Add("ReportHeaderLogo", ReportHeaderLogo);
                            resObj.Add("sessionsummary", reportParse["SessionSummary"]);
                            resObj.Add("calibrationbumptest_data", reportParse["CalibrationBumpTest_Data"]);
                            resObj.Add("DataResponse", RecordData);

                            Clients.Caller.broadcastMessage(resObj);
                        }

                    }
                    catch (Exception ex)
                    {
                        logger.Info("getSessionsOfEvents Exception: " + ex.Message);
                        JObject errRes = JObject.Parse("{\"ErrorCode\":999999}");

                        Clients.Caller.broadcastMessage(errRes);
                    }
                }

            }
            else
            {

                logger.Info("getSessionsOfEvents Exception: null response from API");
                JObject errRes = JObject.Parse("{\"ErrorCode\":999999}");

                // ErrorCode is null when the summary service returned nothing, otherwise it is the
                // service's own code.
                resObj.Add("ErrorCode", svcRes1 == null ? null : svcRes1["ErrorCode"]);
                resObj.Add("ReportType", ReportType);
                resObj.Add("StartTime", report["StartTime"]);
                resObj.Add("EndTime", report["StopTime"]);
                resObj.Add("SerialNumber", report["SerialNumber"]);
                resObj.Add("userId", report["userId"]);
                resObj.Add("ReportHeading", ReportHeading);
                resObj.Add("ReportHeaderLogo", ReportHeaderLogo);
                resObj.Add("sessionsummary", report["SessionSummary"]);
                resObj.Add("calibrationbumptest_data", report["CalibrationBumpTest_Data"]);
                resObj.Add("DataResponse", RecordData);
                Clients.Caller.broadcastMessage(resObj);
            }
        }
        #endregion
        /// <summary>
        /// Parses a long and returns 0 instead of throwing: null gives 0 through Convert's null
        /// handling, while "abc" or a value beyond the long range gives 0 through the catch.
        /// </summary>
        private long ConvertToLongSafe(string val)
        {
            try
            {
                return Convert.ToInt64(Convert.ToString(val));
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Passes the client's data, reportType and fileType strings to the CSV generator and
        /// returns its string result unchanged. Unlike Send, it reads these keys in lower case.
        /// </summary>
        private void GenerateCustomReport(JObject report)
        {
            try
            {
                CustomReportApi customReportApi = new CustomReportApi();
                string responseObj = customReportApi.GenerateCsv(Convert.ToString(report["data"]), Convert.ToString(report["reportType"]), Convert.ToString(report["fileType"]));

                JObject byteRes = new JObject();
                // Success uses a numeric 0 while the error path uses the string "1", so clients
                // compare the two in different ways.
                byteRes.Add("ErrorCode", 0);
                byteRes.Add("ReportType", report["reportType"]);
                byteRes.Add("DataResponse", responseObj);

                Clients.Caller.broadcastMessage(byteRes);
            }
            catch (Exception ex)
            {
                JObject byteResError = new JObject();
                byteResError.Add("ErrorCode", "1");
                byteResError.Add("ReportType", report["reportType"]);
                byteResError.Add("DataResponse", "Internal Server Error");
                Clients.Caller.broadcastMessage(byteResError);
            }
        }

        /// <summary>
        /// Requests the latest-test report for a time range and test type, and wraps the service
        /// response in a JSON envelope echoing the range.
        /// </summary>
        private void GenerateLatestTestReport(JObject report)
        {
            string token = Convert.ToString(report["token"]);
            string ReportType = Convert.ToString(report["ReportType"]);
            string TestType = Convert.ToString(report["TestType"]);
            // Bad or missing times become 0 rather than failing the request.
            long StartTime = ConvertToLongSafe(report["StartTime"]?.ToString());
            long EndTime = ConvertToLongSafe(report["StopTime"]?.ToString());
            // Converted outside the try block: a missing value gives 0, but non-numeric text
            // throws out of this method without an error message to the client.
            int TestInterval = Convert.ToInt32(report["TestInterval"]);
            string ProductType = Convert.ToString(report["ProductType"]);
            try
            {
                var obj = new LastestTestReportRequest
                {
                    StartDate = StartTime,
                    EndDate = EndTime,
                    ReportType = ReportType,
                    TestType = TestType,
                    TestInterval = TestInterval,
                    DeviceType = ProductType
                };

                GetReport getReportApi = new GetReport();
                var lastestTestReportResponse = getReportApi.GetLastestTest(obj, token);
                // Projects the response into the shape the client reads; a null
                // ReportDisplaySetting throws NullReferenceException here, which the catch turns
                // into the generic error reply.
                var responseObj = new
                {
                    lastestTestReportResponse.ErrorCode,
                    lastestTestReportResponse.ReportData,
                    request = lastestTestReportResponse.ReportRequest,
                    reportType = lastestTestReportResponse.ReportType,
                    reportDisplaySetting = new
                    {
                        reportTitle = lastestTestReportResponse.ReportDisplaySetting.ReportTitle,
                        reportHeading = lastestTestReportResponse.ReportDisplaySetting.ReportHeading,
                        reportHeaderLogo = lastestTestReportResponse.ReportDisplaySetting.ReportHeaderLogo == null ? null : lastestTestReportResponse.ReportDisplaySetting.ReportHeaderLogo
                    }
                };

                JObject byteRes = new JObject();
                byteRes.Add("ErrorCode", 0);
                byteRes.Add("ReportType", ReportType);
                byteRes.Add("StartTime", StartTime.ToString());
                byteRes.Add("EndTime", EndTime.ToString());
                // Serializing and reparsing turns the anonymous object into a JObject, so
                // DataResponse nests as a JSON object rather than a string.
                byteRes.Add("DataResponse", JObject.Parse(JsonConvert.SerializeObject(responseObj)));

                Clients.Caller.broadcastMessage(byteRes);
            }
            catch (Exception ecp)
            {
                // The error reply keeps the same envelope fields as success, so the client can
                // still match it to its request by type and time range.
                JObject byteResError = new JObject();
                byteResError.Add("ErrorCode", "1");
                byteResError.Add("ReportType", ReportType);
                byteResError.Add("StartTime", StartTime.ToString());
                byteResError.Add("EndTime", EndTime.ToString());
                byteResError.Add("DataResponse", "Internal Server Error");
                Clients.Caller.broadcastMessage(byteResError);
            }
        }
    }
}
