/*
 * Fetches device configuration in three ways, each by sending one request through ApiPost and
 * returning the reply as a JSON object: live for a device by serial number and product, from a
 * configuration file, and as the default configuration file path. The two configuration calls also
 * look for a microdock dock station with modules in the reply. When one is found, its module list
 * is stored in the ASP.NET session under "modules", where any code in the same session can read
 * it. Every method logs exceptions and returns null, so null covers both failure and an empty
 * reply.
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
    /// <summary>
    /// Stateless apart from the static logger; the only shared state it touches is the "modules"
    /// session entry.
    /// </summary>
    public class GetDeviceConfigurationApi
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This method will GetDeviceConfiguration
        /// </summary>
        /// <param name="getDeviceConfigModel"></param>
        /// <returns></returns>
        public JObject GetDeviceConfigResult(GetDeviceConfigurationModel getDeviceConfigModel)
        {
            try
            {
                // A null model throws here, which ends in the catch and a null return.
                GetDeviceConfiguration objGetDeviceConfiguration = new GetDeviceConfiguration();
                objGetDeviceConfiguration.DeviceSerialNumber = getDeviceConfigModel.SerialNumber;
                objGetDeviceConfiguration.ProductType = getDeviceConfigModel.ProductType;
                objGetDeviceConfiguration.ProductName = getDeviceConfigModel.ProductName;

                // DeviceCategory is copied only for product type 4; for every other type the
                // request goes out without it being set here.
                if (getDeviceConfigModel.ProductType == 4)
                {
                    // For Dock Station Added Device Category information  
                    objGetDeviceConfiguration.DeviceCategory = getDeviceConfigModel.DeviceCategory;
                }


                GetDeviceConfigurationResponse objGetDeviceConfigurationResponse = ApiPost.SendMessage<GetDeviceConfiguration, GetDeviceConfigurationResponse>(objGetDeviceConfiguration);
                if (objGetDeviceConfigurationResponse != null)
                {
                    // The JSON is built before the session step, so the returned object is the
                    // same whether or not modules are stored.
                    JObject deviceConfig = JObject.Parse(JsonConvert.SerializeObject(objGetDeviceConfigurationResponse));
                    // The modules are saved only when there is dock station info, its product name
                    // contains "microdock" in any letter case, and it has at least one module.
                    // Otherwise the session entry keeps whatever it held before. Outside a request
                    // HttpContext.Current is null, so the assignment throws and the method returns
                    // null.
                    if (objGetDeviceConfigurationResponse.DockStationConfigInfo != null && objGetDeviceConfigurationResponse.DockStationConfigInfo.DeviceCommonInfo.ProductName.ToLower().Contains("microdock") &&
                        objGetDeviceConfigurationResponse.DockStationConfigInfo.Modules.Count > 0)

                        System.Web.HttpContext.Current.Session["modules"] = objGetDeviceConfigurationResponse.DockStationConfigInfo.Modules;

                    // Returned whether or not anything was stored in session.
                    return deviceConfig;

                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "GetDeviceConfigResult", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetDeviceConfigurationApi.cs", 49, "GetDeviceConfiguration Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }

        /// <summary>
        /// Get Device Configuration Result From File
        /// </summary>
        /// <param name="getDeviceConfigurationFromFile"></param>
        /// <returns></returns>
        public JObject GetDeviceConfigFromFile(GetDeviceConfigurationFromFile getDeviceConfigurationFromFile)
        {
            try
            {
                // The caller supplies the finished request, so no fields are mapped here; the
                // reply has the same type as the live configuration reply.
                GetDeviceConfigurationResponse objGetDeviceConfigurationResponse = ApiPost.SendMessage<GetDeviceConfigurationFromFile, GetDeviceConfigurationResponse>(getDeviceConfigurationFromFile);
                if (objGetDeviceConfigurationResponse != null)
                {
                    JObject deviceConfig = JObject.Parse(JsonConvert.SerializeObject(objGetDeviceConfigurationResponse));
                    // The same session rule as in GetDeviceConfigResult applies, so a
                    // configuration read from file also replaces the stored modules.
                    if (objGetDeviceConfigurationResponse.DockStationConfigInfo != null && objGetDeviceConfigurationResponse.DockStationConfigInfo.DeviceCommonInfo.ProductName.ToLower().Contains("microdock") &&
                        objGetDeviceConfigurationResponse.DockStationConfigInfo.Modules.Count > 0)

                        System.Web.HttpContext.Current.Session["modules"] = objGetDeviceConfigurationResponse.DockStationConfigInfo.Modules;

                    return deviceConfig;

                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "GetDeviceConfigFromFile", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetDeviceConfigurationApi.cs", 76, "GetDeviceConfigurationFromFile Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }

        /// <summary>
        /// Get Default Config File Path
        /// </summary>
        /// <param name="getDeviceConfigurationFromFilePath"></param>
        /// <returns></returns>
        public JObject GetDefaultConfigFilePath(GetDeviceConfigurationFromFilePath getDeviceConfigurationFromFilePath)
        {
            try
            {
                // Passes the caller's request straight through and returns its reply without
                // touching session.
                GetDeviceConfigurationFromFilePathResponse getDeviceConfigurationFromFilePathResponse = ApiPost.SendMessage<GetDeviceConfigurationFromFilePath, GetDeviceConfigurationFromFilePathResponse>(getDeviceConfigurationFromFilePath);
                if (getDeviceConfigurationFromFilePathResponse != null)
                    return JObject.Parse(JsonConvert.SerializeObject(getDeviceConfigurationFromFilePathResponse));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "GetDefaultConfigFilePath", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetDeviceConfigurationApi.cs", 99, "GetDefaultConfigFilePath Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }

    }

}
