/*
 * Sends a device-status request with GetAll set and returns the GetAllDeviceStatusResponse as a
 * JObject. A null reply, or an exception (which is logged), yields null.
 */
using System;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class DeviceStatusOperationApi
    {
        private static readonly log4net.ILog logger =
        log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public JObject GetDeviceStatus()
        {
            try
            {
                // GetAll is the only request field set here.
                var deviceStatusRequest = new GetDeviceStatus()
                {
                    GetAll = true
                };
                var response = ApiPost.SendMessage<GetDeviceStatus, GetAllDeviceStatusResponse>(deviceStatusRequest);
                if (response != null)
                {
                    // Serializing and re-parsing turns the typed reply into a JObject for the
                    // caller.
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
            }
            catch (System.Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetDeviceStatus", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\DeviceStatusOperationApi.cs", 31, string.Format("Get Location Fields Exception: {0}", ex.Message), String.Empty);
            }
            return null;
        }
    }
}
