/*
 * Starts a firmware upgrade on one device. It fills an UpgradeFirmware request with the device
 * identity, fixed upgrade options, the application and wireless flags, and an optional firmware
 * file. It then sends the request through ApiPost.SendMessage with a newly generated Guid token.
 * The reply is converted to a JObject, and the same token is added to it as firmwareUpdateToken.
 * Exceptions are logged through ApplicationLogger and give null.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.devicemanagement;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using System.Web;
using WebApplication.Utilities;


namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class UpgradeFirmare
    {
        /// <summary>
        /// log4net logger keyed to the declaring type, resolved once by reflection when the static
        /// field is initialized.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// ProductId arrives as text and is converted to long below. ProductType, isApplicationfw
        /// and isWirelessfw are copied into the request as given.
        /// </summary>
        public JObject UpgradeFirmwareApi(string SerialNumber, string ModelNumber, string ProductId, string ProductName, string FilePath, int ProductType = 2, bool isApplicationfw = false, bool isWirelessfw = false)
        {
            try
            {
                JObject jsonObj = null;
                UpgradeFirmware upgradeFW = new UpgradeFirmware();
                UpgradeFirmwareResponse upgradeFWResp = null;
                upgradeFW.FirmwareInfo = new FirmwareInfo();
                upgradeFW.FirmwareInfo.DeviceCommonInfo = new DeviceCommonInfo();
                upgradeFW.FirmwareInfo.DeviceCommonInfo.ModelName = ModelNumber;
                upgradeFW.FirmwareInfo.DeviceCommonInfo.ProductName = ProductName;
                // Convert.ToInt64 turns "12345" into 12345 and a null string into 0. Non-numeric
                // or out-of-range text throws, and the catch block returns null.
                upgradeFW.FirmwareInfo.DeviceCommonInfo.ProductId = Convert.ToInt64(ProductId);
                upgradeFW.FirmwareInfo.DeviceCommonInfo.SerialNumber = SerialNumber;
                // These three options are the same on every call and cannot be set by the caller:
                // ForceUpgrade is off, while SaveConfigurationData and SpecifiedDevice are on.
                upgradeFW.FirmwareInfo.ForceUpgrade = false;
                upgradeFW.FirmwareInfo.SaveConfigurationData = true;
                upgradeFW.FirmwareInfo.SpecifiedDevice = true;
                upgradeFW.FirmwareInfo.DeviceCommonInfo.ProductType = ProductType;
                upgradeFW.bIsApplicationFW = isApplicationfw;
                upgradeFW.bIsWirelessFW = isWirelessfw;
                // Only the exact empty string skips the firmware item. A null FilePath is not
                // equal to "", so it adds an item whose path is null.
                if (FilePath != "")
                {
                    FirmwareItem firmwareItem = new FirmwareItem();
                    firmwareItem.FirmwareFilePath = FilePath;
                    upgradeFW.FirmwareInfo.FirmwareItems.Add(firmwareItem);
                }
                
                // The token is freshly generated for each call and sent with the request. It is
                // then copied into the returned JSON, so the caller holds the value the request
                // carried.
                Guid token = new Guid();
                token = Guid.NewGuid();
                upgradeFWResp = ApiPost.SendMessage<UpgradeFirmware, UpgradeFirmwareResponse>(upgradeFW, token);
                if (upgradeFWResp != null)
                {
                    jsonObj = JObject.Parse(JsonConvert.SerializeObject(upgradeFWResp));
                    // JObject.Add throws if the serialized reply already has a firmwareUpdateToken
                    // property. That exception ends in the catch block.
                    jsonObj.Add("firmwareUpdateToken", token);
                }
                // jsonObj is still null here when the reply was null.
                return jsonObj;
            }
            catch (Exception exception)
            {
                ApplicationLogger.Instance.LogEntry(
                     LogLevel.Error, exception, 0,string.Empty, 
                      MethodBase.GetCurrentMethod().Name,
                      "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\UpgradeFirmare.cs", 
                      56, "UpgradeFirmware  Exception: " + exception.Message, string.Empty);

            }
            // Reached only after a caught exception.
            return null;
        }
    }
}
