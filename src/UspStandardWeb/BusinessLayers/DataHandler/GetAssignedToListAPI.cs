/*
 * Fetches the worker list for the assigned-to choices. It sends a GetAllWorker request through
 * ApiPost.SendMessage with no token and returns the GetAllWorkerResponse reply as a JObject. A
 * null reply and a caught exception both give null, and the exception is first logged with its
 * message through ApplicationLogger.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.user;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DataHandler
{
    public class GetAssignedToListAPI
    {
        #region Get Assigned To List API //

        /// <summary>
        /// log4net logger keyed to the declaring type, resolved once by reflection when the static
        /// field is initialized.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        public JObject GetAssignedToList()
        {
            try
            {
                // The request is sent without setting any of its fields.
                GetAllWorker getAllWorker = new GetAllWorker();
                GetAllWorkerResponse getAllWorkerResponse = ApiPost.SendMessage<GetAllWorker, GetAllWorkerResponse>(
                    getAllWorker, null);

                if (getAllWorkerResponse != null)
                {
                    // Serializing and then parsing turns the typed reply into a JSON tree for the
                    // caller.
                    return JObject.Parse(JsonConvert.SerializeObject(getAllWorkerResponse));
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
                      "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\GetAssignedToListAPI.cs",
                      35,
                      "GetAssignedToList Exception: " + exception.Message,
                        string.Empty
                      );

            }
            // Reached only after a caught exception, because both paths in the try block return.
            return null;

        }
        #endregion //Get Assigned To List API//
    }
}
