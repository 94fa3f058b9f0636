/*
 * Looks up a user's display columns for a page. The user name and page name go into a
 * GetUserDisplayColumn request, which is sent through ApiPost.SendMessage with no token, and the
 * typed reply is returned as a JObject. Neither argument is checked, so null or empty values are
 * sent as given. A null reply or a caught exception, which is logged with its message first, gives
 * null.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DataHandler
{
    public class GetColumnsApi
    {
        #region Get Columns API //

        /// <summary>
        /// log4net logger keyed to the declaring type, resolved once by reflection when the static
        /// field is initialized.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        public JObject Get_Columns(string username,string pagename)
        {
            try
            {
                GetUserDisplayColumn getColumns = new GetUserDisplayColumn();
                // Both arguments are copied into the request without validation.
                getColumns.UserName = username;
                getColumns.PageName = pagename;
                GetUserDisplayColumnResponse getColumnsResponse = ApiPost.SendMessage<GetUserDisplayColumn, GetUserDisplayColumnResponse>(
                    getColumns, null);

                if (getColumnsResponse != null)
                {
                    // Serializing and then parsing turns the typed reply into a JSON tree for the
                    // caller.
                    return JObject.Parse(JsonConvert.SerializeObject(getColumnsResponse));
                }

                return null;
            }
            catch (Exception exception)
            {
                ApplicationLogger.Instance.LogEntry(
                      LogLevel.Error,
                      exception
                      ,
                      0,
                      string.Empty,
                      MethodBase.GetCurrentMethod().Name,
                      "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\GetColumnsApi.cs",
                      36,
                      "GetColumns Exception: " + exception.Message,
                       string.Empty
                      );

            }
            // Reached only after a caught exception, because both paths in the try block return.
            return null;

        }
        #endregion //Get Columns API//
    }
}
