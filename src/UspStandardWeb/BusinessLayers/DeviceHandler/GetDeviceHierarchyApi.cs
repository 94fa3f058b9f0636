/*
 * Looks up a device hierarchy by reading SerialNumber and ProductType from a loosely typed JSON
 * input. It sends a hierarchy request through ApiPost and returns the reply as JSON. Exceptions,
 * including those from a null input, are logged and swallowed, ending in null.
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
    public class GetDeviceHierarchyApi
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Get device hierarchy
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <returns></returns>
        public JObject GetHierarchy(JObject deviceInfo)
        {
            try
            {
                GetDeviceHierarchy getHierarchyRequest = new GetDeviceHierarchy();
                // Convert.ToString gives an empty string when the key is missing, so a request
                // without a serial number still goes out.
                var serialNumber = Convert.ToString(deviceInfo["SerialNumber"]);
                // Convert.ToInt32 yields 0 when the key is missing and throws for text that is not
                // a number, which ends in the catch.
                var productType = Convert.ToInt32(deviceInfo["ProductType"]);

                // The serial number is set only when it is non-empty. For example,
                // {"ProductType":2} sends product type 2 with no serial number assigned.
                if (!serialNumber.Equals(""))
                {
                    getHierarchyRequest.SerialNumber = serialNumber;
                }

                getHierarchyRequest.ProductType = productType;

                GetDeviceHierarchyResponse objGetDeviceHierarchyResponse = ApiPost.SendMessage<GetDeviceHierarchy, GetDeviceHierarchyResponse>(getHierarchyRequest);

                if (objGetDeviceHierarchyResponse != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(objGetDeviceHierarchyResponse));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "GetHierarchy", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetDeviceHierarchyApi.cs", 41, "getDeviceHierarchy Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }
    }
}
