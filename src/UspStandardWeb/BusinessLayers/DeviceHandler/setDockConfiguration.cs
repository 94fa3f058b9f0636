/*
 * Builds a dock-station configuration message from two JSON objects and sends it.
 * CurrentDeviceData supplies the present configuration and each field's metadata, and
 * SaveDeviceData supplies the values to write. SetDeviceConfiguration walks the current
 * DeviceConfiguration entries in order. An entry whose product name matches the saved
 * dockProductName is rebuilt field by field, and every other entry is passed on as it stands. In a
 * rebuilt entry, dock-station properties, sensor properties and device properties are each merged
 * by field id: a saved value is used where a setting matches, and the current value is kept
 * otherwise. The finished message goes through ApiPost.SendMessage, and the response comes back as
 * a JObject, or as null when the send returns nothing or any step throws.
 */
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.devicemanagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WebApplication.Utilities;
using log4net.Core;
using log4net;
using UspStandardWeb.BusinessLayers;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    /// <summary>
    /// Has no instance fields, so one instance can serve any number of calls; the only state
    /// outside the method is the static logger.
    /// </summary>
    public class setDockConfiguration
    {
        /// <summary>
        /// One log4net logger, shared by all instances and named after this class through
        /// reflection on the declaring type.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns the typed response re-parsed as a JObject, or null when the response is null or
        /// any step throws. CurrentDeviceData must hold DockStationConfigInfo with a
        /// DeviceCommonInfo and a DeviceConfiguration array. SaveDeviceData supplies
        /// dockProductName, SettingsData (items with fieldId, value and an optional repeatedId and
        /// valueArray), SelectedGasName and a set of named sensor values. Both inputs are only
        /// read, never modified.
        /// </summary>
        public JObject SetDeviceConfiguration(JObject CurrentDeviceData, JObject SaveDeviceData)
        {
            // All work sits inside one try. A missing key, a malformed number or a failed send
            // ends in the catch, which logs the exception and lets the method fall through to
            // return null. Because the message is sent only after it is fully built, an exception
            // thrown while building means nothing is sent.
            try
            {
                string productName = "";
                // With no dockProductName, productName stays an empty string. Only entries whose
                // ProductName converts to an empty string are then rebuilt below, and every other
                // entry is forwarded as it stands.
                if (SaveDeviceData["dockProductName"] != null)
                {
                    productName = Convert.ToString(SaveDeviceData["dockProductName"]);
                }

                // The outgoing message is filled in full before the single send at the end.
                // Nothing is sent unless every entry was built without an exception.
                SetDeviceConfiguration setDeviceConfiguration = new SetDeviceConfiguration();
                // Only the dock-station half of the message is filled; DeviceConfigInfo is set to
                // null explicitly.
                setDeviceConfiguration.DeviceConfigInfo = null;
                setDeviceConfiguration.DockStationConfigInfo = new DockStationConfigInfo();
                setDeviceConfiguration.DockStationConfigInfo.DeviceCommonInfo = new DeviceCommonInfo();
                // The dock's own ProductId goes through Convert.ToInt32 and is then widened to
                // long. A value outside the Int32 range therefore throws an OverflowException and
                // the call returns null. The per-device ProductId further down is read as Int64
                // instead.
                setDeviceConfiguration.DockStationConfigInfo.DeviceCommonInfo.ProductId = (long)Convert.ToInt32(CurrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["ProductId"]);
                setDeviceConfiguration.DockStationConfigInfo.DeviceCommonInfo.ProductName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["ProductName"]);
                // Going through Convert.ToString first turns a missing ProductType into an empty
                // string, which Convert.ToInt32 rejects with a FormatException, so the whole call
                // returns null. The same holds for every string-then-number read in this method.
                setDeviceConfiguration.DockStationConfigInfo.DeviceCommonInfo.ProductType = Convert.ToInt32(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["ProductType"]));
                setDeviceConfiguration.DockStationConfigInfo.DeviceCommonInfo.SerialNumber = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["SerialNumber"]);
                setDeviceConfiguration.DockStationConfigInfo.DeviceCommonInfo.ModelName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceCommonInfo"]["ModelName"]);

                // Walks every current DeviceConfiguration entry in order and adds exactly one
                // entry to the message for each, either rebuilt or forwarded. The message
                // therefore keeps the same count and order of entries as the current data.
                for (int iCount = 0; iCount < CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"].Count(); iCount++)
                {
                    // Only this name decides between rebuilding and forwarding the entry.
                    string productNameFirstDevice = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["ProductName"]);
                    string productIdFirstDevice = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["ProductId"]);
                    string modelNamForDevicediFirstDevice = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["ModelName"]);
                    string pTypeForDevicediFirstDevice = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["ProductType"]);
                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["DeviceCategory"] != null)
                    {
                        string deviceCategoryForDeviceTFirstDevice = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["DeviceCategory"]);
                    }

                    // The comparison is ordinal and case-sensitive, so "Dock" does not match
                    // "dock". If several entries share the matching name, each is rebuilt the same
                    // way from the same saved data.
                    if (productNameFirstDevice == productName)
                    {
                        // Built from scratch rather than by deserializing the current entry, so
                        // only the fields copied explicitly below reach the message for this
                        // entry.
                        GeneralDockStationConfiguration firstDevicedConfigInfoPacket = new GeneralDockStationConfiguration();
                        firstDevicedConfigInfoPacket.DeviceProperties = new DeviceConfigInfo();
                        firstDevicedConfigInfoPacket.DeviceProperties.DeviceCommonInfo = new DeviceCommonInfo();
                        firstDevicedConfigInfoPacket.DeviceProperties.DeviceCommonInfo.SerialNumber = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["SerialNumber"]);
                        // Read through a string into Int64, so this ProductId accepts the full
                        // long range. An empty or missing value still throws a FormatException.
                        firstDevicedConfigInfoPacket.DeviceProperties.DeviceCommonInfo.ProductId = Convert.ToInt64(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["ProductId"]));
                        firstDevicedConfigInfoPacket.DeviceProperties.DeviceCommonInfo.ProductName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["ProductName"]);
                        firstDevicedConfigInfoPacket.DeviceProperties.DeviceCommonInfo.ModelName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["ModelName"]);
                        firstDevicedConfigInfoPacket.DeviceProperties.DeviceCommonInfo.ProductType = Convert.ToInt32(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["ProductType"]));
                        // DeviceCategory is optional. When it is absent it is not assigned, and
                        // the new DeviceCommonInfo keeps its own default.
                        if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["DeviceCategory"] != null)
                        {
                            firstDevicedConfigInfoPacket.DeviceProperties.DeviceCommonInfo.DeviceCategory = Convert.ToInt32(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceCommonInfo"]["DeviceCategory"]));
                        }

                        // Each current dock-station property yields exactly one SimpleField,
                        // whether or not a saved setting targets it, and the fields keep the
                        // current order.
                        for (int iFirstDivedLCount = 0; iFirstDivedLCount < CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DockStationProperties"].Count(); iFirstDivedLCount++)
                        {
                            SimpleField firstDeviceDockStationConfig = new SimpleField();
                            // Created fresh for each property, so it only records whether this one
                            // property found a saved match; the later check on it is a plain yes
                            // or no test.
                            List<int> lstDockStationProperiesFieldsID = new List<int>();
                            // The current field id that the saved settings are matched against.
                            int dockStationPropertyFieldID = Convert.ToInt32(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DockStationProperties"][iFirstDivedLCount]["FieldId"]));
                            // Scans every saved setting without stopping at the first hit. When
                            // several settings carry the same fieldId, each one overwrites the
                            // field, so the last one in SettingsData wins. Example: settings
                            // [{fieldId:5,value:"A"},{fieldId:5,value:"B"}] leave FieldValue "B".
                            for (int jCount = 0; jCount < SaveDeviceData["SettingsData"].Count(); jCount++)
                            {
                                // int.Parse rejects a missing or non-numeric fieldId, so one bad
                                // setting fails the whole call, even a setting meant for another
                                // entry.
                                int fieldIdForSingle = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][jCount]["fieldId"]));
                                if (fieldIdForSingle == dockStationPropertyFieldID)
                                {
                                    lstDockStationProperiesFieldsID.Add(fieldIdForSingle);
                                    // On a match, the type, name and parent come from the current
                                    // property, while the value comes from the saved setting.
                                    firstDeviceDockStationConfig.FieldId = Convert.ToInt32(Convert.ToString(SaveDeviceData["SettingsData"][jCount]["fieldId"]));
                                    firstDeviceDockStationConfig.FieldType = Convert.ToInt32(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DockStationProperties"][iFirstDivedLCount]["FieldType"]));
                                    firstDeviceDockStationConfig.FieldName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DockStationProperties"][iFirstDivedLCount]["FieldName"]);
                                    firstDeviceDockStationConfig.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][jCount]["value"]);
                                    firstDeviceDockStationConfig.ParentId = Convert.ToInt32(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DockStationProperties"][iFirstDivedLCount]["ParentId"]));
                                }
                            }
                            // No saved setting targeted this property, so it is copied field for
                            // field from the current data and keeps its present value.
                            if (lstDockStationProperiesFieldsID.IndexOf(dockStationPropertyFieldID) < 0)
                            {
                                firstDeviceDockStationConfig.FieldId = Convert.ToInt32(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DockStationProperties"][iFirstDivedLCount]["FieldId"]));
                                firstDeviceDockStationConfig.FieldType = Convert.ToInt32(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DockStationProperties"][iFirstDivedLCount]["FieldType"]));
                                firstDeviceDockStationConfig.FieldName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DockStationProperties"][iFirstDivedLCount]["FieldName"]);
                                firstDeviceDockStationConfig.FieldValue = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DockStationProperties"][iFirstDivedLCount]["FieldValue"]);
                                firstDeviceDockStationConfig.ParentId = Convert.ToInt32(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DockStationProperties"][iFirstDivedLCount]["ParentId"]));
                            }
                            firstDevicedConfigInfoPacket.DockStationProperties.Add(firstDeviceDockStationConfig);
                        }
                        // Every current sensor yields one SensorConfigInfo in the current order.
                        // The selected gas gets the full value mapping below, and the others keep
                        // their values, apart from the optional interval spread.
                        for (int jSCount = 0; jSCount < CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"].Count(); jSCount++)
                        {
                            SensorConfigInfo firstDevicedSensorConfigInfo = new SensorConfigInfo();
                            SensorCommonInfo firstDeviceSensorCommonInfo = new SensorCommonInfo();
                            // Ordinal, case-sensitive match of the sensor name against
                            // SelectedGasName. If SelectedGasName is absent, the right side is an
                            // empty string, so only a sensor whose name converts to empty takes
                            // this branch. Several sensors with the same name would each get the
                            // same saved values.
                            if (Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["SensorName"]) == Convert.ToString(SaveDeviceData["SelectedGasName"]))
                            {



                                // Identity and unit data are copied as they stand. int.Parse makes
                                // SensorId, UnitId and DecimalPoint mandatory, and a missing one
                                // fails the call.
                                firstDeviceSensorCommonInfo.SensorId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["SensorId"]));
                                string strSensorName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["SensorName"]);
                                firstDeviceSensorCommonInfo.SensorName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["SensorName"]);
                                firstDeviceSensorCommonInfo.UnitId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["UnitId"]));
                                firstDeviceSensorCommonInfo.UnitName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["UnitName"]);
                                // Kept in a local because the alarm cases below use it to decide
                                // whether saved alarm levels are rounded to whole numbers.
                                int deciamlPoint = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["DecimalPoint"]));
                                firstDeviceSensorCommonInfo.DecimalPoint = deciamlPoint;
                                // One SimpleField per current sensor property, in the current
                                // order.
                                for (int jSCount1 = 0; jSCount1 < CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"].Count(); jSCount1++)
                                {
                                    SimpleField firstDeviceSensorProperty = new SimpleField();
                                    string parentIdStr = "";
                                    // Read before the null check below. Convert.ToInt32 turns a
                                    // missing FieldId into 0, which matches no case in the switch
                                    // and so goes to the default branch.
                                    int fieldIdNameForAlarmText = Convert.ToInt32(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldId"]);

                                    // Metadata is copied only where it is present; absent keys
                                    // leave the new SimpleField's defaults in place.
                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldId"] != null)
                                    {
                                        firstDeviceSensorProperty.FieldId = Convert.ToInt32(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldId"]);
                                    }
                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldType"] != null)
                                    {
                                        firstDeviceSensorProperty.FieldType = Convert.ToInt32(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldType"]);
                                    }
                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["ParentId"] != null)
                                    {
                                        // Kept as a string for the parent test below. It stays
                                        // empty when ParentId is absent, and an empty string never
                                        // equals the tested value.
                                        parentIdStr = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["ParentId"]);
                                        firstDeviceSensorProperty.ParentId = Convert.ToInt32(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["ParentId"]);
                                    }
                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["RepeatedId"] != null)
                                    {
                                        firstDeviceSensorProperty.RepeatedId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["RepeatedId"]));
                                    }
                                    // A property whose ParentId is exactly the string 407 skips
                                    // the id mapping entirely and keeps its current FieldValue,
                                    // even if its own FieldId is one the switch would otherwise
                                    // fill from the saved data.
                                    if (parentIdStr.Equals("407"))
                                    {
                                        firstDeviceSensorProperty.FieldValue = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldValue"]);

                                    }
                                    else
                                    {
                                        // Maps each listed sensor field id to one named
                                        // SaveDeviceData key. An absent key converts to an empty
                                        // string and is written as such; it does not fall back to
                                        // the current value.
                                        switch (fieldIdNameForAlarmText)
                                        {
                                            case 16031:
                                                // With a DecimalPoint of 0, the saved alarm text is
                                                // parsed as a double in the current culture and
                                                // converted with Convert.ToInt32, which rounds half
                                                // to even: "12.7" becomes "13", "12.5" becomes "12"
                                                // and "13.5" becomes "14". An empty or missing
                                                // LowAlarm throws a FormatException here, and the
                                                // call returns null. Any other DecimalPoint passes
                                                // the text through unchanged.
                                                if (deciamlPoint == 0)
                                                {
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveDeviceData["LowAlarm"]))));
                                                }
                                                else
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["LowAlarm"]);

                                                break;
                                            // Same rounding rule as the low alarm, applied to
                                            // HighAlarm.
                                            case 16032:
                                                if (deciamlPoint == 0)
                                                {
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveDeviceData["HighAlarm"]))));
                                                }
                                                else
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["HighAlarm"]);

                                                break;
                                            // Same rounding rule, applied to LowLowAlarm.
                                            case 16038:
                                                if (deciamlPoint == 0)
                                                {
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveDeviceData["LowLowAlarm"]))));
                                                }
                                                else
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["LowLowAlarm"]);

                                                break;
                                            // Same rounding rule, applied to OverrangeAlarm; the
                                            // four cases above are the only ones that depend on
                                            // DecimalPoint.
                                            case 16041:
                                                if (deciamlPoint == 0)
                                                {
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveDeviceData["OverrangeAlarm"]))));
                                                }
                                                else
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["OverrangeAlarm"]);

                                                break;
                                            // From here on, the saved text is copied verbatim,
                                            // with no rounding or validation, whatever the
                                            // DecimalPoint is.
                                            case 16030:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["SpanLevel"]);
                                                break;
                                            case 16035:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["StelAlarm"]);
                                                break;
                                            case 16036:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["TwaAlarm"]);
                                                break;

                                            case 16010:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["calibrationto"]);
                                                break;
                                            case 16011:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["Measuring"]);
                                                break;

                                            // Field ids 16002 and 31610 both take EnableSensor, so
                                            // one saved value sets both when the sensor has both.
                                            case 16002:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["EnableSensor"]);
                                                break;
                                            case 31610:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["EnableSensor"]);
                                                break;
                                            // On the selected sensor, 16019 and 16020 always take
                                            // the saved intervals, whatever ApplyintervalAllSensor
                                            // says; that flag only affects the other sensors.
                                            case 16019:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["CalibrationInterval"]);
                                                break;

                                            case 16020:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["BumptestInterval"]);
                                                break;

                                            case 31331:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["StelInterval"]);
                                                break;

                                            case 31332:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["TwaPeriod"]);
                                                break;
                                            case 31620:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["LelVol"]);
                                                break;

                                            case 31804:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["bumpTestLow"]);
                                                break;

                                            case 31806:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["Basereading"]);
                                                break;
                                            case 16037:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["CorrectionFactor"]);
                                                break;
                                            case 31807:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["leloverspan"]);
                                                break;

                                            // All eleven listed ids share the single
                                            // updatesensorfield value, so each of them found on
                                            // the sensor receives the same text.
                                            case 51012:
                                            case 51013:
                                            case 51014:
                                            case 51015:
                                            case 51016:
                                            case 51017:
                                            case 51018:
                                            case 51019:
                                            case 51021:
                                            case 51023:
                                            case 51024:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["updatesensorfield"]);
                                                break;

                                            // The same field id reads a different saved key
                                            // depending on the sensor. A sensor named exactly "O2"
                                            // (ordinal and case-sensitive) takes AutoCal, and any
                                            // other sensor takes AutoZero.
                                            case 31341:
                                                if (strSensorName.Equals("O2"))
                                                {
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["AutoCal"]);
                                                }
                                                else
                                                {
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["AutoZero"]);
                                                }
                                                break;
                                            // DisplayDecimal is copied as text. It does not change
                                            // the DecimalPoint used for the alarm rounding above,
                                            // which comes from the current sensor data.
                                            case 31646:
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["DisplayDecimal"]);
                                                break;

                                            // Ids outside the table are not overwritten from the
                                            // saved data. On a field whose FieldValue is still
                                            // empty, the current FieldValue is copied when the
                                            // current property has one.
                                            default:
                                                if (!firstDeviceSensorProperty.FieldValue.Equals(""))
                                                {
                                                    if (firstDeviceSensorProperty.FieldValueArray.Count != 0)
                                                    {
                                                        for (int i1 = 0; i1 < firstDeviceSensorProperty.FieldValueArray.Count; i1++)
                                                        {
                                                            firstDeviceSensorProperty.FieldValueArray.Add(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldValue"]));
                                                        }
                                                    }
                                                }
                                                else if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldValue"] != null)
                                                {
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldValue"]);

                                                }
                                                break;
                                        }

                                    }
                                    // The property is appended whichever branch set its value, so
                                    // the sensor's property list mirrors the current one in count
                                    // and order.
                                    firstDevicedSensorConfigInfo.SensorProperties.Add(firstDeviceSensorProperty);
                                    firstDevicedSensorConfigInfo.SensorCommonInfo = firstDeviceSensorCommonInfo;
                                }
                                // The finished sensor takes the same position in the rebuilt entry
                                // that it held in the current data.
                                firstDevicedConfigInfoPacket.DeviceProperties.SensorConfigArray.Add(firstDevicedSensorConfigInfo);
                            }
                            else
                            {
                                // Not the selected gas. Identity and unit data are copied as in
                                // the selected branch, and here SerialNumber is also carried over
                                // when present.
                                firstDeviceSensorCommonInfo.SensorId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["SensorId"]));
                                firstDeviceSensorCommonInfo.SensorName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["SensorName"]);
                                firstDeviceSensorCommonInfo.UnitId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["UnitId"]));
                                firstDeviceSensorCommonInfo.UnitName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["UnitName"]);
                                firstDeviceSensorCommonInfo.DecimalPoint = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["DecimalPoint"]));
                                if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["SerialNumber"] != null)
                                {
                                    firstDeviceSensorCommonInfo.SerialNumber = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorCommonInfo"]["SerialNumber"]);
                                }

                                // Unselected sensors keep their current values, except for the two
                                // interval fields when ApplyintervalAllSensor is "1".
                                for (int jSCount1 = 0; jSCount1 < CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"].Count(); jSCount1++)
                                {
                                    SimpleField firstDeviceSensorProperty = new SimpleField();
                                    // A missing FieldId converts to 0 here too, which never equals
                                    // 16019 or 16020, so such a property keeps its current value.
                                    int fieldIdNameForAlarmText = Convert.ToInt32(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldId"]);
                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldId"] != null)
                                    {
                                        firstDeviceSensorProperty.FieldId = Convert.ToInt32(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldId"]);
                                    }
                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldType"] != null)
                                    {
                                        firstDeviceSensorProperty.FieldType = Convert.ToInt32(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldType"]);
                                    }
                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["ParentId"] != null)
                                    {
                                        string parentIdStr = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["ParentId"]);
                                        firstDeviceSensorProperty.ParentId = Convert.ToInt32(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["ParentId"]);

                                    }
                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["RepeatedId"] != null)
                                    {
                                        firstDeviceSensorProperty.RepeatedId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["RepeatedId"]));
                                    }

                                    // Same empty-value test as the default branch above. A fresh
                                    // field with an empty FieldValue goes on to the interval rules
                                    // below.
                                    if (!firstDeviceSensorProperty.FieldValue.Equals(""))
                                    {
                                        if (firstDeviceSensorProperty.FieldValueArray.Count != 0)
                                        {
                                            for (int i2 = 0; i2 < firstDeviceSensorProperty.FieldValueArray.Count; i2++)
                                            {
                                                firstDeviceSensorProperty.FieldValueArray.Add(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldValueArray"]));
                                            }
                                        }
                                    }
                                    else if (SaveDeviceData["ApplyintervalAllSensor"] != null)
                                    {
                                        // Only the exact string "1" spreads the saved intervals to
                                        // this sensor. Example: with ApplyintervalAllSensor "1"
                                        // and CalibrationInterval "180", every unselected sensor's
                                        // field 16019 gets "180". With "0", "true" or any other
                                        // text, the current values stay.
                                        if (Convert.ToString(SaveDeviceData["ApplyintervalAllSensor"]) == "1")
                                        {
                                            if (fieldIdNameForAlarmText == 16019)
                                            {
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["CalibrationInterval"]);
                                            }
                                            else if (fieldIdNameForAlarmText == 16020)
                                            {
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["BumptestInterval"]);
                                            }
                                            else
                                            {
                                                // Every other field on an unselected sensor keeps
                                                // its current value; a property with no FieldValue
                                                // is left at the field's default.
                                                if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldValue"] != null)
                                                {
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldValue"]);

                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The flag is present but not "1", so the current
                                            // value is kept, just as when the flag is absent.
                                            if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldValue"] != null)
                                            {
                                                firstDeviceSensorProperty.FieldValue = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldValue"]);

                                            }
                                        }
                                    }
                                    else if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldValue"] != null)
                                    {
                                        firstDeviceSensorProperty.FieldValue = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["SensorConfigArray"][jSCount]["SensorProperties"][jSCount1]["FieldValue"]);

                                    }
                                    firstDevicedSensorConfigInfo.SensorProperties.Add(firstDeviceSensorProperty);
                                    firstDevicedSensorConfigInfo.SensorCommonInfo = firstDeviceSensorCommonInfo;
                                }
                                // Added in the current order, like the selected sensor.
                                firstDevicedConfigInfoPacket.DeviceProperties.SensorConfigArray.Add(firstDevicedSensorConfigInfo);
                            }
                        }

                        var obj = SaveDeviceData["SettingsData"].ToObject<List<JObject>>();

                        // Collects the fieldId of every saved setting for the final loop, which
                        // copies device properties no setting names. It gains one entry per
                        // setting on each outer pass, so ids repeat; only membership is ever
                        // tested.
                        List<int> simpleFieldFieldIds = new List<int>();

                        // Device properties are merged in two passes. This pass writes the fields
                        // that some saved setting targets, and the loop after it copies the rest
                        // unchanged.
                        for (int jDCount = 0; jDCount < CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"].Count(); jDCount++)
                        {
                            int deviceFieldID = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldId"]));
                            // -1 marks a current property with no RepeatedId. Saved settings
                            // default to 0 instead, so a non-repeated property fails the
                            // repeated-id test below unless its setting explicitly carries
                            // repeatedId -1. Such a property is handled by the plain path after
                            // the continue statements.
                            int repeatedId = -1;
                            if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["RepeatedId"] != null)
                            {
                                repeatedId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["RepeatedId"]));
                            }
                            for (int kDCount = 0; kDCount < SaveDeviceData["SettingsData"].Count(); kDCount++)
                            {
                                int fieldIdForDevice = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["fieldId"]));
                                // 0 when the setting has no repeatedId. Example: for a current
                                // FieldId 200 with RepeatedId 2, and settings
                                // {fieldId:200,repeatedId:1} and {fieldId:200,repeatedId:2}, only
                                // the second passes the repeated-id test.
                                int repeatedIdForDevice = 0;
                                if (SaveDeviceData["SettingsData"][kDCount]["repeatedId"] != null)
                                {
                                    repeatedIdForDevice = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["repeatedId"]));

                                }
                                // Recorded before the id test, so every setting counts as naming
                                // its fieldId, whether or not it matches this property.
                                simpleFieldFieldIds.Add(fieldIdForDevice);
                                // Each setting whose fieldId equals this property's id is
                                // processed. Two settings with the same fieldId and no repeatedId
                                // each build their own field, so a duplicate in SettingsData
                                // produces a duplicate field in the message.
                                if (deviceFieldID == fieldIdForDevice)
                                {
                                    // Repeated-id path. Both ids must match exactly, so each
                                    // repeated instance takes its value only from the setting
                                    // aimed at that instance.
                                    if (deviceFieldID == fieldIdForDevice && repeatedId == repeatedIdForDevice)
                                    {
                                        // Metadata comes from the current property, and the value
                                        // comes from the matching setting.
                                        SimpleField firstDeviceSensorProperty = new SimpleField();
                                        if (Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldType"]) != null)
                                        {
                                            string strFType = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldType"]);
                                            firstDeviceSensorProperty.FieldType = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldType"]));
                                        }
                                        if (Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldId"]) != null)
                                        {
                                            firstDeviceSensorProperty.FieldId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldId"]));
                                        }
                                        if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldName"] != null)
                                        {
                                            firstDeviceSensorProperty.FieldName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldName"]);
                                        }
                                        if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["RepeatedId"] != null)
                                        {
                                            firstDeviceSensorProperty.RepeatedId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["RepeatedId"]));
                                        }
                                        // The saved value is written only when the current
                                        // property already has a FieldValue. The FieldType then
                                        // decides how the saved text is normalised.
                                        if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldValue"] != null)
                                        {
                                            // FieldType conversions: 0 copies the text. 1
                                            // round-trips it through Int32 ("007" becomes "7", ""
                                            // becomes "0", "7.5" throws). 2 does the same through
                                            // Int64. 3 goes through double ("2.50" becomes "2.5",
                                            // "" becomes "0.0"). 4 copies non-empty text and
                                            // writes "0" for empty text. Any type not listed
                                            // leaves FieldValue unset.
                                            switch (int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldType"])))
                                            {
                                                case 0:
                                                    firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"]);
                                                    break;
                                                case 1:
                                                    if (Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"]) != "")
                                                    {
                                                        firstDeviceSensorProperty.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"])));
                                                    }
                                                    else
                                                        firstDeviceSensorProperty.FieldValue = "0";
                                                    break;
                                                case 2:
                                                    if (Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"]) != "")
                                                    {
                                                        firstDeviceSensorProperty.FieldValue = Convert.ToString(Convert.ToInt64(Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"])));
                                                    }
                                                    else
                                                        firstDeviceSensorProperty.FieldValue = "0";
                                                    break;
                                                case 3:
                                                    if (Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"]) != "")
                                                    {
                                                        firstDeviceSensorProperty.FieldValue = Convert.ToString(Convert.ToDouble(Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"])));
                                                    }
                                                    else
                                                        firstDeviceSensorProperty.FieldValue = "0.0";
                                                    break;
                                                case 4:
                                                    if (Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"]) != "")
                                                    {
                                                        firstDeviceSensorProperty.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"]);
                                                    }
                                                    else
                                                        firstDeviceSensorProperty.FieldValue = "0";
                                                    break;
                                                case 6:
                                                    // Type 6 ignores the saved value and always writes
                                                    // this fixed string.
                                                    firstDeviceSensorProperty.FieldValue = "1320990060";
                                                    break;

                                            }
                                        }
                                        if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["ParentId"] != null)
                                        {
                                            firstDeviceSensorProperty.ParentId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["ParentId"]));
                                        }
                                        // Field ids 10008 and 10009 are built but never added, so
                                        // they are left out of the message on every path,
                                        // including the copy loop at the end.
                                        if (!(deviceFieldID == 10008 || deviceFieldID == 10009))
                                        {
                                            firstDevicedConfigInfoPacket.DeviceProperties.DeviceProperties.Add(firstDeviceSensorProperty);
                                        }
                                    }

                                    // Here continue advances the inner settings loop and skips the
                                    // plain path below for these ids. A non-repeated property with
                                    // one of these ids that some setting names is added by neither
                                    // pass, because its id is also in simpleFieldFieldIds, so it
                                    // is left out of the message.
                                    switch (deviceFieldID)
                                    {
                                        case 15077:
                                            continue;
                                        case 16042:
                                            continue;
                                        case 18011:
                                            continue;

                                    }

                                    // Same skip for a second group of ids; the two switches differ
                                    // only in which ids they list.
                                    switch (deviceFieldID)
                                    {
                                        case 18012:
                                        case 18013:
                                        case 18014:
                                        case 18015:
                                        case 18016:
                                        case 18017:
                                        case 18018:
                                        case 18020:
                                        case 18021:
                                        case 18022:
                                        case 18023:
                                        case 18024:
                                        case 18110:
                                        case 18111:
                                            continue;

                                    }
                                    // A property with a RepeatedId was added above, from the
                                    // setting with the same repeated id only.
                                    if (repeatedId != -1)
                                    {
                                        continue;
                                    }


                                    // Plain path for non-repeated properties. The field gets the
                                    // same metadata copy and FieldType conversion as the repeated
                                    // path, plus the array conversion below.
                                    SimpleField simpleField = new SimpleField();
                                    if (Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldType"]) != null)
                                    {
                                        string strFType = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldType"]);
                                        simpleField.FieldType = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldType"]));
                                    }
                                    if (Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldId"]) != null)
                                    {
                                        simpleField.FieldId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldId"]));
                                    }
                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldName"] != null)
                                    {
                                        simpleField.FieldName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldName"]);
                                    }
                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["RepeatedId"] != null)
                                    {
                                        simpleField.RepeatedId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["RepeatedId"]));
                                    }
                                    // Same FieldType table as the repeated path: types other than
                                    // 0 to 4 and 6 leave FieldValue unset, and the value is
                                    // written only when the current property has a FieldValue.
                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldValue"] != null)
                                    {
                                        switch (int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldType"])))
                                        {
                                            case 0:
                                                simpleField.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"]);
                                                break;
                                            case 1:
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"]) != "")
                                                {
                                                    simpleField.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"])));
                                                }
                                                else
                                                    simpleField.FieldValue = "0";
                                                break;
                                            case 2:
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"]) != "")
                                                {
                                                    simpleField.FieldValue = Convert.ToString(Convert.ToInt64(Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"])));
                                                }
                                                else
                                                    simpleField.FieldValue = "0";
                                                break;
                                            case 3:
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"]) != "")
                                                {
                                                    simpleField.FieldValue = Convert.ToString(Convert.ToDouble(Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"])));
                                                }
                                                else
                                                    simpleField.FieldValue = "0.0";
                                                break;
                                            case 4:
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"]) != "")
                                                {
                                                    simpleField.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][kDCount]["value"]);
                                                }
                                                else
                                                    simpleField.FieldValue = "0";
                                                break;
                                            case 6:
                                                simpleField.FieldValue = "1320990060";
                                                break;

                                        }
                                    }

                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["ParentId"] != null)
                                    {
                                        simpleField.ParentId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["ParentId"]));
                                    }
                                    // Array-valued properties. When the current property has a
                                    // FieldValueArray, the saved setting must carry valueArray,
                                    // because calling Count on a missing one throws and the call
                                    // returns null. An empty saved array leaves FieldValueArray
                                    // empty.
                                    if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldValueArray"] != null)
                                    {
                                        int fieldType = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][jDCount]["FieldType"]));
                                        if (SaveDeviceData["SettingsData"][kDCount]["valueArray"].Count() != 0)
                                        {
                                            int iFieldValArray = SaveDeviceData["SettingsData"][kDCount]["valueArray"].ToObject<List<string>>().Count();
                                            List<string> lstFieldVal = SaveDeviceData["SettingsData"][kDCount]["valueArray"].ToObject<List<string>>();
                                            for (int i1 = 0; i1 < iFieldValArray; i1++)
                                            {
                                                string singleValue = "";
                                                // Element conversion by FieldType: 7 copies, 8 goes
                                                // through Int32, 9 through Int64 and 10 through
                                                // double. Any other type adds an empty string per
                                                // element, so the array keeps the saved length.
                                                // Example: type 8 with ["01","2"] gives ["1","2"].
                                                switch (fieldType)
                                                {
                                                    case 7:
                                                        singleValue = Convert.ToString(lstFieldVal[i1]);
                                                        break;
                                                    case 8:
                                                        singleValue = Convert.ToString(Convert.ToInt32(Convert.ToString(lstFieldVal[i1])));
                                                        break;
                                                    case 9:
                                                        singleValue = Convert.ToString(Convert.ToInt64(Convert.ToString(lstFieldVal[i1])));
                                                        break;
                                                    case 10:
                                                        singleValue = Convert.ToString(Convert.ToDouble(Convert.ToString(lstFieldVal[i1])));
                                                        break;
                                                }
                                                simpleField.FieldValueArray.Add(singleValue);
                                            }
                                        }
                                    }
                                    // The same exclusion of 10008 and 10009 as on the repeated
                                    // path.
                                    if (!(deviceFieldID == 10008 || deviceFieldID == 10009))
                                    {
                                        firstDevicedConfigInfoPacket.DeviceProperties.DeviceProperties.Add(simpleField);
                                    }
                                }
                            }
                        }
                        // Second pass: copies, unchanged, each current property whose FieldId no
                        // saved setting names. Membership is by FieldId alone. A property whose id
                        // appears in SettingsData with a different repeatedId is therefore not
                        // copied here, and it was not written above either.
                        for (int xdCounter = 0; xdCounter < CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"].Count(); xdCounter++)
                        {
                            int fieldDiD = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["FieldId"]));
                            // Example: if the settings name ids 200 and 300, a current property
                            // with FieldId 400 is copied here with its current value and array,
                            // while 200 and 300 rely on the first pass.
                            if (simpleFieldFieldIds.IndexOf(fieldDiD) < 0)
                            {
                                SimpleField simpleField = new SimpleField();
                                // FieldId and FieldType are mandatory here: int.Parse fails on a
                                // missing one, and the call returns null.
                                simpleField.FieldId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["FieldId"]));
                                simpleField.FieldName = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["FieldName"]);
                                simpleField.FieldType = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["FieldType"]));
                                if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["RepeatedId"] != null)
                                {
                                    simpleField.RepeatedId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["RepeatedId"]));
                                }
                                if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["FieldValue"] != null)
                                {
                                    simpleField.FieldValue = Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["FieldValue"]);
                                }
                                if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["ParentId"] != null)
                                {
                                    simpleField.ParentId = int.Parse(Convert.ToString(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["ParentId"]));
                                }
                                // Copies the current array element by element as strings, with no
                                // conversion by FieldType.
                                if (CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["FieldValueArray"] != null)
                                {
                                    int iFieldValArray = CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["FieldValueArray"].ToObject<List<string>>().Count();
                                    List<string> lstFieldVal = CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount]["DeviceProperties"]["DeviceProperties"][xdCounter]["FieldValueArray"].ToObject<List<string>>();
                                    for (int i3 = 0; i3 < iFieldValArray; i3++)
                                    {
                                        simpleField.FieldValueArray.Add(Convert.ToString(lstFieldVal[i3]));
                                    }
                                }
                                if (!(fieldDiD == 10008 || fieldDiD == 10009))
                                {
                                    firstDevicedConfigInfoPacket.DeviceProperties.DeviceProperties.Add(simpleField);
                                }
                            }
                        }

                        // The rebuilt entry takes the place of the current one in the message's
                        // DeviceConfiguration list.
                        setDeviceConfiguration.DockStationConfigInfo.DeviceConfiguration.Add(firstDevicedConfigInfoPacket);
                    }
                    else
                    {
                        // A non-matching entry is deserialized straight into
                        // GeneralDockStationConfiguration, so it reaches the message exactly as
                        // the current JSON describes it, with no saved values applied.
                        setDeviceConfiguration.DockStationConfigInfo.DeviceConfiguration.Add(CurrentDeviceData["DockStationConfigInfo"]["DeviceConfiguration"][iCount].ToObject<GeneralDockStationConfiguration>());
                    }
                }

                // One send for the whole message, after every entry is built; the second argument
                // is passed as null.
                var setDeviceConfigurationResponse = ApiPost.SendMessage<SetDeviceConfiguration, SetDeviceConfigurationResponse>(setDeviceConfiguration, null);
                if (setDeviceConfigurationResponse != null)
                {
                    // The typed response is serialized to JSON and parsed back, which gives
                    // callers a JObject carrying the response's properties.
                    return JObject.Parse(JsonConvert.SerializeObject(setDeviceConfigurationResponse));
                }
            }
            catch (Exception ex)
            {
                (
                    com.honeywell.usp.common.applicationlogger.ApplicationLogger.Instance).LogEntry(
                                                                     com.honeywell.usp.common.applicationlogger.LogLevel.EXCEPTION,
                                                                     (Exception)ex, 0, string.Empty,
                                                                     "SetDeviceConfiguration",
                                                                     "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\setDockConfiguration.cs",
                                                                     648,
                                                                   "SetDeviceConfiguration Exception: " + ex.Message, string.Empty);

            }
            // Reached when the send returned null or when any step threw; on the exception path
            // the catch logs through ApplicationLogger first. Callers must treat null as failure,
            // and the log entry is the only detail of the cause.
            return null;

        }
    }
}
