/*
 * Requests the database used status from the service. The request is tagged with a newly generated
 * GUID, and the reply comes back as JSON with that GUID added under "GetDatabaseUsedStatusToken".
 * No fields of the request are set here. Failures are logged and swallowed and end in null.
 */
using System;
using System.Reflection;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class GetDatabaseUsedStatusApi
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Get database used status
        /// </summary>
        /// <returns></returns>
        public JObject GetDatabaseUsedStatus()
        {
            try
            {
                GetDatabaseUsedStatus objGetDatabaseUsedStatus = new GetDatabaseUsedStatus();
                // The GUID passed with the request is the very value added to the returned JSON,
                // so the caller receives the exact token the request was sent with.
                Guid uniqueId = new Guid();
                uniqueId = Guid.NewGuid();
                GetDatabaseUsedStatusResponse objGetDatabaseUsedStatusResponse = ApiPost.SendMessage<GetDatabaseUsedStatus, GetDatabaseUsedStatusResponse>(objGetDatabaseUsedStatus, uniqueId);

                if (objGetDatabaseUsedStatusResponse != null)
                {
                    JObject jObject = JObject.Parse(JsonConvert.SerializeObject(objGetDatabaseUsedStatusResponse));
                    jObject.Add("GetDatabaseUsedStatusToken", uniqueId);
                    return jObject;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "GetDatabaseUsedStatus", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetDatabaseUsedStatusApi.cs", 46, "GetDatabaseUsedStatus Exception: " + ex.Message, "", Array.Empty<object>());
            }
            // Null covers both a missing reply and a logged exception.
            return null;
        }
    }

}
