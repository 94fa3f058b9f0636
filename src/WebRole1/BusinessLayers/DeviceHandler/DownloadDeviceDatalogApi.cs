/*
 * Builds device datalog requests from UI models, sends each through ApiPost.SendMessage and
 * returns the typed reply. A single-device download copies one device's identity fields. A batch
 * download attaches either an explicit device list or a filter parsed from JSON. An export
 * attaches either a paged upload-data request built from a JSON filter or a list of per-device
 * filter entries. The first three methods log any exception and return null, the same result as a
 * null reply, while DownloadFromDirectory makes its own request id and adds it to the returned
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebRole1.Helpers;
using com.honeywell.usp.message.operations.devicemanagement;
using com.honeywell.usp.message.models.device.generic;
using WebRole1.UIModels.GetDeviceModel;
using com.honeywell.usp.message.operations.database;
using UspStandardWeb.Models;
using Newtonsoft.Json.Serialization;
using UspStandardWeb.Helpers;
using WebApplication.Utilities;

namespace WebRole1.BusinessLayers.DeviceHandler
{
    public class DownloadDeviceDatalogApi
    {
        /// <summary>
        /// One logger is kept per class and shared by every instance; it is used only in the catch
        /// blocks.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
       
        //To Download the device datalog
        public DownloadDataResponse DownloadDeviceDatalog(DownloadDeviceDatalogModel downloadDeviceDatalogModel,string requestFor,Guid guid)
        {
            // Any exception while building or sending is logged and turns into a null return, so
            // callers see the same null as for a missing reply.
            try
            {
                DownloadData downloadData = new DownloadData();
                downloadData.DeviceCommonInfo = new DeviceCommonInfo();
                downloadData.DeviceCommonInfo.SerialNumber = Convert.ToString(downloadDeviceDatalogModel.SerialNumber);
                downloadData.DeviceCommonInfo.ProductName = Convert.ToString(downloadDeviceDatalogModel.ProductName);
                downloadData.DeviceCommonInfo.ProductId = downloadDeviceDatalogModel.ProductId;
                downloadData.DeviceCommonInfo.ProductType = downloadDeviceDatalogModel.ProductType;
                downloadData.DeviceCommonInfo.ModelName = downloadDeviceDatalogModel.modelname;
                // requestFor is passed through unchanged; only this single-device path sets
                // RequestFor.
                downloadData.RequestFor = requestFor;
                // The caller's guid is passed in the same position where DownloadFromDirectory
                // passes its generated requestId.
                var result = ApiPost.SendMessage<DownloadData, DownloadDataResponse>(downloadData,guid);

                if (result != null)
                {
                    return result;
                }
            }
            catch(Exception exception)
            {
                logger.LoggEntry(exception, "DownloadDeviceDatalog Exception: " + exception.Message);
            }

            return null;
        }

        public BatchDataDownloadResponse BatchDataDownload(DeviceLogRequestHeader deviceLogRequestHeader, Guid guid)
        {
            try
            {
                com.honeywell.usp.message.operations.devicemanagement.BatchDownloadData batchDownloadData = new com.honeywell.usp.message.operations.devicemanagement.BatchDownloadData();

                // The flag is always copied. When it is false, an explicit device list is
                // attached. When it is true and Filter is non-blank, a filter is attached. When it
                // is true and Filter is blank, nothing more is attached.
                batchDownloadData.isDownloadForAll = deviceLogRequestHeader.GetDeviceLogForAll;

                if (!(deviceLogRequestHeader.GetDeviceLogForAll))
                {
                    // Each requested device becomes a DownloadData carrying only identity fields.
                    // A null DeviceLogRequests throws inside Select and ends in the catch with a
                    // null return.
                    var deviceList = deviceLogRequestHeader.DeviceLogRequests.Select(x => new DownloadData
                    {
                        DeviceCommonInfo = new DeviceCommonInfo
                        {
                            SerialNumber = x.SerialNumber,
                            ProductName = x.ProductName,
                            ProductId = x.ProductId,
                            ProductType = x.ProductType,
                            ModelName = x.ModelName
                        }
                    }).ToList();

                    batchDownloadData.DownloadData.AddRange(deviceList);
                }
                else if (!string.IsNullOrWhiteSpace(deviceLogRequestHeader.Filter))
                {
                    // The filter string is parsed as a JSON object, converted to an inventory
                    // detail and then to an inventory list query. Invalid JSON throws, so the
                    // method logs it and returns null.
                    GetInventoryDeviceList filterObject = UspStandardWeb.Helpers.Helper.ConvertToGetInventoryDeviceList
                     (UspStandardWeb.Helpers.Helper.ConvertToInventoryDetail(Newtonsoft.Json.Linq.JObject.Parse(deviceLogRequestHeader.Filter)));

                    batchDownloadData.FilterRequest = filterObject;
                }

                var result = ApiPost.SendMessage<BatchDownloadData, BatchDataDownloadResponse>(batchDownloadData, guid);
               
                if (result != null)
                {
                    return result;
                }
            }
            catch (Exception exception)
            {
                logger.LoggEntry(exception, "DownloadDeviceDatalog Exception: " + exception.Message);
            }

            return null;
        }

        public ExportDeviceLogResponse ExportDeviceLog(DeviceLogExportRequest exportRequest,Guid guid)
        {
            try
            {
                // Starts empty, so the AddRange after the branches adds nothing when the JSON
                // filter path is taken.
                IEnumerable<ExportDeviceLogFilter> exportFilter = new List<ExportDeviceLogFilter>();
                ExportDeviceLogRequest exportDeviceLogRequest = new ExportDeviceLogRequest();
                exportDeviceLogRequest.LogType = exportRequest.LogType;
                // ExportType is sent as its string form.
                exportDeviceLogRequest.ExportType = exportRequest.ExportType.ToString();
                exportDeviceLogRequest.FolderLocation = exportRequest.FolderLocation;
                
                if (!string.IsNullOrWhiteSpace(exportRequest.AppliedFilter))
                {
                    // The JSON filter is expected to hold a FilterRequest array whose items each
                    // have FieldName and FieldValue.
                    var jobject = JObject.Parse(exportRequest.AppliedFilter);
                    UploadDeviceDataRequest uploadDeviceDataRequest = new UploadDeviceDataRequest();
                    // Asks for the first page, starting at index 0 with 50000 rows per page, using
                    // the same LogType as the export.
                    uploadDeviceDataRequest.StartIndex = 0;
                    uploadDeviceDataRequest.pageSize = 50000;
                    uploadDeviceDataRequest.LogType = exportRequest.LogType;
                    uploadDeviceDataRequest.FilterRequest = new com.honeywell.usp.message.models.device.generic.FilterRequest();

                    // If FilterRequest is missing, SelectToken yields null and the foreach throws,
                    // which ends in the catch with a null return.
                    foreach (var item in jobject.SelectToken("FilterRequest"))
                    {
                        com.honeywell.usp.message.models.device.generic.Filter filter = new com.honeywell.usp.message.models.device.generic.Filter();
                        // An InventoryListFilter with a non-blank value marks the request as
                        // select-all and keeps the value whole. Any other field has its value
                        // split on commas, so "A1,B2" gives "A1" and "B2". A blank
                        // InventoryListFilter falls to the split and yields one empty value.
                        if (item["FieldName"].ToString().Equals("InventoryListFilter") && !string.IsNullOrWhiteSpace(item["FieldValue"].ToString().Trim()))
                        {
                            uploadDeviceDataRequest.IsSelectAll = true;
                            filter.FilterName = item["FieldName"].ToString();
                            filter.FilterValues.Add(item["FieldValue"].ToString());
                        }
                        else
                        {
                            filter.FilterName = item["FieldName"].ToString();
                            filter.FilterValues.AddRange(item["FieldValue"].ToString().Split(','));
                        }
                            uploadDeviceDataRequest.FilterRequest.Filter.Add(filter);
                    }

                    // On this path exportDeviceLogRequest.Filter stays empty.
                    exportDeviceLogRequest.UploadDeviceDataRequest = uploadDeviceDataRequest;

                }
                else
                {
                    // Select is deferred and runs when AddRange enumerates it; the
                    // ExportDeviceLogFor value is sent as a string. A null Filter list throws and
                    // leads to a null return.
                    exportFilter = exportRequest.Filter.Select(x => new ExportDeviceLogFilter
                    {
                        DeviceSerialNumber = x.DeviceSerialNumber,
                        LogDate = x.LogDate,
                        ExportDeviceLogFor = x.ExportDeviceLogFor.ToString()
                    });
                }
                exportDeviceLogRequest.Filter.AddRange(exportFilter);
                // The reply is returned as is, so a null reply also comes back as null.
                var response = ApiPost.SendMessage<ExportDeviceLogRequest, ExportDeviceLogResponse>(exportDeviceLogRequest,guid);
                return response;
            }
            catch (Exception exception)
            {
                logger.LoggEntry(exception, "ExportDeviceLog Exception: " + exception.Message);
            }

            return null;
        }

        /// <summary>
        /// Has no try/catch, so any exception from sending or parsing reaches the caller.
        /// </summary>
        public JObject DownloadFromDirectory(DownloadDataFromDirectory downloadDataFromDirectory)
        {
            // A fresh id is made for each call; it is sent with the message and also returned
            // under DatalogDownloadToken.
            var requestId = Guid.NewGuid();
            var result = ApiPost.SendMessage<DownloadDataFromDirectory, DownloadDataFromDirectoryResponse>(downloadDataFromDirectory, requestId);
            if (result != null)
            {
                // Serializing and reparsing gives a mutable JObject. JObject.Add throws if the
                // reply already has a DatalogDownloadToken property.
                var resultJson = JObject.Parse(JsonConvert.SerializeObject(result));
                resultJson.Add("DatalogDownloadToken", requestId);
                return resultJson;
            }

            return null;
        }
    }
}
