/*
 * Builds a dock-station "set configuration" request from a device's current configuration JSON and
 * a saved settings payload, then sends it to a file, to a controller, or as an API message.
 * SetDeviceConfiguration resets the per-call fields, chooses a JSON template and a
 * DeviceConfiguration index from the product name and dock category, and flattens SettingsData
 * into a lazy lookup. GetSensorDetail and GetDeviceProperties then fill the shared
 * _deviceProperties from either the current data or the template, depending on the clip flag.
 * GetFieldValue supplies setting overrides, and SetConfigurationToFile wraps the result for file
 * output. Any exception is logged and yields null.
 */
namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    #region Namespace

    using com.honeywell.usp.common.applicationlogger;
    using com.honeywell.usp.message.models.common;
    using com.honeywell.usp.message.models.device.generic;
    using com.honeywell.usp.message.operations.devicemanagement;
    using log4net;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Web;
    using UspStandardWeb.Controllers.ApiControllers;
    using WebApplication.Utilities;

    #endregion

    /// <summary>
    /// Set Device Configuration
    /// </summary>
    public class SetIntelliDocxConfig
    {
        #region Private Member

        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These fields hold per-call state set at the start of SetDeviceConfiguration.
        /// _intellidocxConfigBase is created once per instance and is not reset between calls;
        /// _deviceProperties is made new on every call.
        /// </summary>
        private IEnumerable<SimpleField> _settingsData;
        /// <summary>
        /// Current device JSON. Its DockStationConfigInfo.DeviceCommonInfo is read for the
        /// top-level request. DeviceConfiguration[_iDevicePropertiesIndex] is read for device,
        /// sensor and dock-station properties.
        /// </summary>
        private JObject _currrentDeviceData;
        /// <summary>
        /// Saved payload. It must hold a SettingsData array of items with fieldId and value, where
        /// ZeroID items may carry sensorConfigArray. It must also hold a setdeviceconfiguration
        /// JSON string.
        /// </summary>
        private JObject _saveDeviceData;
        /// <summary>
        /// Only overwritten when a non-null value is passed. A call with null therefore keeps
        /// whatever an earlier call on the same instance stored.
        /// </summary>
        private JObject _dockDeviceCommonInfo;
        /// <summary>
        /// Chooses the source for sensors and device properties. When true, they come from the
        /// template and SettingsData; when false, they are copied from the current device data.
        /// </summary>
        private bool _setIntelliDocxClip;
        private JObject _intellidocxConfigBase = new JObject();
        private DeviceConfigInfo _deviceProperties = new DeviceConfigInfo();
        /// <summary>
        /// Index into DeviceConfiguration. The same index is used for both the current device data
        /// and the template. It is reset to 0 on every call and changed only by some single-bay and
        /// multi-bay branches.
        /// </summary>
        private int _iDevicePropertiesIndex;
        #endregion

        /// <summary>
        /// Set Device Configuration.
        /// </summary>
        /// <param name="CurrentDeviceData"></param>
        /// <param name="SaveDeviceData"></param>
        /// <param name="ProductName"></param>
        /// <param name="deviceType"></param>
        /// <param name="dockProductName"></param>
        /// <param name="filePath"></param>
        /// <param name="SetIntelliDocxClip"></param>
        /// <param name="DockDeviceCommonInfo"></param>
        /// <param name="isSaveToDock"></param>
        /// <param name="deviceCategory"></param>
        /// <returns></returns>
        public JObject SetDeviceConfiguration(JObject CurrentDeviceData, JObject SaveDeviceData, string ProductName, string deviceType, string dockProductName, string filePath, bool SetIntelliDocxClip = false, JObject DockDeviceCommonInfo = null, bool isSaveToDock = false, int deviceCategory = 1, string operation = "")
        {
            // Every failure inside the try is caught below and turns into a null return. This
            // includes missing JSON keys that cause null dereferences, and number parse errors.
            try
            {
                // These resets must happen before the template is chosen and before
                // GetSensorDetail and GetDeviceProperties run. Both helpers read the index and
                // append to _deviceProperties, so stale values from a previous call would mix into
                // this one.
                _iDevicePropertiesIndex = 0;
                _deviceProperties = new DeviceConfigInfo();
                _currrentDeviceData = CurrentDeviceData;
                _saveDeviceData = SaveDeviceData;
                _setIntelliDocxClip = SetIntelliDocxClip;
                // A null argument does not clear the field. The dock info block further down can
                // therefore use a previous call's dock data.
                if (DockDeviceCommonInfo != null)
                {
                    this._dockDeviceCommonInfo = DockDeviceCommonInfo;
                }

                // Templates are loaded only in clip mode, because only that mode reads
                // _intellidocxConfigBase. The product name is lower-cased and matched exactly. If
                // no branch matches, the previous template, or the initial empty object, stays in
                // place. Indexing into an empty object then gives null and fails inside the
                // helpers.
                if (SetIntelliDocxClip)
                {
                    if (ProductName.ToLower().Equals("bw clip"))
                    {
                        _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/BWClip/BWIntelliDocxConfig.json")));
                    }
                    else if (ProductName.ToLower().Equals("gasalertmicroclip"))
                    {
                        _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/MCClip/MCIntelliDocxConfig.json")));
                    }
                    else if (ProductName.ToLower().Equals("bw solo"))
                    {
                        _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/BWSolo/BWSoloIntelliDocxConfig.json")));
                    }
                    else if (ProductName.ToLower().Equals("bw clip4"))
                    {
                        _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/BWClip4/BWClip4IntelliDocxConfig.json")));
                    }
                    else if (ProductName.ToLower().Equals("gasalertquattro"))
                    {
                        // For this product, a single-bay dock switches to the shared single-bay
                        // template and entry 2. Any other category loads the product's own
                        // template and keeps index 0.
                        if (Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["DeviceCategory"]) == (int)DataTypeEnum.DockStationCategory.Singlebay)
                        {
                            // The four products that fall back to this single-bay template each
                            // read a different DeviceConfiguration entry: 1, 2, 3 or 4. The chosen
                            // index also selects the entry in the current device data.
                            _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/MicroDock/GasAlertMicroDock.json")));
                            _iDevicePropertiesIndex = 2;
                        }
                        else
                        {
                            _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/BWQuattro/BWQuattroConfig.json")));
                        }
                    }
                    else if (ProductName.ToLower().Equals("gasalertmicro 5"))
                    {
                        // There is no else here. For a dock that is not single-bay, this product
                        // keeps the earlier template and index 0.
                        if (Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["DeviceCategory"]) == (int)DataTypeEnum.DockStationCategory.Singlebay)
                        {
                            _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/MicroDock/GasAlertMicroDock.json")));
                            _iDevicePropertiesIndex = 3;
                        }
                    }
                    else if (ProductName.ToLower().Equals("gasalert extreme"))
                    {
                        if (Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["DeviceCategory"]) == (int)DataTypeEnum.DockStationCategory.Singlebay)
                        {
                            _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/MicroDock/GasAlertMicroDock.json")));
                            _iDevicePropertiesIndex = 4;
                        }
                    }
                    else if (ProductName.ToLower().Equals("gasalertmax xt"))
                    {
                        // The dock's own product name is checked before its category. A dock with
                        // that exact name uses a dedicated template at index 0, even if it is also
                        // single-bay.
                        if (Convert.ToString(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["ProductName"]).Equals("IntelliDoXForMaxXT"))
                        {
                            _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/MaxXT/GAMaxxtIdox.json")));
                        }
                        else if (Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["DeviceCategory"]) == (int)DataTypeEnum.DockStationCategory.Singlebay)
                        {
                            _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/MicroDock/GasAlertMicroDock.json")));
                            _iDevicePropertiesIndex = 1;
                        }
                        else
                        {
                            _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/MaxXT/BWMaxXT.json")));
                        }
                    }
                    else if (ProductName.ToLower().Equals("bw ultra"))
                    {
                        _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/BWUltra/BWUltraIntelliDocxConfig.json")));
                    }
                    else if (ProductName.ToLower().Equals("bw icon"))
                    {
                        _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/BWIcon/BWIconIntellidoxConfig.json")));
                    }
                    else if (ProductName.ToLower().Equals("bw flex") && (Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["DeviceCategory"]) == (int)DataTypeEnum.DockStationCategory.Singlebay))
                    {
                        _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/BWIcon/BWIconIntellidoxConfig.json")));
                        _iDevicePropertiesIndex = 1;
                    }
                    else if (ProductName.ToLower().Equals("bw flex") && (Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["DeviceCategory"]) == (int)DataTypeEnum.DockStationCategory.MultiBays))
                    {
                        _intellidocxConfigBase = JObject.Parse(System.IO.File.ReadAllText(HttpContext.Current.Server.MapPath(@"~/DeviceConfig/BWFlex/BWFlexIRConfig.json"))); 
                        // Repeats the reset done at the start of the call; the value is already 0.
                        _iDevicePropertiesIndex = 0;
                    }
                }
                // The top-level DeviceCommonInfo is copied from the current device data's dock
                // section. The exception is DeviceType, which comes from the caller.
                SetDeviceConfiguration _setDeviceConfig = new SetDeviceConfiguration();
                _setDeviceConfig.DockStationConfigInfo = new DockStationConfigInfo();
                _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo = new DeviceCommonInfo();
                _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.ProductId = Convert.ToInt64(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["ProductId"]);
                _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.ProductName = Convert.ToString(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["ProductName"]);
                _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.ProductType = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["ProductType"]);
                _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.SerialNumber = Convert.ToString(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["SerialNumber"]);
                _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.ModelName = Convert.ToString(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["ModelName"]);
                _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.DeviceCategory = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["DeviceCategory"]);
                _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.DeviceType = deviceType;
                _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.FirmwareVersion = new FirmwareVersion();
                // HasValues is false for an empty object or a plain value. In that case
                // FirmwareVersion stays a freshly constructed default.
                if (_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["FirmwareVersion"].HasValues)
                {
                    _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.FirmwareVersion.FormattedVersion = Convert.ToString(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["FirmwareVersion"]["FormattedVersion"]);
                    _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.FirmwareVersion.Major = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["FirmwareVersion"]["Major"]);
                    _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.FirmwareVersion.Minor = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["FirmwareVersion"]["Minor"]);
                    _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.FirmwareVersion.Revision = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["FirmwareVersion"]["Revision"]);
                }
                // For this operation, the serial number is replaced with the one in the saved
                // payload. The backslash check further down then tests this replaced serial.
                if (operation == "savefileconfigtodevice") {
                    _setDeviceConfig.Operation = "savefileconfigtodevice";
                    _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.SerialNumber = Convert.ToString(_saveDeviceData["SerialNumber"]);
                }
                // The query is deferred. The SettingsData array is filtered and projected again
                // each time GetFieldValue or Any enumerates it. ZeroID items are left out because
                // they carry sensor arrays that GetSensorDetail reads directly. An item without
                // fieldId makes the int cast throw when the query is enumerated.
                _settingsData = ((JArray)_saveDeviceData["SettingsData"]).Where(item => (int)item["fieldId"] != (int)DataTypeEnum.IntelliDoxFieldIdEnum.ZeroID).Select(item => new SimpleField
                {
                    FieldId = item["fieldId"].Value<int>(),
                    FieldValue = item["value"].Value<string>()
                });

                var generalDockStationConfiguration = new GeneralDockStationConfiguration();
                // DeviceCommonInfo is created before the helpers run. The order matters:
                // GetSensorDetail fills sensors and GetDeviceProperties fills properties, and both
                // depend on the index and template chosen above.
                _deviceProperties.DeviceCommonInfo = new DeviceCommonInfo();
                GetSensorDetail();
                // These values always come from the current device data at the chosen index, even
                // in clip mode. The template supplies only property lists, never identity fields.
                _deviceProperties.DeviceCommonInfo.SerialNumber = _currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceCommonInfo"]["SerialNumber"].ToString();
                _deviceProperties.DeviceCommonInfo.ProductId = Convert.ToInt64(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceCommonInfo"]["ProductId"]);
                _deviceProperties.DeviceCommonInfo.ProductName = _currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceCommonInfo"]["ProductName"].ToString();
                _deviceProperties.DeviceCommonInfo.ModelName = _currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceCommonInfo"]["ModelName"].ToString();
                _deviceProperties.DeviceCommonInfo.ProductType = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceCommonInfo"]["ProductType"]);
                GetDeviceProperties();
                generalDockStationConfiguration.DeviceProperties = _deviceProperties;
                // Dock-station properties always come from the current data. Each value is
                // replaced by a non-blank setting with the same FieldId when there is one. For
                // example, a current FieldValue of "30" with a setting value of "60" gives "60",
                // while a setting value of " " keeps "30".
                for (int j = 0; j < _currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DockStationProperties"].Count(); j++)
                {
                    var _simpleFieldBase = new SimpleField();
                    _simpleFieldBase.FieldId = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DockStationProperties"][j]["FieldId"]);
                    _simpleFieldBase.FieldType = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DockStationProperties"][j]["FieldType"]);
                    _simpleFieldBase.FieldName = _currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DockStationProperties"][j]["FieldName"].ToString();
                    _simpleFieldBase.FieldValue = GetFieldValue(_simpleFieldBase.FieldId) ?? _currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DockStationProperties"][j]["FieldValue"].ToString();
                    _simpleFieldBase.ParentId = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DockStationProperties"][j]["ParentId"].ToString());
                    generalDockStationConfiguration.DockStationProperties.Add(_simpleFieldBase);
                }
                // The newly built entry is added first. The sensor merge below relies on this when
                // it reads FirstOrDefault as this entry.
                _setDeviceConfig.DockStationConfigInfo.DeviceConfiguration.Add(generalDockStationConfiguration);
                // Stored dock modules are appended only when the dock's product name contains the
                // tested substring and the session holds a module list. The cast assumes that
                // session entry is a List of DockModules.
                if (_setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.ProductName.ToLower().Contains("microdock") && HttpContext.Current.Session["modules"] != null)
                {
                    foreach (var _module in (List<DockModules>)(HttpContext.Current.Session["modules"]))
                    {
                        _setDeviceConfig.DockStationConfigInfo.Modules.Add(_module);
                    }
                }
                // This local shadows the field of the same name, so the field is reached through
                // this. If no dock info was ever supplied, an empty DeviceCommonInfo is passed on.
                DeviceCommonInfo _dockDeviceCommonInfo = new DeviceCommonInfo();
                if (this._dockDeviceCommonInfo != null)
                {
                    _dockDeviceCommonInfo.ProductId = Convert.ToInt64(this._dockDeviceCommonInfo["ProductId"]);
                    _dockDeviceCommonInfo.ProductName = Convert.ToString(this._dockDeviceCommonInfo["ProductName"]);
                    _dockDeviceCommonInfo.ProductType = Convert.ToInt32(this._dockDeviceCommonInfo["ProductType"]);
                    _dockDeviceCommonInfo.SerialNumber = Convert.ToString(this._dockDeviceCommonInfo["SerialNumber"]);
                    _dockDeviceCommonInfo.ModelName = Convert.ToString(this._dockDeviceCommonInfo["ModelName"]);
                    _dockDeviceCommonInfo.DeviceCategory = Convert.ToInt32(this._dockDeviceCommonInfo["DeviceCategory"]);
                    _dockDeviceCommonInfo.FirmwareVersion = new FirmwareVersion();
                    // This is the same HasValues guard as for the top-level firmware. A missing
                    // FirmwareVersion key in the dock info throws and ends in the null return.
                    if (this._dockDeviceCommonInfo["FirmwareVersion"].HasValues)
                    {
                        _dockDeviceCommonInfo.FirmwareVersion.FormattedVersion = Convert.ToString(this._dockDeviceCommonInfo["FirmwareVersion"]["FormattedVersion"]);
                        _dockDeviceCommonInfo.FirmwareVersion.Major = Convert.ToInt32(this._dockDeviceCommonInfo["FirmwareVersion"]["Major"]);
                        _dockDeviceCommonInfo.FirmwareVersion.Minor = Convert.ToInt32(this._dockDeviceCommonInfo["FirmwareVersion"]["Minor"]);
                        _dockDeviceCommonInfo.FirmwareVersion.Revision = Convert.ToInt32(this._dockDeviceCommonInfo["FirmwareVersion"]["Revision"]);
                    }
                }
                // Saved entries whose product name differs from the rebuilt one are appended after
                // it. The rebuilt entry therefore replaces the saved one for its product. For
                // example, saved entries [A, B] with a rebuilt A give [rebuilt A, saved B].
                var setDockConfig = JsonConvert.DeserializeObject<SetDeviceConfiguration>(SaveDeviceData["setdeviceconfiguration"].ToString());
                _setDeviceConfig.DockStationConfigInfo.DeviceConfiguration.AddRange(setDockConfig.DockStationConfigInfo.DeviceConfiguration.Where(x => x.DeviceProperties.DeviceCommonInfo.ProductName != generalDockStationConfiguration.DeviceProperties.DeviceCommonInfo.ProductName));
                // There are three destinations. A non-empty filePath writes to a file, a serial
                // containing a backslash goes to the ConfigurationController, and anything else is
                // sent as an API message. A null response from the message path falls through to
                // return null.
                if (!string.IsNullOrEmpty(filePath)){
                    if (ProductName.ToLower() == "bw solo"){
                         // Compares the first rebuilt entry with the first saved entry. Sensors
                         // are matched by SensorName, and four setting values are carried over
                         // from the saved sensor. A sensor with no saved match is left as built.
                         var currentSensorConfig = _setDeviceConfig.DockStationConfigInfo.DeviceConfiguration?.FirstOrDefault()?.DeviceProperties?.SensorConfigArray ;
                         var savedSensorConfig = setDockConfig.DockStationConfigInfo.DeviceConfiguration?.FirstOrDefault()?.DeviceProperties?.SensorConfigArray;
                          foreach (var sensr in currentSensorConfig){
                            var sen = savedSensorConfig.FirstOrDefault(x => x.SensorCommonInfo.SensorName == sensr.SensorCommonInfo.SensorName);
                                if (sen != null){
                                    UpdateFieldValue(sensr, sen, (int)DataTypeEnum.IntelliDoxFieldIdEnum.CompensateBariometric);
                                    UpdateFieldValue(sensr, sen, (int)DataTypeEnum.IntelliDoxFieldIdEnum.IntellisampalarmCrique);
                                    UpdateFieldValue(sensr, sen, (int)DataTypeEnum.IntelliDoxFieldIdEnum.Samplingtime);
                                    UpdateFieldValue(sensr, sen, (int)DataTypeEnum.IntelliDoxFieldIdEnum.BumptestTime);
                                }
                         }
                    }
                    // filePath is known to be non-empty here, so SetConfigurationToFile's "MDII"
                    // defaults apply whenever deviceType or dockProductName is empty.
                    return SetConfigurationToFile(_setDeviceConfig, filePath, deviceType, dockProductName, _dockDeviceCommonInfo, isSaveToDock, deviceCategory);
                }
                else if (_setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.SerialNumber.Contains(@"\"))
                {
                    // The session must hold a saved configuration under this key. If it is
                    // missing, ToString throws and the method returns null. The serial string
                    // itself is passed as the second argument.
                    var savedConfiguration = HttpContext.Current.Session["iDoxConfigFromFile"].ToString();
                    ConfigurationController _configurationController = new ConfigurationController();
                    return _configurationController.SetDeviceConfigurationToFile(_setDeviceConfig, _setDeviceConfig.DockStationConfigInfo.DeviceCommonInfo.SerialNumber, savedConfiguration);
                }
                else
                {
                    // A non-null response is converted to a JObject by serializing it to JSON and
                    // parsing it back.
                    var response = ApiPost.SendMessage<SetDeviceConfiguration, SetDeviceConfigurationResponse>(_setDeviceConfig);
                    if (response != null)
                    {
                        return JObject.Parse(JsonConvert.SerializeObject(response));
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged at the highest error level, and control falls through to
                // the null return.
                ApplicationLogger.Instance.LogEntry(LogLevel.HighestLevelError, ex, 0, "", "SetDeviceConfiguration", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\SetIntelliDocxConfig.cs", 302, "GetDeviceConfiguration Exception: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Copies one field's value from the saved sensor to the current sensor. The first property
        /// with the given FieldId is used on each side. If either sensor or either property is
        /// absent, nothing changes. For example, current "10" and saved "20" for the same FieldId
        /// give "20" on the current sensor.
        /// </summary>
        private static void UpdateFieldValue(SensorConfigInfo sensr, SensorConfigInfo sen, int fieldId)
        {
            var firstSensr = sensr?.SensorProperties?.FirstOrDefault(x => x.FieldId == fieldId);
            var firstSen = sen?.SensorProperties?.FirstOrDefault(x => x.FieldId == fieldId);

            if (firstSensr != null && firstSen != null)
            {
                firstSensr.FieldValue = firstSen.FieldValue;
            }
        }

        /// <summary>
        /// Set Configuration To File
        /// </summary>
        /// <param name="savedConfiguration"></param>
        /// <param name="filePath"></param>
        /// <param name="deviceType"></param>
        /// <param name="dockProductName"></param>
        /// <param name="dockDeviceCommonInfo"></param>
        /// <param name="isSaveToDock"></param>
        /// <param name="deviceCategory"></param>
        /// <returns></returns>
        JObject SetConfigurationToFile(SetDeviceConfiguration savedConfiguration, string filePath, string deviceType, string dockProductName, DeviceCommonInfo dockDeviceCommonInfo, bool isSaveToDock, int deviceCategory = 1)
        {
            // A failure while building or sending the request is logged and gives null, the same
            // as a null response.
            try
            {
                // "MDII" is used as the fallback dock product name and device type only when a
                // file path is given. Both defaults are checked independently.
                if (String.IsNullOrEmpty(dockProductName) && !String.IsNullOrEmpty(filePath))
                {
                    dockProductName = "MDII";
                }
                if (String.IsNullOrEmpty(deviceType) && !String.IsNullOrEmpty(filePath))
                {
                    deviceType = "MDII";
                }
                SetDeviceConfigurationToFile _deviceConfigurationToFile = new SetDeviceConfigurationToFile();
                _deviceConfigurationToFile.ConfigFileFullPath = filePath;
                // DockStationConfigInfo is assigned by reference, so the request shares the object
                // graph built by SetDeviceConfiguration.
                _deviceConfigurationToFile.DockStationConfigInfo = savedConfiguration.DockStationConfigInfo;
                _deviceConfigurationToFile.DeviceConfigInfo = savedConfiguration.DeviceConfigInfo;
                _deviceConfigurationToFile.ProductName = dockProductName;
                _deviceConfigurationToFile.DeviceType = deviceType;
                _deviceConfigurationToFile.isSaveToDock = isSaveToDock;
                _deviceConfigurationToFile.DeviceCategory = deviceCategory;
                // Dock identity is attached only when saving to the dock. Otherwise
                // DockDeviceCommonInfo stays at whatever SetDeviceConfigurationToFile initialises
                // it to.
                if (isSaveToDock)
                {
                    _deviceConfigurationToFile.DockDeviceCommonInfo = dockDeviceCommonInfo;
                }

                // The request is sent through the same ApiPost channel as the direct path. The
                // response is round-tripped through JSON into a JObject.
                var response = ApiPost.SendMessage<SetDeviceConfigurationToFile, SetDeviceConfigurationToFileResponse>(_deviceConfigurationToFile);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.HighestLevelError, ex, 0, "", "SetConfigurationToFile", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\SetIntelliDocxConfig.cs", 353, "SetConfigurationToFile Exception: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Get Sensor Detail
        /// </summary>
        void GetSensorDetail()
        {
            // Non-clip mode copies every sensor from the current data at the chosen index. Each
            // sensor gets its common info and its property list. Missing property keys leave
            // SimpleField defaults, but missing SensorId, UnitId or DecimalPoint make int.Parse
            // throw.
            if (!_setIntelliDocxClip)
            {
                for (int sensors = 0; sensors < _currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"].Count(); sensors++)
                {
                    SensorConfigInfo _sensorConfigurationBase = new SensorConfigInfo();
                    SensorCommonInfo _sensorCommonInfoBase = new SensorCommonInfo();
                    // int.Parse on Convert.ToString throws FormatException for a missing or
                    // non-numeric value. GetSensorDetail runs inside SetDeviceConfiguration's try,
                    // so this ends the whole call with null.
                    _sensorCommonInfoBase.SensorId = int.Parse(Convert.ToString(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorCommonInfo"]["SensorId"]));
                    _sensorCommonInfoBase.SensorName = Convert.ToString(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorCommonInfo"]["SensorName"]);
                    _sensorCommonInfoBase.UnitId = int.Parse(Convert.ToString(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorCommonInfo"]["UnitId"]));
                    _sensorCommonInfoBase.UnitName = Convert.ToString(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorCommonInfo"]["UnitName"]);
                    _sensorCommonInfoBase.DecimalPoint = int.Parse(Convert.ToString(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorCommonInfo"]["DecimalPoint"]));
                    for (int dockSensorProperties = 0; dockSensorProperties < _currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorProperties"].Count(); dockSensorProperties++)
                    {
                        SimpleField _simpleFieldBase = new SimpleField();
                        // The null checks treat each of FieldId, FieldType, ParentId and FieldName
                        // as optional. An absent key keeps the default from the SimpleField
                        // constructor instead of throwing.
                        if (_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorProperties"][dockSensorProperties]["FieldId"] != null)
                        {
                            _simpleFieldBase.FieldId = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorProperties"][dockSensorProperties]["FieldId"]);
                        }
                        if (_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorProperties"][dockSensorProperties]["FieldType"] != null)
                        {
                            _simpleFieldBase.FieldType = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorProperties"][dockSensorProperties]["FieldType"]);
                        }
                        if (_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorProperties"][dockSensorProperties]["ParentId"] != null)
                        {
                            _simpleFieldBase.ParentId = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorProperties"][dockSensorProperties]["ParentId"]);
                        }
                        if (_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorProperties"][dockSensorProperties]["FieldName"] != null)
                        {
                            _simpleFieldBase.FieldName = _currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorProperties"][dockSensorProperties]["FieldName"].ToString();
                        }
                        if (!(_simpleFieldBase.FieldValue).Equals(""))
                        {
                            if (_simpleFieldBase.FieldValueArray.Count() != (int)DataTypeEnum.IntelliDoxFieldIdEnum.ZeroID)
                            {
                                for (int _fieldValueArray = 0; _fieldValueArray < _simpleFieldBase.FieldValueArray.Count(); _fieldValueArray++)
                                {
                                    _simpleFieldBase.FieldValueArray.Add(Convert.ToString(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorProperties"][dockSensorProperties]["FieldValue"]));
                                }
                            }
                        }
                        else
                        {
                            // Convert.ToString turns a missing FieldValue into an empty string
                            // rather than null.
                            _simpleFieldBase.FieldValue = Convert.ToString(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensors]["SensorProperties"][dockSensorProperties]["FieldValue"]);
                        }
                        _sensorConfigurationBase.SensorProperties.Add(_simpleFieldBase);

                    }
                    _sensorConfigurationBase.SensorCommonInfo = _sensorCommonInfoBase;
                    // Sensors are appended to _deviceProperties, which was created fresh at the
                    // start of the call. They therefore accumulate only within one call.
                    _deviceProperties.SensorConfigArray.Add(_sensorConfigurationBase);
                }
            }
            else
            {
                // Clip mode builds sensors from the ZeroID entries of SettingsData, which the
                // settings query leaves out. Any other entry, or a ZeroID entry without
                // sensorConfigArray, is skipped. Several qualifying entries all append their
                // sensors.
                for (int _settings = 0; _settings < _saveDeviceData["SettingsData"].Count(); _settings++)
                {
                    if ((int)_saveDeviceData["SettingsData"][_settings]["fieldId"] == (int)DataTypeEnum.IntelliDoxFieldIdEnum.ZeroID && _saveDeviceData["SettingsData"][_settings]["sensorConfigArray"] != null)
                    {
                        for (int sensorConfigArray = 0; sensorConfigArray < _saveDeviceData["SettingsData"][_settings]["sensorConfigArray"].Count(); sensorConfigArray++)
                        {
                            SensorConfigInfo _sensorConfigurationBase = new SensorConfigInfo();
                            SensorCommonInfo _sensorCommonInfoBase = new SensorCommonInfo();
                            _sensorCommonInfoBase.SensorId = int.Parse(Convert.ToString(_saveDeviceData["SettingsData"][_settings]["sensorConfigArray"][sensorConfigArray]["SensorCommonInfo"]["SensorId"]));
                            _sensorCommonInfoBase.SensorName = Convert.ToString(_saveDeviceData["SettingsData"][_settings]["sensorConfigArray"][sensorConfigArray]["SensorCommonInfo"]["SensorName"]);
                            _sensorCommonInfoBase.UnitId = int.Parse(Convert.ToString(_saveDeviceData["SettingsData"][_settings]["sensorConfigArray"][sensorConfigArray]["SensorCommonInfo"]["UnitId"]));
                            _sensorCommonInfoBase.UnitName = Convert.ToString(_saveDeviceData["SettingsData"][_settings]["sensorConfigArray"][sensorConfigArray]["SensorCommonInfo"]["UnitName"]);
                            _sensorCommonInfoBase.DecimalPoint = int.Parse(Convert.ToString(_saveDeviceData["SettingsData"][_settings]["sensorConfigArray"][sensorConfigArray]["SensorCommonInfo"]["DecimalPoint"]));
                            for (int dockSensorProperties = 0; dockSensorProperties < _saveDeviceData["SettingsData"][_settings]["sensorConfigArray"][sensorConfigArray]["SensorProperties"].Count(); dockSensorProperties++)
                            {
                                SimpleField _simpleFieldBase = new SimpleField();
                                // In this mode FieldId, FieldType, ParentId and FieldName are
                                // required. A missing FieldName throws on ToString, and the call
                                // returns null.
                                _simpleFieldBase.FieldId = Convert.ToInt32(_saveDeviceData["SettingsData"][_settings]["sensorConfigArray"][sensorConfigArray]["SensorProperties"][dockSensorProperties]["FieldId"]);
                                _simpleFieldBase.FieldType = Convert.ToInt32(_saveDeviceData["SettingsData"][_settings]["sensorConfigArray"][sensorConfigArray]["SensorProperties"][dockSensorProperties]["FieldType"]);
                                _simpleFieldBase.ParentId = Convert.ToInt32(_saveDeviceData["SettingsData"][_settings]["sensorConfigArray"][sensorConfigArray]["SensorProperties"][dockSensorProperties]["ParentId"]);
                                _simpleFieldBase.FieldName = _saveDeviceData["SettingsData"][_settings]["sensorConfigArray"][sensorConfigArray]["SensorProperties"][dockSensorProperties]["FieldName"].ToString();
                                if (!(_simpleFieldBase.FieldValue).Equals(""))
                                {
                                    if (_simpleFieldBase.FieldValueArray.Count() != (int)DataTypeEnum.IntelliDoxFieldIdEnum.ZeroID)
                                    {
                                        for (int _fieldValueArray = 0; _fieldValueArray < _simpleFieldBase.FieldValueArray.Count(); _fieldValueArray++)
                                        {
                                            // This branch reads from the template, not the saved
                                            // payload. It uses the same sensor and property
                                            // positions as in SettingsData, so the two arrays must
                                            // line up by index.
                                            _simpleFieldBase.FieldValueArray.Add(Convert.ToString(_intellidocxConfigBase["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["SensorConfigArray"][sensorConfigArray]["SensorProperties"][dockSensorProperties]["FieldValue"]));
                                        }
                                    }
                                }
                                else
                                {
                                    // A missing FieldValue throws on ToString and is ignored here.
                                    // The field keeps its constructor default, and the property is
                                    // still added.
                                    try
                                    {
                                        _simpleFieldBase.FieldValue = _saveDeviceData["SettingsData"][_settings]["sensorConfigArray"][sensorConfigArray]["SensorProperties"][dockSensorProperties]["FieldValue"].ToString();
                                    }
                                    catch (Exception) { }
                                }
                                _sensorConfigurationBase.SensorProperties.Add(_simpleFieldBase);
                            }
                            _sensorConfigurationBase.SensorCommonInfo = _sensorCommonInfoBase;
                            _deviceProperties.SensorConfigArray.Add(_sensorConfigurationBase);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get Device Properties
        /// </summary>
        void GetDeviceProperties()
        {
            // Non-clip mode copies every device property from the current data unchanged. Settings
            // overrides apply only to dock-station properties in this mode.
            if (!_setIntelliDocxClip)
            {
                for (int deviceProperties = 0; deviceProperties < _currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceProperties"].Count(); deviceProperties++)
                {
                    SimpleField _simpleFieldBase = new SimpleField();
                    _simpleFieldBase.FieldId = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceProperties"][deviceProperties]["FieldId"]);
                    _simpleFieldBase.FieldType = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceProperties"][deviceProperties]["FieldType"]);
                    _simpleFieldBase.FieldName = _currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceProperties"][deviceProperties]["FieldName"].ToString();
                    _simpleFieldBase.FieldValue = _currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceProperties"][deviceProperties]["FieldValue"].ToString();
                    _simpleFieldBase.ParentId = Convert.ToInt32(_currrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceProperties"][deviceProperties]["ParentId"].ToString());

                    _deviceProperties.DeviceProperties.Add(_simpleFieldBase);
                }
            }
            else
            {
                // Clip mode walks the template's device properties at the chosen index. A property
                // is kept only if SettingsData has an entry with the same FieldId, or if it is
                // DiscDate, DiscName or FileType. Template properties without a matching setting
                // are dropped from the request.
                for (int intelliDocxDeviceProperties = 0; intelliDocxDeviceProperties < _intellidocxConfigBase["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceProperties"].Count(); intelliDocxDeviceProperties++)
                {
                    var _simpleFieldBase = new SimpleField();
                    _simpleFieldBase.FieldId = Convert.ToInt32(_intellidocxConfigBase["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceProperties"][intelliDocxDeviceProperties]["FieldId"]);
                    // Any matches on FieldId alone, even when the setting's value is blank. For
                    // example, with template fields 5, 7 and 9, and settings 5 = "" and 7 = "On",
                    // field 5 keeps the template value, field 7 becomes "On", and field 9 is left
                    // out.
                    if (_settingsData.Any(x => x.FieldId == _simpleFieldBase.FieldId) || _simpleFieldBase.FieldId == (int)DataTypeEnum.IntelliDoxFieldIdEnum.DiscDate || _simpleFieldBase.FieldId == (int)DataTypeEnum.IntelliDoxFieldIdEnum.DiscName || _simpleFieldBase.FieldId == (int)DataTypeEnum.IntelliDoxFieldIdEnum.FileType)
                    {
                        var _simpleFieldCurrent = new SimpleField();
                        _simpleFieldCurrent.FieldId = _simpleFieldBase.FieldId;
                        _simpleFieldCurrent.FieldType = Convert.ToInt32(_intellidocxConfigBase["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceProperties"][intelliDocxDeviceProperties]["FieldType"]);
                        _simpleFieldCurrent.FieldName = _intellidocxConfigBase["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceProperties"][intelliDocxDeviceProperties]["FieldName"].ToString();
                        // A non-blank setting overrides the value; otherwise the template's
                        // FieldValue is used. FieldType, FieldName and ParentId always come from
                        // the template.
                        _simpleFieldCurrent.FieldValue = GetFieldValue(_simpleFieldBase.FieldId) ?? _intellidocxConfigBase["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceProperties"][intelliDocxDeviceProperties]["FieldValue"].ToString();
                        _simpleFieldCurrent.ParentId = Convert.ToInt32(_intellidocxConfigBase["DockStationConfigInfo"]["DeviceConfiguration"][_iDevicePropertiesIndex]["DeviceProperties"]["DeviceProperties"][intelliDocxDeviceProperties]["ParentId"].ToString());
                        _deviceProperties.DeviceProperties.Add(_simpleFieldCurrent);
                    }
                }
            }
        }

        /// <summary>
        /// Get Field Value
        /// </summary>
        /// <param name="fieldID"></param>
        /// <returns></returns>
        string GetFieldValue(int fieldID)
        {
            // Returns the value of the first setting with this FieldId. The result is null when
            // there is no match, when the value is null, empty or whitespace, or when enumerating
            // the settings throws. Callers then fall back with ?? to the template or current
            // value. For example, a setting "  " returns null, and "5" returns "5".
            string fieldValue = null;
            try
            {
                // Each call re-runs the deferred settings query over the SettingsData array.
                // Duplicate FieldIds resolve to the first entry in array order.
                fieldValue = _settingsData.Where(x => x.FieldId == fieldID).Select(x => x.FieldValue).FirstOrDefault();
                if (string.IsNullOrWhiteSpace(fieldValue))
                {
                    fieldValue = null;
                }
            }
            catch (Exception)
            {

            }
            return fieldValue;
        }
    }
}
