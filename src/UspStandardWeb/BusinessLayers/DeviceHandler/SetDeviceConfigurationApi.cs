/*
 * Builds a SetDeviceConfiguration message by merging a device's current configuration JSON with
 * the edits in SaveDeviceData, then routes it by the operation string. When ApplyTemplate is set,
 * the device configuration comes from the DeviceConfigInfo of its user-defined template. Common
 * info comes from SaveDeviceData. Each sensor in SensorConfigArray is rebuilt field by field: the
 * sensor whose name and serial number match the selection takes edited values per FieldId, and the
 * others keep their device values apart from shared interval fields. Device properties are matched
 * against SettingsData entries by FieldId and RepeatedId and converted by FieldType, and
 * properties with no saved entry are copied from the device. The finished message is stored as a
 * new or updated template, handed to SetConfigurationToFile, or posted to the device through
 * ApiPost.SendMessage, and any exception is logged and null returned.
 */
namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    using com.honeywell.usp.common.applicationlogger;
    using com.honeywell.usp.message.models.common;
    using com.honeywell.usp.message.models.device.generic;
    using com.honeywell.usp.message.operations.devicemanagement;
    using Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WebApplication.Utilities;

    /// <summary>
    /// Holds no per-call state besides locals, so each call builds its own message objects.
    /// SetDeviceConfiguration is the entry point and calls SetConfigurationToFile for the file
    /// operation; CrossCalibrationEntry serves the cross-calibration FieldIds of the selected
    /// sensor.
    /// </summary>
    public class SetDeviceConfigurationApi
    {
        /// <summary>
        /// Logger created once per type and named after the declaring class through reflection on
        /// the current method; the methods shown report their errors through
        /// ApplicationLogger.Instance.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// CurrentDeviceData holds the configuration as read from the device, SaveDeviceData the
        /// edits, and operation selects the destination as well as some firmware handling; filePath
        /// is only passed on for saveconfigtofile. The comparisons on operation are case-sensitive,
        /// so "SaveTemplate" and "savetemplate" take different branches, the second one sending to
        /// the device. Returns the response as a JObject, or null when any step throws or no
        /// response arrives.
        /// </summary>
        public JObject SetDeviceConfiguration(JObject CurrentDeviceData, JObject SaveDeviceData, Boolean ApplyTemplate, String operation, String filePath = "")
        {
            try
            {
                // The message and its nested DeviceConfigInfo and DeviceCommonInfo are created up
                // front because every later step writes into them; SensorConfigArray and
                // DeviceProperties are appended to without being created here.
                SetDeviceConfiguration setDeviceConfiguration = new SetDeviceConfiguration();
                setDeviceConfiguration.DeviceConfigInfo = new DeviceConfigInfo();
                setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo = new DeviceCommonInfo();
                JObject data = new JObject();
                // Every later lookup (sensors, device properties, the firmware fallback) reads
                // from data. A missing UserDefinedDeviceTemplate or DeviceConfigInfo makes the
                // chained indexer or ToObject call throw, which the outer catch logs before the
                // method returns null.
                if (ApplyTemplate)
                {
                    data = CurrentDeviceData["UserDefinedDeviceTemplate"]["DeviceConfigInfo"].ToObject<JObject>();
                }
                else
                {
                    data = CurrentDeviceData["DeviceConfigInfo"].ToObject<JObject>();
                }
                // The common fields all come from SaveDeviceData, not from the device data, and
                // ModelName reads the ModelNumber key. A missing key converts to 0 or an empty
                // string, while non-numeric text for ProductId or ProductType throws and ends the
                // call; productName is kept for the correction-factor test and the file operation.
                string productName = Convert.ToString(SaveDeviceData["ProductName"]);
                setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.ProductId = Convert.ToInt64(SaveDeviceData["ProductId"]);
                setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.ProductName = Convert.ToString(SaveDeviceData["ProductName"]);
                setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.ProductType = Convert.ToInt32(SaveDeviceData["ProductType"]);
                setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.SerialNumber = Convert.ToString(SaveDeviceData["SerialNumber"]);
                setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.ModelName = Convert.ToString(SaveDeviceData["ModelNumber"]);
                // A firmware version supplied in SaveDeviceData wins whenever the key exists and
                // is not empty. Example: firmwareversion "2.1.0" gives FormattedVersion "2.1.0"
                // and the source data's version is not consulted.
                if (SaveDeviceData["firmwareversion"] != null && Convert.ToString(SaveDeviceData["firmwareversion"]) != "")
                {
                    String formattedversion = Convert.ToString(SaveDeviceData["firmwareversion"]);
                    setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.FirmwareVersion = new FirmwareVersion();
                    setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.FirmwareVersion.FormattedVersion = formattedversion;
                    if (string.IsNullOrEmpty(formattedversion) && (operation == "savefileconfigtodevice"))
                    {
                        try
                        {
                            setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.FirmwareVersion.FormattedVersion = Convert.ToString(data["DeviceCommonInfo"]["FirmwareVersion"]["FormattedVersion"]);
                        }
                        catch (Exception) { }
                    }
                    
                }
                // Fallback when no firmware version was supplied; the null-conditional covers
                // FirmwareVersion never having been created. Only the two file operations copy the
                // version from data, and a missing path there is swallowed, leaving a
                // FirmwareVersion object without a formatted version. For every other operation
                // FirmwareVersion stays null.
                if (string.IsNullOrEmpty(setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.FirmwareVersion?.FormattedVersion))
                {
                    if (operation == "savefileconfigtodevice" || operation == "saveconfigtofile")
                    {
                        try
                        {
                            setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.FirmwareVersion = new FirmwareVersion();
                            setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.FirmwareVersion.FormattedVersion = Convert.ToString(data["DeviceCommonInfo"]["FirmwareVersion"]["FormattedVersion"]);
                        }
                        catch (Exception) { }
                    }
                }

                // Every sensor in the source data is rebuilt and appended in order by one of the
                // two branches, so the output holds as many sensors as data does. A missing
                // SensorConfigArray makes Count() throw and fails the call.
                for (int SensorConfigIndex = 0; SensorConfigIndex < data["SensorConfigArray"].Count(); SensorConfigIndex++)
                {
                    SensorConfigInfo sensorConfigInfo = new SensorConfigInfo();

                    SensorCommonInfo sensorCommonInfo = new SensorCommonInfo();

                    // A sensor receives the edits only when both its SensorName and SerialNumber
                    // equal SelectedGasName and SelectedSerialNumber as strings. A missing key
                    // converts to an empty string, so a sensor without a serial number matches an
                    // empty selection, and if two sensors match, both receive the same edits.
                    if (Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["SensorName"]) == Convert.ToString(SaveDeviceData["SelectedGasName"])
                        && Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["SerialNumber"]) == Convert.ToString(SaveDeviceData["SelectedSerialNumber"]))
                    {
                        // SensorId, UnitId and DecimalPoint go through int.Parse on their text, so
                        // a missing or non-numeric value throws and aborts the call, whereas the
                        // Convert-based reads elsewhere fall back to 0.
                        sensorCommonInfo.SensorId = int.Parse(Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["SensorId"]));
                        string sensorName = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["SensorName"]);
                        sensorCommonInfo.SensorName = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["SensorName"]);
                        sensorCommonInfo.UnitId = int.Parse(Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["UnitId"]));
                        sensorCommonInfo.UnitName = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["UnitName"]);
                        // decimalPoint is kept in a local because the alarm cases below use it to
                        // choose between a rounded integer and the value as entered.
                        int decimalPoint = int.Parse(Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["DecimalPoint"]));
                        sensorCommonInfo.DecimalPoint = decimalPoint;
                        // The serial number is written only when the device data has one, yet the
                        // value written is SaveDeviceData["SensorSerialNumber"], so an edited
                        // serial replaces the device's and a missing SensorSerialNumber becomes an
                        // empty string.
                        if (data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["SerialNumber"] != null)
                        {
                            sensorCommonInfo.SerialNumber = Convert.ToString(SaveDeviceData["SensorSerialNumber"]);
                        }
                        // sensorCrossCalibrationValues is null when no SensorCrossCalibrationList
                        // was sent, and the cross-calibration cases treat null as keeping the
                        // device values. An empty list is not null: FieldId 18711 then becomes "0"
                        // and every 18713 to 18715 lookup misses and keeps the device value.
                        List<JObject> sensorCrossCalibrationValues = new List<JObject>();
                        
                        if (SaveDeviceData["SensorCrossCalibrationList"] != null)
                        {
                            sensorCrossCalibrationValues = SaveDeviceData["SensorCrossCalibrationList"].ToObject<List<JObject>>();
                        }
                        else
                        {
                            sensorCrossCalibrationValues = null;
                        }
                        // Each property of the selected sensor becomes a new SimpleField carrying
                        // the device's FieldId, FieldType, ParentId and RepeatedId, with the value
                        // chosen below.
                        for (int c = 0; c < data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"].Count(); c++)
                        {
                            SimpleField sensorProperties = new SimpleField();
                            String ParentSensorProperty = "";
                            // FieldID drives the switch even when the key is missing, in which
                            // case Convert.ToInt32 yields 0 and the default branch applies; the
                            // null check that follows only decides whether FieldId is set on the
                            // output.
                            int FieldID = Convert.ToInt32(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldId"]);

                            if (data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldId"] != null)
                            {
                                sensorProperties.FieldId = Convert.ToInt32(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldId"]);
                            }
                            if (data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldType"] != null)
                            {
                                sensorProperties.FieldType = Convert.ToInt32(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldType"]);
                            }
                            if (data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["ParentId"] != null)
                            {
                                ParentSensorProperty = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["ParentId"]);
                                sensorProperties.ParentId = Convert.ToInt32(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["ParentId"]);
                            }
                            if (data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["RepeatedId"] != null)
                            {
                                sensorProperties.RepeatedId = int.Parse(Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["RepeatedId"]));
                            }

                            // A property whose ParentId text is exactly "407" keeps its device
                            // value whatever its FieldId and skips the switch.
                            // ParentSensorProperty stays empty when there is no ParentId, so those
                            // properties always reach the switch.
                            if (ParentSensorProperty.Equals("407"))
                            {
                                sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                            }
                            else
                            {
                                // Each case maps one FieldId to one SaveDeviceData key. In the
                                // unconditional cases a key that was not sent converts to an empty
                                // string, so the field is sent as "" rather than falling back to
                                // the device value as some later cases do.
                                switch (FieldID)
                                {
                                    case 16031: // Low Alarm
                                        if (decimalPoint == 0)
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveDeviceData["LowAlarm"]))));
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["LowAlarm"]);
                                        }
                                        break;
                                    // High, LowLow, OverRange and the box value follow the same
                                    // DecimalPoint rounding rule as the low alarm, each reading
                                    // its own SaveDeviceData key.
                                    case 16032: // High Alarm
                                        if (decimalPoint == 0)
                                        {
                                            sensorProperties.FieldValue = Convert.ToString((Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveDeviceData["HighAlarm"])))));
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["HighAlarm"]);
                                        }
                                        break;
                                    case 16038: // LowLow Alarm
                                        if (decimalPoint == 0)
                                        {
                                            sensorProperties.FieldValue = Convert.ToString((Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveDeviceData["LowLowAlarm"])))));
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["LowLowAlarm"]);
                                        }
                                        break;
                                    case 16041: //OverRange Alarm
                                        if (decimalPoint == 0)
                                        {
                                            sensorProperties.FieldValue = Convert.ToString((Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveDeviceData["OverrangeAlarm"])))));
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["OverrangeAlarm"]);
                                        }
                                        break;
                                    case 31808: // Lel Box
                                        if (decimalPoint == 0)
                                        {
                                            sensorProperties.FieldValue = Convert.ToString((Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveDeviceData["LelBox"])))));
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["LelBox"]);
                                        }
                                        break;
                                    
                                    case 16037: // Correction Factor Alarm
                                        // The correction factor is taken from the edits only for
                                        // the product whose lowercased ProductName equals this
                                        // literal; for any other product the device's FieldValue
                                        // is kept when present, and otherwise the field keeps the
                                        // value a new SimpleField has.
                                        if (productName.ToLower().Equals("max xt"))
                                        {
                                            if (decimalPoint == 0)
                                            {
                                                sensorProperties.FieldValue = Convert.ToString((Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveDeviceData["CorrectionFactor"])))));
                                            }
                                            else
                                            {
                                                sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["CorrectionFactor"]);
                                            }
                                        }
                                        else if(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"] != null)
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                        }
                                        break;
                                    // Span levels, STEL and TWA alarms, calibration target and
                                    // measuring method are copied as text without rounding,
                                    // whatever DecimalPoint is.
                                    case 16030: // Span Level
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["SpanLevel"]);
                                        break;
                                    case 16033: // SpanCheck
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["SpanLevel2"]);
                                        break;
                                    case 16035: // StelAlarm
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["StelAlarm"]);
                                        break;
                                    case 16036: // TwaAlarm
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["TwaAlarm"]);
                                        break;
                                    case 16010: // CalibrationTo
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["calibrationto"]);
                                        break;
                                    case 16011: // MeasuringMethod
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["Measuring"]);
                                        break;
                                    // Both 16002 and 31610 read the same EnableSensor key, so a
                                    // single edit sets whichever of the two IDs the sensor
                                    // carries.
                                    case 16002: // OnOffSensor
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["EnableSensor"]);
                                        break;
                                    case 31610: // OnOffSensor
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["EnableSensor"]);
                                        break;
                                    case 16019: // Calibration Interval
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["CalibrationInterval"]);
                                        break;
                                    case 16020: // Bump test interval
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["BumptestInterval"]);
                                        break;
                                    case 31331://newly added in APi
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["StelInterval"]);
                                        break;
                                    case 31333://newly added in APi
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["TwaPeriod"]);
                                        break;
                                    case 31620://newly added in APi
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["LelVol"]);
                                        break;
                                    // 31341 reads AutoCal for a sensor named exactly "O2" and
                                    // AutoZero for every other sensor; the name test is
                                    // case-sensitive.
                                    case 31341:
                                        if (sensorName.Equals("O2"))
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["AutoCal"]);
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["AutoZero"]);
                                        }
                                        break;
                                    // 16065 is set only for a sensor named "CO2"; for any other
                                    // sensor neither the edits nor the device value are used, so
                                    // the field keeps the value a new SimpleField has.
                                    case 16065:
                                        if (sensorName.Equals("CO2"))
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["Thershold"]);
                                        }
                                        break;
                                    // 16021 and 16022 take edits only for VOC or PID sensors;
                                    // other sensors copy the device value, which becomes an empty
                                    // string if the device has none.
                                    case 16021://newly added in APi
                                        if (sensorName.Equals("VOC") || sensorName.Equals("PID"))
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["supportCalibrationSpanH"]);
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                        }
                                        
                                        break;
                                    case 16022://newly added in APi
                                        if (sensorName.Equals("VOC") || sensorName.Equals("PID"))
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["enableCalibrationSpanH"]);
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                        }
                                        
                                        break;
                                    case 31646://newly added in APi
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["DisplayDecimal"]);
                                        break;
                                    case 31607://newly added in APi
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["lowalarmAckdg"]);
                                        break;
                                    case 31806://newly added in APi
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["Basereading"]);
                                        break;
                                    case 31807://newly added in APi
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["leloverspan"]);
                                        break;
                                    // 16101 uses Cal_ReferenceIndex only for VOC or PID sensors
                                    // and only when the key was sent; otherwise the device value
                                    // is kept, so unlike the unconditional cases a missing key
                                    // does not blank the field.
                                    case 16101:
                                        if (sensorName.Equals("VOC") || sensorName.Equals("PID"))
                                        {
                                            if (SaveDeviceData["Cal_ReferenceIndex"] != null)
                                            {
                                                sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["Cal_ReferenceIndex"]);
                                            }
                                            else
                                            {
                                                sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                            }
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                        }
                                        break;
                                    // 18711 carries the number of entries in
                                    // SensorCrossCalibrationList, so a list of three objects gives
                                    // "3"; the entries themselves are read by 18713 to 18715
                                    // through each property's RepeatedId.
                                    case 18711:
                                        if (sensorCrossCalibrationValues != null)
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(sensorCrossCalibrationValues.Count);
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                        }

                                        break;
                                    // 18712 uses the SensorCrossCalibration value as text when
                                    // sent and otherwise the device value; it does not depend on
                                    // the list used by the neighbouring cases.
                                    case 18712:
                                        if (SaveDeviceData["SensorCrossCalibration"] != null)
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["SensorCrossCalibration"]);
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                        }

                                        break;
                                    case 18713:
                                        if (sensorCrossCalibrationValues != null)
                                        {
                                            // RepeatedId is treated as 1-based into
                                            // SensorCrossCalibrationList, so RepeatedId 1 reads
                                            // the first entry. An index outside the list keeps
                                            // the device value.
                                            JObject sensorCrossCalibrationObject = CrossCalibrationEntry(sensorCrossCalibrationValues, sensorProperties.RepeatedId);
                                            if (sensorCrossCalibrationObject != null && sensorCrossCalibrationObject["SensorCrossCalibration_SensorIndex"] != null)
                                            {
                                                String sensorCrossCalibrationValue = sensorCrossCalibrationObject["SensorCrossCalibration_SensorIndex"].ToString();
                                                sensorProperties.FieldValue = sensorCrossCalibrationValue;
                                            }
                                            else
                                            {
                                                sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                            }
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                        }
                                        break;
                                    case 18714:
                                        if (sensorCrossCalibrationValues != null)
                                        {
                                            JObject sensorCrossCalibrationObject = CrossCalibrationEntry(sensorCrossCalibrationValues, sensorProperties.RepeatedId);
                                            if (sensorCrossCalibrationObject != null && sensorCrossCalibrationObject["cF"] != null)
                                            {
                                                // cF is read as a decimal, scaled by 100, and the
                                                // cast to int drops the fraction toward zero: "1.25"
                                                // gives 125, "0.333" gives 33, "-0.015" gives -1.
                                                // Text that is not a number throws and aborts the
                                                // call.
                                                int factor = (int)(Convert.ToDecimal(sensorCrossCalibrationObject["cF"].ToString()) * 100);
                                                String factorValue = factor.ToString();
                                                sensorProperties.FieldValue = factorValue;
                                            }
                                            else
                                            {
                                                sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                            }
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                        }
                                        break;
                                    // calibrationTime is copied as token text without conversion;
                                    // as with the sensor index, an entry without the key or a
                                    // RepeatedId outside the list keeps the device value.
                                    case 18715:
                                        if (sensorCrossCalibrationValues != null)
                                        {
                                            JObject sensorCrossCalibrationObject = CrossCalibrationEntry(sensorCrossCalibrationValues, sensorProperties.RepeatedId);
                                            if (sensorCrossCalibrationObject != null && sensorCrossCalibrationObject["calibrationTime"] != null)
                                            {
                                                String calibrationTimeValue = sensorCrossCalibrationObject["calibrationTime"].ToString();
                                                sensorProperties.FieldValue = calibrationTimeValue;
                                            }
                                            else
                                            {
                                                sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                            }
                                        }
                                        else
                                        {
                                            sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                        }
                                        break;

                                    // Any FieldId not listed keeps the device's value: when the
                                    // new field's FieldValue is empty, the device FieldValue is
                                    // copied if that key exists.
                                    default:
                                        if (!sensorProperties.FieldValue.Equals(""))
                                        {
                                            if (sensorProperties.FieldValueArray.Count() != 0)
                                            {
                                                for (int valueArrayLength = 0; valueArrayLength < sensorProperties.FieldValueArray.Count(); valueArrayLength++)
                                                {
                                                    sensorProperties.FieldValueArray.Add(Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"] != null)
                                            {
                                                sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                            }
                                        }
                                        break;
                                }
                            }
                            // Each property is added whichever branch set its value, so the
                            // selected sensor keeps the same property count and order as in data.
                            sensorConfigInfo.SensorProperties.Add(sensorProperties);
                        }
                        sensorConfigInfo.SensorCommonInfo = sensorCommonInfo;

                        setDeviceConfiguration.DeviceConfigInfo.SensorConfigArray.Add(sensorConfigInfo);
                    }
                    else
                    {
                        // Sensors that are not selected are copied from data, including their own
                        // SerialNumber, so only the interval fields below can change for them.
                        sensorCommonInfo.SensorId = int.Parse(Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["SensorId"]));
                        var SensorName = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["SensorName"]);
                        sensorCommonInfo.SensorName = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["SensorName"]);
                        sensorCommonInfo.UnitId = int.Parse(Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["UnitId"]));
                        sensorCommonInfo.UnitName = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["UnitName"]);
                        sensorCommonInfo.DecimalPoint = int.Parse(Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["DecimalPoint"]));
                        if (data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["SerialNumber"] != null)
                        {
                            sensorCommonInfo.SerialNumber = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorCommonInfo"]["SerialNumber"]);
                        }
                        for (int c = 0; c < data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"].Count(); c++)
                        {
                            SimpleField sensorProperties = new SimpleField();
                            // As in the selected branch, FieldID is 0 when FieldId is missing,
                            // which matches neither interval ID.
                            int FieldID = Convert.ToInt32(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldId"]);

                            if (data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldId"] != null)
                            {
                                sensorProperties.FieldId = Convert.ToInt32(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldId"]);
                            }
                            if (data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldType"] != null)
                            {
                                sensorProperties.FieldType = Convert.ToInt32(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldType"]);
                            }
                            if (data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["ParentId"] != null)
                            {
                                string ParentSensorProperty = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["ParentId"]);
                                sensorProperties.ParentId = Convert.ToInt32(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["ParentId"]);
                            }
                            if (data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["RepeatedId"] != null)
                            {
                                sensorProperties.RepeatedId = int.Parse(Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["RepeatedId"]));
                            }
                            // When the new field's FieldValue is empty, the value comes from the
                            // device unless the all-sensor interval option applies.
                            if (!sensorProperties.FieldValue.Equals(""))
                            {
                                if (sensorProperties.FieldValueArray.Count() != 0)
                                {
                                    for (int valueArrayLength = 0; valueArrayLength < sensorProperties.FieldValueArray.Count(); valueArrayLength++)
                                    {
                                        sensorProperties.FieldValueArray.Add(Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValueArray"]));
                                    }
                                }

                            }
                            else if (SaveDeviceData["ApplyintervalAllSensor"] != null)
                            {
                                // With ApplyintervalAllSensor equal to "1", the calibration
                                // (16019) and bump test (16020) intervals are copied to every
                                // non-selected sensor except one named GAMMA in any letter case;
                                // other FieldIds still come from the device. Any other flag value,
                                // such as "0", leaves every value as on the device. Example: flag
                                // "1" and CalibrationInterval "30" give each non-GAMMA sensor
                                // 16019 = "30".
                                if (Convert.ToString(SaveDeviceData["ApplyintervalAllSensor"]) == "1" && SensorName.ToUpper() != "GAMMA")
                                {
                                    if (FieldID == 16019) //Calibration
                                    {
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["CalibrationInterval"]);
                                    }
                                    else if (FieldID == 16020) //Bump test
                                    {
                                        sensorProperties.FieldValue = Convert.ToString(SaveDeviceData["BumptestInterval"]);
                                    }
                                    else if (data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"] != null)
                                    {
                                        sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]); //Default
                                    }
                                }
                                else if (data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"] != null)
                                {
                                    sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                                }
                            }
                            else if (data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"] != null)
                            {
                                sensorProperties.FieldValue = Convert.ToString(data["SensorConfigArray"][SensorConfigIndex]["SensorProperties"][c]["FieldValue"]);
                            }
                            sensorConfigInfo.SensorProperties.Add(sensorProperties);
                        }
                        sensorConfigInfo.SensorCommonInfo = sensorCommonInfo;

                        setDeviceConfiguration.DeviceConfigInfo.SensorConfigArray.Add(sensorConfigInfo);
                    }
                }
                // SettingsData is created as an empty array when missing so that the Count and
                // ToObject calls below can run; this writes into the caller's SaveDeviceData. With
                // no settings, every device property falls through to the final copy loop and
                // keeps its device value.
                if (SaveDeviceData["SettingsData"] == null)
                {
                    SaveDeviceData["SettingsData"] = new JArray();
                }
                // SettingData is read only by index in the value-array branch, where index u
                // points at the same entry as SaveDeviceData["SettingsData"][u] because both come
                // from one array.
                List<JObject> SettingData = SaveDeviceData["SettingsData"].ToObject<List<JObject>>();

                List<SimpleField> DeviceProperties = JsonConvert.DeserializeObject<List<SimpleField>>(Convert.ToString(data["DeviceProperties"]));

                // FieldIds collects the fieldId of every saved entry once per device property, so
                // it holds duplicates; it only answers whether an ID was saved at all, for the
                // final copy loop.
                List<int> FieldIds = new List<int>();
                for (int c = 0; c < data["DeviceProperties"].Count(); c++)
                {
                    int FieldId = int.Parse(Convert.ToString(data["DeviceProperties"][c]["FieldId"]));
                    // RepeatedID is -1 when the device property has no RepeatedId, while
                    // SavedRepeatedID below defaults to 0, so a non-repeated property never passes
                    // the exact match. Example: device FieldId 20500 without RepeatedId (-1) and a
                    // saved entry fieldId 20500 without repeatedId (0) fail the exact test, and
                    // the property is added through the default branch of the switch below.
                    int RepeatedID = -1;
                    
                    if (data["DeviceProperties"][c]["RepeatedId"] != null)
                    {
                        RepeatedID = int.Parse(Convert.ToString(data["DeviceProperties"][c]["RepeatedId"]));
                    }
                    // Every saved entry is compared with the current device property, so the work
                    // grows with the product of the two counts; fieldId is parsed with int.Parse,
                    // and a missing or non-numeric fieldId throws and ends the call.
                    for (int u = 0; u < SaveDeviceData["SettingsData"].Count(); u++)
                    {
                        int SaveFieldID = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][u]["fieldId"]));
                        int SavedRepeatedID = 0;
                        if (SaveDeviceData["SettingsData"][u]["repeatedId"] != null)
                        {
                            SavedRepeatedID = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][u]["repeatedId"]));
                        }
                        FieldIds.Add(SaveFieldID);
                        if (FieldId == SaveFieldID)
                        {
                            // Exact match on FieldId and RepeatedId: the value comes from the
                            // saved entry, while FieldType, FieldId, RepeatedId and ParentId come
                            // from the device property.
                            if (FieldId == SaveFieldID && RepeatedID == SavedRepeatedID)
                            {
                                SimpleField simpleField = new SimpleField();
                                // A missing FieldType converts to an empty string, so int.Parse
                                // throws and the outer catch ends the call.
                                if (Convert.ToString(data["DeviceProperties"][c]["FieldType"]) != null)
                                {
                                    var FieldType = Convert.ToString(data["DeviceProperties"][c]["FieldType"]);
                                    simpleField.FieldType = int.Parse(Convert.ToString(data["DeviceProperties"][c]["FieldType"]));
                                }
                                if (Convert.ToString(data["DeviceProperties"][c]["FieldId"]) != null)
                                {
                                    simpleField.FieldId = int.Parse(Convert.ToString(data["DeviceProperties"][c]["FieldId"]));
                                }
                                if (data["DeviceProperties"][c]["RepeatedId"] != null)
                                {
                                    simpleField.RepeatedId = int.Parse(Convert.ToString(data["DeviceProperties"][c]["RepeatedId"]));
                                }
                                // The saved value is converted only when the device property
                                // itself has a FieldValue key; otherwise the field is added with
                                // its IDs and type but no value from the edits.
                                if (data["DeviceProperties"][c]["FieldValue"] != null)
                                {
                                    // The saved value is normalised by FieldType: 1 and 2
                                    // round-trip through Int32 and Int64, so "007" becomes "7"
                                    // while "1.5" or a value beyond the type's range throws; 3
                                    // round-trips through double; 0 and 4 copy the text. An empty
                                    // value becomes "0", or "0.0" for type 3. Type 6 always gets
                                    // the fixed value written there, ignoring the edit, and any
                                    // other type leaves FieldValue unset.
                                    switch (int.Parse(Convert.ToString(data["DeviceProperties"][c]["FieldType"])))
                                    {
                                        case 0: //String
                                            simpleField.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]);
                                            break;
                                        case 1: //Integer
                                            if (Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]) != "")
                                            {
                                                // FieldId 18111 is limited to 0 through 238: "12"
                                                // stays "12", while "239" or "-1" is replaced by "0"
                                                // rather than rejected.
                                                if (FieldId == 18111)
                                                {
                                                    int channelNumber = Convert.ToInt32(Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]));
                                                    if (channelNumber >= 0 && channelNumber <= 238)
                                                    {
                                                        simpleField.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToString(SaveDeviceData["SettingsData"][u]["value"])));
                                                    }
                                                    else
                                                    {
                                                        simpleField.FieldValue = "0";
                                                    }

                                                }
                                                else
                                                {
                                                    simpleField.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToString(SaveDeviceData["SettingsData"][u]["value"])));

                                                }
                                            }
                                            else
                                            {
                                                simpleField.FieldValue = "0";
                                            }
                                            break;
                                        case 2: //Long
                                            if (Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]) != "")
                                            {
                                                simpleField.FieldValue = Convert.ToString(Convert.ToInt64(Convert.ToString(SaveDeviceData["SettingsData"][u]["value"])));
                                            }
                                            else
                                            {
                                                simpleField.FieldValue = "0";
                                            }
                                            break;
                                        case 3: //Double
                                            if (Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]) != "")
                                            {
                                                simpleField.FieldValue = Convert.ToString(Convert.ToDouble(Convert.ToString(SaveDeviceData["SettingsData"][u]["value"])));
                                            }
                                            else
                                            {
                                                simpleField.FieldValue = "0.0";
                                            }
                                            break;
                                        case 4: //boolean
                                            if (Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]) != "")
                                            {
                                                simpleField.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]);
                                            }
                                            else
                                            {
                                                simpleField.FieldValue = "0";
                                            }
                                            break;
                                        case 6:
                                            simpleField.FieldValue = "1320990060";
                                            break;
                                    }
                                }
                                if (data["DeviceProperties"][c]["ParentId"] != null)
                                {
                                    simpleField.ParentId = int.Parse(Convert.ToString(data["DeviceProperties"][c]["ParentId"]));
                                }

                                // FieldIds 10008 and 10009 are left out of DeviceProperties in
                                // this path, the default branch and the final copy loop alike, so
                                // the message carries no value for them.
                                if (FieldId != 10008 && FieldId != 10009)
                                {
                                    setDeviceConfiguration.DeviceConfigInfo.DeviceProperties.Add(simpleField);
                                }
                            }
                            // IDs listed in this switch are added only through the exact FieldId
                            // and RepeatedId match above. Any other ID falls to the default
                            // branch, which adds a field for each saved entry with the same
                            // FieldId that the exact match did not cover, unless the device
                            // property is repeated and the entry names another repeatedId.
                            switch (FieldId)
                            {
                                case 15077:
                                    break;
                                case 16042:
                                    break;
                                case 18011:
                                    break;
                                case 18012:
                                    break;
                                case 18013:
                                    break;
                                case 18014:
                                    break;
                                case 18015:
                                    break;
                                case 18016:
                                    break;
                                case 18017:
                                    break;
                                case 18018:
                                    break;
                                case 18020:
                                    break;
                                case 18021:
                                    break;
                                case 18022:
                                    break;
                                case 18023:
                                    break;
                                case 18024:
                                    break;
                                case 18110:
                                    break;
                                case 18111:
                                    break;
                                case 18109:
                                    break;
                                case 16101:
                                    break;
                                default:
                                    SimpleField simpleField = new SimpleField();
                                    if (Convert.ToString(data["DeviceProperties"][c]["FieldType"]) != null)
                                    {
                                        var FieldType = Convert.ToString(data["DeviceProperties"][c]["FieldType"]);
                                        simpleField.FieldType = int.Parse(Convert.ToString(data["DeviceProperties"][c]["FieldType"]));
                                    }
                                    if (Convert.ToString(data["DeviceProperties"][c]["FieldId"]) != null)
                                    {
                                        simpleField.FieldId = int.Parse(Convert.ToString(data["DeviceProperties"][c]["FieldId"]));
                                    }
                                    if (data["DeviceProperties"][c]["RepeatedId"] != null)
                                    {
                                        simpleField.RepeatedId = int.Parse(Convert.ToString(data["DeviceProperties"][c]["RepeatedId"]));
                                    }
                                    if (data["DeviceProperties"][c]["FieldValue"] != null)
                                    {
                                        switch (int.Parse(Convert.ToString(data["DeviceProperties"][c]["FieldType"])))
                                        {
                                            case 0: //String
                                                simpleField.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]);
                                                break;
                                            case 1: //Integer
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]) != "")
                                                {
                                                    simpleField.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToString(SaveDeviceData["SettingsData"][u]["value"])));
                                                }
                                                else
                                                {
                                                    simpleField.FieldValue = "0";
                                                }
                                                break;
                                            case 2: //Long
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]) != "")
                                                {
                                                    simpleField.FieldValue = Convert.ToString(Convert.ToInt64(Convert.ToString(SaveDeviceData["SettingsData"][u]["value"])));

                                                }
                                                else
                                                {
                                                    simpleField.FieldValue = "0";
                                                }
                                                break;
                                            case 3: //Double
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]) != "")
                                                {
                                                    simpleField.FieldValue = Convert.ToString(Convert.ToDouble(Convert.ToString(SaveDeviceData["SettingsData"][u]["value"])));

                                                }
                                                else
                                                {
                                                    simpleField.FieldValue = "0.0";
                                                }
                                                break;
                                            case 4: //boolean
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]) != "")
                                                {
                                                    simpleField.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][u]["value"]);

                                                }
                                                else
                                                {
                                                    simpleField.FieldValue = "0";
                                                }
                                                break;
                                            case 6:
                                                simpleField.FieldValue = "1320990060";
                                                break;
                                        }
                                    }
                                    if (data["DeviceProperties"][c]["ParentId"] != null)
                                    {
                                        simpleField.ParentId = int.Parse(Convert.ToString(data["DeviceProperties"][c]["ParentId"]));
                                    }

                                    // Array values are built only when the device property has a
                                    // FieldValueArray, and the saved entry must then carry a
                                    // valueArray, since Count() on a missing one throws and ends
                                    // the call. Elements are converted by FieldType: 7 copies
                                    // text, 8 and 9 round-trip through Int32 and Int64, 10 through
                                    // double, and any other type yields an empty string per
                                    // element, so the element count is kept.
                                    if (data["DeviceProperties"][c]["FieldValueArray"] != null)
                                    {
                                        int FieldType = int.Parse(Convert.ToString(data["DeviceProperties"][c]["FieldType"]));
                                        if(SettingData[u]["valueArray"].Count() != 0)
                                        {
                                            int settingDataCount = SettingData[u]["valueArray"].ToObject<List<string>>().Count();
                                            List<string> SettingsDataArray = SettingData[u]["valueArray"].ToObject<List<string>>();
                                            for (int i = 0; i < settingDataCount; i++)
                                            {
                                                string valueArrayValue = "";
                                                switch (FieldType)
                                                {
                                                    case 7: //String
                                                        valueArrayValue = Convert.ToString(SettingsDataArray[i]);
                                                        break;
                                                    case 8: //Integer
                                                        valueArrayValue = Convert.ToString(Convert.ToInt32(Convert.ToString(SettingsDataArray[i])));
                                                        break;
                                                    case 9: //Long
                                                        valueArrayValue = Convert.ToString(Convert.ToInt64(Convert.ToString(SettingsDataArray[i])));
                                                        break;
                                                    case 10: //Double
                                                        valueArrayValue = Convert.ToString(Convert.ToDouble(Convert.ToString(SettingsDataArray[i])));

                                                        break;
                                                }
                                                simpleField.FieldValueArray.Add(valueArrayValue);
                                            }
                                        }
                                    }

                                    // Example: device RepeatedId 2 and saved repeatedId 3 differ,
                                    // but the device value is not -1 and the saved key exists, so
                                    // nothing is added from that entry. Device RepeatedId 2 with a
                                    // saved entry lacking repeatedId (read as 0) is added,
                                    // carrying RepeatedId 2 and the saved value.
                                    if (FieldId != 10008 && FieldId != 10009 && RepeatedID != SavedRepeatedID
                                        && (RepeatedID == -1 || SaveDeviceData["SettingsData"][u]["repeatedId"] == null))
                                    {
                                        setDeviceConfiguration.DeviceConfigInfo.DeviceProperties.Add(simpleField);
                                    }
                                    break;
                            }

                        }
                    }
                }
                // Final pass: a device property whose FieldId appears in no saved entry is copied
                // from the device unchanged apart from the 18111 range check. The test is by
                // FieldId only, so once any entry with that FieldId was saved, every repeated
                // instance of it is skipped here.
                for (int k = 0; k < data["DeviceProperties"].Count(); k++)
                {
                    int FieldId = int.Parse(Convert.ToString(data["DeviceProperties"][k]["FieldId"]));
                    if (FieldIds.IndexOf(FieldId) < 0)
                    {
                        SimpleField simpleField = new SimpleField();
                        simpleField.FieldId = int.Parse(Convert.ToString(data["DeviceProperties"][k]["FieldId"]));
                        simpleField.FieldType = int.Parse(Convert.ToString(data["DeviceProperties"][k]["FieldType"]));
                        if (data["DeviceProperties"][k]["RepeatedId"] != null)
                        {
                            simpleField.RepeatedId = int.Parse(Convert.ToString(data["DeviceProperties"][k]["RepeatedId"]));
                        }
                        if (data["DeviceProperties"][k]["FieldValue"] != null)
                        {
                            // The stored channel number is range-checked like an edited one, so a
                            // device value of 240 is sent as "0"; a non-numeric device value makes
                            // int.Parse throw.
                            if (FieldId == 18111)
                            {
                                int channelNumber = int.Parse(Convert.ToString(data["DeviceProperties"][k]["FieldValue"]));
                                if (channelNumber >= 0 && channelNumber <= 238)
                                {
                                    simpleField.FieldValue = Convert.ToString(data["DeviceProperties"][k]["FieldValue"]);
                                }
                                else
                                {
                                    simpleField.FieldValue = "0";
                                }
                            }
                            else
                            {
                                simpleField.FieldValue = Convert.ToString(data["DeviceProperties"][k]["FieldValue"]);
                            }   
                        }
                        if (data["DeviceProperties"][k]["ParentId"] != null)
                        {
                            simpleField.ParentId = int.Parse(Convert.ToString(data["DeviceProperties"][k]["ParentId"]));
                        }
                        // Device FieldValueArray elements are copied as text with no conversion by
                        // FieldType, unlike the saved arrays above.
                        if (data["DeviceProperties"][k]["FieldValueArray"] != null)
                        {
                            int settingDataCount = data["DeviceProperties"][k]["FieldValueArray"].ToObject<List<string>>().Count();
                            List<string> SettingsDataArray = data["DeviceProperties"][k]["FieldValueArray"].ToObject<List<string>>();
                            for (int i = 0; i < settingDataCount; i++)
                            {
                                simpleField.FieldValueArray.Add(Convert.ToString(SettingsDataArray[i]));
                            }
                        }
                        if (FieldId != 10008 && FieldId != 10009)
                        {
                            setDeviceConfiguration.DeviceConfigInfo.DeviceProperties.Add(simpleField);
                        }
                    }
                }



                // productResponseObj stays null unless a branch below produces a response, and
                // that null is what the method then returns.
                JObject productResponseObj = null;
                // The template branches serialize the helper's return value and parse it back into
                // a JObject, so the caller gets the JSON shape that helper produces; a missing
                // Remarks or TemplateId is passed as an empty string.
                if (operation.Equals("SaveTemplate"))
                {
                    String Remarks = Convert.ToString(SaveDeviceData["Remarks"]);
                    SaveAsTemplateApi saveAsTemplateApi = new SaveAsTemplateApi();
                    productResponseObj = JObject.Parse(JsonConvert.SerializeObject(saveAsTemplateApi.addUserDefinedDeviceTemplate(setDeviceConfiguration, Remarks)));
                }
                else if (operation.Equals("UpdateTemplate"))
                {
                    String Remarks = Convert.ToString(SaveDeviceData["Remarks"]);
                    String TemplateId = Convert.ToString(SaveDeviceData["TemplateId"]);
                    UpdateTemplateApi updateTemplateApi = new UpdateTemplateApi();
                    productResponseObj = JObject.Parse(JsonConvert.SerializeObject(updateTemplateApi.updateUserDefinedDeviceTemplate(setDeviceConfiguration, Remarks, TemplateId)));
                }
                else if (operation.Equals("saveconfigtofile"))
                {
                    // ProductType is cast to the ProductType enum and passed as its name; an
                    // integer with no named member is passed as its digits, so 999 gives "999".
                    // Save-to-dock is off and the device category is 0 on this path, so
                    // DockDeviceCommonInfo is not set on the request.
                    ProductType productType = (ProductType)setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.ProductType;
                    productResponseObj = SetConfigurationToFile(setDeviceConfiguration, filePath, productType.ToString(),
                        productName, setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo, false, 0);
                }
                else
                {
                    // Every other operation, including unrecognised strings, sends the message to
                    // the device; only savefileconfigtodevice is marked through the Operation
                    // property, and for the rest Operation keeps the value a new
                    // SetDeviceConfiguration has.
                    if (operation == "savefileconfigtodevice")
                    {
                        setDeviceConfiguration.Operation = "savefileconfigtodevice";
                    }
                    // A null response leaves productResponseObj null, which the method returns
                    // without logging.
                    SetDeviceConfigurationResponse setDeviceConfigurationResponse = ApiPost.SendMessage<SetDeviceConfiguration, SetDeviceConfigurationResponse>(setDeviceConfiguration);
                    if (setDeviceConfigurationResponse != null)
                    {
                        // On ErrorCode 0 the response gains a savedData member holding the sent
                        // message as a JSON string rather than a nested object, so a caller must
                        // parse it again to read fields; any other code returns the response
                        // without it.
                        if (setDeviceConfigurationResponse.ErrorCode == 0)
                        {
                            JObject responseObj = JObject.Parse(JsonConvert.SerializeObject(setDeviceConfigurationResponse));
                            responseObj.Add("savedData", JsonConvert.SerializeObject(setDeviceConfiguration));
                            productResponseObj = responseObj;
                        }
                        else
                        {
                            productResponseObj = JObject.Parse(JsonConvert.SerializeObject(setDeviceConfigurationResponse));
                        }
                    }
                }
                return productResponseObj;
            }
            catch (Exception e)
            {
                // Any exception while building or sending is logged with its message and the
                // method falls through to return null, the same result as a null response.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, e, 0, "", "SetDeviceConfiguration", "", 842, "SetDeviceConfiguration Exception: " + e.Message, "");
            }
            return null;
        }


        /// <summary>
        /// Wraps an already built SetDeviceConfiguration into a SetDeviceConfigurationToFile
        /// request and posts it through ApiPost. The configuration's DockStationConfigInfo and
        /// DeviceConfigInfo are assigned to the request; deviceCategory defaults to 1 when omitted,
        /// though SetDeviceConfiguration passes 0. Returns the response as a JObject, or null on a
        /// null response or an exception.
        /// </summary>
        public JObject SetConfigurationToFile(SetDeviceConfiguration savedConfiguration, String filePath, String deviceType,
            String dockProductName, DeviceCommonInfo dockDeviceCommonInfo, Boolean isSaveToDock, int deviceCategory = 1)
        {
            try
            {
                // When a file path is given but the product name or device type is empty, each
                // falls back on its own to the fixed name written below; with an empty path they
                // are sent as given. Example: a path, deviceType "X" and an empty dockProductName
                // give the fixed ProductName and DeviceType "X".
                if (string.IsNullOrEmpty(dockProductName) && !string.IsNullOrEmpty(filePath))
                {
                    dockProductName = "MDII";
                }
                if (string.IsNullOrEmpty(deviceType) && !string.IsNullOrEmpty(filePath))
                {
                    deviceType = "MDII";
                }
                SetDeviceConfigurationToFile configurationToFile = new SetDeviceConfigurationToFile();
                configurationToFile.ConfigFileFullPath = filePath;
                configurationToFile.DockStationConfigInfo = savedConfiguration.DockStationConfigInfo;
                configurationToFile.DeviceConfigInfo = savedConfiguration.DeviceConfigInfo;
                configurationToFile.ProductName = dockProductName;
                configurationToFile.DeviceType = deviceType;
                configurationToFile.isSaveToDock = isSaveToDock;
                configurationToFile.DeviceCategory = deviceCategory;
                // DockDeviceCommonInfo is set only when saving to a dock; otherwise the request
                // keeps the value a new SetDeviceConfigurationToFile has.
                if (isSaveToDock)
                {
                    configurationToFile.DockDeviceCommonInfo = dockDeviceCommonInfo;
                }

                // The file write is carried out by the receiver of this message; a null response
                // falls through to the final return null.
                SetDeviceConfigurationToFileResponse setDeviceConfigurationToFileResponse =
                    ApiPost.SendMessage<SetDeviceConfigurationToFile, SetDeviceConfigurationToFileResponse>(configurationToFile);
                if (setDeviceConfigurationToFileResponse != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(setDeviceConfigurationToFileResponse));
                }
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, e, 0, "", "SetConfigurationToFile", "", 883, "SetConfigurationToFile Exception: " + e.Message, "");
            }
            return null;
        }

        /// <summary>
        /// The entry a 1-based RepeatedId names in the cross-calibration list, or null when the
        /// index lies outside it.
        /// </summary>
        private static JObject CrossCalibrationEntry(List<JObject> entries, int repeatedId)
        {
            // Example with two entries: repeatedId 1 gives entries[0], 2 gives entries[1], and 0
            // or 3 give null, which the callers turn into the device value.
            return repeatedId >= 1 && repeatedId <= entries.Count ? entries[repeatedId - 1] : null;
        }
    }


}
