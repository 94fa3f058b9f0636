/*
 * Turns UI filter and update models into backend request messages, sends them through
 * ApiPost.SendMessage and returns each response re-parsed as a JObject. GetInventoryDeviceList
 * copies an InventoryDetail into a GetInventoryDeviceList query. It then sends that query as is,
 * or, for auto-dock lists, first copies it into a GetAutoDockDeviceList through
 * ConvertInventoryToAutoDockList. SetDeviceParameters builds a DeviceBatchOperationRequest aimed
 * either at listed devices or at a JSON filter converted through Helper into the same inventory
 * query shape. Both public methods log and swallow exceptions and return null on any failure, so
 * callers must check for null.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UspStandardWeb.Helpers;
using UspStandardWeb.Models;
using WebApplication.Utilities;
using WebRole1.UIModels.DataUIModel;

namespace WebRole1.BusinessLayers.DataHandler
{
    public class GetInventoryListApi
    {
        /// <summary>
        /// log4net logger named after this class, created once and shared by all instances.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger
            (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);          //Logger to log error

        /// <summary>
        /// Get Inventory Device list based on the provided filter details received from UI.
        /// </summary>
        /// <param name="inventoryDetail"></param>
        /// <param name="IsAutoDockDeviceList"></param>
        /// <returns></returns>
        public JObject GetInventoryDeviceList(InventoryDetail inventoryDetail, bool IsAutoDockDeviceList = false)
        {
            // Any exception while building or sending the request ends in the catch below, and the
            // method then returns null.
            try
            {
                // Create a instance for GetInventoryDeviceList class.
                GetInventoryDeviceList objGetInventoryDeviceList = new GetInventoryDeviceList();
                // Asks the backend to report the total number of matching devices along with the
                // page selected by StartIndex and RequiredCount further down.
                objGetInventoryDeviceList.QueryCondition = new com.honeywell.usp.message.models.common.BasicQueryCondition();
                objGetInventoryDeviceList.QueryCondition.IsRequireTotalCount = true;
                objGetInventoryDeviceList.IsRequireProductNameWithCount = true;
                // The UI's ManuallRefresh flag becomes the request's Refresh flag.
                objGetInventoryDeviceList.Refresh = inventoryDetail.ManuallRefresh;
                objGetInventoryDeviceList.SystemSettingRefresh = inventoryDetail.SystemSettingRefresh;
                //added for DCL-18223
                objGetInventoryDeviceList.ViewDetectedDocksStatus = inventoryDetail.ViewDetectedDocksStatus;
                objGetInventoryDeviceList.SystemSettingIPSubnetAddressScan = inventoryDetail.SystemSettingIPSubnetScan;
                // The three IP lists are optional; each is appended to the request's own list only
                // when the UI supplied it.
                if (inventoryDetail.SystemSettingIPSubnetAddressList != null)
                {
                    objGetInventoryDeviceList.ScanIPSubnetAddressList.AddRange(inventoryDetail.SystemSettingIPSubnetAddressList);
                }
                if (inventoryDetail.SystemSettingIPAddressPortsList != null)
                {
                    objGetInventoryDeviceList.ScanIPAddressPortList.AddRange(inventoryDetail.SystemSettingIPAddressPortsList);
                }
                if (inventoryDetail.SystemSettingDeleteIPSubnetAddressList != null)
                {
                    objGetInventoryDeviceList.DeleteIPSubnetAddressList.AddRange(inventoryDetail.SystemSettingDeleteIPSubnetAddressList);
                }
                // Paging window: for example, StartIndex 20 with RequiredCount 10 asks for ten
                // records starting from position 20.
                objGetInventoryDeviceList.QueryCondition.StartIndex = inventoryDetail.StartIndex;
                objGetInventoryDeviceList.QueryCondition.RequiredCount = inventoryDetail.RequiredCount;
                objGetInventoryDeviceList.OrderBy = new com.honeywell.usp.message.models.database.OrderBy();
                objGetInventoryDeviceList.OrderBy.OrderByOption = inventoryDetail.OrderBy;
                objGetInventoryDeviceList.OrderBy.IsAsc = inventoryDetail.IsAsc;
                // ALL means no connectivity filter, so the request property is left unset rather
                // than set to ALL.
                if (inventoryDetail.ConnectedStatus != ConnectivityStatus.ALL)
                {
                    objGetInventoryDeviceList.ConnectivityStatus = inventoryDetail.ConnectedStatus;
                }
                if (!inventoryDetail.IsArchive.Equals(""))
                {
                    objGetInventoryDeviceList.Archived = inventoryDetail.IsArchive;
                }
                // NewlyAdded is copied only when it is true; a false value leaves the request
                // property at its default.
                if (!inventoryDetail.NewlyAdded.Equals("") && inventoryDetail.NewlyAdded)
                {
                    objGetInventoryDeviceList.NewlyAdded = inventoryDetail.NewlyAdded;
                }
                //added for DCL-18222
                if (inventoryDetail.SerialNo != null && inventoryDetail.SerialNo.Count > 0)
                {
                    // Serial numbers, assigned-to values, device categories and product names are
                    // each copied one by one, and only when the UI list is non-null and non-empty.
                    for (int i = 0; i < inventoryDetail.SerialNo.Count; i++)
                    {
                        objGetInventoryDeviceList.SerialNumber.Add(inventoryDetail.SerialNo[i]);
                    }
                }
                // need to be add value from list
                if (inventoryDetail.AssignedTo != null && inventoryDetail.AssignedTo.Count > 0)
                {
                    for (int i = 0; i < inventoryDetail.AssignedTo.Count; i++)
                    {
                        objGetInventoryDeviceList.AssignedTo.Add(inventoryDetail.AssignedTo[i]);
                    }
                }
                // Add last communication time 
                if (inventoryDetail.LastFrom > 0 && inventoryDetail.LastTo > 0)
                {
                    // Reached only when both bounds are above zero; a zero bound means no filter,
                    // so LastFrom 0 with LastTo 500 sends no last-communication filter. The two
                    // communication-date ranges are passed on even when From is greater than To.
                    objGetInventoryDeviceList.LastCommunicationDate = new com.honeywell.usp.message.models.database.FilterByTime();
                    objGetInventoryDeviceList.LastCommunicationDate.From = inventoryDetail.LastFrom;
                    objGetInventoryDeviceList.LastCommunicationDate.To = inventoryDetail.LastTo;
                }
                // Add First communication time 
                if (inventoryDetail.FirstFrom > 0 && inventoryDetail.FirstTo > 0)
                {
                    objGetInventoryDeviceList.FirstCommunicationDate = new com.honeywell.usp.message.models.database.FilterByTime();
                    objGetInventoryDeviceList.FirstCommunicationDate.From = inventoryDetail.FirstFrom;
                    objGetInventoryDeviceList.FirstCommunicationDate.To = inventoryDetail.FirstTo;
                }
                // Add Last download time 
                if (inventoryDetail.LastDownloadFrom > 0 && inventoryDetail.LastDownloadTo > 0)
                {
                    // Download, bump and calibration ranges also need From not greater than To;
                    // From 500 with To 100 is dropped without any error and the request carries no
                    // download filter.
                    if (inventoryDetail.LastDownloadFrom <= inventoryDetail.LastDownloadTo)
                    {
                        objGetInventoryDeviceList.LastDownload = new com.honeywell.usp.message.models.database.FilterByTime();
                        objGetInventoryDeviceList.LastDownload.From = inventoryDetail.LastDownloadFrom;
                        objGetInventoryDeviceList.LastDownload.To = inventoryDetail.LastDownloadTo;
                    }
                }
                // Add Last bump time 
                if (inventoryDetail.LastBumpFrom > 0 && inventoryDetail.LastBumpTo > 0)
                {
                    // Same rule as the download range: both bounds above zero and in order,
                    // otherwise no bump filter is sent.
                    if (inventoryDetail.LastBumpFrom <= inventoryDetail.LastBumpTo)
                    {
                        objGetInventoryDeviceList.LastBump = new com.honeywell.usp.message.models.database.FilterByTime();
                        objGetInventoryDeviceList.LastBump.From = inventoryDetail.LastBumpFrom;
                        objGetInventoryDeviceList.LastBump.To = inventoryDetail.LastBumpTo;
                    }
                }
                // Add Last calibration time 
                if (inventoryDetail.LastCalibrationFrom > 0 && inventoryDetail.LastCalibrationTo > 0)
                {
                    // Same rule again for calibration: an inverted or partly zero range is left
                    // out of the request.
                    if (inventoryDetail.LastCalibrationFrom <= inventoryDetail.LastCalibrationTo)
                    {
                        objGetInventoryDeviceList.LastCalibration = new com.honeywell.usp.message.models.database.FilterByTime();
                        objGetInventoryDeviceList.LastCalibration.From = inventoryDetail.LastCalibrationFrom;
                        objGetInventoryDeviceList.LastCalibration.To = inventoryDetail.LastCalibrationTo;
                    }
                }
                // Categories and product names use the same guard as serial numbers, so an empty
                // list adds no restriction.
                if (inventoryDetail.DeviceCategory != null && inventoryDetail.DeviceCategory.Count > 0)
                {
                    for (int i = 0; i < inventoryDetail.DeviceCategory.Count; i++)
                    {
                        objGetInventoryDeviceList.DeviceCategory.Add(inventoryDetail.DeviceCategory[i]);
                    }
                }
                if (inventoryDetail.ProductName != null && inventoryDetail.ProductName.Count > 0)
                {
                    for (int i = 0; i < inventoryDetail.ProductName.Count; i++)
                    {
                        objGetInventoryDeviceList.ProductName.Add(inventoryDetail.ProductName[i]);
                    }
                }
                // ProductType is copied whatever its value, with no check for empty.
                objGetInventoryDeviceList.ProductType = inventoryDetail.ProductType;
                // Location and DeviceStatus are added without null checks, so both must be
                // non-null; a null list throws here and the method returns null.
                objGetInventoryDeviceList.Location.AddRange(inventoryDetail.Location);
                objGetInventoryDeviceList.DeviceStatus.AddRange(inventoryDetail.DeviceStatus);
                Console.WriteLine("");

                // The same filled query serves both endpoints: the regular inventory list, or the
                // auto-dock list after conversion.
                if (!IsAutoDockDeviceList)
                {
                    GetInventoryDeviceListResponse objInventoryListResponse = null;
                    // A null response skips the return below and falls through to the final return
                    // null.
                    objInventoryListResponse = ApiPost.SendMessage<GetInventoryDeviceList, GetInventoryDeviceListResponse>(objGetInventoryDeviceList, null);
                    if (objInventoryListResponse != null)
                    {
                        // Serializing to JSON text and parsing it back gives a JObject whose
                        // property names follow Json.NET's serialization of the response type.
                        JObject objData = JObject.Parse(JsonConvert.SerializeObject(objInventoryListResponse));
                        return objData;
                    }
                }
                else
                {
                    GetAutoDockDeviceListResponse objinventoryAutoDockListResponse = null;
                    // The inventory query is converted field by field so the auto-dock request
                    // carries the same filters, paging and sort order.
                    objinventoryAutoDockListResponse = ApiPost.SendMessage<GetAutoDockDeviceList, GetAutoDockDeviceListResponse>
                        (ConvertInventoryToAutoDockList(objGetInventoryDeviceList), null);

                    if (objinventoryAutoDockListResponse != null){
                        JObject objData = JObject.Parse(JsonConvert.SerializeObject(objinventoryAutoDockListResponse));
                        return objData;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown; execution continues to the return null
                // below.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "",
                    "GetInventoryDeviceList", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\GetInventoryListApi.cs", 191, "GetInventoryList Exception: " + ex.Message, "", new object[] {});
            }
            // Null means either an exception or a null backend response; the caller cannot tell
            // these apart.
            return null;
        }
        /// <summary>
        /// Set device parameters is used to set and update the values of devices
        /// </summary>
        /// <param name="setDeviceParameterRequestHeader"></param>
        /// <returns></returns>
        public JObject SetDeviceParameters(SetDeviceParameterRequestHeader setDeviceParameterRequestHeader)
        {
            // As in GetInventoryDeviceList, any failure is logged in the catch and turns into a
            // null result.
            try
            {
                // Create a instance for DeviceBatchOperationRequest class.
                DeviceBatchOperationRequest deviceBatchOperationRequest = new DeviceBatchOperationRequest();
                // IsSetForAll picks the target: false sends the explicit device list, true sends
                // the UI filter, or neither when the filter is blank.
                deviceBatchOperationRequest.IsSetForAll = setDeviceParameterRequestHeader.IsSetForAll;
                // Location and device status are attached only when the header supplies them;
                // otherwise the request carries no value for that field.
                if (setDeviceParameterRequestHeader.Location != null)
                {
                    deviceBatchOperationRequest.LocationFields = new LocationFields();
                    deviceBatchOperationRequest.LocationFields.LocationFieldId = setDeviceParameterRequestHeader.Location.LocationId;
                    deviceBatchOperationRequest.LocationFields.LocationName = setDeviceParameterRequestHeader.Location.LocationName;
                }
                if (setDeviceParameterRequestHeader.DeviceStatus != null)
                {
                    deviceBatchOperationRequest.DeviceStatusInfo = new DeviceStatusInfo();
                    deviceBatchOperationRequest.DeviceStatusInfo.DeviceStatusId = setDeviceParameterRequestHeader.DeviceStatus.StatusId;
                    deviceBatchOperationRequest.DeviceStatusInfo.DeviceStatusName = setDeviceParameterRequestHeader.DeviceStatus.StatusName;
                }

                // Devices must be non-null on this path, or Select throws and the method returns
                // null. Each device becomes a pair of product type and serial number.
                if (!deviceBatchOperationRequest.IsSetForAll)
                {
                  //  building the appropriate filters

                    var serialNumberInfoList = setDeviceParameterRequestHeader.Devices.Select(x => new DeviceSerialNumberInfo {ProductType =x.ProductType,SerialNumber = x.DeviceSerialNo});

                    deviceBatchOperationRequest.DeviceSerialNumberInfo.AddRange(serialNumberInfoList);
                }
                else if (setDeviceParameterRequestHeader.Filter != null && !String.IsNullOrWhiteSpace(setDeviceParameterRequestHeader.Filter))
                {
                    // Filter holds the UI's filter as JSON text; text that is not valid JSON
                    // throws here and ends in the catch. It is converted first to an
                    // InventoryDetail and then to the same GetInventoryDeviceList query that the
                    // list view sends.
                    var filter = JObject.Parse(setDeviceParameterRequestHeader.Filter);

                    var temp = Helper.ConvertToInventoryDetail(filter);

                    var getInventoryDevice = Helper.ConvertToGetInventoryDeviceList(temp);

                    deviceBatchOperationRequest.FilterRequest=getInventoryDevice;
                    
                }
                // Sent synchronously; when IsSetForAll is true and the filter is blank, the
                // request has neither device serial numbers nor a FilterRequest.
                DeviceBatchOperationResponse deviceBatchOperationResponse =
                   ApiPost.SendMessage<DeviceBatchOperationRequest, DeviceBatchOperationResponse>(
                       deviceBatchOperationRequest, null);
                if(deviceBatchOperationResponse != null)
                {
                    // Converted to a JObject the same way as the list responses, so the UI
                    // receives Json.NET's property names.
                    JObject objData = JObject.Parse(JsonConvert.SerializeObject(deviceBatchOperationResponse));
                    return objData;
                }

            }
            catch(Exception ex)
            {
                // Logged and swallowed; the method goes on to return null.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "",
                    "SetDeviceParameters", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\GetInventoryListApi.cs", 243, "SetDeviceParameters Exception: " + ex.Message, "", new object[] {});
            }
            // Null signals an exception or a null backend response.
            return null;
        }


        /// <summary>
        /// Converting GetInventoryDeviceList class to GetAutoDockDeviceList class.
        /// </summary>
        /// <param name="getinventorydevicelist"></param>
        /// <returns></returns>
        private GetAutoDockDeviceList ConvertInventoryToAutoDockList(GetInventoryDeviceList getinventorydevicelist)
        {
            // Always returns an object: a null input gives an empty auto-dock request, never null.
            GetAutoDockDeviceList objAutoDockDeviceList = new GetAutoDockDeviceList();
            if (getinventorydevicelist != null)
            {
                try
                {
                    // Accessing each filter property from Inventory class to AutoDock class.
                    objAutoDockDeviceList.Archived = getinventorydevicelist.Archived;
                    // Scalar and single-object filter fields are assigned one-to-one from the
                    // inventory query.
                    objAutoDockDeviceList.ConnectivityStatus = getinventorydevicelist.ConnectivityStatus;
                    objAutoDockDeviceList.FirstCommunicationDate = getinventorydevicelist.FirstCommunicationDate;
                    objAutoDockDeviceList.IsRequireProductNameWithCount = getinventorydevicelist.IsRequireProductNameWithCount;
                    objAutoDockDeviceList.LastBump = getinventorydevicelist.LastBump;
                    objAutoDockDeviceList.LastCalibration = getinventorydevicelist.LastCalibration;
                    objAutoDockDeviceList.LastCommunicationDate = getinventorydevicelist.LastCommunicationDate;
                    objAutoDockDeviceList.LastDownload = getinventorydevicelist.LastDownload;
                    objAutoDockDeviceList.NewlyAdded = getinventorydevicelist.NewlyAdded;
                    objAutoDockDeviceList.OrderBy = getinventorydevicelist.OrderBy;
                    objAutoDockDeviceList.QueryCondition = getinventorydevicelist.QueryCondition;
                    objAutoDockDeviceList.Refresh = getinventorydevicelist.Refresh;
                    objAutoDockDeviceList.SystemSettingRefresh = getinventorydevicelist.SystemSettingRefresh;
                    objAutoDockDeviceList.ViewDetectedDocksStatus = getinventorydevicelist.ViewDetectedDocksStatus;
                    objAutoDockDeviceList.SystemSettingIPSubnetAddressScan = getinventorydevicelist.SystemSettingIPSubnetAddressScan;
                    objAutoDockDeviceList.ProductType = getinventorydevicelist.ProductType;
                    // List fields are appended with AddRange, each guarded against a null source
                    // list.
                    if (getinventorydevicelist.AssignedTo != null)
                        objAutoDockDeviceList.AssignedTo.AddRange(getinventorydevicelist.AssignedTo);
                    if (getinventorydevicelist.DeviceCategory != null)
                        objAutoDockDeviceList.DeviceCategory.AddRange(getinventorydevicelist.DeviceCategory);
                    if (getinventorydevicelist.DeviceStatus != null)
                        objAutoDockDeviceList.DeviceStatus.AddRange(getinventorydevicelist.DeviceStatus);
                    if (getinventorydevicelist.ProductName != null)
                        objAutoDockDeviceList.ProductName.AddRange(getinventorydevicelist.ProductName);
                    if (getinventorydevicelist.SerialNumber != null)
                        objAutoDockDeviceList.SerialNumber.AddRange(getinventorydevicelist.SerialNumber);
                    if (getinventorydevicelist.Location != null)
                        objAutoDockDeviceList.Location.AddRange(getinventorydevicelist.Location);
                    // The IP lists have different names on the auto-dock side: ScanIPSubnetAddress
                    // and DeleteIPSubnetAddress.
                    if (getinventorydevicelist.ScanIPSubnetAddressList != null)
                        objAutoDockDeviceList.ScanIPSubnetAddress.AddRange(getinventorydevicelist.ScanIPSubnetAddressList);
                    if (getinventorydevicelist.ScanIPAddressPortList != null)
                        objAutoDockDeviceList.ScanIPAddressPortList.AddRange(getinventorydevicelist.ScanIPAddressPortList);
                    if (getinventorydevicelist.DeleteIPSubnetAddressList != null)
                        objAutoDockDeviceList.DeleteIPSubnetAddress.AddRange(getinventorydevicelist.DeleteIPSubnetAddressList);
                }
                catch (Exception ex)
                {
                    // An exception part-way through leaves some fields copied and others not, and
                    // that partly filled object is still returned below and sent.
                    com.honeywell.usp.common.applicationlogger.ApplicationLogger.Instance.LogEntry(com.honeywell.usp.common.applicationlogger.LogLevel.ERROR, ex, 0, "",
                        "ConvertInventoryToAutoDockList", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\GetInventoryListApi.cs", 303, "ConvertInventoryToAutoDockList Exception: " + ex.Message, "", new object[] {});
                }
            }
            // The caller sends this result directly, so a partial conversion goes to the backend
            // unchanged.
            return objAutoDockDeviceList;
        }
    }
}
