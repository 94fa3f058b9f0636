/*
 * Turns a posted JSON object of paging, sort and filter settings into an InventoryDetail, then
 * maps that onto a GetInventoryDeviceList query. Separately, it checks whether the current request
 * carries tokens that match its session. ConvertToGetInventoryDeviceList relies on the sentinels
 * ConvertToInventoryDetail produces: 3 for any connectivity, 0 for an unset time bound, and empty
 * lists for unset filters. IsValidRequest reads HttpContext.Current and its session, so it only
 * works inside a request with session state. All members are static and share no state.
 */
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.operations.database;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WebRole1.UIModels.DataUIModel;

namespace UspStandardWeb.Helpers
{
    public class Helper
    {
        /// <summary>
        /// Builds the result one key at a time, without validating the JSON as a whole. A missing
        /// key mostly falls back through Convert: a null token becomes 0 for numbers, false for
        /// bools and an empty string for text. So absent filters end up as empty lists or zero
        /// timestamps, and absent paging values become 0.
        /// </summary>
        public static InventoryDetail ConvertToInventoryDetail(JObject inventorydata)
        {
            int requiredCount = Convert.ToInt32(inventorydata["RequiredCount"]);
            int startIndex = Convert.ToInt32(inventorydata["StartIndex"]);
            bool isAsc = Convert.ToBoolean(inventorydata["IsAsc"]);
            // The key is read as spelled, "manuallRefresh". JObject lookups match names exactly,
            // so any other spelling or casing reads as missing and gives false.
            bool manuallyRefresh = Convert.ToBoolean(inventorydata["manuallRefresh"]);

            // When their keys are absent, the three IP lists stay null rather than empty. "Not
            // sent" (null) therefore differs from "sent with only blank entries" (empty list).
            bool systemSettingRefresh = false;
            bool systemSettingIPSubnetScan = false;
            bool systemSettingDocks = false;
            List<string> systemSettingIPSubnetAddressList = null;
            List<string> systemSettingIPAddressPortsList = null;
            List<string> systemSettingDeleteIPSubnetAddressList = null;

            if (inventorydata["SystemSettingRefresh"] != null)
            {
                systemSettingRefresh = Convert.ToBoolean(inventorydata["SystemSettingRefresh"]);
            }

            if (inventorydata["ViewDetectedDocksStatus"] != null)
            {
                systemSettingDocks = Convert.ToBoolean(inventorydata["ViewDetectedDocksStatus"]);
            }

            if (inventorydata["IPSubnetAddressScanList"] != null)
            {
                systemSettingIPSubnetAddressList = new List<string>();
                // Blank and whitespace entries are skipped, and each kept entry sets
                // systemSettingIPSubnetScan. Example: ["", "a"] yields ["a"] and sets the flag,
                // while ["", " "] yields an empty list and leaves the flag false.
                for (int index = 0; index < inventorydata["IPSubnetAddressScanList"].Count(); index++)
                {
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(inventorydata["IPSubnetAddressScanList"][index])))
                    {
                        systemSettingIPSubnetAddressList.Add(Convert.ToString(inventorydata["IPSubnetAddressScanList"][index]));
                        systemSettingIPSubnetScan = true;
                    }
                }
            }

            if (inventorydata["IPAddressPortScanList"] != null)
            {
                systemSettingIPAddressPortsList = new List<string>();
                for (int index = 0; index < inventorydata["IPAddressPortScanList"].Count(); index++)
                {
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(inventorydata["IPAddressPortScanList"][index])))
                    {
                        systemSettingIPAddressPortsList.Add(Convert.ToString(inventorydata["IPAddressPortScanList"][index]));
                        // Port entries also set the subnet-scan flag, so the flag is true when
                        // either scan list has at least one non-blank entry.
                        systemSettingIPSubnetScan = true;
                    }
                }
            }
            // Filtered the same way as the scan lists, but entries here never touch the scan flag.
            if (inventorydata["IPSubnetAddressDeleteList"] != null)
            {
                systemSettingDeleteIPSubnetAddressList = new List<string>();
                for (int index = 0; index < inventorydata["IPSubnetAddressDeleteList"].Count(); index++)
                {
                    if (!string.IsNullOrWhiteSpace(Convert.ToString(inventorydata["IPSubnetAddressDeleteList"][index])))
                    {
                        systemSettingDeleteIPSubnetAddressList.Add(Convert.ToString(inventorydata["IPSubnetAddressDeleteList"][index]));
                    }
                }
            }

            // This read calls ToString on the token directly, so OrderByOption must be present. A
            // missing key gives a null token and throws NullReferenceException.
            string orderBy = inventorydata["OrderByOption"].ToString();
            int connectedStatus = 3; // 1 = connected,2 = disconnected ,3 = both connected and disconnected
            // When the key is absent the value stays 3, which ConvertToGetInventoryDeviceList
            // treats as no connectivity filter.
            if (inventorydata["ConnectivityStatus"] != null)
            {
                connectedStatus = Convert.ToInt32(inventorydata["ConnectivityStatus"]);
            }

            // Archived and NewlyAdded fall back to false when absent.
            bool isArchive = Convert.ToBoolean(inventorydata["Archived"]);
            bool newlyAdded = Convert.ToBoolean(inventorydata["NewlyAdded"]);

            String serialNumber1 = Convert.ToString(inventorydata["SerialNumber"]);
            List<string> deviceName = new List<string>();
            // Comma lists are split without trimming or removing blanks. "A,B" gives ["A","B"],
            // "A, B" gives ["A"," B"] and "A,,B" keeps an empty middle entry. An empty or missing
            // value gives an empty list, the same rule used for AssignedTo, ProductName, Location
            // and DeviceStatus below.
            if (!serialNumber1.Equals(string.Empty))
            {
                deviceName = serialNumber1.Split(',').ToList();
            }
            List<string> assignedTo = new List<string>();
            if (!Convert.ToString(inventorydata["AssignedTo"]).Equals(string.Empty))
            {
                assignedTo = Convert.ToString(inventorydata["AssignedTo"]).Split(',').ToList();
            }
            long lastFrom1 = 0;
            long lastTo1 = 0;
            // Both ends must be supplied. If either is empty, both stay 0, and 0 means no filter
            // later. Example: LastFrom 100 with no LastTo leaves 0 and 0.
            if (!Convert.ToString(inventorydata["LastFrom"]).Equals(string.Empty) && !Convert.ToString(inventorydata["LastTo"]).Equals(string.Empty))
            {
                lastFrom1 = Convert.ToInt64(inventorydata["LastFrom"]);
                lastTo1 = Convert.ToInt64(inventorydata["LastTo"]);
            }
            long firstFrom1 = 0;
            long firstTo1 = 0;
            // Same both-or-neither rule as LastFrom and LastTo.
            if (!Convert.ToString(inventorydata["FirstFrom"]).Equals(string.Empty) && !Convert.ToString(inventorydata["FirstTo"]).Equals(string.Empty))
            {
                firstFrom1 = Convert.ToInt64(inventorydata["FirstFrom"]);
                firstTo1 = Convert.ToInt64(inventorydata["FirstTo"]);
            }
            List<string> deviceCategoryListTemp = new List<string>();
            if (!Convert.ToString(inventorydata["DeviceCategory"]).Equals(string.Empty))
            {
                deviceCategoryListTemp = Convert.ToString(inventorydata["DeviceCategory"]).Split(',').ToList();
            }
            List<int> deviceCategoryList = new List<int>();
            if (deviceCategoryListTemp.Count > 0)
            {
                // Each entry must parse as an integer, or Convert.ToInt32 throws FormatException.
                // Only values equal to ToughbookDevice, TelnetDevice or UnKnown are kept; any
                // other number is dropped without error.
                foreach (var item in deviceCategoryListTemp)
                {
                    if (Convert.ToInt32(item) == (int)ProductType.ToughbookDevice || Convert.ToInt32(item) == (int)ProductType.TelnetDevice || Convert.ToInt32(item) == (int)ProductType.UnKnown)
                    {
                        deviceCategoryList.Add(Convert.ToInt32(item));
                    }
                }
            }
            List<string> productNameList = new List<string>();
            if (!Convert.ToString(inventorydata["ProductName"]).Equals(string.Empty))
            {
                productNameList = Convert.ToString(inventorydata["ProductName"]).Split(',').ToList();
            }
            // Defaults to IDockDevice when ProductType is missing, null or whitespace.
            int productType = (int)com.honeywell.usp.message.models.common.ProductType.IDockDevice;
            if (inventorydata["ProductType"] != null && !String.IsNullOrWhiteSpace(inventorydata["ProductType"].ToString()))
            {
                productType = Convert.ToInt32(inventorydata["ProductType"]);
            }
            List<string> locationsList = new List<string>();
            if (!Convert.ToString(inventorydata["Location"]).Equals(string.Empty))
            {
                locationsList = Convert.ToString(inventorydata["Location"]).Split(',').ToList();
            }
            List<string> deviceStatusList = new List<string>();
            if (!Convert.ToString(inventorydata["DeviceStatus"]).Equals(string.Empty))
            {
                deviceStatusList = Convert.ToString(inventorydata["DeviceStatus"]).Split(',').ToList();
            }
            long lastDownloadTo = 0;
            long lastDownloadFrom = 0;

            // Last download time filters
            if (!string.IsNullOrWhiteSpace(Convert.ToString(inventorydata["LastDownloadTo"])) && !string.IsNullOrWhiteSpace(Convert.ToString(inventorydata["LastDownloadFrom"])))
            {
                // Reached only when both bounds are non-blank; otherwise both stay 0. The bump and
                // calibration ranges below follow the same rule.
                lastDownloadTo = Convert.ToInt64(inventorydata["LastDownloadTo"]);
                lastDownloadFrom = Convert.ToInt64(inventorydata["LastDownloadFrom"]);
            }

            // Last bump time filters
            long lastBumpTo = 0;
            long lastBumpFrom = 0;
            if (!string.IsNullOrWhiteSpace(Convert.ToString(inventorydata["LastBumpTo"])) && !string.IsNullOrWhiteSpace(Convert.ToString(inventorydata["LastBumpFrom"])))
            {
                lastBumpTo = Convert.ToInt64(inventorydata["LastBumpTo"]);
                lastBumpFrom = Convert.ToInt64(inventorydata["LastBumpFrom"]);
            }

            // Last calibration time filters
            long lastCalibrationTo = 0;
            long lastCalibrationFrom = 0;
            if (!string.IsNullOrWhiteSpace(Convert.ToString(inventorydata["LastCalibrationTo"])) && !string.IsNullOrWhiteSpace(Convert.ToString(inventorydata["LastCalibrationFrom"])))
            {
                lastCalibrationTo = Convert.ToInt64(inventorydata["LastCalibrationTo"]);
                lastCalibrationFrom = Convert.ToInt64(inventorydata["LastCalibrationFrom"]);
            }

            // IsRequireTotalCount is always true whatever the input. Every list here is non-null
            // except the three IP lists, which are null when their keys were absent.
            return new InventoryDetail
            {
                StartIndex = startIndex,
                IsRequireTotalCount = true,
                RequiredCount = requiredCount,
                IsAsc = isAsc,
                ManuallRefresh = manuallyRefresh,
                SystemSettingRefresh = systemSettingRefresh,
                ViewDetectedDocksStatus = systemSettingDocks,
                SystemSettingIPSubnetScan = systemSettingIPSubnetScan,
                SystemSettingIPSubnetAddressList = systemSettingIPSubnetAddressList,
                SystemSettingIPAddressPortsList = systemSettingIPAddressPortsList,
                SystemSettingDeleteIPSubnetAddressList = systemSettingDeleteIPSubnetAddressList,
                OrderBy = orderBy,
                ConnectedStatus = connectedStatus,
                IsArchive = isArchive,
                NewlyAdded = newlyAdded,
                SerialNo = deviceName,
                AssignedTo = assignedTo,
                LastFrom = lastFrom1,
                LastTo = lastTo1,
                FirstFrom = firstFrom1,
                FirstTo = firstTo1,
                DeviceCategory = deviceCategoryList,
                ProductName = productNameList,
                ProductType = productType,
                Location = locationsList,
                DeviceStatus = deviceStatusList,
                LastDownloadTo = lastDownloadTo,
                LastDownloadFrom = lastDownloadFrom,
                LastBumpTo = lastBumpTo,
                LastBumpFrom = lastBumpFrom,
                LastCalibrationTo = lastCalibrationTo,
                LastCalibrationFrom = lastCalibrationFrom
            };
        }

        /// <summary>
        /// Copies paging, sort order and the refresh flag unconditionally. Each filter is copied
        /// only when it carries a value, judged by the sentinels the JSON parser produced. Filter
        /// entries are appended to lists already held by the new request object, so those lists
        /// must exist once it is constructed.
        /// </summary>
        public static GetInventoryDeviceList ConvertToGetInventoryDeviceList(InventoryDetail inventoryDetail)
        {
            GetInventoryDeviceList getInventoryDeviceList = new GetInventoryDeviceList();

            getInventoryDeviceList.QueryCondition = new BasicQueryCondition();
            getInventoryDeviceList.QueryCondition.IsRequireTotalCount = true;
            // Total count and product-name counts are requested on every call.
            getInventoryDeviceList.IsRequireProductNameWithCount = true;
            getInventoryDeviceList.Refresh = inventoryDetail.ManuallRefresh;

            getInventoryDeviceList.QueryCondition.StartIndex = inventoryDetail.StartIndex;
            getInventoryDeviceList.QueryCondition.RequiredCount = inventoryDetail.RequiredCount;

            getInventoryDeviceList.OrderBy = new OrderBy();
            getInventoryDeviceList.OrderBy.OrderByOption = inventoryDetail.OrderBy;
            getInventoryDeviceList.OrderBy.IsAsc = inventoryDetail.IsAsc;

            // A value of 3 means both connected and disconnected devices, so ConnectivityStatus is
            // left unset; 1 or 2 is passed through.
            if (inventoryDetail.ConnectedStatus != 3)
            {
                getInventoryDeviceList.ConnectivityStatus = inventoryDetail.ConnectedStatus;
            }
            if (!inventoryDetail.IsArchive.Equals(string.Empty))
            {
                getInventoryDeviceList.Archived = inventoryDetail.IsArchive;
            }

            // NewlyAdded is copied only when true; false leaves the request's own value untouched.
            if (!inventoryDetail.NewlyAdded.Equals(string.Empty) && inventoryDetail.NewlyAdded)
            {
                getInventoryDeviceList.NewlyAdded = inventoryDetail.NewlyAdded;
            }
            if (inventoryDetail.SerialNo != null && inventoryDetail.SerialNo.Count > 0)
            {
                for (int i = 0; i < inventoryDetail.SerialNo.Count; i++)
                {
                    getInventoryDeviceList.SerialNumber.Add(inventoryDetail.SerialNo[i]);
                }
            }
            if (inventoryDetail.AssignedTo != null && inventoryDetail.AssignedTo.Count > 0)
            {
                for (int i = 0; i < inventoryDetail.AssignedTo.Count; i++)
                {
                    getInventoryDeviceList.AssignedTo.Add(inventoryDetail.AssignedTo[i]);
                }
            }
            // A time filter is built only when both bounds are positive, since 0 from the parser
            // means not supplied. Example: LastFrom 100 and LastTo 200 give From 100, To 200,
            // while LastFrom 100 and LastTo 0 give no filter.
            if (inventoryDetail.LastFrom > 0 && inventoryDetail.LastTo > 0)
            {
                getInventoryDeviceList.LastCommunicationDate = new FilterByTime();
                getInventoryDeviceList.LastCommunicationDate.From = inventoryDetail.LastFrom;
                getInventoryDeviceList.LastCommunicationDate.To = inventoryDetail.LastTo;
            }
            if (inventoryDetail.FirstFrom > 0 && inventoryDetail.FirstTo > 0)
            {
                getInventoryDeviceList.FirstCommunicationDate = new FilterByTime();
                getInventoryDeviceList.FirstCommunicationDate.From = inventoryDetail.FirstFrom;
                getInventoryDeviceList.FirstCommunicationDate.To = inventoryDetail.FirstTo;
            }
            // Holds only the three category values the parser kept.
            if (inventoryDetail.DeviceCategory != null && inventoryDetail.DeviceCategory.Count > 0)
            {
                for (int i = 0; i < inventoryDetail.DeviceCategory.Count; i++)
                {
                    getInventoryDeviceList.DeviceCategory.Add(inventoryDetail.DeviceCategory[i]);
                }
            }
            if (inventoryDetail.ProductName != null && inventoryDetail.ProductName.Count > 0)
            {
                for (int i = 0; i < inventoryDetail.ProductName.Count; i++)
                {
                    getInventoryDeviceList.ProductName.Add(inventoryDetail.ProductName[i]);
                }
            }
            // These two lists are added without a null or count check. ConvertToInventoryDetail
            // always supplies them as lists, empty when unfiltered, which makes AddRange a no-op.
            // A null here would throw ArgumentNullException.
            getInventoryDeviceList.Location.AddRange(inventoryDetail.Location);
            getInventoryDeviceList.DeviceStatus.AddRange(inventoryDetail.DeviceStatus);
            return getInventoryDeviceList;
        }

        /// <summary>
        /// Returns true only when all three checks match: the JSON's Token equals the current
        /// SessionID, the session stores the JSON's guid under a key equal to itself, and the
        /// X-Csrf-Token header equals the session's SessionHeaderAjax value. requestToken must be
        /// valid JSON, or JObject.Parse throws.
        /// </summary>
        public static bool IsValidRequest(string requestToken)
        {
            bool isValidRequest = false;
            //Token validation Start
            String xCsrfHeader = HttpContext.Current.Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
            // Convert.ToString turns a missing session value into an empty string rather than
            // null.
            String sessionHeader = Convert.ToString(HttpContext.Current.Session["SessionHeaderAjax"]);
            var jsonObject = JObject.Parse(Convert.ToString(requestToken));
            String requestSessionToken = Convert.ToString(jsonObject["Token"]);
            string guid = Convert.ToString(jsonObject["guid"]);
            // The guid is used as a session key and matches only when that entry holds the same
            // string. Example: guid "g1" passes only if Session["g1"] is "g1".
            string sessionGuid = (string)HttpContext.Current.Session[guid];
            string sessionString = HttpContext.Current.Session.SessionID;
            if (requestSessionToken == sessionString && guid == sessionGuid && sessionHeader == xCsrfHeader)
            {
                isValidRequest = true;
            }
            return isValidRequest;
        }
    }
}
