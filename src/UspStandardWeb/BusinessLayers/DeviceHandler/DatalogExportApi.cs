/*
 * Starts a bulk data-log export and asks for its status through ApiPost.SendMessage, returning
 * each reply as a JObject or null. The two methods share no state, and the status request carries
 * no identifier, so it names no particular export.
 */
using com.honeywell.usp.message.operations.database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using WebApplication.Utilities;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class DatalogExportApi
    {
        private static readonly log4net.ILog logger =
           log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public JObject InitBulkDataExport(InitBulkDatalogExport exportDataRequest)
        {
            try
            {
                CommonResponse response = null;
                // The caller's request is sent unchanged; a null reply and a logged exception both
                // end in null.
                response = ApiPost.SendMessage<InitBulkDatalogExport, CommonResponse>(exportDataRequest);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "InitBulkDataExport", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\DatalogExportApi.cs", 39, string.Format("GetSessionLogs Exception: {0}", ex.Message), string.Empty);
            }
            return null;
        }

        public JObject GetDatalogExportStatus()
        {
            try
            {
                // The status request is sent empty. An exception here is swallowed by the catch
                // below without a log entry, and null is returned.
                var response = ApiPost.SendMessage<GetBulkDatalogExportStatus, GetBulkDatalogExportStatusResponse>(new GetBulkDatalogExportStatus());
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
            }
            catch (Exception)
            {

            }
            return null;
        }
    }
}
