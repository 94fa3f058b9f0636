/*
 * Serves MVC actions that read and write dock and device configuration files: each one builds a
 * request message, hands it to ApiPost.SendMessage or a business-layer helper, and returns the
 * reply re-serialized as a JObject. The read actions first call DockConfigurationTempFile, which
 * maps the chosen file's name into a fixed Configuration directory and remembers that path in
 * Session["DockConfigFileName"]. SetDockConfigurationToFile later reads that same session key as
 * its working file, writes the configuration there, then asks the backend to copy it to the
 * requested path, so a save relies on an earlier read in the same session. Most actions catch
 * failures and return a JObject carrying an ErrorCode.
 */
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using UspStandardWeb.BusinessLayers.DeviceHandler;
using UspStandardWeb.Models;
using UspStandardWeb.USPConstants;
using WebApplication.Utilities;

namespace UspStandardWeb.Controllers.ApiControllers
{
    /// <summary>
    /// Keeps no instance state; actions share data only through the session keys
    /// DockConfigFileName, iDoxConfigFromFile and MicrodockConfigFileName.
    /// </summary>
    public class ConfigurationController : Controller
    {
        // Const to keep session default configuration file.
        private const string DEFAULTTEMPCONFIGFILENAME = "DefaultConfigTemp.BWT";

        /// <summary>
        /// Reads a dock configuration file for the ProductNames.IDOX product and caches the parsed
        /// reply in Session["iDoxConfigFromFile"] for a later SetDeviceConfigurationToFile call.
        /// </summary>
        [HttpPost]
        public JObject GetIDoxConfigurationFromFile(string filePath, string deviceType = "Microclip", int deviceCategory = 1)
        {
            try
            {
                JObject errorResponse;
                // This runs before the "default" check below, so a "default" request keeps
                // whatever working file the session already holds, and an empty string if none.
                string configFilepath = DockConfigurationTempFile(filePath, out errorResponse);

                // The literal "default", in any letter case, is sent on as an empty
                // ConfigFileFullPath, which is how the request asks for the default configuration
                // rather than a named file.
                if (!string.IsNullOrWhiteSpace(filePath) && filePath.ToLower() == "default")
                {
                    filePath = "";
                }

                // If the backend returns null, the caller gets only the working-file path under
                // "configuration" and no configuration data.
                JObject result = new JObject();
                result.Add("configuration", configFilepath);

                GetDeviceConfigurationFromFile getIDoxConfigurationFromFile = new GetDeviceConfigurationFromFile();
                getIDoxConfigurationFromFile.ConfigFileFullPath = filePath;
                getIDoxConfigurationFromFile.TempFilePath = configFilepath;
                getIDoxConfigurationFromFile.ProductType = (int)USPConstants.USPConstants.ProductType.Dock;
                getIDoxConfigurationFromFile.ProductName = USPConstants.USPConstants.ProductNames.IDOX.ToString();
                getIDoxConfigurationFromFile.DeviceType = deviceType;
                getIDoxConfigurationFromFile.DeviceCategory = deviceCategory;

                var responseIDox = ApiPost.SendMessage<GetDeviceConfigurationFromFile, GetDeviceConfigurationFromFileResponse>(getIDoxConfigurationFromFile);

                if (responseIDox != null)
                {
                    // Serializing then parsing turns the typed response into a JObject whose
                    // property names follow the response class, replacing the placeholder built
                    // above.
                    result = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(responseIDox));
                    Session["iDoxConfigFromFile"] = result;
                }

                return result;
            }
            catch (Exception )
            {
                // Any exception, including one from the message call, becomes InvalidConfigFile.
                JObject error = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    ErrorCode = (int)USPConstants.USPConstants.MessageInfo.InvalidConfigFile
                }));

                return error;
            }
        }

        /// <summary>
        /// Writes a saved dock configuration to a file, merging in the second device block from the
        /// configuration cached in the session. It has no try/catch, so a null savedConfiguration,
        /// an empty DeviceConfiguration list or malformed session JSON throws to the caller.
        /// </summary>
        public JObject SetDeviceConfigurationToFile(SetDeviceConfiguration savedConfiguration, string configFilePath, string configFromSession)
        {
            JObject errorResponse = new JObject();
            SetDeviceConfigurationToFile setDeviceConfigurationToFile = new SetDeviceConfigurationToFile();
            setDeviceConfigurationToFile.ConfigFileFullPath = configFilePath;
            setDeviceConfigurationToFile.DockStationConfigInfo = new com.honeywell.usp.message.models.device.generic.DockStationConfigInfo();
            setDeviceConfigurationToFile.DockStationConfigInfo = savedConfiguration.DockStationConfigInfo;
            setDeviceConfigurationToFile.ProductName = savedConfiguration.DockStationConfigInfo.DeviceCommonInfo.ProductName;
            // The product name of the first device block decides which cached block counts as the
            // other device below.
            string dockDeviceCategoryType = savedConfiguration.DockStationConfigInfo.DeviceConfiguration[0].DeviceProperties.DeviceCommonInfo.ProductName;
            if (!System.String.IsNullOrEmpty(configFromSession))
            {
                string conFile = Convert.ToString(configFromSession);
                // The parsed result is discarded: the call only makes malformed JSON throw before
                // deserialization.
                JObject.Parse(conFile);
                GetDeviceConfigurationFromFileResponse jsonResult = Newtonsoft.Json.JsonConvert.DeserializeObject<GetDeviceConfigurationFromFileResponse>(conFile);
                // Merging happens only when the cached file held at least two device blocks. The
                // block added is the one that differs from the saved first device: with a saved
                // first product "A", a cache of ["A","B"] adds index 1 ("B"), and a cache of
                // ["B","A"] adds index 0 ("B").
                if (jsonResult.DockStationConfigInfo.DeviceConfiguration.Count > 1)
                {
                    if (jsonResult.DockStationConfigInfo.DeviceConfiguration[0].DeviceProperties.DeviceCommonInfo.ProductName == dockDeviceCategoryType)
                    {
                        setDeviceConfigurationToFile.DockStationConfigInfo.DeviceConfiguration.Add(jsonResult.DockStationConfigInfo.DeviceConfiguration[1]);
                    }
                    else
                    {
                        setDeviceConfigurationToFile.DockStationConfigInfo.DeviceConfiguration.Add(jsonResult.DockStationConfigInfo.DeviceConfiguration[0]);
                    }
                }

            }

            var response = ApiPost.SendMessage<SetDeviceConfigurationToFile, SetDeviceConfigurationToFileResponse>(setDeviceConfigurationToFile);

            if (response != null)
            {
                errorResponse = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(response));
            }

            // An empty JObject is returned when the backend reply is null.
            return errorResponse;
        }

        /// <summary>
        /// Reads a configuration file for the ProductNames.MDII dock, fixed to the gasdetector
        /// category. It goes through GetDeviceConfigurationApi instead of ApiPost and stores
        /// nothing in Session besides the working-file path.
        /// </summary>
        [HttpPost]
        public JObject GetMicroDockConfigurationFromFile(string filePath)
        {
            try
            {
                JObject errorResponse;
                string configFilepath = DockConfigurationTempFile(filePath, out errorResponse);

                JObject result = new JObject();
                result.Add("configuration", configFilepath);
                GetDeviceConfigurationFromFile getMDIIConfigurationFromFile = new GetDeviceConfigurationFromFile();
                // Unlike the IDOX action, "default" is passed through unchanged here.
                getMDIIConfigurationFromFile.ConfigFileFullPath = filePath;
                getMDIIConfigurationFromFile.TempFilePath = configFilepath;
                getMDIIConfigurationFromFile.ProductType = (int)USPConstants.USPConstants.ProductType.Dock;
                getMDIIConfigurationFromFile.ProductName = USPConstants.USPConstants.ProductNames.MDII.ToString();
                getMDIIConfigurationFromFile.DeviceCategory = (int)USPConstants.USPConstants.DeviceCategoryType.gasdetector;
                GetDeviceConfigurationApi deviceConfigurationApi = new GetDeviceConfigurationApi();
                JObject responseMicrodock = deviceConfigurationApi.GetDeviceConfigFromFile(getMDIIConfigurationFromFile);

                if (responseMicrodock != null)
                {
                    result = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(responseMicrodock));
                }
                return result;
            }
            catch (Exception )
            {
                JObject error = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    ErrorCode = (int)USPConstants.USPConstants.MessageInfo.InvalidConfigFile
                }));

                return error;
            }
        }

        /// <summary>
        /// Asks for the default configuration file path of a dock type; for example "IntelliDox"
        /// matches the first test after lower-casing, and "MicroDock II" matches the second.
        /// </summary>
        [HttpPost]
        public JObject GetDefaultConfigurationFilePath(string deviceType)
        {
            try
            {
                var objectMessage = new GetDeviceConfigurationApi();
                GetDeviceConfigurationFromFilePath getDeviceConfigurationFromFile = new GetDeviceConfigurationFromFilePath();
                getDeviceConfigurationFromFile.ProductType = (int)USPConstants.USPConstants.ProductType.Dock;
                // A null deviceType throws here and is reported as InvalidConfigFile. A type
                // matching neither test leaves ProductName unset on the request.
                if (deviceType.ToLower() == "intellidox")
                {
                    getDeviceConfigurationFromFile.ProductName = USPConstants.USPConstants.ProductNames.IDOX.ToString();
                }
                else if (deviceType.ToLower().Contains("microdock"))
                {
                    getDeviceConfigurationFromFile.ProductName = USPConstants.USPConstants.ProductNames.MDII.ToString();
                }

                JObject configPathJsonResponse = objectMessage.GetDefaultConfigFilePath(getDeviceConfigurationFromFile);

                JObject result = new JObject();
                if (configPathJsonResponse != null)
                {
                    result = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(configPathJsonResponse));
                }
                return result;
            }
            catch (Exception)
            {
                JObject error = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    ErrorCode = (int)USPConstants.USPConstants.MessageInfo.InvalidConfigFile
                }));

                return error;
            }
        }

        /// <summary>
        /// Saves an edited configuration to the session's working file through a writer chosen by
        /// product name, then has the backend copy that file to configFilePath. Each failure is
        /// mapped to an ErrorCode: RequestFailed for bad input or an unsupported product, and
        /// ConfigurationFileOpenCloseFailed for errors during the copy step.
        /// </summary>
        [HttpPost]
        public JObject SetDockConfigurationToFile(string savedConfiguration, string configFilePath, string deviceType, string dockProductName = "MDII", string DockDeviceCommonInfo = null, string isSaveToDock = "false", int deviceCategory = (int)UspStandardWeb.USPConstants.USPConstants.DeviceCategoryType.gasdetector)
        {
            try
            {
                JObject response = null;
                // The working file set earlier by DockConfigurationTempFile. It is empty when no
                // read happened in this session, unless a category-0 branch below overrides it.
                string dockConfigFilePath = Session["DockConfigFileName"] != null ? Session["DockConfigFileName"].ToString() : string.Empty;

                if (!string.IsNullOrWhiteSpace(savedConfiguration))
                {
                    // The payload arrives URL-encoded. Invalid JSON throws to the outer catch and
                    // returns RequestFailed.
                    JObject configuration = JObject.Parse(HttpUtility.UrlDecode(savedConfiguration));
                    string setConfiguration = Convert.ToString(configuration["setdeviceconfiguration"]);

                    JObject dockDeviceinfoConfiguration = null;
                    bool isDockToBeUpdated = false;
                    // Only the exact string "true" enables writing to the dock. Any other value
                    // also discards DockDeviceCommonInfo, so no dock common info is parsed or
                    // passed on.
                    if (isSaveToDock == "true")
                    {
                        isDockToBeUpdated = true;
                    }
                    else
                    {
                        DockDeviceCommonInfo = null;
                    }

                    if (DockDeviceCommonInfo != null)
                    {
                        dockDeviceinfoConfiguration = JObject.Parse(HttpUtility.UrlDecode(DockDeviceCommonInfo));
                    }

                    string productName = "";
                    // A JSON "dockProductName" takes priority over "ProductName" unless it is
                    // blank. The dockProductName method parameter is a separate value and is
                    // passed through unchanged.
                    if (configuration["dockProductName"] != null)
                    {
                        productName = Convert.ToString(configuration["dockProductName"]);

                        if (string.IsNullOrWhiteSpace(productName))
                        {
                            productName = Convert.ToString(configuration["ProductName"]);
                        }
                    }
                    else
                    {
                        productName = Convert.ToString(configuration["ProductName"]);
                    }
                    int deviceTypeValue = 0;
                    // A ProductType from the JSON is used only when no deviceType was supplied. A
                    // number outside the enum converts to its digits as a string, for example "7".
                    if (string.IsNullOrEmpty(deviceType) && Int32.TryParse(Convert.ToString(configuration["ProductType"]), out deviceTypeValue))
                    {
                        deviceType = ((USPConstants.USPConstants.ProductType)deviceTypeValue).ToString();
                    }
                    // The dock-hosted product names go to SetIntelliDocxConfig with the standalone
                    // flag false, and only for a non-zero category. One name is compared as a
                    // literal rather than an enum value.
                    if (deviceCategory != 0
                        && (productName == USPConstants.USPConstants.ProductNames.IntellidoxForBWClip.ToString() || productName == USPConstants.USPConstants.ProductNames.IntellidoxForMicroClip.ToString()
                            || productName == USPConstants.USPConstants.ProductNames.IntelliDoXForBWSolo.ToString() || productName == USPConstants.USPConstants.ProductNames.IntellidoxForBWClip4.ToString()
                            || productName == USPConstants.USPConstants.ProductNames.IntelliDoXForBWUltra.ToString() || productName == "IntelliDoXForMaxXT"
                            || productName == USPConstants.USPConstants.ProductNames.IntellidoxForBWIcon.ToString()))
                    {
                        response = JObject.Parse(setConfiguration);
                        SetIntelliDocxConfig intellidoxConfig = new SetIntelliDocxConfig();
                        response = intellidoxConfig.SetDeviceConfiguration(response, configuration, productName, deviceType, dockProductName, dockConfigFilePath, false, dockDeviceinfoConfiguration, isDockToBeUpdated);
                    }
                    else if (productName == "GasAlertMicroClip" || productName == "GasAlertMax XT" || productName.ToLower() == "bw clip" || productName.ToLower() == "bw solo" || productName.ToLower() == "bw ultra" || productName.ToLower() == "bw icon" || productName.ToLower() == "bw flex" || productName.ToLower() == "bw clip4" || productName == "GasAlertQuattro" || productName == "GasAlertMicro 5" || productName == "GasAlert Extreme")
                    {
                        response = JObject.Parse(setConfiguration);
                        SetIntelliDocxConfig gaConfig = new SetIntelliDocxConfig();
                        // Category 0 replaces the session working file with the target file's name
                        // inside the fixed Configuration directory, so the writer and the later
                        // copy use that path.
                        if (deviceCategory == 0)
                        {
                            string sessionconfigpath = System.IO.Path.GetFileName(configFilePath);

                            dockConfigFilePath = "C:\\Program Files (x86)\\Honeywell\\SafetySuite\\DeviceConfigurator\\UspStandardWeb\\Configuration\\" + sessionconfigpath;
                        }
                        response = gaConfig.SetDeviceConfiguration(response, configuration, productName, deviceType, dockProductName, dockConfigFilePath, true, dockDeviceinfoConfiguration, isDockToBeUpdated, deviceCategory, "");
                    }
                    else if (deviceCategory == 0 && deviceType.ToUpper() == "RAE")
                    {
                        new GetDeviceListAPIController();
                        string sessionconfigpath = System.IO.Path.GetFileName(configFilePath);

                        dockConfigFilePath = "C:\\Program Files (x86)\\Honeywell\\SafetySuite\\DeviceConfigurator\\UspStandardWeb\\Configuration\\" + sessionconfigpath;
                        SetDeviceConfigurationApi setConfigObj = new SetDeviceConfigurationApi();
                        JObject jconfig = JObject.Parse(setConfiguration);
                        response = setConfigObj.SetDeviceConfiguration(jconfig, configuration, false, "saveconfigtofile", dockConfigFilePath);
                    }
                    else
                    {
                        // An unrecognized product, or a dock product with category 0, ends here
                        // and becomes RequestFailed below.
                        response = null;
                    }

                    if (response == null)
                    {
                        response = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(new
                        {
                            ErrorCode = (int)USPConstants.USPConstants.MessageInfo.RequestFailed
                        }));
                    }


                }

                // Errors in this copy step are kept apart from the outer handler so they report
                // ConfigurationFileOpenCloseFailed instead of RequestFailed.
                try
                {
                    if (!string.IsNullOrEmpty(configFilePath))
                    {
                        // The copy runs when the write succeeded or when no configuration was
                        // supplied (response still null). A response without an ErrorCode property
                        // throws here and lands in the inner catch.
                        if (response == null || response["ErrorCode"].ToString() == Convert.ToString((int)USPConstants.USPConstants.MessageInfo.RequestSuccess))
                        {
                            // The returned configFile is the session value, so a category-0
                            // override of dockConfigFilePath above is not reflected in it.
                            string configFileName = Session["DockConfigFileName"] != null ? Session["DockConfigFileName"].ToString() : "";
                            var copyDockConfigToFile = new CopyDockConfigurationToFile
                            {
                                tempFileLocation = dockConfigFilePath,
                                configFilePath = configFilePath
                            };

                            var copyDockConfigToFileResponse = ApiPost.SendMessage<CopyDockConfigurationToFile, CommonResponse>(copyDockConfigToFile);

                            if (copyDockConfigToFileResponse != null)
                            {
                                if (copyDockConfigToFileResponse.ErrorCode.Equals((int)USPConstants.USPConstants.MessageInfo.RequestSuccess))
                                {
                                    response = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(new
                                    {
                                        ErrorCode = (int)USPConstants.USPConstants.MessageInfo.RequestSuccess,
                                        configFile = configFileName
                                    }));

                                    return response;
                                }
                            }

                            // A copy reply with any other error code, or a null reply, leaves the
                            // writer's response as the result.
                            if (copyDockConfigToFileResponse != null)
                            {
                                if (copyDockConfigToFileResponse.ErrorCode.Equals((int)USPConstants.USPConstants.MessageInfo.RequestFailed))
                                {
                                    response = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(new
                                    {
                                        ErrorCode = (int)USPConstants.USPConstants.MessageInfo.RequestFailed
                                    }));
                                }
                            }
                        }
                    }
                }
                catch
                {
                    response = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(new
                    {
                        ErrorCode = (int)USPConstants.USPConstants.MessageInfo.ConfigurationFileOpenCloseFailed
                    }));
                }
                // An empty configFilePath skips the copy entirely and returns the writer's
                // response, or null when no configuration was given.
                return response;
            }
            catch (Exception)
            {
                JObject error = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    ErrorCode = (int)USPConstants.USPConstants.MessageInfo.RequestFailed
                }));

                return error;
            }
        }

        /// <summary>
        /// Forwards an ExecuteEzConfig message unchanged. A null reply or any exception yields
        /// {"ErrorCode": RequestFailed}, and the exception itself is dropped.
        /// </summary>
        [HttpPost]
        public JObject ExecEzConfig(ExecuteEzConfig executeEzConfig)
        {
            JObject response = new JObject();
            try
            {
                CommonResponse responseMessage = ApiPost.SendMessage<ExecuteEzConfig, CommonResponse>(executeEzConfig);
                if (responseMessage != null)
                {
                    return JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(responseMessage));
                }
            }
            catch (Exception )
            {

            }
            response.Add("ErrorCode", (int)USPConstants.USPConstants.MessageInfo.RequestFailed);
            return response;
        }

        /// <summary>
        /// Forwards a ReadEzConfig message the same way as ExecEzConfig, returning the reply or a
        /// RequestFailed ErrorCode.
        /// </summary>
        [HttpPost]
        public JObject ReadEzConfig(ReadEzConfig readEzConfig)
        {
            JObject response = new JObject();
            try
            {
                ReadEzConfigResponse responseMessage = ApiPost.SendMessage<ReadEzConfig, ReadEzConfigResponse>(readEzConfig);
                if (responseMessage != null)
                {
                    return JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(responseMessage));
                }
            }
            catch (Exception)
            {

            }
            response.Add("ErrorCode", (int)USPConstants.USPConstants.MessageInfo.RequestFailed);
            return response;
        }

        /// <summary>
        /// Returns the session's working configuration path, replacing it when a real file is
        /// chosen. On failure it sets jObject to an InvalidConfigFile error and returns null.
        /// </summary>
        private string DockConfigurationTempFile(string filePath, out JObject jObject)
        {
            string configFile = string.Empty;
            jObject = null;
            try
            {
                if (Session["DockConfigFileName"] != null)
                {
                    configFile = Session["DockConfigFileName"].ToString();
                }

                // Only the file name is kept and placed in the fixed Configuration directory:
                // "D:\cfg\site.BWT" becomes "...\Configuration\site.BWT". A blank or "default"
                // path returns the existing session value, or an empty string.
                if (!string.IsNullOrWhiteSpace(filePath) && filePath.ToLower() != "default")
                {
                    string configFileName = System.IO.Path.GetFileName(filePath);
                    configFile = "C:\\Program Files (x86)\\Honeywell\\SafetySuite\\DeviceConfigurator\\UspStandardWeb\\Configuration\\" + configFileName;
                    Session["DockConfigFileName"] = configFile;
                }
            }
            catch (Exception )
            {
                jObject = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    ErrorCode = (int)USPConstants.USPConstants.MessageInfo.InvalidConfigFile
                }));
                configFile = null;
            }
            return configFile;
        }

        /// <summary>
        /// Clears the given flags with a bitwise mask: ReadOnly|Archive with ReadOnly removed
        /// leaves Archive.
        /// </summary>
        private FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
        {
            return attributes & ~attributesToRemove;
        }

        /// <summary>
        /// Creates or truncates DefaultConfigTemp.BWT in the user temp folder and records its path
        /// in Session["MicrodockConfigFileName"]. The filePath argument only triggers this: a blank
        /// value returns RequestSuccess without touching the disk.
        /// </summary>
        private int CreateOrGetDefaultFilePath(string filePath)
        {
            int response = (int)UspStandardWeb.USPConstants.USPConstants.MessageInfo.RequestSuccess;
            string microDockConfigFile = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    filePath = System.IO.File.Create(System.IO.Path.Combine(System.IO.Path.GetTempPath(), DEFAULTTEMPCONFIGFILENAME)).Name;
                    if (System.IO.File.Exists(filePath))
                    {
                        System.IO.FileAttributes attributes = System.IO.File.GetAttributes(filePath);

                        Session["MicrodockConfigFileName"] = microDockConfigFile = filePath;


                        // Clearing ReadOnly first lets the following SetAttributes to Normal apply
                        // to a file that was read-only.
                        if ((attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                        {
                            attributes = RemoveAttribute(attributes, System.IO.FileAttributes.ReadOnly);
                            System.IO.File.SetAttributes(filePath, attributes);
                        }
                        System.IO.File.SetAttributes(microDockConfigFile, System.IO.FileAttributes.Normal);

                        response = (int)USPConstants.USPConstants.MessageInfo.RequestSuccess;
                    }
                    else
                    {
                        response = (int)USPConstants.USPConstants.MessageInfo.RequestFailed;
                    }
                }
            }
            catch (Exception)
            {
                // Any I/O exception, such as a denied create, is reported as RequestFailed instead
                // of being thrown.
                response = (int)USPConstants.USPConstants.MessageInfo.RequestFailed;
            }
            return response;
        }
    }
}
