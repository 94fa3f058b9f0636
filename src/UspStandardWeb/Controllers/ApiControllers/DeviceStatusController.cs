/*
 * Exposes a GET action that returns the device count status built by a new
 * DeviceStatusOperationApi, unchanged. If that throws, the exception message is written to the
 * application logger at ERROR level and the caller receives {"ErrorCode":999999} instead.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Web;
using System.Web.Mvc;
using UspStandardWeb.BusinessLayers.DeviceHandler;
using UspStandardWeb.Helpers;
using UspStandardWeb.Models;

namespace UspStandardWeb.Controllers.ApiControllers
{
    /// <summary>
    /// Device API controller.
    /// </summary>
    public class DeviceStatusController : Controller
    {
        #region "Get Device Status"

        /// <summary>
        /// Gets the device count status.   
        /// </summary>        
        [HttpGet]
        public JObject GetDeviceStatus()
        {
            try
            {
                var deviceApi = new DeviceStatusOperationApi();
                // The api's JObject is passed straight through, with no re-serialization or
                // error-code mapping here.
                return deviceApi.GetDeviceStatus();
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(com.honeywell.usp.common.applicationlogger.LogLevel.ERROR, null, 0, string.Empty, nameof(GetDeviceStatus), "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\DeviceStatusController.cs", 25, "Get Device Status Exception: " + ex.Message, string.Empty);
                // Same fixed error body as the device-log actions, so callers can't tell the
                // failure's cause.
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
        #endregion
    }
}
