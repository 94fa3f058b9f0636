/*
 * Requests a device's default configuration, filling the request with serial number, product type
 * and product name from the UI model, and returns the reply as JSON. Unlike GetDeviceConfigResult,
 * it copies no device category and stores nothing in session. The reply is still read as the same
 * GetDeviceConfigurationResponse type. Exceptions are logged and swallowed; null means failure or
 * no reply.
 */
using System;
using System.Reflection;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.devicemanagement;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UspStandardWeb.UIModels.GetDeviceModel;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class GetDeviceDefaultConfigurationApi
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This method will GetDeviceConfiguration
        /// </summary>
        /// <param name="getDeviceConfigmodel"></param>
        /// <returns></returns>
        public JObject getDeviceDefaultConfiguration(GetDeviceConfigurationModel getDeviceConfigmodel)
        {
            try
            {
                // Takes the same GetDeviceConfigurationModel as the live configuration call, so
                // one UI model can drive both requests.
                GetDeviceDefaultConfiguration getDeviceDefaultConfiguration= new GetDeviceDefaultConfiguration();
                getDeviceDefaultConfiguration.DeviceSerialNumber = getDeviceConfigmodel.SerialNumber;
                getDeviceDefaultConfiguration.ProductType = getDeviceConfigmodel.ProductType;
                getDeviceDefaultConfiguration.ProductName = getDeviceConfigmodel.ProductName;

                GetDeviceConfigurationResponse objGetDeviceConfigurationResponse = ApiPost.SendMessage<GetDeviceDefaultConfiguration,GetDeviceConfigurationResponse>(getDeviceDefaultConfiguration);

                // On a null reply, control falls through to the final null return.
                if (objGetDeviceConfigurationResponse != null)
                    return JObject.Parse(JsonConvert.SerializeObject(objGetDeviceConfigurationResponse));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "getDeviceDefaultConfiguration", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetDeviceDefaultConfigurationApi.cs", 50, "GetDeviceConfiguration Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }
    }
}
