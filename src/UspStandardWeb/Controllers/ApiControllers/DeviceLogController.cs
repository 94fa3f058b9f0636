/*
 * Exposes two POST actions that pass device-log requests to DownloadDeviceDatalogApi and return
 * its response, serialized and re-parsed, as a JObject. BatchDataDownload checks the request
 * header before calling the api, while ExportDeviceLog forwards its request without checks. Each
 * call gets a fresh Guid as request id. When the response qualifies, the in-progress identifiers
 * are appended to the session entry "DatalogDownload" as comma-separated text, so successive calls
 * in one session build up a single list. Any exception becomes {"ErrorCode":999999}.
 */
using com.honeywell.usp.message.models.errorcode;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using UspStandardWeb.Helpers;
using UspStandardWeb.Models;
using WebRole1.BusinessLayers.DeviceHandler;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public class DeviceLogController : Controller
    {
        /// <summary>
        /// Batch Data Download
        /// Calls exposed api for
        /// 1) Batch Data Download      
        /// </summary>        
        [HttpPost]
        public JObject BatchDataDownload(DeviceLogRequestHeader deviceLogRequestHeader)
        {
            try
            {
                // A blank or whitespace token is the only thing that clears this flag, and it wins
                // over the device-list check in the else branch.
                var isRequestValid = true;
                if (string.IsNullOrWhiteSpace(deviceLogRequestHeader.Token))
                {
                    isRequestValid = false;
                }
                else
                {
                    // The device list must be non-empty only when not every device is requested.
                    // With GetDeviceLogForAll true, a null list passes, and a blank token never
                    // reaches this check.
                    if (deviceLogRequestHeader.GetDeviceLogForAll == false)
                    {
                        if (deviceLogRequestHeader.DeviceLogRequests == null || !deviceLogRequestHeader.DeviceLogRequests.Any())
                        {
                            // This case uses ValidationErrorCode with InvalidParameter, while the
                            // token cases use CustomErrorCode.
                            var errorCodesJson = JsonConvert.SerializeObject(new ValidationErrorCode<ErrorCodeTable>(ErrorCodeTable.InvalidParameter));
                            return JObject.Parse(errorCodesJson);
                        }
                    }
                }

                if (isRequestValid == false)
                {
                    var errorCodesJson = JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.EmptyRequest));
                    return JObject.Parse(errorCodesJson);
                }

                // Token authorization runs only after the presence checks, so a blank token gets
                // EmptyRequest, never Failure.
                if (!Helper.IsValidRequest(deviceLogRequestHeader.Token))
                {
                    var errorCodesJson = JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.Failure));
                    return JObject.Parse(errorCodesJson);
                }

                var deviceApi = new DownloadDeviceDatalogApi();
                // The id is generated per request and only passed to the api; it is not kept here.
                var currentRequestId = Guid.NewGuid();
                var response = deviceApi.BatchDataDownload(deviceLogRequestHeader, currentRequestId);

                if (response != null)
                {
                    // The session is updated for any error code except 50, but the response is
                    // returned whatever its code.
                    if (response.ErrorCode != 50)
                    {
                        if (Session["DatalogDownload"] != null)
                        {
                            // Appending to an existing value turns "A" plus DevicesInProgress "B"
                            // into "A,B"; repeated ids are not removed.
                            Session["DatalogDownload"] += "," + response.DevicesInProgress;
                        }
                        else
                        {
                            Session["DatalogDownload"] = response.DevicesInProgress;
                        }
                    }
                    var responseJson = JsonConvert.SerializeObject(response);
                    return JObject.Parse(responseJson);
                }
                else
                {
                    // A null response maps to the same Failure code as a rejected token.
                    var errorCodesJson = JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.Failure));
                    return JObject.Parse(errorCodesJson);
                }
            }
            catch (Exception)
            {
                // The exception itself is discarded; the caller sees only the fixed code.
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Export Device Log
        /// Calls exposed api for
        /// 1) Export Device Log      
        /// </summary>        
        [HttpPost]
        public JObject ExportDeviceLog(DeviceLogExportRequest deviceLogExportRequest)
        {
            try
            {
                var deviceApi = new DownloadDeviceDatalogApi();
                var currentRequestId = Guid.NewGuid();
                var response = deviceApi.ExportDeviceLog(deviceLogExportRequest, currentRequestId);

                if (response != null)
                {
                    // Unlike BatchDataDownload, only an error code of exactly 100 records
                    // progress, and it stores RequestInProgress rather than DevicesInProgress.
                    if (response.ErrorCode == 100)
                    {
                        if (Session["DatalogDownload"] != null)
                        {
                            // Shares the "DatalogDownload" entry with BatchDataDownload, so export
                            // requests and batch devices end up in one comma-separated list.
                            Session["DatalogDownload"] += "," + response.RequestInProgress;
                        }
                        else
                        {
                            Session["DatalogDownload"] = response.RequestInProgress;
                        }
                    }
                    var responseJson = JsonConvert.SerializeObject(response);
                    return JObject.Parse(responseJson);
                }
                else
                {
                    var errorCodesJson = JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.Failure));
                    return JObject.Parse(errorCodesJson);
                }
            }
            catch (Exception)
            {
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
    }
}
