/*
 * Fetches the request list from the device management service with an empty GetRequestList request
 * and returns the reply as JSON. Errors are logged and swallowed; null means either a failure or
 * no response.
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
    public class GetRequestListApi
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This method will get the request user list
        /// </summary>
        /// <returns></returns>
        public JObject GetRequestUserList()
        {
            try
            {
                // Nothing is set on the request, so every call sends the same message.
                GetRequestList getRequestList = new GetRequestList();

                GetRequestListResponse getRequestListResponse = ApiPost.SendMessage<GetRequestList, GetRequestListResponse>(getRequestList);

                // Serializing and then parsing gives a JObject whose properties follow the reply's
                // JSON serialization.
                if (getRequestListResponse != null)
                    return JObject.Parse(JsonConvert.SerializeObject(getRequestListResponse));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "GetRequestUserList", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetRequestListApi.cs", 40, "getDeviceEvents Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }
    }

}
