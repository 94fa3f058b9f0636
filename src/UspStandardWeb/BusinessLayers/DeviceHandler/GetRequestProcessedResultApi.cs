/*
 * Looks up the processed result of an earlier request by its message GUID string and returns the
 * service's reply as JSON. CheckFirmwareUpdate copies the given string into MessageGUID unchanged,
 * with no format check here, and sends it. Errors are logged and swallowed, returning null.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using WebApplication.Utilities;
using com.honeywell.usp.message.operations.devicemanagement;
using com.honeywell.usp.common.applicationlogger;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class GetRequestProcessedResultApi
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This method will get the processed result of the request with the given guid
        /// </summary>
        /// <returns></returns>
        public JObject CheckFirmwareUpdate(string guid)
        {
            try
            {
                GetRequestProcessedResult objGetRequestProcessedResult = new GetRequestProcessedResult();
                // A null or malformed guid is sent unchanged.
                objGetRequestProcessedResult.MessageGUID = guid;

                GetRequestProcessedResultResponse checkFirmwareUpdateResponse = ApiPost.SendMessage<GetRequestProcessedResult, GetRequestProcessedResultResponse>(objGetRequestProcessedResult);
                // A null reply falls through to the final null return.
                if (checkFirmwareUpdateResponse != null)
                    return JObject.Parse(JsonConvert.SerializeObject(checkFirmwareUpdateResponse));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "CheckFirmwareUpdate", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetRequestProcessedResultApi.cs", 33,
                    "GetRequestProcessedResult Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }
    }



}
