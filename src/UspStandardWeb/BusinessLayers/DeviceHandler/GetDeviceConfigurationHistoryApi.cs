/*
 * Declares a device configuration history lookup that, as shown, sends no request and returns null
 * for every input model. The model argument is not read.
 */
using System;
using System.Reflection;
using com.honeywell.usp.common.applicationlogger;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UspStandardWeb.UIModels.GetDeviceModel;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    /// <summary>
    /// Has the same shape as the other handlers here: a static logger and one public method that
    /// returns a JObject or null.
    /// </summary>
    public class GetDeviceConfigurationHistoryApi
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This method will GetDeviceConfigurationHistory
        /// </summary>
        /// <param name="objGetDeviceConfigurationHistoryModel"></param>
        /// <returns></returns>
        public JObject GetDeviceConfigurationHistory(GetDeviceConfigurationHistoryModel objGetDeviceConfigurationHistoryModel)
        {
            try
            {
                // Returns before any request is built, so callers always receive null.
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "GetDeviceConfigurationHistory", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetDeviceConfigurationHistoryApi.cs", 45, "GetDeviceConfigurationHistory Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }
    }

}
