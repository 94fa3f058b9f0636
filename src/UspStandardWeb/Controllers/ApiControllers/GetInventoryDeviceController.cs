/*
 * Handles the device inventory page's AJAX calls. Each action parses a JSON string argument, runs
 * its checks, calls a business-layer API class, and returns that class's result as a JObject, or
 * returns a message table as JSON text. Every action except the two date helpers requires an AJAX
 * request whose X-Csrf-Token header equals the value stored in Session["SessionHeaderAjax"]. The
 * list, assignment and message-table actions also read a token pair from the JSON: Token must
 * equal the ASP.NET session ID, and guid must be a session key whose stored value is that same
 * guid. The inventory, auto-dock and assignment actions use up that guid on success and return a
 * new one under "Token", so the client must send the returned guid on its next such call. Most
 * failed checks give null, and exceptions are logged and turned into {"ErrorCode":999999}, except
 * in the two message-table actions, which return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using com.honeywell.usp.message.models.database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UspStandardWeb.Helpers;
using UspStandardWeb.UIModels;
using UspStandardWeb.BusinessLayers.DataHandler;
using WebRole1.UIModels.DataUIModel;
using WebRole1.BusinessLayers.DataHandler;
using log4net;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models;
using UspStandardWeb.UIModels.DataUIModel;
using UspStandardWeb.BusinessLayers.DeviceHandler;
using System.Resources;
using UspStandardWeb.BusinessLayers.Utility;
using static UspStandardWeb.USPConstants.USPConstants;

namespace UspStandardWeb.Controllers.ApiControllers
{
    /// <summary>
    /// MVC controller whose public methods are reachable as actions. Methods marked HttpPost accept
    /// only POST. The unmarked ones accept any verb: GetUserColumns, SetUserColumns, the sensor
    /// display actions, the serial-number, device-name and assigned-to lists, and the two date
    /// converters. All state between calls lives in the ASP.NET session, so a client must stay in
    /// one session for the token and header comparisons to match.
    /// </summary>
    public class GetInventoryDeviceController : Controller
    {
        /// <summary>
        /// Shared log4net logger named after this controller type, created once when the type is
        /// first used.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        ///  This is the method which ee fetch inventory devices from the server based on total count and the offset required
        /// </summary>
        /// <returns>It returns list of devices object</returns>
        [HttpPost]
        public JObject GetInventoryDeviceList(string GetInventoryListjson)
        {
            // Any exception in this block ends in the catch below and yields the 999999 error
            // object rather than null. This includes malformed JSON, a missing token object, an
            // absent X-Csrf-Token header and a bad field value.
            try
            {
                

                // Parsing and the InventoryDetail conversion run before any check, so a malformed
                // body fails with the error object even when the caller would not pass the checks.
                JObject GetInventoryList = JObject.Parse(GetInventoryListjson);
                // Calls the conversion in Helpers.Helper. The private static
                // ConvertToInventoryDetail further down in this class is a separate method with
                // the same name, so changes to one do not reach the other.
                InventoryDetail Inventory = Helpers.Helper.ConvertToInventoryDetail(GetInventoryList);
                // The token property is parsed again as JSON. The client may send it either as a
                // JSON-encoded string or as a nested object, because Convert.ToString turns both
                // forms into JSON text that JObject.Parse accepts. A missing token becomes an
                // empty string, and parsing that throws.
                JObject handle = JObject.Parse(Convert.ToString(GetInventoryList["token"]));
                string Token = Convert.ToString(handle["Token"]);
                string guids = Convert.ToString(handle["guid"]);
                // Session lookup by the guid itself. A guid the session never issued, or one
                // already used up, reads back as null and fails the comparison below.
                string guid = (string)Session[guids];
                // Read through HttpContext.Current, so this line depends on running inside a
                // request that has session state enabled.
                string sessionId = System.Web.HttpContext.Current.Session.SessionID;
                // GetValues returns null when the header is missing, which makes FirstOrDefault
                // throw and sends the request to the catch block. When the header has several
                // values, only the first one is compared.
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                // An absent session value becomes an empty string here rather than null, because
                // Convert.ToString maps null that way.
                string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                // All three conditions must hold: the token matches the session ID, the guid is
                // still unused, and the request carries the X-Requested-With marker that
                // IsAjaxRequest looks for. The header comparison comes afterwards.
                if (Token == sessionId && guids == guid && this.Request.IsAjaxRequest())
                {
                    if (tokenHeader == clientToken)
                    {
                        // A new API instance is created per request; nothing is kept on the
                        // controller between calls.
                        GetInventoryListApi inventory = new GetInventoryListApi();
                        // The false argument is the only difference from GetAutoDockDeviceList,
                        // which passes true to the same method.
                        JObject devices = inventory.GetInventoryDeviceList(Inventory,false);
                        if (devices != null)
                        {
                            // Serializing and parsing again gives a new JObject, so adding the
                            // Token property below does not change the object the API returned.
                            // JObject.Add throws if the result already has a Token property, and
                            // that would end in the catch block.
                            JObject json = JObject.Parse(JsonConvert.SerializeObject(devices));
                            // ErrorCode is compared as text, so a numeric 0 and a string "0" both
                            // match. A missing ErrorCode reads as an empty string and leaves the
                            // session flag untouched.
                            if (Convert.ToString(json["ErrorCode"]).Equals("0"))
                            {
                                // Written only after a zero ErrorCode. This controller sets the
                                // flag but never reads or clears it.
                                Session["getinventorylist"] = "firsttime";
                            }
                            // Removing the used guid before issuing a new one makes each guid good
                            // for one successful call. Rotation happens only on this branch, so
                            // when the API returns null the old guid stays valid.
                            Session.Remove(guids);
                            // Example: the client sent Token = session ID and guid = g1. After
                            // this block the session holds g2 → g2 and no longer g1, and the
                            // response gains "Token": {"Token": session ID, "guid": g2}.
                            var jsonObject = new JObject();
                            string newToken = Convert.ToString(Guid.NewGuid());
                            // The session ID is sent back unchanged, since it is the same for the
                            // whole session.
                            jsonObject.Add("Token", Token);
                            jsonObject.Add("guid", newToken);
                            // Storing the new guid as both key and value is what lets the check
                            // above compare guids with Session[guids] on the next call.
                            Session[newToken] = newToken;
                            // The pair is nested under one Token property so the client can send
                            // it back as the token field of its next request.
                            json.Add("Token", jsonObject);
                            return json;
                        }
                        else
                        {
                            // A null API result returns null without rotating the token.
                            return null;
                        }

                    }
                    else
                    {
                        // A header mismatch also returns null, so the caller sees the same
                        // response as for a null API result.
                        return null;
                    }
                }
                else
                {
                    // Reached when the session token, the guid or the AJAX marker check fails.
                    return null;
                }



            }
            catch(Exception ex)
            {
                // Logged at FATAL, as in GetAutoDockDeviceList. The other actions log at ERROR.
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", "GetInventoryDeviceList", "", 0, "GetInventoryDeviceList Exception: " + ex.Message, "");
                // 999999 is also an id in the ResponseErrorCode table, so the client can look up a
                // localized text for this response.
                return JObject.Parse("{\"ErrorCode\":999999}");

            }
        }


        /// <summary>
        /// It converts inventory data from json format to inventory detail object
        /// </summary>
        /// <param name="inventorydata">contains inventory details</param>
        /// <returns>It returns inventory details</returns>
        private static InventoryDetail ConvertToInventoryDetail(JObject inventorydata)
        {
            // Convert on a JToken gives 0 or false when the property is absent, because the
            // indexer returns null. A non-numeric value throws FormatException instead.
            Int32 requiredCount = Convert.ToInt32(inventorydata["RequiredCount"]);
            Int32 indexValue = Convert.ToInt32(inventorydata["StartIndex"]);
            Boolean Ascending = Convert.ToBoolean(inventorydata["IsAsc"]);
            Boolean manuallRefresh = Convert.ToBoolean(inventorydata["manuallRefresh"]);
            // Unlike the numeric fields, a missing OrderByOption throws NullReferenceException,
            // because ToString is called on a null token.
            String OrderByColumn = inventorydata["OrderByOption"].ToString();
            // 3 is used only when the ConnectivityStatus property is absent from the object.
            var connectivity = 3;
            if (inventorydata["ConnectivityStatus"] != null)
            {
                connectivity = Convert.ToInt32(inventorydata["ConnectivityStatus"]);
            }
            // A missing Archived or NewlyAdded property reads as false.
            var Archived = Convert.ToBoolean(inventorydata["Archived"]);
            var NewlyAdded = Convert.ToBoolean(inventorydata["NewlyAdded"]);
            var SerialNumber = Convert.ToString(inventorydata["SerialNumber"]);
            var SerialList = new List<string>();
            // Comma lists are split without trimming or removing empty entries. "A1,B2" gives
            // ["A1","B2"], "A1, B2" gives ["A1"," B2"], "A1,,B2" keeps an empty middle entry, and
            // an empty string gives an empty list rather than [""].
            if (!SerialNumber.Equals(""))
            {
                SerialList = SerialNumber.Split(',').ToList();
            }


            // The AssignedTo, DeviceCategory, ProductName, Location and DeviceStatus lists follow
            // the same split rule as SerialNumber.
            var AssignedToList = new List<string>();
            if (!Convert.ToString(inventorydata["AssignedTo"]).Equals(""))
            {
                AssignedToList = Convert.ToString(inventorydata["AssignedTo"]).Split(',').ToList();
            }
            Int64 LastFrom=0;
            Int64 LastTo = 0;
            // The range is used only when both ends are non-empty. With LastFrom "100" and LastTo
            // empty, both stay 0 instead of forming a half-open range.
            if (!(Convert.ToString(inventorydata["LastFrom"]).Equals("")) && (!(Convert.ToString(inventorydata["LastTo"]).Equals(""))))
            {
                LastFrom = Convert.ToInt64(inventorydata["LastFrom"]);
                LastTo = Convert.ToInt64(inventorydata["LastTo"]);
            }
            Int64 FirstFrom=0;
            Int64 FirstTo = 0;
            // Same both-or-neither rule as the Last range: FirstFrom and FirstTo stay 0 unless
            // both are given.
            if (!(Convert.ToString(inventorydata["FirstFrom"]).Equals("")) && (!(Convert.ToString(inventorydata["FirstTo"]).Equals(""))))
            {
                FirstFrom = Convert.ToInt64(inventorydata["FirstFrom"]);
                FirstTo = Convert.ToInt64(inventorydata["FirstTo"]);
            }
            var DeviceCategoryList = new List<string>();
            if (!Convert.ToString(inventorydata["DeviceCategory"]).Equals(""))
            {
                DeviceCategoryList = Convert.ToString(inventorydata["DeviceCategory"]).Split(',').ToList();
            }
            List<int> deviceCategoryListInt = new List<int>();
            if (DeviceCategoryList.Count > 0)
            {
                foreach (var deviceCategory in DeviceCategoryList)
                {
                    // Only codes equal to the hardHat, Pac or Other members of Device_CategoryEnum
                    // are kept. Any other number is dropped silently, and a non-numeric entry
                    // throws FormatException. Example: three codes of which one equals a listed
                    // member give a one-element list.
                    if (Convert.ToInt32(deviceCategory) == (int)Device_CategoryEnum.hardHat || Convert.ToInt32(deviceCategory) == (int)Device_CategoryEnum.Pac || Convert.ToInt32(deviceCategory) == (int)Device_CategoryEnum.Other)
                    {
                        deviceCategoryListInt.Add(Convert.ToInt32(deviceCategory));
                    }
                   
                }
            }

            var ProductName = new List<string>();
            if (!Convert.ToString(inventorydata["ProductName"]).Equals(""))
            {
                ProductName = Convert.ToString(inventorydata["ProductName"]).Split(',').ToList();
            }

            var Location = new List<string>();
            if (!Convert.ToString(inventorydata["Location"]).Equals(""))
            {
                Location = Convert.ToString(inventorydata["Location"]).Split(',').ToList();
            }

            var DeviceStatus = new List<string>();
            if (!Convert.ToString(inventorydata["DeviceStatus"]).Equals(""))
            {
                DeviceStatus = Convert.ToString(inventorydata["DeviceStatus"]).Split(',').ToList();
            }
            // IsRequireTotalCount is always true here. OrderBy reads OrderByOption from the JSON
            // again rather than using the local copy, and Archived is stored as IsArchive.
            var inventory = new InventoryDetail()
            {

                StartIndex = indexValue,
                IsRequireTotalCount = true,
                RequiredCount = requiredCount,
                IsAsc = Ascending,
                ManuallRefresh = manuallRefresh,
                OrderBy = inventorydata["OrderByOption"].ToString(),
                ConnectedStatus = connectivity,
                IsArchive = Archived,
                NewlyAdded = NewlyAdded,
                SerialNo = SerialList,
                AssignedTo = AssignedToList,
                LastFrom = LastFrom,
                LastTo = LastTo,
                FirstFrom = FirstFrom,
                FirstTo = FirstTo,
                DeviceCategory = deviceCategoryListInt,
                ProductName = ProductName,
                Location = Location,
               
                DeviceStatus = DeviceStatus,
            };
            return inventory;
        }

        /// <summary>
        /// Same flow, checks, session flag and guid rotation as GetInventoryDeviceList. It differs
        /// only in passing true as the API's second argument and in the name it logs under.
        /// </summary>
        [HttpPost]
        public JObject GetAutoDockDeviceList(string GetAutoDockDeviceListjson)
        {
            try
            {


                JObject GetInventoryList = JObject.Parse(GetAutoDockDeviceListjson);
                InventoryDetail Inventory = Helpers.Helper.ConvertToInventoryDetail(GetInventoryList);
                JObject handle = JObject.Parse(Convert.ToString(GetInventoryList["token"]));
                string Token = Convert.ToString(handle["Token"]);
                string guids = Convert.ToString(handle["guid"]);
                string guid = (string)Session[guids];
                string sessionId = System.Web.HttpContext.Current.Session.SessionID;
                // As in the inventory action, a missing X-Csrf-Token header throws here and the
                // caller gets the error object.
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                if (Token == sessionId && guids == guid && this.Request.IsAjaxRequest())
                {
                    if (tokenHeader == clientToken)
                    {
                        GetInventoryListApi inventory = new GetInventoryListApi();
                        JObject devices = inventory.GetInventoryDeviceList(Inventory, true);
                        if (devices != null)
                        {
                            // Copies the API result so the Token property can be added without
                            // touching the original.
                            JObject json = JObject.Parse(JsonConvert.SerializeObject(devices));
                            if (Convert.ToString(json["ErrorCode"]).Equals("0"))
                            {
                                Session["getinventorylist"] = "firsttime";
                            }
                            // Same single-use guid rotation as the inventory action. A null API
                            // result leaves the old guid valid.
                            Session.Remove(guids);
                            var jsonObject = new JObject();
                            string newToken = Convert.ToString(Guid.NewGuid());
                            jsonObject.Add("Token", Token);
                            jsonObject.Add("guid", newToken);
                            Session[newToken] = newToken;
                            json.Add("Token", jsonObject);
                            return json;
                        }
                        else
                        {
                            return null;
                        }

                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }



            }
            catch (Exception ex)
            {
                // Logged at FATAL, matching the inventory list action.
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", "GetAutoDockDeviceList", "", 0, "GetAutoDockDeviceList Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");

            }
        }
        /// <summary>
        /// Returns whole seconds since 1970-01-01 UTC. DateTime subtraction ignores Kind, so a
        /// local-time value is treated as if it were UTC; convert it with ConvertLocalToGMT first
        /// when needed. Example: 1970-01-02 00:00:00 gives 86400. Convert.ToInt64 rounds the
        /// fractional seconds to the nearest whole number with halves going to even, so 1.5 s gives
        /// 2 and 2.5 s also gives 2.
        /// </summary>
        public long ConvertDateToLong(DateTime date)
        {
            TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById("UTC");
            DateTime Epoc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            Double sec = (date - Epoc).TotalSeconds;
            Int64 secInt = Convert.ToInt64(sec);
            return secInt;
        }
        /// <summary>
        /// Treats date as the server's local time and converts it to UTC with TimeZoneInfo.Local,
        /// so the server's zone decides the offset. A time that does not exist locally, such as one
        /// inside a daylight-saving gap, makes ConvertTimeToUtc throw ArgumentException.
        /// </summary>
        public DateTime ConvertLocalToGMT(DateTime date)
        {
            return TimeZoneInfo.ConvertTimeToUtc(date, TimeZoneInfo.Local);
        }
        /// <summary>
        /// Archives or unarchives one device. Only the AJAX marker and the X-Csrf-Token header are
        /// checked; there is no session token pair and no guid rotation.
        /// </summary>
        [HttpPost]
        public JObject IsArchived(string IsArchivedjson)
        {
            try
            {
                JObject jsonObject = JObject.Parse(IsArchivedjson);
                // A missing Archived property reads as false, so the request is then treated as
                // unarchiving.
                Boolean archived= Convert.ToBoolean(jsonObject["Archived"]);
                var SerialNumber = Convert.ToString(jsonObject["SerialNumber"]);
                // Numbers go through Convert.ToString first. A missing ProductId becomes "",
                // Convert.ToInt64("") throws FormatException, and the action returns the error
                // object. Both "42" and 42 parse to 42. DeviceCategory and ProductType behave the
                // same way.
                var ProductId = Convert.ToInt64(Convert.ToString(jsonObject["ProductId"]));
                var ProductName = Convert.ToString(jsonObject["ProductName"]);
                var ModelName= Convert.ToString(jsonObject["ModelName"]);
                var DeviceCategory = Convert.ToInt32(Convert.ToString(jsonObject["DeviceCategory"]));
                var ProductType = Convert.ToInt32(Convert.ToString(jsonObject["ProductType"]));

                // SetArchive does not receive this ArchiveDevice object. The call below passes the
                // individual values, including DeviceCategory, which this object does not hold, so
                // changes to the arguments belong in that call.
                ArchiveDevice archiveDevice = new ArchiveDevice();
                archiveDevice.Archived = archived;
                archiveDevice.SerialNo = SerialNumber;
                archiveDevice.ProductId = ProductId;
                archiveDevice.ProductName = ProductName;
                archiveDevice.ModelName = ModelName;
                archiveDevice.ProductType = ProductType;
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                // The body is parsed before these checks, so a malformed body gives the error
                // object even for a non-AJAX caller.
                if (this.Request.IsAjaxRequest())
                {
                    if (tokenHeader == clientToken)
                    {
                        SetArchiveApi archiveApi = new SetArchiveApi();
                        // The arguments go in positional order, so reordering them must match
                        // SetArchive's parameter list.
                        JObject getCurrentFeatureList = archiveApi.SetArchive(archived, SerialNumber, ProductId, ProductName, ModelName, DeviceCategory, ProductType);

                        // The result is returned as a serialized and reparsed copy, and a null
                        // result becomes a null response.
                        if (getCurrentFeatureList != null)
                        {
                            return JObject.Parse(JsonConvert.SerializeObject(getCurrentFeatureList));
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Logged at ERROR, like every action below.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "IsArchived", "", 0, "IsArchived Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Reads the saved column layout for the user and page names given in the JSON body; the
        /// user name does not come from the session. A GetColumns object is filled, but the API
        /// receives the two strings directly.
        /// </summary>
        public JObject GetUserColumns(string GetUserColumnsJson)
        {
            try
            {
                JObject jsonObject = JObject.Parse(GetUserColumnsJson);
                // Missing UserName or PageName properties become empty strings and are passed on
                // as they are.
                var userName = Convert.ToString(jsonObject["UserName"]);
                var pageName= Convert.ToString(jsonObject["PageName"]);
                GetColumns getColumns = new GetColumns();
                getColumns.UserName = userName;
                getColumns.PageName = pageName;
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                // Only the AJAX marker and the header are checked here, with no session token
                // pair.
                if (this.Request.IsAjaxRequest())
                {
                    if (tokenHeader == clientToken)
                    {
                        GetColumnsApi getColumnsApi = new GetColumnsApi();
                        JObject getUserColumns = getColumnsApi.Get_Columns(userName, pageName);

                        if (getUserColumns != null)
                        {
                            return JObject.Parse(JsonConvert.SerializeObject(getUserColumns));
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetUserColumns", "", 0, "GetUserColumns Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Saves a column layout. Each DisplayColumnList entry becomes a Hashtable with the keys
        /// "columnName" and "ColumnStatus". For example,
        /// [{"column_names":"Serial","column_status":true}] gives one table {columnName:"Serial",
        /// ColumnStatus:true}. The input keys and the output keys are spelled differently, and each
        /// must match its counterpart.
        /// </summary>
        public JObject SetUserColumns(string SetUserColumnsJson)
        {
            try
            {
                JObject jsonObject = JObject.Parse(SetUserColumnsJson);
                var userName = Convert.ToString(jsonObject["UserName"]);
                var pageName = Convert.ToString(jsonObject["PageName"]);
                DisplayColumnList displayColumnList = new DisplayColumnList();
                 List<Hashtable> columnDetails = new List<Hashtable>();
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                // The list is built before the AJAX and header checks. A missing DisplayColumnList
                // makes ToArray fail on a null token and returns the error object. ToArray is
                // evaluated again on every pass of the loop.
                for (int i = 0; i < jsonObject["DisplayColumnList"].ToArray().Length; i++)
                {
                    Hashtable columnHash = new Hashtable();
                    // A missing column_names gives an empty column name rather than an exception.
                    columnHash.Add("columnName", Convert.ToString(jsonObject["DisplayColumnList"][i]["column_names"]));
                    // A missing column_status reads as false.
                    columnHash.Add("ColumnStatus", Convert.ToBoolean(jsonObject["DisplayColumnList"][i]["column_status"]));
                    columnDetails.Add(columnHash);
                }
                
                if (this.Request.IsAjaxRequest())
                {
                    if (tokenHeader == clientToken)
                    {
                        SetColumnsApi setColumnsApi = new SetColumnsApi();
                        // The Hashtables are passed in the same order as the DisplayColumnList
                        // entries.
                        JObject setUserColumns = setColumnsApi.Set_Column(userName , pageName, columnDetails);

                        if (setUserColumns != null)
                        {
                            return JObject.Parse(JsonConvert.SerializeObject(setUserColumns));
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "SetUserColumns", "", 0, "SetUserColumns Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Fetches the sensor card settings without using any value from the request body. Only the
        /// AJAX and header checks guard the call.
        /// </summary>
        public JObject GetDeviceSensorDisplay(string GetSensorDisplayJson)
        {
            try
            {
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                if (this.Request.IsAjaxRequest())
                {
                    if (tokenHeader == clientToken)
                    {
                        GetSensorCardApi setSensorCardApi = new GetSensorCardApi();
                        // The API takes no arguments, so the result does not depend on the caller
                        // beyond passing the checks.
                        JObject getSensorCardDetails = setSensorCardApi.Get_SensorCards();

                        if (getSensorCardDetails != null)
                        {
                            return JObject.Parse(JsonConvert.SerializeObject(getSensorCardDetails));
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetDeviceSensorDisplay", "", 0, "GetUserColumns Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Passes the SoloSensorsToDisplay and UltraSensorsToDisplay properties through as strings.
        /// A missing property arrives as an empty string, and a nested JSON value arrives as its
        /// JSON text.
        /// </summary>
        public JObject SetDeviceSensorDisplay(string sensorsToDisplayJson)
        {
            try
            {
                // Parsed before the checks, so malformed JSON returns the error object.
                JObject jsonObject = JObject.Parse(sensorsToDisplayJson);
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                if (this.Request.IsAjaxRequest())
                {
                    if (tokenHeader == clientToken)
                    {
                        SetSensorCardApi setSensorCardApi = new SetSensorCardApi();
                        JObject setSensorCardDetails = setSensorCardApi.Set_SensorCards(Convert.ToString(jsonObject["SoloSensorsToDisplay"]), Convert.ToString(jsonObject["UltraSensorsToDisplay"]));

                        if (setSensorCardDetails != null)
                        {
                            return JObject.Parse(JsonConvert.SerializeObject(setSensorCardDetails));
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "SetDeviceSensorDisplay", "", 0, "SetDeviceSensorDisplay Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Fetches the serial-number list with only the AJAX and header checks; no session token
        /// pair is needed.
        /// </summary>
        public JObject GetSerialNumberList()
        {
            try
            {
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                if (this.Request.IsAjaxRequest())
                {
                    if (tokenHeader == clientToken)
                    {
                        GetSerialNumberListAPI serialNumberList = new GetSerialNumberListAPI();
                        JObject SerialNumberList = serialNumberList.GetSerialNumberList();
                        if (SerialNumberList != null)
                        {
                            return JObject.Parse(JsonConvert.SerializeObject(SerialNumberList));
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetSerialNumberList", "", 0, "GetSerialNumberList Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Uses the same GetSerialNumberListAPI class, but its GetDeviceNameList method. Every
        /// non-success path falls through to the single null return below.
        /// </summary>
        public JObject GetDeviceNameList()
        {
            try
            {
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                if (this.Request.IsAjaxRequest())
                {
                    if (tokenHeader == clientToken)
                    {
                        GetSerialNumberListAPI serialNumberList = new GetSerialNumberListAPI();
                        JObject SerialNumberList = serialNumberList.GetDeviceNameList();
                        if (SerialNumberList != null)
                        {
                            return JObject.Parse(JsonConvert.SerializeObject(SerialNumberList));
                        }
                     
                    }
                   
                }
                // Reached for a non-AJAX request, a header mismatch or a null API result alike.
                return null;
            }
            catch (Exception ex) {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetDeviceNameList", "", 0, "GetSerialNumberList Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }
      


        /// <summary>
        /// Fetches the assigned-to list, guarded like the other lookup actions.
        /// </summary>
        public JObject GetAssignedToList()
        {
            try
            {
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                if (this.Request.IsAjaxRequest())
                {
                    if (tokenHeader == clientToken)
                    {
                        GetAssignedToListAPI atList = new GetAssignedToListAPI();
                        JObject AssignedToList = atList.GetAssignedToList();
                        if (AssignedToList != null)
                        {
                            return JObject.Parse(JsonConvert.SerializeObject(AssignedToList));
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetAssignedToList", "", 0, "GetAssignedToList Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Fetches the pending request list. As a side effect, it stores a summary of the
        /// download-related entries in Session["DatalogDownload"], built entry by entry by
        /// AddActiveEvents.
        /// </summary>
        [HttpPost]
        public JObject GetUserRequestList()
        {
            try
            {
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                if (this.Request.IsAjaxRequest())
                {
                    if (tokenHeader == clientToken)
                    {
                        GetRequestListApi getRequestList = new GetRequestListApi();
                        JObject RequestList = getRequestList.GetRequestUserList();
                        if (RequestList != null)
                        {
                             // Copied through serialization so that the Request array can be read
                             // without depending on the API's object.
                             JObject json = JObject.Parse(JsonConvert.SerializeObject(RequestList));
                            string DownloadDataCount = "";
                            // Request is read back as text and parsed again. If it is missing, the
                            // empty string makes JArray.Parse throw and the action returns the
                            // error object.
                            JArray requestCount = JArray.Parse(Convert.ToString(json["Request"]));
                            // Entries are handled in array order, and each call returns the
                            // accumulated string extended by that entry's record.
                            for (int i = 0; i < requestCount.Count; i++)
                            {
                                DownloadDataCount = AddActiveEvents(DownloadDataCount, requestCount, i);
                            }
                            // An empty Request array leaves any earlier DatalogDownload value in
                            // place rather than clearing it. A non-empty array whose entries all
                            // have other message classes stores an empty string.
                            if (requestCount.Count > 0)
                            {
                                Session["DatalogDownload"] = DownloadDataCount;
                            }
                            
                            // The client gets the full request list, not just the summary kept in
                            // the session.
                            return json;
                        }
                        else
                        {
                            // Unlike the other lookup actions, a null API result yields the 999999
                            // error object here. A failed AJAX or header check still returns null.
                            var error =JObject.Parse("{\"ErrorCode\":999999}");
                            return (error);
                        }
                        
                    }
                }
                return null;

            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetUserRequestList", "", 0, "GetAssignedToList Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
        /// <summary>
        /// Appends one record for request[i] to downloadcount and returns the new string.
        /// DownloadData and DownloadDataFromDirectory records have seven pipe-separated fields.
        /// DataMigration adds only the MessageGUID with no pipe or comma of its own, and any other
        /// MessageClass adds nothing.
        /// </summary>
        private static string AddActiveEvents(string downloadcount, JArray request, int i)
        {
            switch (Convert.ToString(request[i]["MessageClass"]))
            {
                case "DownloadData":
                    // Whether a comma follows depends on i being the last index of the whole
                    // array, not on being the last matching entry. Example with two DownloadData
                    // entries: "P1|S1|G1|7|Datalog|2|M1,P2|S2|G2|8|Datalog|2|M2".
                    if (i != (request.Count - 1))
                    {
                        // Joining a JToken to a string uses the token's text, so a missing field
                        // adds an empty string. A missing DeviceCommonInfo object throws
                        // NullReferenceException, which the caller turns into the error object.
                        downloadcount += request[i]["DeviceCommonInfo"]["ProductName"] + "|" + request[i]["DeviceCommonInfo"]["SerialNumber"] + "|" + request[i]["MessageGUID"] + "|" + request[i]["DeviceCommonInfo"]["ProductId"] + "|Datalog" + "|" + request[i]["DeviceCommonInfo"]["ProductType"] + "|" + request[i]["DeviceCommonInfo"]["ModalName"] + ",";
                    }
                    else
                    {
                        // Same record as above without the trailing comma, because this is the
                        // array's last element.
                        downloadcount += request[i]["DeviceCommonInfo"]["ProductName"] + "|" + request[i]["DeviceCommonInfo"]["SerialNumber"] + "|" + request[i]["MessageGUID"] + "|" + request[i]["DeviceCommonInfo"]["ProductId"] + "|Datalog" + "|" + request[i]["DeviceCommonInfo"]["ProductType"] + "|" + request[i]["DeviceCommonInfo"]["ModalName"];
                    }
                    break;



                case "DownloadDataFromDirectory":

                    // ProductType equal to ProductType.Ultra gives "BW", and any other value gives
                    // "RAE". Convert.ToInt16 throws for a value outside the short range.
                    var DeviceType = Convert.ToInt16(request[i]["DeviceCommonInfo"]["ProductType"]) == (int)ProductType.Ultra ? "BW" : "RAE";
                    if (i != (request.Count - 1))
                    {
                        // Keeps the seven-field layout of DownloadData. For example,
                        // "BW|NA|G3||Datalog|5|" has "NA" as the serial field, an empty product-id
                        // field and an empty last field.
                        downloadcount += DeviceType + "|NA|" + request[i]["MessageGUID"] + "|" + "|Datalog" + "|" + request[i]["DeviceCommonInfo"]["ProductType"] + "|" + ",";
                    }
                    else
                    {
                        // Same record without the comma, for the array's last element.
                        downloadcount += DeviceType + "|NA|" + request[i]["MessageGUID"] + "|" + "|Datalog" + "|" + request[i]["DeviceCommonInfo"]["ProductType"] + "|";
                    }
                    break;

                case "DataMigration":
                    downloadcount += request[i]["MessageGUID"];
                    break;
            }

            return downloadcount;
        }
        /// <summary>
        /// Assigns a device to a user or removes that assignment. Here the session token and guid
        /// are checked first, and the AJAX and header checks are nested inside. Every failed check
        /// returns null, and the guid rotates only when the API returns a result.
        /// </summary>
        [HttpPost]
        public JObject AssignedDeviceToUser(string assignedToUserJson)
        {
            try
            {
                JObject jsonObject = JObject.Parse(assignedToUserJson);
                AssignedDeviceModel assignedDevice = new AssignedDeviceModel();
                assignedDevice.ModelNumber =Convert.ToString(jsonObject["ModelNumber"]);
                assignedDevice.SerialNumber = Convert.ToString(jsonObject["SerialNumber"]);
                // ProductId and ProductType go through Convert.ToString first, so missing values
                // throw FormatException and produce the error object. A missing assigned property
                // reads as false.
                assignedDevice.ProductId = Convert.ToInt64(Convert.ToString(jsonObject["ProductId"]));
                assignedDevice.ProductName = Convert.ToString(jsonObject["ProductName"]);
                assignedDevice.ProductType = Convert.ToInt32(Convert.ToString(jsonObject["ProductType"]));
                assignedDevice.UserName = Convert.ToString(jsonObject["UserName"]);
                assignedDevice.assign = Convert.ToBoolean(jsonObject["assigned"]);
                // Same nested-JSON token handling as the inventory actions, so a missing token
                // throws before any check.
                JObject handle = JObject.Parse(Convert.ToString(jsonObject["token"]));
                string Token = Convert.ToString(handle["Token"]);
                string guids = Convert.ToString(handle["guid"]);
                string guid = (string)Session[guids];
                string sessionId = System.Web.HttpContext.Current.Session.SessionID;
                if (Token == sessionId && guids == guid)
                {
                    // The header is read only after the token check passes, so a request without
                    // the header but with a wrong token returns null rather than the error object.
                    string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                    string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                    if (this.Request.IsAjaxRequest())
                    {
                        if (tokenHeader == clientToken)
                        {
                            AssignedDeviceToUserAPI assignedDeviceApi = new AssignedDeviceToUserAPI();
                            // The whole model goes to the API in one call; the user name comes
                            // from the request body, not from the session.
                            JObject assignDevice = assignedDeviceApi.AssignedDeviceToUser(assignedDevice);
                            if (assignDevice != null)
                            {
                                JObject json = JObject.Parse(JsonConvert.SerializeObject(assignDevice));
                                // Same single-use rotation as the inventory actions: the old guid
                                // is dropped, and a new one is stored as both key and value and
                                // returned under Token.
                                Session.Remove(guids);
                                var tokenObject = new JObject();
                                string newToken = Convert.ToString(Guid.NewGuid());
                                tokenObject.Add("Token", Token);
                                tokenObject.Add("guid", newToken);
                                Session[newToken] = newToken;
                                json.Add("Token", tokenObject);
                                return json;
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }

                }


                // Shared null return for any failed check.
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "AssignedDeviceToUser", "", 0, "AssignedDeviceToUser Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
        /// <summary>
        /// Returns the client's message table as a JSON array string of {id, value, Header}
        /// objects. For most entries, value is LanguageHelper.GetByKey("ErrorMsg" + id), and Header
        /// is Alert, Error or Message. The session token and guid are checked but not used up, so
        /// the same guid can fetch the table again and still works for the other token-checked
        /// actions.
        /// </summary>
        [HttpPost]
        public string ResponseErrorCode(string geterrorjson)
        {
            try
            {
                JObject getheader = JObject.Parse(geterrorjson);

                // Same token parsing as the other actions; a missing token throws and, because of
                // the catch below, yields null.
                JObject handle = JObject.Parse(Convert.ToString(getheader["token"]));
                string Token = Convert.ToString(handle["Token"]);
                string guids = Convert.ToString(handle["guid"]);
                string guid = (string)Session[guids];
                string sessionId = System.Web.HttpContext.Current.Session.SessionID;

                if (Token == sessionId && guids == guid)
                {
                    string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                    string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                    // Application["UserLocale"] is one application-wide value, not a per-user one.
                    // If it is missing, ToString throws, the catch logs it, and the method returns
                    // null. An unknown culture name also throws, when the CultureInfo is created.
                    String cd = (String)System.Web.HttpContext.Current.Application["UserLocale"].ToString();
                    // The UI culture is set on the current thread before the string is built, so
                    // every GetByKey call below runs under it. The previous culture is not
                    // restored afterwards.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(cd);
                    // The AJAX and header checks come after the locale is set, so a failing
                    // request still changes the thread's UI culture.
                    if (this.Request.IsAjaxRequest())
                    {
                        if (tokenHeader == clientToken)
                        {

                            // The text is built by string concatenation rather than a serializer,
                            // so each message is inserted exactly as GetByKey returns it. A new
                            // entry must copy the pattern, including the comma after every element
                            // except the last.
                            return "["
                            + "{\"id\":\"1\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg1") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10000\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10000") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10001\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10001") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10100\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10100") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"10101\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10101") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10102\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10102") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10103\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10103") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10104\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10104") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"10105\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10105") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10106\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10106") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10107\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10107") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10108\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10108") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"10109\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10109") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10110\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10110") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"100\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg100") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"101\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg101") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"102\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg102") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"103\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg103") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"104\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg104") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"105\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg105") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"106\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg106") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"107\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg107") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"108\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg108") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"109\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg109") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"110\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg110") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"111\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg111") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"112\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg112") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"113\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg113") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"30000\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30000") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30001\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30001") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30002\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30002") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30003\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30003") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30004\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30004") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30005\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30005") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30006\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30006") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30007\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30007") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30008\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30008") + "\",\"Header\":\"Message\"},"


                            + "{\"id\":\"999999\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg999999") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"300\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg300") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"301\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg301") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"302\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg302") + "\",\"Header\":\"Message\"},"



                            //Sensor Configuration

                            + "{\"id\":\"20000\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20000") + "\",\"Header\":\"Message\"},"

                            + "{\"id\":\"20001\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20001") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"20002\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20002") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"20003\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20003") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"20004\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20004") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"20005\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20005") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"20006\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20006") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"20007\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20007") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"10201\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10201") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10202\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10202") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"10203\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10203") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"10204\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10204") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"10205\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10205") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10206\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10206") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"10207\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10207") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10208\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10208") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10209\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10209") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10211\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10211") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10212\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10212") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"10214\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10214") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10215\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10215") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10216\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10216") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10217\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10217") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10218\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10218") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10219\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10219") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10220\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10220") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10222\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10222") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10223\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10223") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10224\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10224") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10225\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10225") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10226\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10226") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10227\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10227") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"11\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg11") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"12\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg12") + "\",\"Header\":\"Alert\"},"


                            + "{\"id\":\"114\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg114") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"115\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg115") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"116\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg116") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10002\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10002") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"117\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg117") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"118\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg118") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"119\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg119") + "\",\"Header\":\"Error\"},"

                            + "{\"id\":\"120\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg120") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"200\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg200") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"121\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg121") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"124\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg124") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"10004\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10004") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10005\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10005") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10111\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10111") + "\",\"Header\":\"Message\"},"

                            + "{\"id\":\"50001\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg50001") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"50002\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg50002") + "\",\"Header\":\"Alert\"},"


                            + "{\"id\":\"30015\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg50001") + "\",\"Header\":\"Alert\"},"

                            //NHNotification
                            + "{\"id\":\"60003\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg60003") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"60004\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg60004") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"60005\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg60005") + "\",\"Header\":\"Message\"},"

                            //facility
                            + "{\"id\":\"70004\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg70004") + "\",\"Header\":\"Message\"},"

                            //Smtp
                            + "{\"id\":\"90003\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg90003") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"90004\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg90004") + "\",\"Header\":\"Message\"},"

                            + "{\"id\":\"31102\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg31102") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"31103\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg31103") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"31105\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg31105") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"31196\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg31106") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"31107\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg31107") + "\",\"Header\":\"Message\"},"

                            + "{\"id\":\"31109\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg31109") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"31110\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg31110") + "\",\"Header\":\"Message\"},"

                            + "{\"id\":\"1000001\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg1000001") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"1000002\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg1000002") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"1000006\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg1000006") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"1000007\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg1000007") + "\",\"Header\":\"Message\"},"

                            + "{\"id\":\"31129\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg31129") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"31111\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg31111") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"31119\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg31119") + "\",\"Header\":\"Message\"},"

                            + "{\"id\":\"1000008\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg1000008") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"1000011\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg1000011") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"3033\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg3033") + "\",\"Header\":\"Message\"},"

                            + "{\"id\":\"31128\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg31128") + "\",\"Header\":\"Message\"},"

                            + "{\"id\":\"70007\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg70007") + "\",\"Header\":\"Message\"}]";
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Control falls through to the null return, so callers
                // never receive the 999999 object from this method.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "ResponseErrorCode", "", 0, "ResponseErrorCode Exception: " + ex.Message, "");
            }
            // Shared null return for failed checks and for exceptions.
            return null;
        }
        /// <summary>
        /// Same checks, locale handling and output format as ResponseErrorCode, with a shorter
        /// table: it leaves out the 31xxx, 1000xxx and 3033 entries and ends with 70007. The guid
        /// is not used up here either.
        /// </summary>
        [HttpPost]
        public string OuterResponseErrorCode(string geterrorjson)
        {
            try
            {
                JObject getheader = JObject.Parse(geterrorjson);

                // Token parsing as in ResponseErrorCode; a missing or malformed token leads to a
                // logged exception and a null result.
                JObject handle = JObject.Parse(Convert.ToString(getheader["token"]));
                string Token = Convert.ToString(handle["Token"]);
                string guids = Convert.ToString(handle["guid"]);
                string guid = (string)Session[guids];
                string sessionId = System.Web.HttpContext.Current.Session.SessionID;

                if (Token == sessionId && guids == guid)
                {
                    string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                    string tokenHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                    // Reads the same application-wide locale; a missing value throws, and the
                    // method returns null through the catch.
                    String cd = (String)System.Web.HttpContext.Current.Application["UserLocale"].ToString();
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(cd);
                    // As in ResponseErrorCode, these checks run only after the thread's UI culture
                    // has been changed.
                    if (this.Request.IsAjaxRequest())
                    {
                        if (tokenHeader == clientToken)
                        {

                            // This table is separate from ResponseErrorCode's, so a text added to
                            // one must also be added here if both callers need it.
                            return "["
                            + "{\"id\":\"1\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg1") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10000\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10000") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10001\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10001") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10100\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10100") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"10101\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10101") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10102\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10102") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10103\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10103") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10104\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10104") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"10105\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10105") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10106\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10106") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10107\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10107") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10108\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10108") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"10109\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10109") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10110\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10110") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"100\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg100") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"101\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg101") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"102\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg102") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"103\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg103") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"104\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg104") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"105\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg105") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"106\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg106") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"107\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg107") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"108\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg108") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"109\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg109") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"110\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg110") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"111\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg111") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"112\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg112") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"113\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg113") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"30000\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30000") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30001\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30001") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30002\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30002") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30003\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30003") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30004\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30004") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30005\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30005") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30006\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30006") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30007\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30007") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"30008\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg30008") + "\",\"Header\":\"Message\"},"


                            + "{\"id\":\"999999\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg999999") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"300\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg300") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"301\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg301") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"302\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg302") + "\",\"Header\":\"Message\"},"



                            //Sensor Configuration

                            + "{\"id\":\"20000\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20000") + "\",\"Header\":\"Message\"},"

                            + "{\"id\":\"20001\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20001") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"20002\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20002") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"20003\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20003") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"20004\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20004") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"20005\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20005") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"20006\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20006") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"20007\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg20007") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"10201\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10201") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10202\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10202") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"10203\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10203") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"10204\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10204") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"10205\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10205") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10206\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10206") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"10207\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10207") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10208\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10208") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10209\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10209") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10211\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10211") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10212\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10212") + "\",\"Header\":\"Alert\"},"

                            + "{\"id\":\"10214\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10214") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10215\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10215") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10216\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10216") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10217\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10217") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10218\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10218") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10219\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10219") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10220\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10220") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10222\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10222") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10223\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10223") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10224\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10224") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10225\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10225") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10226\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10226") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10227\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10227") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"11\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg11") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"12\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg12") + "\",\"Header\":\"Alert\"},"


                            + "{\"id\":\"114\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg114") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"115\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg115") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"116\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg116") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10002\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10002") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"117\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg117") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"118\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg118") + "\",\"Header\":\"Error\"},"
                            + "{\"id\":\"119\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg119") + "\",\"Header\":\"Error\"},"

                            + "{\"id\":\"120\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg120") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"200\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg200") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"121\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg121") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"124\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg124") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"10004\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10004") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10005\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10005") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"10111\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg10111") + "\",\"Header\":\"Message\"},"

                            + "{\"id\":\"50001\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg50001") + "\",\"Header\":\"Alert\"},"
                            + "{\"id\":\"50002\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg50002") + "\",\"Header\":\"Alert\"},"


                            + "{\"id\":\"30015\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg50001") + "\",\"Header\":\"Alert\"},"

                            //NHNotification
                            + "{\"id\":\"60003\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg60003") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"60004\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg60004") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"60005\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg60005") + "\",\"Header\":\"Message\"},"

                            //facility
                            + "{\"id\":\"70004\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg70004") + "\",\"Header\":\"Message\"},"

                            //Smtp
                            + "{\"id\":\"90003\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg90003") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"90004\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg90004") + "\",\"Header\":\"Message\"},"
                            + "{\"id\":\"70007\",\"value\":\"" + LanguageHelper.GetByKey("ErrorMsg70007") + "\",\"Header\":\"Message\"}]";
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Logged like ResponseErrorCode, and the method still returns null after logging.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "OuterResponseErrorCode", "", 0, "ResponseErrorCode Exception: " + ex.Message, "");
            }
            return null;
        }

    }
}
