/*
 * Saves which display columns a user has switched on or off for a named page. It builds the
 * request from a list of hashtables and returns the response as a JObject, or null when the
 * response is null or an exception is caught and logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using WebApplication.Utilities;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.models.common;
using log4net;
using com.honeywell.usp.common.applicationlogger;

namespace UspStandardWeb.BusinessLayers.DataHandler
{
    public class SetColumnsApi
    {
        public JObject Set_Column(String user_name, String display_page_name, List<Hashtable> columnList)
        {
            try
            {
                SetUserDisplayColumn SetUserDisplayColumnObj = new SetUserDisplayColumn();
                SetUserDisplayColumnObj.UserName = user_name;
                SetUserDisplayColumnObj.PageName = display_page_name;
                SetUserDisplayColumnObj.DisplayColumnList = new DisplayColumnList();


                for (int i = 0; i < columnList.Count; i++)
                {
                    // Each hashtable is read at the keys "columnName" and "ColumnStatus". A
                    // missing columnName gives an empty name. ColumnStatus goes through bool
                    // parsing, so "true" or "False" work, while "1", an empty value or a missing
                    // key throws FormatException and the whole call returns null.
                    Hashtable tab = columnList[i];
                    DisplayColumn displaycolumn = new DisplayColumn();
                    displaycolumn.ColumnName = Convert.ToString(tab["columnName"]);
                    displaycolumn.ColumnStatus = Convert.ToBoolean(Convert.ToString(tab["ColumnStatus"]));
                    SetUserDisplayColumnObj.DisplayColumnList.DisplayColumn.Add(displaycolumn);
                }


                var rsp = ApiPost.SendMessage<SetUserDisplayColumn, CommonResponse>(SetUserDisplayColumnObj);

                if (rsp != null)
                {

                    var JsonobjStr = JsonConvert.SerializeObject(rsp);
                    JObject objJson = JObject.Parse(JsonobjStr);
                    return objJson;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "Set_Column", "", 48, "SetColumnsApi Exception: " + ex.Message, "");
            }
            return null;
        }
        private static readonly log4net.ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
