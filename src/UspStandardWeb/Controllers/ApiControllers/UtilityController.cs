/*
 * Serves the browser's Ajax calls for device jobs and tracks long-running jobs in session state.
 * Firmware, datalog-style and date-time sync jobs are kept as comma-separated lists of
 * pipe-separated entries under FirmwareDownload, DatalogDownload and datetimesync. The Check
 * actions look up each entry's message GUID through
 * GetRequestProcessedResultApi.CheckFirmwareUpdate, report the results and write back the entries
 * still pending. Other actions forward one request to an API class or to ApiPost.SendMessage and
 * return the reply as a JObject. Many actions first require an Ajax request whose X-Csrf-Token
 * header equals Session["SessionHeaderAjax"], and many catch blocks return ErrorCode 999999.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.device.operations;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;
using com.honeywell.usp.message.operations.systemsettings;
using log4net;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.SessionState;
using UspStandardWeb.BusinessLayers.DeviceHandler;
using UspStandardWeb.BusinessLayers.Utility;
using UspStandardWeb.Helpers;
using UspStandardWeb.Models;
using UspStandardWeb.UIModels.CommonUIModel;
using UspStandardWeb.Utilities;
using WebApplication.Utilities;
using WebRole1.BusinessLayers.DeviceHandler;
using System.IO.Compression;

namespace UspStandardWeb.Controllers.ApiControllers
{
    /// <summary>
    /// Session state is declared read-only for every action in this controller, so ASP.NET does not
    /// take the exclusive per-session lock for these requests, and the polling actions of one
    /// browser session can run side by side.
    /// </summary>
    [System.Web.Mvc.SessionState(SessionStateBehavior.ReadOnly)]
    public class UtilityController : Controller
    {
        /// <summary>
        /// log4net logger named after this class. Only checkAppServiceReady writes to it; the other
        /// logging calls go through ApplicationLogger.Instance.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Monitor object taken by CheckDeviceDatalogDownload around its read and rewrite of
        /// Session["DatalogDownload"], and by DownloadDataUSB around its check and replacement of
        /// cTokenSource.
        /// </summary>
        private object _lock = new object();
        public string _lastError;
        /// <summary>
        /// Holds the CancellationTokenSource that DownloadDataUSB creates and stores in
        /// Session["DownloadData"]. It is typed as object and compared by reference against that
        /// session value.
        /// </summary>
        private object cTokenSource;

        /// <summary>
        /// Polls each queued firmware download in Session["FirmwareDownload"]. Each entry's message
        /// GUID is looked up through the shared result API, and each result is returned under
        /// FirmwareDownload with the entry's device fields added. The session key is then rewritten
        /// with only the entries that have not finished successfully, or set to null when none
        /// remain.
        /// </summary>
        public JObject CheckFirmwareUpdate()
        {
            try
            {
                JObject firmwareUpdatesJson = new JObject();
                JArray DeviceInfoJson = new JArray();
                string SessionFirmwareKey = "";
                var apiKeyHeaderValue = Request.Headers.GetValues("X-Csrf-Token");
                if (Request.IsAjaxRequest() && Session["FirmwareDownload"] != null)
                {

                    // Entries are separated by commas and their fields by pipes: 0 device name, 1
                    // serial number, 2 message GUID, 3 product ID, 4 file path, 5 model name, and
                    // optionally 7 parent. Field 6 is not read here. An entry with fewer than six
                    // fields throws on indexing and ends in the catch below.
                    string[] array = Convert.ToString(Session["FirmwareDownload"]).Split(',');
                    for (int i = 0; i < array.Length; i++)
                    {
                        // Skips the empty strings that a trailing comma leaves. The rewrite below
                        // can end the stored list with a comma when the last entry was dropped:
                        // for example, "A,B" with B finished is stored as "A,".
                        if (array[i] != "")
                        {
                            string[] DeviceInfo = array[i].Split('|');
                            GetRequestProcessedResultApi objGetRequestProcessedResultApi = new GetRequestProcessedResultApi();
                            // Field 2 is the message GUID the job was registered under. The result
                            // API is asked afresh for every entry on every poll.
                            JObject firmwareUpdateObj = objGetRequestProcessedResultApi.CheckFirmwareUpdate(DeviceInfo[2]);
                            if (firmwareUpdateObj != null)
                            {
                                // Serializing and reparsing yields a new JObject, so the device
                                // fields added below go onto a separate object and
                                // firmwareUpdateObj keeps only the API's own fields for the checks
                                // that follow.
                                JObject DeviceInfoJsonObject = JObject.Parse(JsonConvert.SerializeObject(firmwareUpdateObj));
                                DeviceInfoJsonObject.Add("DeviceName", DeviceInfo[0]);
                                DeviceInfoJsonObject.Add("SerialNumber", DeviceInfo[1]);
                                DeviceInfoJsonObject.Add("ProductId", DeviceInfo[3]);
                                DeviceInfoJsonObject.Add("MessageGuid", DeviceInfo[2]);
                                DeviceInfoJsonObject.Add("FilePath", DeviceInfo[4]);
                                DeviceInfoJsonObject.Add("ModelName", DeviceInfo[5]);
                                // The parent field sits at index 7, so it is added only for
                                // entries with at least eight fields.
                                if (DeviceInfo.Length >= 8)
                                {
                                    DeviceInfoJsonObject.Add("Parent", DeviceInfo[7]);
                                }
                                DeviceInfoJsonObject.Add("Source", "firmware");
                                DeviceInfoJson.Add(DeviceInfoJsonObject);
                                // An entry stays queued unless its result reports Finished true
                                // together with ErrorCode 0, so running jobs and failed jobs both
                                // remain. For example, Finished true with ErrorCode 5 keeps the
                                // entry, and it is reported again on the next poll.
                                if (!(Convert.ToBoolean(firmwareUpdateObj["Finished"]) && Convert.ToInt32(firmwareUpdateObj["ErrorCode"]) == 0))
                                {
                                    // A comma follows each kept entry except the last array
                                    // element, so kept entries are rejoined in their original
                                    // order. For example, A,B,C with B finished becomes "A,C".
                                    if (i != (array.Length - 1))
                                    {
                                        SessionFirmwareKey += array[i] + ",";
                                    }
                                    else
                                    {
                                        SessionFirmwareKey = SessionFirmwareKey + array[i];
                                    }
                                }
                            }
                            else
                            {
                                // When the lookup returns null, the entry is reported with only
                                // its stored device fields and stays queued, as an unfinished job
                                // would. Parent is not added on this path.
                                JObject DeviceInfoJsonObject = new JObject();
                                DeviceInfoJsonObject.Add("DeviceName", DeviceInfo[0]);
                                DeviceInfoJsonObject.Add("SerialNumber", DeviceInfo[1]);
                                DeviceInfoJsonObject.Add("ProductId", DeviceInfo[3]);
                                DeviceInfoJsonObject.Add("MessageGuid", DeviceInfo[2]);
                                DeviceInfoJsonObject.Add("FilePath", DeviceInfo[4]);
                                DeviceInfoJsonObject.Add("ModelName", DeviceInfo[5]);
                                DeviceInfoJsonObject.Add("Source", "firmware");
                                DeviceInfoJson.Add(DeviceInfoJsonObject);
                                if (i != (array.Length - 1))
                                {
                                    SessionFirmwareKey += array[i] + ",";
                                }
                                else
                                {
                                    SessionFirmwareKey = SessionFirmwareKey + array[i];
                                }
                            }
                        }
                    }
                    firmwareUpdatesJson.Add("FirmwareDownload", DeviceInfoJson);
                    // An empty rebuild means no entry is still pending, so the key is cleared to
                    // null rather than stored as an empty string.
                    if (SessionFirmwareKey != "")
                    {
                        Session["FirmwareDownload"] = SessionFirmwareKey;
                    }
                    else
                    {
                        Session["FirmwareDownload"] = null;
                    }
                    return firmwareUpdatesJson;
                }
                // Non-Ajax requests, and requests with no firmware queue in session, get null
                // rather than an empty result.
                return null;
            }
            catch (Exception ex)
            {
                // Any failure, including an entry with too few fields, is logged as critical and
                // reported as ErrorCode 999999. The session list is left unchanged because the
                // rewrite above is not reached.
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "CheckFirmwareUpdate", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 146, "CheckFirmwareUpdate Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Polls the datalog-style jobs in Session["DatalogDownload"], or a pending user migration
        /// in Session["userMigration"], which takes priority. Datalog results are grouped by job
        /// type, and each group is returned as an array under its type name, such as
        /// DatalogDownload, DataLogExport or ReportGeneration. The session list is rewritten with
        /// only the entries still running without error. Finished report HTML is moved into the
        /// session ResponseContainer cache instead of being sent to the browser.
        /// </summary>
        public JObject CheckDeviceDatalogDownload()
        {
            try
            {
                // A pending user migration is checked before any datalog work and without the Ajax
                // check. Its result is flagged IsUserMigration. A null result is returned as null,
                // and the key is kept.
                if (Session["userMigration"] != null)
                {
                    GetRequestProcessedResultApi objGetRequestProcessedResultApi = new GetRequestProcessedResultApi();
                    JObject usermigrationObj = new JObject();
                    usermigrationObj = objGetRequestProcessedResultApi.CheckFirmwareUpdate(Session["userMigration"].ToString());
                    if (usermigrationObj != null)
                    {
                        usermigrationObj.Add("IsUserMigration", true);
                        // The migration key is cleared once the job reports Finished or any
                        // nonzero ErrorCode, so later polls fall through to the datalog queue.
                        if (Convert.ToBoolean(usermigrationObj["Finished"]) ||
                            Convert.ToInt16(usermigrationObj["ErrorCode"]) != 0)
                        {
                            Session["userMigration"] = null;
                        }
                    }
                    return usermigrationObj;
                }
                // Results are grouped by job type: the key is the type name and the value is the
                // array of result objects for that type. Each key becomes one property of
                // finalResponse.
                Dictionary<string, JArray> arrLogsObj = new Dictionary<string, JArray>();
                JObject finalResponse = new JObject();
                string SessionColumn = "";
                var apiKeyHeaderValue = Request.Headers.GetValues("X-Csrf-Token");

                if (Request.IsAjaxRequest())
                {
                    // The session list is read, each job is queried, and the list is rewritten
                    // while _lock is held.
                    lock (_lock)
                    {
                        if (Session["DatalogDownload"] != null)
                        {
                            // Full entries carry: 0 device name, 1 serial number, 2 message GUID,
                            // 3 product ID, 4 job type, 5 product type, 6 model name, and, for
                            // ReportGeneration, 7 the Source shown to the browser. An entry with
                            // no pipe is taken as a bare message GUID.
                            string[] array = Convert.ToString(Session["DatalogDownload"]).Split(',');

                            for (int i = 0; i < array.Length; i++)
                            {
                                string logType = "DatalogDownload";

                                if (array[i] != "")
                                {
                                    string[] logInfo = array[i].Split('|');
                                    string messageGuid = logInfo[0];
                                    // For full entries the GUID is field 2; a bare entry uses its
                                    // only field as the GUID.
                                    if (logInfo.Length > 1)
                                    {
                                        messageGuid = logInfo[2];
                                    }
                                    GetRequestProcessedResultApi objGetRequestProcessedResultApi = new GetRequestProcessedResultApi();
                                    //CheckFirmwareUpdate is an common API method used by Datalog and Firmware update methods
                                    JObject logObj = objGetRequestProcessedResultApi.CheckFirmwareUpdate(messageGuid);
                                    // An entry whose lookup returns null is neither reported nor
                                    // written back, so it drops out of the queue.
                                    if (logObj != null)
                                    {
                                        JObject logInfoJsonObject = JObject.Parse(JsonConvert.SerializeObject(logObj));

                                        if (logInfo.Length > 1)
                                        {
                                            string logInfoType = "Datalog";
                                            // The defaults are Source Datalog and group key
                                            // DatalogDownload. The empty catch keeps the defaults,
                                            // or whatever was set before an index failed. For
                                            // example, a ReportGeneration entry with seven fields
                                            // keeps Source ReportGeneration, because reading field
                                            // 7 throws and the HTML caching is skipped.
                                            try
                                            {
                                                logInfoType = logInfo[4].Trim();

                                                if (!string.IsNullOrWhiteSpace(logInfoType))
                                                {
                                                    // These four export types are matched
                                                    // case-insensitively. Each is used as both the group
                                                    // key and the Source, in the spelling stored in the
                                                    // entry.
                                                    if (logInfoType.Equals("CertificateExport", StringComparison.InvariantCultureIgnoreCase) ||
                                                        logInfoType.Equals("EventLogExport", StringComparison.InvariantCultureIgnoreCase) ||
                                                        logInfoType.Equals("TestResultsExport", StringComparison.InvariantCultureIgnoreCase) ||
                                                        logInfoType.Equals("DataLogExport", StringComparison.InvariantCultureIgnoreCase))
                                                    {
                                                        logType = logInfoType;
                                                    }
                                                    else if (logInfoType.Equals("ReportGeneration", StringComparison.InvariantCultureIgnoreCase))
                                                    {
                                                        // A report job is grouped under its stored type
                                                        // name, while its Source is taken from field 7.
                                                        logType = logInfoType;
                                                        logInfoType = logInfo[7];
                                                        // Only a report that finished with ErrorCode 0 has
                                                        // its HtmlContent stored in the session
                                                        // ResponseContainer list under the message GUID,
                                                        // where ClearCache can later remove it by that
                                                        // request ID. The copy returned to the browser then
                                                        // carries a null HtmlContent.
                                                        if (Convert.ToInt16(logObj["ErrorCode"]) == 0 && Convert.ToBoolean(logObj["Finished"]))
                                                        {
                                                            var responseContainer = new ResponseContainer { RequestId = messageGuid, ResponseData = logObj["HtmlContent"].ToString() };
                                                            CacheRespose(responseContainer);
                                                            //remove htmlcontent from response for UI
                                                            logInfoJsonObject["HtmlContent"] = null;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Any other non-blank type is reported with Source
                                                        // Datalog and stays in the DatalogDownload group.
                                                        logInfoType = "Datalog";
                                                    }
                                                }
                                                else
                                                {
                                                    logInfoType = "Datalog";
                                                }
                                            }
                                            catch { }

                                            // These reads sit outside the inner try. An entry with
                                            // fewer than seven fields therefore throws here, and
                                            // the whole poll ends in the outer catch with
                                            // ErrorCode 999999.
                                            logInfoJsonObject.Add("DeviceName", logInfo[0]);
                                            logInfoJsonObject.Add("SerialNumber", logInfo[1]);
                                            logInfoJsonObject.Add("ProductId", logInfo[3]);
                                            logInfoJsonObject.Add("MessageGuid", logInfo[2]);
                                            logInfoJsonObject.Add("ModelName", logInfo[6]);
                                            logInfoJsonObject.Add("Source", logInfoType);
                                            logInfoJsonObject.Add("ProductType", Convert.ToString(logInfo[5]));

                                            // The first result of a type creates its array; later
                                            // results of the same type are appended to it.
                                            if (arrLogsObj.ContainsKey(logType))
                                            {
                                                JArray tempJarrayLogObj;
                                                if (arrLogsObj.TryGetValue(logType, out tempJarrayLogObj))
                                                {
                                                    tempJarrayLogObj.Add(logInfoJsonObject);
                                                }
                                            }
                                            else
                                            {
                                                JArray _tempItem = new JArray();
                                                _tempItem.Add(logInfoJsonObject);
                                                arrLogsObj.Add(logType, _tempItem);
                                            }

                                            // Unlike the firmware queue, an entry is kept only
                                            // while its job reports ErrorCode 0 and Finished
                                            // false; finished and failed jobs both drop out after
                                            // this report. For entries A,B,C where only A is
                                            // running, the stored list becomes "A,", and the loop
                                            // above skips its empty tail.
                                            if (Convert.ToInt16(logObj["ErrorCode"]) == 0 && !(Convert.ToBoolean(logObj["Finished"])))
                                            {
                                                if (i != (array.Length - 1))
                                                {
                                                    SessionColumn += array[i] + ",";
                                                }
                                                else
                                                {
                                                    SessionColumn = SessionColumn + array[i];
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A bare-GUID entry with a result is returned on its
                                            // own, flagged IsUserMigration. The remaining entries
                                            // are not polled, and the session list is not
                                            // rewritten on this call.
                                            logInfoJsonObject.Add("IsUserMigration", true);
                                            return logInfoJsonObject;
                                        }
                                    }
                                }
                            }

                            foreach (KeyValuePair<string, JArray> kvp in arrLogsObj)
                            {
                                finalResponse.Add(kvp.Key, kvp.Value);
                            }
                            // When nothing is pending, the list is stored as an empty string
                            // rather than null. Later polls then still take this branch and return
                            // an empty object.
                            Session["DatalogDownload"] = SessionColumn;
                            return finalResponse;
                        }
                        else
                        {
                            // With no queue, the API is still asked once, for a freshly generated
                            // GUID. Whatever it returns becomes the single element of a
                            // DatalogDownload array; a null answer gives an empty array.
                            JArray GeneralDeviceInfoJson = new JArray();

                            GetRequestProcessedResultApi objGetRequestProcessedResultApi = new GetRequestProcessedResultApi();
                            JObject firmwareUpdateObj = objGetRequestProcessedResultApi.CheckFirmwareUpdate(Guid.NewGuid().ToString());
                            if (firmwareUpdateObj != null)
                            {
                                JObject DeviceInfoJsonObject = JObject.Parse(JsonConvert.SerializeObject(firmwareUpdateObj));
                                GeneralDeviceInfoJson.Add(firmwareUpdateObj);
                            }
                            finalResponse.Add("DatalogDownload", GeneralDeviceInfoJson);
                            return finalResponse;
                        }
                    }
                }
                // Non-Ajax requests without a pending migration get null.
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "CheckDeviceDatalogDownload", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 330, "CheckDeviceDatalogDownload Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Cancels queued datalog or firmware jobs after the token, guid, Ajax and X-Csrf-Token
        /// checks. Each deviceInfo item names a Source and a message GUID. A matching entry in the
        /// corresponding session list is aborted through AbortDownloadRequestApi, and on success it
        /// is removed from that list. Returns the abort response as a JObject, or null when the
        /// checks fail or no branch returns earlier.
        /// </summary>
        public JObject AbortDownloadRequest(string cancelDownloadTokenJson)
        {
            try
            {
                // The input holds a token property whose value is itself a JSON string with Token
                // and guid, plus a deviceInfo array whose items carry Source and guid.
                JObject cancelDownloadTokenObj = JObject.Parse(cancelDownloadTokenJson);
                JObject tokenDetails = JObject.Parse(Convert.ToString(cancelDownloadTokenObj["token"]));
                string token = Convert.ToString(tokenDetails["Token"]);
                string guid = Convert.ToString(tokenDetails["guid"]);
                string tokenSecured = (string)Session[guid];

                string currentToken = System.Web.HttpContext.Current.Session.SessionID;
                var apiKeyHeaderValue = Request.Headers.GetValues("X-Csrf-Token");
                var AjaxHeaderValue = apiKeyHeaderValue.FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);


                // Passes only when Token equals the current session ID, guid equals the value
                // stored under the session key of the same name, the request is Ajax, and the
                // X-Csrf-Token header equals Session["SessionHeaderAjax"]. A missing header makes
                // GetValues return null and FirstOrDefault throw, which the catch reports as
                // ErrorCode 999999.
                if (token == currentToken && guid == tokenSecured && Request.IsAjaxRequest() && SessionHeader == AjaxHeaderValue)
                {
                    // Items are handled in order. The method returns as soon as a Datalog abort
                    // succeeds or a Firmware abort returns any response, so later items in the
                    // same call are not processed in those cases.
                    for (int i = 0; i < cancelDownloadTokenObj["deviceInfo"].Count(); i++)
                    {
                        string source = Convert.ToString(cancelDownloadTokenObj["deviceInfo"][i]["Source"]);
                        string messageGuid = Convert.ToString(cancelDownloadTokenObj["deviceInfo"][i]["guid"]);
                        // Source is compared case-sensitively, so only the exact strings Datalog
                        // and Firmware select a branch; items with any other Source are skipped.
                        if (source.Equals("Datalog"))
                        {
                            if (Session["DatalogDownload"] != null)
                            {
                                List<string> deviceInfoList = new List<string>();
                                string[] array = Convert.ToString(Session["DatalogDownload"]).Split(',');
                                deviceInfoList = array.ToList();

                                for (int j = 0; j < array.Length; j++)
                                {
                                    // The job GUID is field 2 of each pipe-separated entry; an
                                    // entry with fewer than three fields throws here.
                                    if (array[j].Split('|')[2].Equals(messageGuid))
                                    {
                                        AbortDownloadRequestApi objAbortDownloadRequestApi = new AbortDownloadRequestApi();
                                        var abortDownloadResponseObj = objAbortDownloadRequestApi.AbortDownloadRequest(messageGuid, source);
                                        if (abortDownloadResponseObj != null)
                                        {
                                            JObject abortDownloadResponseJsonObj = JObject.Parse(JsonConvert.SerializeObject(abortDownloadResponseObj));
                                            //If error code is 0, remove it from session list
                                            if (abortDownloadResponseObj.ErrorCode == 0 || abortDownloadResponseObj.ErrorCode == 200)
                                            {
                                                // deviceInfoList is a separate list built from
                                                // array, so removing at j drops exactly the matched
                                                // entry before the rest are joined back with commas.
                                                // Both ErrorCode 0 and 200 count as success here.
                                                deviceInfoList.RemoveAt(j);

                                                string newSessionColumn = string.Join(",", deviceInfoList);
                                                Session["DatalogDownload"] = newSessionColumn;
                                                return abortDownloadResponseJsonObj;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        else if (source.Equals("Firmware"))
                        {
                            string SessionFirmwareKey = "";

                            if (Session["FirmwareDownload"] != null)
                            {
                                string[] array = Convert.ToString(Session["FirmwareDownload"]).Split(',');
                                for (int k = 0; k < array.Length; k++)
                                {
                                    string messageGuidFirmware = array[k].Split('|')[2];
                                    if (messageGuidFirmware.Equals(messageGuid))
                                    {
                                        AbortDownloadRequestApi objAbortDownloadRequestApi = new AbortDownloadRequestApi();
                                        // Firmware aborts are sent with an empty source string
                                        // rather than the item's Source.
                                        var abortDownloadResponseObj = objAbortDownloadRequestApi.AbortDownloadRequest(messageGuid, "");
                                        if (abortDownloadResponseObj != null)
                                        {
                                            JObject abortDownloadResponseJsonObj = JObject.Parse(JsonConvert.SerializeObject(abortDownloadResponseObj));
                                            // On ErrorCode 0, the matched entry at index k is left
                                            // out and the others are rejoined; when it was the
                                            // only entry, the key becomes null. The response is
                                            // returned whatever its ErrorCode, and with a nonzero
                                            // code the session list is not rewritten.
                                            if (abortDownloadResponseObj.ErrorCode == 0)
                                            {
                                                SessionFirmwareKey = string.Join(",", array.Where((entry, index) => index != k));
                                                Session["FirmwareDownload"] = SessionFirmwareKey != "" ? SessionFirmwareKey : null;
                                            }
                                            return abortDownloadResponseJsonObj;
                                        }
                                    }
                                }
                                if (SessionFirmwareKey != "")
                                {
                                    Session["FirmwareDownload"] = SessionFirmwareKey;
                                }
                                else
                                {
                                    Session["FirmwareDownload"] = null;
                                }
                            }
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "AbortDownloadRequest", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 462, "AbortDownloadRequest Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Returns the non-registered device list from GetNonRegisterInfo once the same token,
        /// guid, Ajax and X-Csrf-Token checks as AbortDownloadRequest pass. Otherwise it returns
        /// null, or ErrorCode 999999 when parsing or a check throws.
        /// </summary>
        public JObject CheckNonregistereddevices(string GetNonregisteredDevicestoken)
        {
            try
            {
                JObject responseTokenJson = JObject.Parse(GetNonregisteredDevicestoken);
                JObject tokenObj = JObject.Parse(Convert.ToString(responseTokenJson["token"]));
                string token = Convert.ToString(tokenObj["Token"]);
                string guid = Convert.ToString(tokenObj["guid"]);
                string tokenSecured = (string)Session[guid];
                string currentToken = System.Web.HttpContext.Current.Session.SessionID;
                var apiKeyHeaderValue = Request.Headers.GetValues("X-Csrf-Token");
                var AjaxHeaderValue = apiKeyHeaderValue.FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                if (token == currentToken && guid == tokenSecured && Request.IsAjaxRequest() && SessionHeader == AjaxHeaderValue)
                {
                    GetNonRegisterInfo objGetNonRegisterInfo = new GetNonRegisterInfo();
                    return objGetNonRegisterInfo.GetNonRegisterDevice();
                }
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "CheckNonregistereddevices", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 504, "CheckNonregistereddevices Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Registers devices by handing the whole parsed request to RegisterDeviceInfo after the
        /// token, guid, Ajax and X-Csrf-Token checks. On success the guid is rotated, and the
        /// response carries the new guid back in a Token object together with the unchanged session
        /// token. A null registration result gives ErrorCode 999999; failed checks and exceptions
        /// give null.
        /// </summary>
        public JObject CheckRegisterDevices(string RegisterDevicestoken)
        {
            try
            {
                JObject responseObj = JObject.Parse(RegisterDevicestoken);
                JObject tokenObj = JObject.Parse(Convert.ToString(responseObj["token"]));
                string token = Convert.ToString(tokenObj["Token"]);
                string guid = Convert.ToString(tokenObj["guid"]);
                string tokenSecured = (string)Session[guid];
                string currentToken = System.Web.HttpContext.Current.Session.SessionID;
                var apiKeyHeaderValue = Request.Headers.GetValues("X-Csrf-Token");
                var AjaxHeaderValue = apiKeyHeaderValue.FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                if (token == currentToken && guid == tokenSecured && Request.IsAjaxRequest() && SessionHeader == AjaxHeaderValue)
                {
                    RegisterDeviceInfo objRegisterDeviceInfo = new RegisterDeviceInfo();
                    JObject registerInfo = objRegisterDeviceInfo.RegisterDevice(responseObj);
                    if (registerInfo != null)
                    {
                        JObject finaljosn = JObject.Parse(JsonConvert.SerializeObject(registerInfo));
                        // The old guid key is removed and a new GUID is stored under itself. The
                        // guid just used therefore fails the guid check on any later call, and the
                        // next guarded call must send the new one.
                        Session.Remove(guid);
                        JObject tokenUpdatedDetails = new JObject();
                        string guidNew = Convert.ToString(Guid.NewGuid());
                        tokenUpdatedDetails.Add("Token", token);
                        tokenUpdatedDetails.Add("guid", guidNew);
                        Session[guidNew] = guidNew;
                        finaljosn.Add("Token", tokenUpdatedDetails);
                        return finaljosn;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "CheckRegisterDevices", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 560, "CheckRegisterDevices Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }

        /// <summary>
        /// Clears queues on request: a value of 0 for datadownload or firmwareupdate sets the
        /// matching session key to null, and any other integer leaves it. A value that is not an
        /// integer makes int.Parse throw out of the action; otherwise "success" is returned.
        /// </summary>
        public string DeleteQueue(string updatestatus)
        {
            JObject jsonresponse = JObject.Parse(updatestatus);
            int datalog = int.Parse(Convert.ToString(jsonresponse["datadownload"]));
            int firmwar = int.Parse(Convert.ToString(jsonresponse["firmwareupdate"]));
            if (datalog == 0)
            {
                Session["DatalogDownload"] = null;
            }
            if (firmwar == 0)
            {
                Session["FirmwareDownload"] = null;
            }
            return "success";
        }

        /// <summary>
        /// Saves uploaded files to a folder under the machine-wide common application data folder.
        /// Returns the saved path under FilePath with ErrorCode 0, or ErrorCode 500 when saving
        /// fails. The X-Csrf-Token header must match Session["SessionHeaderAjax"] and at least one
        /// file must be present; otherwise an empty object is returned.
        /// </summary>
        public JObject UploadFileToFog()
        {
            try
            {
                JObject pages = new JObject();
                string AjaxHeaderValue = Request.Headers["X-Csrf-Token"];
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                if (Request.Files.Count > 0 && SessionHeader == AjaxHeaderValue)
                {
                    try
                    {
                        var files = Request.Files;
                        // All files of one upload go to a single folder: the firmware folder by
                        // default, or the configuration folder when the first file's name contains
                        // .ezcfg. CreateDirectory creates the whole path and does nothing when it
                        // already exists.
                        string Path = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Honeywell\\SafetySuite\\DeviceConfigurator\\Firmware";
                        if (files.Count > 0 && files[0].FileName.Contains(".ezcfg"))
                        {
                            Path = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Honeywell\\SafetySuite\\DeviceConfigurator\\EzConfig";
                        }

                        Directory.CreateDirectory(Path);
                        for (int i = 0; i < files.Count; i++)
                        {
                            var file = files[i];
                            // Missing or empty uploads are skipped without error.
                            if (file != null && file.ContentLength > 0)
                            {
                                // GetFileName keeps only the last segment of the client-supplied
                                // name, so a name sent with client directories is saved directly
                                // in the target folder.
                                var extension = System.IO.Path.GetFileName(file.FileName);
                                var filePath = System.IO.Path.Combine(Path, extension);
                                pages.Add("FilePath", filePath);
                                var inputStream = file.InputStream;
                                // File.Create replaces any existing file of the same name in that
                                // folder.
                                using (FileStream fs = System.IO.File.Create(filePath))
                                {
                                    inputStream.CopyTo(fs);
                                    inputStream.Close();
                                    fs.Close();
                                }
                            }
                        }
                        pages.Add("ErrorCode", 0);
                    }
                    catch (Exception)
                    {
                        pages.Add("ErrorCode", 500);
                    }

                }
                return pages;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "UploadFileToFog", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 627, "UploadFileToFog Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Sends a date-time sync command for one device and queues the job for
        /// Checkprocesssyncdatetime. The response's syncdatetimeToken becomes the message GUID of a
        /// new entry appended to Session["datetimesync"], and the value sent is also stored alone
        /// in Session["Syncdatetime"]. Requires an Ajax request whose X-Csrf-Token header matches
        /// the session header; otherwise it returns null.
        /// </summary>
        public JObject SyncDateTime(string syncDateTimeJson)
        {
            try
            {
                JObject syncDateTimeObj = JObject.Parse(syncDateTimeJson);

                var apiKeyHeaderValue = Request.Headers.GetValues("X-Csrf-Token");
                var AjaxHeaderValue = apiKeyHeaderValue.FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                if (Request.IsAjaxRequest() && SessionHeader == AjaxHeaderValue)
                {
                    string serialNumber = Convert.ToString(syncDateTimeObj["SerialNumber"]);
                    long productId = Convert.ToInt64(syncDateTimeObj["ProductId"]);
                    string productName = Convert.ToString(syncDateTimeObj["ProductName"]);
                    int productType = Convert.ToInt32(syncDateTimeObj["ProductType"]);
                    string modelName = Convert.ToString(syncDateTimeObj["ModelName"]);
                    string action = Convert.ToString(syncDateTimeObj["Action"]);
                    string timeZone = Convert.ToString(syncDateTimeObj["timezone"]);
                    long syncDateTime = 0;
                    // When Action is exactly "manual" (case-sensitive), the client's datetime
                    // value is sent unchanged. Otherwise the server's UTC clock is used: as .NET
                    // ticks (100-nanosecond units counted from year 1) for NETSILVER devices, and
                    // as whole Unix-epoch seconds for all others. For example, 90.7 seconds past
                    // the epoch is sent as 90.
                    if (action.Equals("manual"))
                    {
                        syncDateTime = Convert.ToInt64(syncDateTimeObj["datetime"]);
                    }
                    else
                    {
                        if (productType == (int)CommonProductType.NETSILVER)
                        {
                            syncDateTime = DateTime.UtcNow.Ticks;
                        }
                        else
                        {
                            syncDateTime = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                        }
                    }
                    // Only the latest value is kept here. Checkprocesssyncdatetime copies it into
                    // every entry it reports, whichever sync that entry belongs to.
                    Session["Syncdatetime"] = syncDateTime;

                    SendCommandToDeviceApi objSendCommandToDeviceApi = new SendCommandToDeviceApi();
                    JObject SyncDateTimeresponseObj = objSendCommandToDeviceApi.SyncDateTime(serialNumber, productId, productName, productType,
                        modelName, syncDateTime, timeZone);
                    if (SyncDateTimeresponseObj != null)
                    {
                        JObject finaljosn = JObject.Parse(JsonConvert.SerializeObject(SyncDateTimeresponseObj));
                        string messageGuid = Convert.ToString(SyncDateTimeresponseObj["syncdatetimeToken"]);
                        // Entry fields: 0 product name, 1 serial number, 2 message GUID, 3 product
                        // ID, 4 product type, 5 the literal Datetimesync, 6 the time value, 7
                        // action, 8 model name, 9 time zone.
                        string syncInfoSession = productName + "|" + serialNumber + "|" + messageGuid + "|" + productId + "|" + productType + "|Datetimesync|" + syncDateTime + "|" + action + "|" + modelName + "|" + timeZone;
                        // New entries are appended after a comma, so several syncs can be pending
                        // together.
                        if (Session["datetimesync"] != null)
                        {
                            Session["datetimesync"] = Session["datetimesync"] + "," + syncInfoSession;
                        }
                        else
                        {
                            Session["datetimesync"] = syncInfoSession;
                        }
                        return finaljosn;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "SyncDateTime", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 698, "SyncDateTime Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }



        /// <summary>
        /// Sends an out-of-box command with the device fields, language, time zone and a time
        /// value. The time value follows the same manual, ticks or Unix-seconds rule as
        /// SyncDateTime. Unlike SyncDateTime, nothing is queued in session and Syncdatetime is left
        /// as it was.
        /// </summary>
        public JObject OutofBox(string outOfBoxJson)
        {
            try
            {
                JObject outBoxObj = JObject.Parse(outOfBoxJson);

                var apiKeyHeaderValue = Request.Headers.GetValues("X-Csrf-Token");
                var AjaxHeaderValue = apiKeyHeaderValue.FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                if (Request.IsAjaxRequest() && SessionHeader == AjaxHeaderValue)
                {
                    string serialNumber = Convert.ToString(outBoxObj["SerialNumber"]);
                    long productId = Convert.ToInt64(outBoxObj["ProductId"]);
                    string productName = Convert.ToString(outBoxObj["ProductName"]);
                    int productType = Convert.ToInt32(outBoxObj["ProductType"]);
                    string modelName = Convert.ToString(outBoxObj["ModelName"]);
                    string action = Convert.ToString(outBoxObj["Action"]);
                    string timeZone = Convert.ToString(outBoxObj["timezone"]);
                    int language = Convert.ToInt32(outBoxObj["language"]);
                    long dateTime = 0;
                    if (action.Equals("manual"))
                    {
                        dateTime = Convert.ToInt64(outBoxObj["datetime"]);
                    }
                    else
                    {
                        if (productType == (int)CommonProductType.NETSILVER)
                        {
                            dateTime = DateTime.UtcNow.Ticks;
                        }
                        else
                        {
                            dateTime = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                        }
                    }

                    SendCommandToDeviceApi objSendCommandToDeviceApi = new SendCommandToDeviceApi();
                    JObject oobresponseObj = objSendCommandToDeviceApi.OutOFBox(serialNumber, productId, productName, productType, language,
                        modelName, dateTime, timeZone);
                    if (oobresponseObj != null)
                    {
                        JObject finaljosn = JObject.Parse(JsonConvert.SerializeObject(oobresponseObj));
                        return finaljosn;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "OutofBox", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 760, "OutOfBox Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Forwards a PCB serial number update to SendCommandToDeviceApi once the request's Token
        /// is non-blank and accepted by Helper.IsValidRequest; otherwise it returns a
        /// GenericResponse with INVALID_SESSION. A null API answer, or any exception, gives
        /// ErrorCode 999999, and the exception is not logged.
        /// </summary>
        [System.Web.Mvc.HttpPost]
        public JObject UpdatePCBSerialNumber(UpdatePCBSerialNumberRequest updatePCBSerialNumberRequest)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(updatePCBSerialNumberRequest.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new GenericResponse<ErrorCodeTable>(ErrorCodeTable.INVALID_SESSION)));
                }
                if (!Helper.IsValidRequest(updatePCBSerialNumberRequest.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new GenericResponse<ErrorCodeTable>(ErrorCodeTable.INVALID_SESSION)));
                }
                else
                {
                    SendCommandToDeviceApi objSendCommandToDeviceApi = new SendCommandToDeviceApi();
                    JObject updatePCBSerialNumberResponseObject = objSendCommandToDeviceApi.UpdatePCBSerialNumber(updatePCBSerialNumberRequest);

                    if (updatePCBSerialNumberResponseObject != null)
                    {
                        return updatePCBSerialNumberResponseObject;
                    }
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception)
            {
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Same flow as UpdatePCBSerialNumber. A blank or rejected Token yields INVALID_SESSION;
        /// otherwise the exit shipping mode request goes to SendCommandToDeviceApi, and a null
        /// answer or an exception yields ErrorCode 999999.
        /// </summary>
        [System.Web.Mvc.HttpPost]
        public JObject ExitShippingMode(ExitShippingModeRequest exitShippingModeRequest)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(exitShippingModeRequest.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new GenericResponse<ErrorCodeTable>(ErrorCodeTable.INVALID_SESSION)));
                }
                if (!Helper.IsValidRequest(exitShippingModeRequest.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new GenericResponse<ErrorCodeTable>(ErrorCodeTable.INVALID_SESSION)));
                }
                else
                {
                    SendCommandToDeviceApi objSendCommandToDeviceApi = new SendCommandToDeviceApi();
                    JObject exitShippingModeResponseObject = objSendCommandToDeviceApi.ExitShippingMode(exitShippingModeRequest);

                    if (exitShippingModeResponseObject != null)
                    {
                        return exitShippingModeResponseObject;
                    }
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception)
            {
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Reads bump-cal sensor details behind the same token check. The typed
        /// BumpCalSensorDetailsResponse is converted with JObject.FromObject instead of the
        /// serialize-and-parse round trip used elsewhere in this class.
        /// </summary>
        [System.Web.Mvc.HttpPost]
        public JObject GetBumpCalDetails(GetBumpCalDetailsRequest getBumpCalDetailsRequest)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(getBumpCalDetailsRequest.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new GenericResponse<ErrorCodeTable>(ErrorCodeTable.INVALID_SESSION)));
                }
                if (!Helper.IsValidRequest(getBumpCalDetailsRequest.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new GenericResponse<ErrorCodeTable>(ErrorCodeTable.INVALID_SESSION)));
                }
                else
                {
                    SendCommandToDeviceApi objSendCommandToDeviceApi = new SendCommandToDeviceApi();
                    BumpCalSensorDetailsResponse getBumpCalDetailsResponseObject = objSendCommandToDeviceApi.GetSensorDetails(getBumpCalDetailsRequest);

                    if (getBumpCalDetailsResponseObject != null)
                    {
                        return JObject.FromObject(getBumpCalDetailsResponseObject);
                    }
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception)
            {
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Same token check and error mapping as UpdatePCBSerialNumber, applied to bump-cal detail
        /// updates.
        /// </summary>
        [System.Web.Mvc.HttpPost]
        public JObject UpdateBumpCalDetails(UpdateBumpCalDetailsRequest updateBumpCalDetailsRequest)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(updateBumpCalDetailsRequest.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new GenericResponse<ErrorCodeTable>(ErrorCodeTable.INVALID_SESSION)));
                }
                if (!Helper.IsValidRequest(updateBumpCalDetailsRequest.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new GenericResponse<ErrorCodeTable>(ErrorCodeTable.INVALID_SESSION)));
                }
                else
                {
                    SendCommandToDeviceApi objSendCommandToDeviceApi = new SendCommandToDeviceApi();
                    JObject updateBumpCalDetailsResponseObject = objSendCommandToDeviceApi.UpdateBumpCalDetails(updateBumpCalDetailsRequest);

                    if (updateBumpCalDetailsResponseObject != null)
                    {
                        return updateBumpCalDetailsResponseObject;
                    }
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception)
            {
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }



        /// <summary>
        /// Polls each queued date-time sync in Session["datetimesync"]. Each entry's message GUID
        /// is looked up, and the result is returned under SyncDatetime with the stored fields
        /// added. The list is rewritten with the entries not yet finished with ErrorCode 0, or
        /// cleared to null when none remain. Requires an Ajax request and a matching X-Csrf-Token
        /// header; otherwise, or with no queue, returns null.
        /// </summary>
        public JObject Checkprocesssyncdatetime()
        {
            try
            {
                JObject SyncDateInfoJsonObj = new JObject();
                JArray SyncDatetimeJson = new JArray();
                string SessionSyncKey = "";

                var apiKeyHeaderValue = Request.Headers.GetValues("X-Csrf-Token");
                var AjaxHeaderValue = apiKeyHeaderValue.FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                if (Request.IsAjaxRequest() && SessionHeader == AjaxHeaderValue)
                {
                    if (Session["datetimesync"] != null)
                    {
                        // RemoveEmptyEntries drops the empty piece a trailing comma leaves, so the
                        // loop needs no blank-entry check.
                        string[] array = Convert.ToString(Session["datetimesync"]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // SyncDateTime writes Session["Syncdatetime"] each time it queues an
                        // entry. If the key were missing, ToString would throw and the catch would
                        // report ErrorCode 999999.
                        string Syncdatetimedata = Session["Syncdatetime"].ToString();
                        for (int i = 0; i < array.Length; i++)
                        {
                            // Fields follow the layout written by SyncDateTime, so the
                            // found-result branch needs at least nine fields. The time zone at
                            // index 9 is not reported.
                            string[] DeviceInfo = array[i].Split('|');
                            GetRequestProcessedResultApi objGetRequestProcessedResultApi = new GetRequestProcessedResultApi();
                            JObject firmwareUpdateObj = objGetRequestProcessedResultApi.CheckFirmwareUpdate(DeviceInfo[2]);
                            if (firmwareUpdateObj != null)
                            {
                                JObject DeviceInfoJsonObject = JObject.Parse(JsonConvert.SerializeObject(firmwareUpdateObj));
                                DeviceInfoJsonObject.Add("DeviceName", DeviceInfo[0]);
                                DeviceInfoJsonObject.Add("SerialNumber", DeviceInfo[1]);
                                DeviceInfoJsonObject.Add("MessageGuid", DeviceInfo[2]);
                                DeviceInfoJsonObject.Add("ProductId", DeviceInfo[3]);
                                DeviceInfoJsonObject.Add("ProductType", DeviceInfo[4]);
                                DeviceInfoJsonObject.Add("Source", DeviceInfo[5]);
                                DeviceInfoJsonObject.Add("datetime", DeviceInfo[6]);
                                DeviceInfoJsonObject.Add("action", DeviceInfo[7]);
                                DeviceInfoJsonObject.Add("ModelName", DeviceInfo[8]);
                                DeviceInfoJsonObject.Add("Syncdatetimedata", Syncdatetimedata);
                                SyncDatetimeJson.Add(DeviceInfoJsonObject);
                                // Same retention rule as the firmware queue: only a result with
                                // Finished true and ErrorCode 0 removes its entry.
                                if (!(Convert.ToBoolean(firmwareUpdateObj["Finished"]) && Convert.ToInt32(firmwareUpdateObj["ErrorCode"]) == 0))
                                {
                                    if (i != (array.Length - 1))
                                    {
                                        SessionSyncKey += array[i] + ",";
                                    }
                                    else
                                    {
                                        SessionSyncKey = SessionSyncKey + array[i];
                                    }
                                }
                            }
                            else {
                                // With no result, the entry stays queued and is reported with only
                                // part of its stored fields, with Source fixed to Datetimesync.
                                JObject DeviceInfoJsonObject = new JObject();
                                DeviceInfoJsonObject.Add("DeviceName", DeviceInfo[0]);
                                DeviceInfoJsonObject.Add("SerialNumber", DeviceInfo[1]);
                                DeviceInfoJsonObject.Add("ProductId", DeviceInfo[3]);
                                DeviceInfoJsonObject.Add("MessageGuid", DeviceInfo[2]);
                                DeviceInfoJsonObject.Add("datetime", DeviceInfo[5]);
                                DeviceInfoJsonObject.Add("action", DeviceInfo[6]);
                                DeviceInfoJsonObject.Add("Source", "Datetimesync");
                                SyncDatetimeJson.Add(DeviceInfoJsonObject);
                                if (i != (array.Length - 1))
                                {
                                    SessionSyncKey += array[i] + ",";
                                }
                                else
                                {
                                    SessionSyncKey = SessionSyncKey + array[i];
                                }
                            }
                        }
                        SyncDateInfoJsonObj.Add("SyncDatetime", SyncDatetimeJson);
                        if (SessionSyncKey != "")
                        {
                            Session["datetimesync"] = SessionSyncKey;
                        }
                        else
                        {
                            Session["datetimesync"] = null;
                        }
                        return SyncDateInfoJsonObj;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "Checkprocesssyncdatetime", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 989, "CheckFirmwareUpdate Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Passes the given token straight to the shared result lookup and returns its answer, null
        /// included; no session entry is read or written. Exceptions are logged and mapped to
        /// ErrorCode 999999. The three methods below work the same way for bump-cal start,
        /// out-of-box and exit shipping mode tokens.
        /// </summary>
        [System.Web.Mvc.HttpPost]

        public JObject CheckUpdatePCBSerialNumber(string updatepcbToken)
        {
            try
            {
                GetRequestProcessedResultApi objGetRequestProcessedResultApi = new GetRequestProcessedResultApi();
                return objGetRequestProcessedResultApi.CheckFirmwareUpdate(updatepcbToken);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "CheckUpdatePCBSerialNumber", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 1006, "CheckUpdatePCBSerialNumber Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
        [System.Web.Mvc.HttpPost]

        public JObject CheckBumpCalStarted(string updatestartCalBumpToken)
        {
            try
            {
                GetRequestProcessedResultApi objGetRequestProcessedResultApi = new GetRequestProcessedResultApi();
                return objGetRequestProcessedResultApi.CheckFirmwareUpdate(updatestartCalBumpToken);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "CheckBumpCalStarted", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 1025, "CheckBumpCalStarted Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
        [System.Web.Mvc.HttpPost]

        public JObject CheckOutOfBoxStatus(string outOfBoxModeToken)
        {
            try
            {
                GetRequestProcessedResultApi objGetRequestProcessedResultApi = new GetRequestProcessedResultApi();
                return objGetRequestProcessedResultApi.CheckFirmwareUpdate(outOfBoxModeToken);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "CheckOutOfBoxStatus", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 1042, "CheckOutOfBox Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
        [System.Web.Mvc.HttpPost]

        public JObject CheckExitShippingMode(string exitShippingModeToken)
        {
            try
            {
                GetRequestProcessedResultApi objGetRequestProcessedResultApi = new GetRequestProcessedResultApi();
                return objGetRequestProcessedResultApi.CheckFirmwareUpdate(exitShippingModeToken);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "CheckExitShippingMode", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 1059, "CheckExitShippingMode Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Moves the current request to a new session ID. The new ID is created and saved first.
        /// Then private fields of the running session module, found by name through reflection, are
        /// changed: the old ID's exclusive item in the store is released, the session is marked as
        /// not found, and the module's request ID is set to the new one. Failures are logged and
        /// not rethrown.
        /// </summary>
        public void regenerateId()
        {
            // A new module instance is the fallback when no module named Session is registered.
            // When one is registered, it replaces this instance below.
            System.Web.SessionState.SessionStateModule ssm = new System.Web.SessionState.SessionStateModule();
            try
            {
                GuidSessionIDManager GuidSessionID = new GuidSessionIDManager();
                System.Web.HttpContext objContext = System.Web.HttpContext.Current;

                // Get the old session id
                string OldSessionID = GuidSessionID.GetSessionID(objContext);

                // Now create a new session id.
                string SessionId = GuidSessionID.CreateSessionID(objContext);
                bool redirected = false;
                bool isAdded = false;

                // Save Session ID to cookie or url
                GuidSessionID.SaveSessionID(objContext, SessionId, out redirected, out isAdded);

                var modules = System.Web.HttpContext.Current.ApplicationInstance.Modules;
                if (modules != null && modules.Get("Session") != null)
                {
                    ssm = (System.Web.SessionState.SessionStateModule)modules.Get("Session");
                }

                // Release the old session entry in the store and point the module at the new session id.
                if (ssm != null)
                {
                    // The fields are private members of the framework module, so this step depends
                    // on those names existing. Any field that is not found stays null.
                    System.Reflection.FieldInfo[] fields = ssm.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    System.Web.SessionState.SessionStateStoreProviderBase store = null;
                    System.Reflection.FieldInfo rqIdField = null, rqLockIdField = null, rqStateNotFoundField = null;
                    object lockId;

                    foreach (System.Reflection.FieldInfo field in fields)
                    {
                        if (field.Name.Equals("_store")) store = (System.Web.SessionState.SessionStateStoreProviderBase)field.GetValue(ssm);
                        if (field.Name.Equals("_rqId")) rqIdField = field;
                        if (field.Name.Equals("_rqLockId")) rqLockIdField = field;
                        if (field.Name.Equals("_rqSessionStateNotFound")) rqStateNotFoundField = field;
                    }

                    // If _rqLockId is not found, GetValue is called on null and throws, ending in
                    // the catch. The release runs only when a lock ID, the old ID and the store
                    // were all found.
                    lockId = rqLockIdField.GetValue(ssm);
                    if ((lockId != null) && (OldSessionID != null) && (store != null))
                        store.ReleaseItemExclusive(objContext, OldSessionID, lockId);

                    if (rqStateNotFoundField != null)
                        rqStateNotFoundField.SetValue(ssm, true);

                    if (rqIdField != null)
                        rqIdField.SetValue(ssm, SessionId);
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "regenerateId", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 1120, "Utility regenerateId Exception: " + ex.Message, "", Array.Empty<object>());
            }
        }

        /// <summary>
        /// Asks ApiHost whether the app service is ready and returns its string answer. The data
        /// argument is decoded from base64 through CommonClass and parsed as JSON before the call.
        /// A decoding or parsing failure, or any failure in the check, is logged at Info level
        /// through logger and returns "0".
        /// </summary>
        public string checkAppServiceReady(string data)
        {
            try
            {
                CommonClass coommonObj = new CommonClass();
                string jsontokenencrypt = coommonObj.Decodebase64(data);
                JObject objToken = JObject.Parse(jsontokenencrypt);
                string token = Convert.ToString(objToken["Token"]);
                string currentToken = System.Web.HttpContext.Current.Session.SessionID;
                ApiHost apiHost = new ApiHost();
                return apiHost.checkAppservice();
            }
            catch (Exception ex)
            {
                logger.Info("Utility checkAppServiceReady function Exception: " + ex.Message);
                return "0";
            }
        }

        /// <summary>
        /// Resets a device's password through ResetDevicePasswordApi after the Ajax and
        /// X-Csrf-Token checks. Passes the serial number, product ID and type, product and model
        /// names, and an optional firmware version. Returns the API's object; ErrorCode 999999 when
        /// that is null or an exception is thrown; and null when the checks fail.
        /// </summary>
        public JObject ResetWebAppPassword(string resetDevicePasswordJson)
        {
            try
            {
                JObject ResetDevicePasswordRequest = JObject.Parse(resetDevicePasswordJson);

                var apiKeyHeaderValue = Request.Headers.GetValues("X-Csrf-Token");
                var AjaxHeaderValue = apiKeyHeaderValue.FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                if (Request.IsAjaxRequest() && SessionHeader == AjaxHeaderValue)
                {
                    string serialNumber = Convert.ToString(ResetDevicePasswordRequest["SerialNumber"]);
                    long productId = Convert.ToInt64(ResetDevicePasswordRequest["ProductId"]);
                    string productName = Convert.ToString(ResetDevicePasswordRequest["ProductName"]);
                    string modelNumber = Convert.ToString(ResetDevicePasswordRequest["ModelNumber"]);
                    int productType = Convert.ToInt32(ResetDevicePasswordRequest["ProductType"]);
                    FirmwareVersion firmwareVersion = null;
                    // FirmwareVersion is optional: when absent, null is passed on. When present,
                    // Convert.ToInt32 turns any missing Major, Minor or Revision into 0.
                    if (ResetDevicePasswordRequest["FirmwareVersion"] != null)
                    {
                        firmwareVersion = new FirmwareVersion();
                        firmwareVersion.Major = Convert.ToInt32(ResetDevicePasswordRequest["FirmwareVersion"]["Major"]);
                        firmwareVersion.Minor = Convert.ToInt32(ResetDevicePasswordRequest["FirmwareVersion"]["Minor"]);
                        firmwareVersion.Revision = Convert.ToInt32(ResetDevicePasswordRequest["FirmwareVersion"]["Revision"]);
                        firmwareVersion.FormattedVersion = Convert.ToString(ResetDevicePasswordRequest["FirmwareVersion"]["FormattedVersion"]);
                    }
                    ResetDevicePasswordApi objResetDevicePasswordApi = new ResetDevicePasswordApi();
                    JObject resetPasswordObject = objResetDevicePasswordApi.ResetDevicePassword(serialNumber, productId, productType, productName, modelNumber,
                      firmwareVersion);
                    // The first log entry is written only after the API call returns; the success
                    // entry is written only for a non-null answer.
                    ApplicationLogger.Instance.LogEntry(LogLevel.INFORMATION, null, 0, "", "ResetWebAppPassword", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 1183, "Reset Web App Password API Method Called: ", "", Array.Empty<object>());


                    if (resetPasswordObject != null)
                    {
                        ApplicationLogger.Instance.LogEntry(LogLevel.INFORMATION, null, 0, "", "ResetWebAppPassword", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 1186, "Reset Web App Password Sucessfully: ", "", Array.Empty<object>());
                        return resetPasswordObject;
                    }
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, 0, "", "ResetWebAppPassword", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UtilityController.cs", 1199, "Reset Device Password Failed: Exception: " + ex.Message, "", Array.Empty<object>());
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Sends one DataMigration request listing each location as a MigrationItem with the given
        /// language. Returns the response as a JObject, or an empty object when ApiPost returns
        /// null. The locations argument must be a JSON array of strings, and parse errors are not
        /// caught here.
        /// </summary>
        [HttpPost]
        public JObject MigrateUser(string locations, string source, string language)
        {
            JObject finaljosn = new JObject();
            List<string> locationsObj = JsonConvert.DeserializeObject<List<string>>(locations);


            DataMigration dataMigration = new DataMigration();


            foreach (var location in locationsObj)
            {
                MigrationItem migrationData = new MigrationItem();
                migrationData.MigrationFilePath = location;
                migrationData.Language = language;

                // ProductType is set on the shared request rather than on each item. A source of
                // prs in any letter case selects PRS, and any other non-empty source selects
                // NETSILVER. A null or empty source leaves the property at its default, as does an
                // empty locations array, because the loop never runs.
                if (!string.IsNullOrEmpty(source))
                {
                    if (source.ToLower() == "prs")
                    {
                        dataMigration.ProductType = (int)CommonProductType.PRS;
                    }
                    else
                    {
                        dataMigration.ProductType = (int)CommonProductType.NETSILVER;
                    }

                }


                dataMigration.MigrationItems.Add(migrationData);
            }

            // A single request is sent for all locations. A null reply leaves finaljosn as the
            // empty object created above.
            DataMigrationResponse objDataMigrationResponse = ApiPost.SendMessage<DataMigration, DataMigrationResponse>(dataMigration);
            if (objDataMigrationResponse != null)
            {
                finaljosn = JObject.Parse(JsonConvert.SerializeObject(objDataMigrationResponse));
            }
            return finaljosn;
        }

        /// <summary>
        /// Starts a datalog download from a directory path once the token equals the session ID and
        /// the guid matches its session key. Records a CancellationTokenSource in
        /// Session["DownloadData"] and asks DownloadDeviceDatalogApi to read from the path. Then
        /// rotates the guid as CheckRegisterDevices does, and appends an entry for the returned
        /// DatalogDownloadToken to Session["DatalogDownload"] for CheckDeviceDatalogDownload to
        /// poll. Returns null when the checks fail or the API returns null.
        /// </summary>
        [HttpPost]
        public JObject DownloadDataUSB(string data)
        {
            // data carries Path and a token property whose value is itself a JSON string holding
            // Token and guid.
            JObject obj = JObject.Parse(data);
            string directoryLocation = Convert.ToString(obj["Path"]);
            JObject tokenObject = JObject.Parse(Convert.ToString(obj["token"]));
            string token = Convert.ToString(obj["token"]);
            token = Convert.ToString(tokenObject["Token"]);
            string guid = Convert.ToString(tokenObject["guid"]);
            string tokenSecured = (string)Session[guid];
            string currentToken = System.Web.HttpContext.Current.Session.SessionID;

            if (token == currentToken && guid == tokenSecured)
            {
                lock (_lock)
                {
                    // The comparison is by object reference. It returns null only when the session
                    // holds the very CancellationTokenSource held in this instance's field;
                    // otherwise a new source replaces the field.
                    if (Session["DownloadData"] != null && Session["DownloadData"] == cTokenSource)
                    {
                        return null;
                    }
                    else
                    {
                        cTokenSource = new CancellationTokenSource();
                    }
                }
                try
                {
                    // A failure while storing the token source in session returns ErrorCode 999999
                    // before any download is requested.
                    Session["DownloadData"] = cTokenSource;
                }
                catch (Exception)
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            else
            {
                return null;
            }

            DownloadDataFromDirectory downloadData = new DownloadDataFromDirectory();
            downloadData.directoryLocation = directoryLocation;

            DownloadDeviceDatalogApi objDownloadDeviceDatalogApi = new DownloadDeviceDatalogApi();
            JObject downloadDatalogObj = objDownloadDeviceDatalogApi.DownloadFromDirectory(downloadData);

            if (downloadDatalogObj != null)
            {
                JObject finaljosn = JObject.Parse(JsonConvert.SerializeObject(downloadDatalogObj));
                Session.Remove(guid);
                JObject tokenUpdatedDetails = new JObject();
                string guidNew = Convert.ToString(Guid.NewGuid());
                tokenUpdatedDetails.Add("Token", token);
                tokenUpdatedDetails.Add("guid", guidNew);
                Session[guidNew] = guidNew;
                finaljosn.Add("Token", tokenUpdatedDetails);
                string DatalogDownloadToken = Convert.ToString(downloadDatalogObj["DatalogDownloadToken"]);
                // The entry follows the datalog layout with placeholder values:
                // "BW|NA|<token>|||4|" splits into seven fields. CheckDeviceDatalogDownload reads
                // the token from field 2 and finds a blank type in field 4. It therefore reports
                // the job with Source Datalog in the DatalogDownload group, with product type 4
                // and an empty model name.
                string DatalogDownload = "BW" + "|" + "NA" + "|" + DatalogDownloadToken + "|" + "" + "|" + "" + "|" + "4" + "|" ?? "";

                // The entry is appended after any existing ones with a comma, or becomes the whole
                // list when none exist.
                if (Session["DatalogDownload"] != null)
                {
                    Session["DatalogDownload"] = Session["DatalogDownload"] + "," + DatalogDownload;
                    return finaljosn;
                }
                else
                {
                    Session["DatalogDownload"] = DatalogDownload;
                    return finaljosn;
                }
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Same as the overload above, but the items carry no language and the method has no
        /// HttpPost attribute.
        /// </summary>
        public JObject MigrateUser(string locations, string source)
        {
            JObject finaljosn = new JObject();
            List<string> locationsObj = JsonConvert.DeserializeObject<List<string>>(locations);


            DataMigration dataMigration = new DataMigration();

            foreach (var location in locationsObj)
            {
                MigrationItem migrationData = new MigrationItem();
                migrationData.MigrationFilePath = location;

                if (!string.IsNullOrEmpty(source))
                {
                    if (source.ToLower() == "prs")
                    {
                        dataMigration.ProductType = (int)CommonProductType.PRS;
                    }
                    else
                    {
                        dataMigration.ProductType = (int)CommonProductType.NETSILVER;
                    }

                }


                dataMigration.MigrationItems.Add(migrationData);
            }

            DataMigrationResponse objDataMigrationResponse = ApiPost.SendMessage<DataMigration, DataMigrationResponse>(dataMigration);
            if (objDataMigrationResponse != null)
            {
                finaljosn = JObject.Parse(JsonConvert.SerializeObject(objDataMigrationResponse));
            }

            return finaljosn;
        }

        /// <summary>
        /// Forwards the reminder setting as IsMigrationRequired. Returns the response, or an empty
        /// object when ApiPost returns null.
        /// </summary>
        [HttpPost]
        public JObject UpdateMigrationReminder(int status)
        {
            JObject resData = new JObject();
            UpdateMigrationDataResponse response = ApiPost.SendMessage<UpdateMigrationData, UpdateMigrationDataResponse>(new UpdateMigrationData { IsMigrationRequired = status });
            if (response != null)
            {
                resData = JObject.Parse(JsonConvert.SerializeObject(response));
            }
            return resData;
        }

        /// <summary>
        /// Sends a set-IP-mode command for a NETSILVER device after the Ajax and X-Csrf-Token
        /// checks, returning null when they fail. DHCP sets only the mode; STATIC also sets the
        /// address, subnet mask and gateway. Any other networkType leaves the mode and addresses
        /// unset, and the command is still sent.
        /// </summary>
        [HttpPost]
        public JObject SetNetworkParams(string networkParamsObj)
        {

            if (!Request.IsAjaxRequest() || Convert.ToString(Session["SessionHeaderAjax"]) != Request.Headers["X-Csrf-Token"])
            {
                return null;
            }
            SendCommandToDevice req = new SendCommandToDevice();
            req.DeviceCommandDetails = new DeviceCommandDetails();
            req.DeviceCommandDetails.DeviceCommonInfo = new DeviceCommonInfo();
            req.DeviceCommandDetails.DeviceCommandType = DeviceCommandType.SET_IP_MODE_TYPE;
            JObject obj = JObject.Parse(networkParamsObj);
            // networkType goes through Convert.ToInt16, so a value outside the short range throws,
            // and nothing in this method catches it.
            int networkType = Convert.ToInt16(obj["networkType"]);
            if (networkType == (int)DeviceIPModeType.DHCP)
            {
                req.DeviceCommandDetails.DeviceCommonInfo.DeviceIPModeType = (int)DeviceIPModeType.DHCP;
            }
            else
            {
                if (networkType == (int)DeviceIPModeType.STATIC)
                {
                    req.DeviceCommandDetails.DeviceCommonInfo.DeviceIPAddress = Convert.ToString(obj["ipAddress"]);
                    req.DeviceCommandDetails.DeviceCommonInfo.DeviceIPModeType = (int)DeviceIPModeType.STATIC;
                    req.DeviceCommandDetails.DeviceCommonInfo.DeviceSubnetMask = Convert.ToString(obj["subnetMask"]);
                    req.DeviceCommandDetails.DeviceCommonInfo.DeviceGateway = Convert.ToString(obj["gateway"]);
                }
            }

            // The product type is fixed to NETSILVER whatever the input says. The device is
            // identified by serial number, product and model names, and MAC address.
            req.DeviceCommandDetails.DeviceCommonInfo.ProductType = (int)CommonProductType.NETSILVER;
            req.DeviceCommandDetails.DeviceCommonInfo.SerialNumber = Convert.ToString(obj["serialNumber"]);
            req.DeviceCommandDetails.DeviceCommonInfo.ProductName = Convert.ToString(obj["productName"]);
            req.DeviceCommandDetails.DeviceCommonInfo.ModelName = Convert.ToString(obj["modelName"]);
            req.DeviceCommandDetails.DeviceCommonInfo.DeviceMacAddress = Convert.ToString(obj["macAddress"]);

            // Unlike the other device commands in this class, this one is sent through the static
            // SendCommandToDeviceApi.SendCommandToDevice, and its answer is returned as is, null
            // included.
            return SendCommandToDeviceApi.SendCommandToDevice(req);

        }

        /// <summary>
        /// Deserializes the IQ migration configuration and sends it through ApiPost. The reply,
        /// typed as GetIqMigrationConfigResponse, is returned as a JObject, or as an empty object
        /// when it is null.
        /// </summary>
        [HttpPost]
        public JObject SaveIqMigrationConfig(string iqMigrationConfigJson) 
        {
            IqMigrationConfig iqMigrationConfigObj = JsonConvert.DeserializeObject<IqMigrationConfig>(iqMigrationConfigJson);

            JObject resData = new JObject();
            GetIqMigrationConfigResponse response = ApiPost.SendMessage<IqMigrationConfig, GetIqMigrationConfigResponse>(iqMigrationConfigObj);
            if (response != null)
            {
                resData = JObject.Parse(JsonConvert.SerializeObject(response));
            }
            return resData;
        }


        /// <summary>
        /// Reads the stored IQ migration configuration by sending an empty request. Returns an
        /// empty object when no reply arrives.
        /// </summary>
        [HttpPost]
        public JObject GetIqMigrationConfig()
        {
            JObject resData = new JObject();
            GetIqMigrationConfigResponse response = ApiPost.SendMessage<GetIqMigrationConfig, GetIqMigrationConfigResponse>(new GetIqMigrationConfig());
            if (response != null)
            {
                resData = JObject.Parse(JsonConvert.SerializeObject(response));
            }
            return resData;
        }

        /// <summary>
        /// Starts an IQ migration by time from the deserialized request. Returns the common
        /// response, or an empty object when it is null.
        /// </summary>
        [HttpPost]
        public JObject StartIqMigrationByTime(string iqMigrationConfigJson)
        {
            StartIqMigrationByTime iqMigrationConfigObj = JsonConvert.DeserializeObject<StartIqMigrationByTime>(iqMigrationConfigJson);

            JObject resData = new JObject();
            CommonResponse response = ApiPost.SendMessage<StartIqMigrationByTime, CommonResponse>(iqMigrationConfigObj);
            if (response != null)
            {
                resData = JObject.Parse(JsonConvert.SerializeObject(response));
            }
            return resData;
        }

        #region code to clear cache
        /// <summary>
        /// Removes each cached response whose RequestId equals requestId from the session list
        /// filled by CacheRespose, and sets the key to null once the list is empty. It returns null
        /// in every case.
        /// </summary>
        [HttpGet]
        public JObject ClearCache(string requestId)
        {
            if (Session["ResponseContainer"] == null)
            {
                return null;
            }

            var responseContainerList = (List<ResponseContainer>)Session["ResponseContainer"];
            responseContainerList.RemoveAll(x => x.RequestId.Equals(requestId));
            Session["ResponseContainer"] = responseContainerList.Any() ? responseContainerList : null;
            return null;
        }
        #endregion code to clear cache

        #region GetStartUpDetails
        /// <summary>
        /// Asks for start-up details, passing the helper's KeepMeSignIn flag. Returns the reply as
        /// a JObject, or null when there is none.
        /// </summary>
        [HttpGet]
        public JObject GetStartUpDetails()
        {
            GetStartUpDetailsResponse objGetStartUpDetailsResponse = ApiPost.SendMessage<GetStartUpDetails, GetStartUpDetailsResponse>(new GetStartUpDetails
            {
                KeepMeSignIn = SafetySuiteHelper.KeepMeSignIn
            });
            if (objGetStartUpDetailsResponse != null)
            {
                return JObject.Parse(JsonConvert.SerializeObject(objGetStartUpDetailsResponse));
            }
            return null;
        }
        #endregion GetStartUpDetails

        #region GetMigrationStatus
        /// <summary>
        /// Returns the device migration status reply as a JObject, or null when ApiPost returns
        /// null.
        /// </summary>
        [HttpGet]
        public JObject GetMigrationStatus()
        {
            GetDeviceMigrationStatusResponse objGetDeviceMigrationStatus = ApiPost.SendMessage<GetDeviceMigrationStatus, GetDeviceMigrationStatusResponse>(new GetDeviceMigrationStatus());
            if (objGetDeviceMigrationStatus != null)
            {
                return JObject.Parse(JsonConvert.SerializeObject(objGetDeviceMigrationStatus));
            }
            return null;
        }
        #endregion GetMigrationStatus

        #region POD LOGS METHODS
        /// <summary>
        /// Starts a log upload. When ApiPost returns null, it answers IsFinished true with
        /// ErrorCode 1 instead of null, so the result has the same shape as a finished upload.
        /// </summary>
        [HttpPost]
        public JObject UploadLogs()
        {
            UploadLogResponse response = ApiPost.SendMessage<UploadLog, UploadLogResponse>(new UploadLog());
            if (response != null)
            {
                return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            return JObject.Parse("{\"IsFinished\":true, \"ErrorCode\":1}");
        }

        /// <summary>
        /// Looks up a log upload by request ID, with the same fallback object as UploadLogs when no
        /// reply arrives.
        /// </summary>
        [HttpPost]
        public JObject GetLogUploadStatus(string requestId)
        {
            UploadLogResponse response = ApiPost.SendMessage<GetUploadLogStatus, UploadLogResponse>(new GetUploadLogStatus
            {
                RequestId = requestId
            });
            if (response != null)
            {
                return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            return JObject.Parse("{\"IsFinished\":true, \"ErrorCode\":1}");
        }
        #endregion POD LOGS METHODS

        #region Private methods
        /// <summary>
        /// Adds a response to the session list that ClearCache reads, creating the list on first
        /// use. An existing list is changed in place and assigned back to the same key.
        /// </summary>
        private void CacheRespose(ResponseContainer responseContainer)
        {
            if (Session["ResponseContainer"] == null)
            {
                Session["ResponseContainer"] = new List<ResponseContainer> { responseContainer };
            }
            else
            {
                var responseContainerList = (List<ResponseContainer>)Session["ResponseContainer"];
                responseContainerList.Add(responseContainer);
                Session["ResponseContainer"] = responseContainerList;
            }
        }
        #endregion Private methods
    }
}
