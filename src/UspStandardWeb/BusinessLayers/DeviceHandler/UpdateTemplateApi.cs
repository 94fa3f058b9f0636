/*
 * Builds an update request for a user-defined device template, hands it to ApiPost.SendMessage and
 * returns the reply as a JObject. The JSON overload merges a stored template with edited form
 * values. First the sensor whose name equals the selected gas takes the submitted alarm, span and
 * interval values while the other sensors mostly keep their stored ones. Then the device-level
 * properties are rebuilt in two passes: entries matched against SettingsData by FieldId and
 * repeatedId take the submitted values, and entries no SettingsData entry names are copied
 * unchanged. The second overload wraps a ready-made configuration with the given remarks and
 * template id. Both take the user name from the web session; the first catches and logs every
 * exception and returns null, the second lets exceptions reach its caller.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    /// <summary>
    /// Keeps no per-instance state: each call builds and sends its own request object, so one
    /// instance can serve any number of calls.
    /// </summary>
    public class UpdateTemplateApi
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Merges a stored template (CurrentTemplateData) with edited values (SaveTemplateData)
        /// into one request. ApplyTemplate picks where the stored configuration sits: true reads it
        /// under UserDefinedDeviceTemplate, false reads DeviceConfigInfo at the top level. Returns
        /// the reply as a JObject. Returns null when the reply is null or when any step throws,
        /// because the whole body runs inside one try.
        /// </summary>
        public JObject updateUserDefinedDeviceTemplate(JObject CurrentTemplateData, JObject SaveTemplateData, bool ApplyTemplate)
        {
            try { 
                // The DeviceCommonInfo built here is replaced by the stored one once temp is read,
                // so only the outer objects created here are kept.
                UpdateUserDefinedDeviceTemplate updateUserDefinedDeviceTemplate = new UpdateUserDefinedDeviceTemplate();
                updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate = new UserDefinedDeviceTemplate();
                updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo = new DeviceConfigInfo();
                updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo.DeviceCommonInfo = new DeviceCommonInfo();

                // Convert.ToInt32 on a missing TemplateId token receives null and yields 0; a
                // non-numeric value throws and ends in the catch block, so the call returns null.
                updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.TemplateId = Convert.ToInt32(SaveTemplateData["TemplateId"]);

                // UserName is set only when the session holds a user; otherwise it keeps the
                // default of the new object.
                if (HttpContext.Current.Session["User"] != null)
                {
                    updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.UserName = (string)HttpContext.Current.Session["User"];
                }

                // From here on temp holds the stored DeviceConfigInfo; every sensor and device
                // property below is read from it, so both branches must fill it.
                JObject temp = new JObject();
                // With ApplyTemplate the sensor name, product name and remarks come from the
                // stored template; without it only Remarks is set, from SaveTemplateData, and
                // SupportedSensorName and ProductName stay unset.
                if (ApplyTemplate)
                {
                    updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.SupportedSensorName = Convert.ToString(CurrentTemplateData["UserDefinedDeviceTemplate"]["SupportedSensorName"]);
                    updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.ProductName = Convert.ToString(CurrentTemplateData["UserDefinedDeviceTemplate"]["ProductName"]);
                    updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.Remarks = Convert.ToString(CurrentTemplateData["UserDefinedDeviceTemplate"]["Remarks"]);

                    // A missing UserDefinedDeviceTemplate or DeviceConfigInfo key makes the next
                    // indexer run on null, which throws and sends control to the catch block.
                    temp = CurrentTemplateData["UserDefinedDeviceTemplate"]["DeviceConfigInfo"].ToObject<JObject>();
                }
                else
                {
                    updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.Remarks = Convert.ToString(SaveTemplateData["Remarks"]);
                    temp = CurrentTemplateData["DeviceConfigInfo"].ToObject<JObject>();
                }
                // DeviceCommonInfo is taken whole from the stored configuration; no value in
                // SaveTemplateData changes it.
                updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo.DeviceCommonInfo = temp["DeviceCommonInfo"].ToObject<DeviceCommonInfo>();

                // Each stored sensor is rebuilt in input order. Only a sensor whose SensorName
                // equals SelectedGasName takes the per-sensor form values. If several sensors
                // share that name, each of them takes the values; if none matches, no sensor takes
                // them.
                for (int i = 0; i < temp["SensorConfigArray"].Count(); i++)
                {

                    // A fresh SensorConfigInfo per sensor keeps the properties of one sensor out
                    // of the next.
                    SensorConfigInfo sensorConfigInfo = new SensorConfigInfo();
                    SensorCommonInfo sensorCommonInfo = new SensorCommonInfo();

                    // The comparison is exact and case-sensitive, so "CO" does not match "co". A
                    // missing SelectedGasName becomes "", so it matches only a sensor whose name
                    // is empty or missing.
                    if (Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["SensorName"]) == Convert.ToString(SaveTemplateData["SelectedGasName"]))
                    {
                        // int.Parse of Convert.ToString means a missing SensorId, UnitId or
                        // DecimalPoint becomes "" and throws FormatException, which the outer
                        // catch turns into a null result.
                        sensorCommonInfo.SensorId = int.Parse(Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["SensorId"]));
                        string sensorname = Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["SensorName"]);
                        sensorCommonInfo.SensorName = Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["SensorName"]);
                        sensorCommonInfo.UnitId = int.Parse(Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["UnitId"]));
                        sensorCommonInfo.UnitName = Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["UnitName"]);
                        // decimalpoints is kept in a local because the alarm cases below use it to
                        // decide whether to round the submitted value to a whole number.
                        int decimalpoints = int.Parse(Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["DecimalPoint"]));
                        sensorCommonInfo.DecimalPoint = decimalpoints;
                        sensorCommonInfo.SerialNumber = Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["SerialNumber"]);

                        // Each stored property becomes a new SimpleField. Identity fields are
                        // copied only when present, so an absent FieldType, ParentId or RepeatedId
                        // leaves the SimpleField default in place.
                        for (int j = 0; j < temp["SensorConfigArray"][i]["SensorProperties"].Count(); j++)
                        {
                            SimpleField simpleField = new SimpleField();
                            string parentId = "";
                            // fieldId is read before the null check: Convert.ToInt32 gives 0 for a
                            // missing FieldId, and 0 matches no case, so such a property falls to
                            // the default branch.
                            int fieldId = Convert.ToInt32(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldId"]);
                            if (temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldId"] != null)
                            {
                                simpleField.FieldId = Convert.ToInt32(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldId"]);
                            }
                            if (temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldType"] != null)
                            {
                                simpleField.FieldType = Convert.ToInt32(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldType"]);
                            }
                            if (temp["SensorConfigArray"][i]["SensorProperties"][j]["ParentId"] != null)
                            {
                                // parentId keeps the raw text so the check below can compare it as
                                // a string; it stays "" when ParentId is absent.
                                parentId = Convert.ToString(temp["SensorConfigArray"][i]["SensorProperties"][j]["ParentId"]);
                                simpleField.ParentId = Convert.ToInt32(temp["SensorConfigArray"][i]["SensorProperties"][j]["ParentId"]);
                            }
                            if (temp["SensorConfigArray"][i]["SensorProperties"][j]["RepeatedId"] != null)
                            {
                                simpleField.RepeatedId = int.Parse(Convert.ToString(temp["SensorConfigArray"][i]["SensorProperties"][j]["RepeatedId"]));
                            }

                            // A property whose ParentId is "407" keeps its stored FieldValue and
                            // bypasses the switch, even when its FieldId is one the switch would
                            // overwrite. Its FieldValueArray is not copied.
                            if (parentId.Equals("407"))
                            {
                                simpleField.FieldValue = Convert.ToString(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValue"]);
                            }
                            else
                            {
                                // The switch maps FieldIds to SaveTemplateData keys: each listed
                                // id takes its submitted value, and any other id keeps the stored
                                // value.
                                switch (fieldId)
                                {
                                    // The alarm fields 16031, 16032, 16038 and 16041 depend on
                                    // DecimalPoint; the other listed fields replace the stored
                                    // value without a check or only for certain sensor names.
                                    case 16031:

                                        if (decimalpoints == 0)
                                        {
                                            simpleField.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveTemplateData["LowAlarm"]))));
                                        }
                                        else
                                        {
                                            // With a nonzero DecimalPoint the submitted text is
                                            // stored as sent, with no check of how many decimals
                                            // it carries.
                                            simpleField.FieldValue = Convert.ToString(SaveTemplateData["LowAlarm"]);
                                        }
                                        break;
                                    // HighAlarm, LowLowAlarm and OverrangeAlarm below follow the
                                    // same rounding rule as LowAlarm.
                                    case 16032:
                                        if (decimalpoints == 0)
                                        {
                                            simpleField.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveTemplateData["HighAlarm"]))));
                                        }
                                        else
                                        {
                                            simpleField.FieldValue = Convert.ToString(SaveTemplateData["HighAlarm"]);
                                        }
                                        break;
                                    case 16038:
                                        if (decimalpoints == 0)
                                        {
                                            simpleField.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveTemplateData["LowLowAlarm"]))));
                                        }
                                        else
                                        {
                                            simpleField.FieldValue = Convert.ToString(SaveTemplateData["LowLowAlarm"]);
                                        }
                                        break;
                                    case 16041:
                                        if (decimalpoints == 0)
                                        {
                                            simpleField.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveTemplateData["OverrangeAlarm"]))));
                                        }
                                        else
                                        {
                                            simpleField.FieldValue = Convert.ToString(SaveTemplateData["OverrangeAlarm"]);
                                        }
                                        break;
                                    case 16021:
                                        // Field 16021 takes supportCalibrationSpanH only for a
                                        // sensor named exactly "VOC"; every other sensor keeps the
                                        // stored FieldValue.
                                        if (sensorname.Equals("VOC"))
                                        {
                                            simpleField.FieldValue = Convert.ToString(SaveTemplateData["supportCalibrationSpanH"]);
                                        }
                                        else
                                        {
                                            simpleField.FieldValue = Convert.ToString(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValue"]);
                                        }
                                        break;
                                    case 16022:
                                        // Field 16022 takes enableCalibrationSpanH for "VOC" or
                                        // "PID"; every other sensor keeps the stored FieldValue.
                                        if (sensorname.Equals("VOC") || sensorname.Equals("PID"))
                                        {
                                            simpleField.FieldValue = Convert.ToString(SaveTemplateData["enableCalibrationSpanH"]);
                                        }
                                        else
                                        {
                                            simpleField.FieldValue = Convert.ToString(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValue"]);
                                        }
                                        break;
                                    case 16030:
                                        // From here the listed fields take their submitted value
                                        // as text with no conversion or rounding. A missing key
                                        // yields "", which still replaces the stored value.
                                        simpleField.FieldValue = Convert.ToString(SaveTemplateData["SpanLevel"]);
                                        break;
                                    case 16033:
                                        simpleField.FieldValue = Convert.ToString(SaveTemplateData["SpanLevel2"]);
                                        break;
                                    case 16035:
                                        simpleField.FieldValue = Convert.ToString(SaveTemplateData["StelAlarm"]);
                                        break;
                                    case 16036:
                                        simpleField.FieldValue = Convert.ToString(SaveTemplateData["TwaAlarm"]);
                                        break;
                                    case 16010:
                                        simpleField.FieldValue = Convert.ToString(SaveTemplateData["calibrationto"]);
                                        break;
                                    case 16011:
                                        simpleField.FieldValue = Convert.ToString(SaveTemplateData["Measuring"]);
                                        break;
                                    case 16002:
                                        simpleField.FieldValue = Convert.ToString(SaveTemplateData["EnableSensor"]);
                                        break;
                                    case 16019:
                                        // The intervals reach the selected sensor here; the other
                                        // sensors take them only through the
                                        // ApplyintervalAllSensor path further down.
                                        simpleField.FieldValue =   Convert.ToString(SaveTemplateData["CalibrationInterval"]);
                                        break;
                                    case 16020:
                                        simpleField.FieldValue = Convert.ToString(SaveTemplateData["BumptestInterval"]);
                                        break;
                                    // Any field not listed above keeps its stored FieldValueArray
                                    // and FieldValue when those keys exist.
                                    default:
                                        if (temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValueArray"] != null)
                                        {
                                            // The stored array elements are appended in their
                                            // original order after conversion to strings.
                                            simpleField.FieldValueArray.AddRange(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValueArray"].ToObject<List<string>>());
                                        }
                                        if (temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValue"] != null)
                                        {
                                            simpleField.FieldValue = Convert.ToString(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValue"]);
                                        }
                                        break;
                                }
                            }

                            sensorConfigInfo.SensorProperties.Add(simpleField);
                            // SensorCommonInfo is assigned inside this loop, so a sensor with an
                            // empty SensorProperties array is added without the sensorCommonInfo
                            // built above.
                            sensorConfigInfo.SensorCommonInfo = sensorCommonInfo;
                        }
                        // Both branches append in loop order, so each sensor keeps the position it
                        // had in the stored configuration.
                        updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo.SensorConfigArray.Add(sensorConfigInfo);
                    }
                    else
                    {
                        // A sensor that is not the selected gas gets the same common info fields
                        // under the same parse rules, including the FormatException on a missing
                        // numeric value.
                        sensorCommonInfo.SensorId = int.Parse(Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["SensorId"]));
                        sensorCommonInfo.SensorName = Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["SensorName"]);
                        sensorCommonInfo.UnitId = int.Parse(Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["UnitId"]));
                        sensorCommonInfo.UnitName = Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["UnitName"]);
                        sensorCommonInfo.DecimalPoint = int.Parse(Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["DecimalPoint"]));
                        sensorCommonInfo.SerialNumber = Convert.ToString(temp["SensorConfigArray"][i]["SensorCommonInfo"]["SerialNumber"]);

                        // Non-selected properties copy FieldId, FieldType, ParentId, RepeatedId
                        // and FieldValueArray as stored; the ParentId "407" rule and the FieldId
                        // switch do not apply to them.
                        for (int j = 0; j < temp["SensorConfigArray"][i]["SensorProperties"].Count(); j++)
                        {
                            SimpleField simpleField = new SimpleField();

                            int fieldId = Convert.ToInt32(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldId"]);
                            if (temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldId"] != null)
                            {
                                simpleField.FieldId = Convert.ToInt32(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldId"]);
                            }
                            if (temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldType"] != null)
                            {
                                simpleField.FieldType = Convert.ToInt32(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldType"]);
                            }
                            if (temp["SensorConfigArray"][i]["SensorProperties"][j]["ParentId"] != null)
                            {
                                simpleField.ParentId = Convert.ToInt32(temp["SensorConfigArray"][i]["SensorProperties"][j]["ParentId"]);
                            }
                            if (temp["SensorConfigArray"][i]["SensorProperties"][j]["RepeatedId"] != null)
                            {
                                simpleField.RepeatedId = int.Parse(Convert.ToString(temp["SensorConfigArray"][i]["SensorProperties"][j]["RepeatedId"]));
                            }
                            if (temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValueArray"] != null)
                            {
                                simpleField.FieldValueArray.AddRange(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValueArray"].ToObject<List<string>>());
                            }

                            if (!simpleField.FieldValue.Equals(""))
                            {
                                if (simpleField.FieldValueArray.Count != 0)
                                {
                                    for (int x = 0; x < simpleField.FieldValueArray.Count; x++)
                                    {
                                        simpleField.FieldValueArray.Add(Convert.ToString(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValueArray"]));
                                    }
                                }
                            }
                            else
                            {
                                // When ApplyintervalAllSensor is present, the intervals submitted
                                // for the selected gas can also be written into this sensor; when
                                // the key is absent, the stored FieldValue is kept.
                                if(SaveTemplateData["ApplyintervalAllSensor"] != null)
                                {
                                    // Only the exact text "1" counts. A JSON true converts to
                                    // "True" and, like any other value, keeps the stored
                                    // FieldValue for every field.
                                    if(Convert.ToString(SaveTemplateData["ApplyintervalAllSensor"]) == "1")
                                    {
                                        // Only 16019 and 16020 take the submitted intervals; every
                                        // other field of the sensor keeps its stored FieldValue
                                        // when that key exists.
                                        if(fieldId==16019)
                                        {
                                            simpleField.FieldValue = Convert.ToString(SaveTemplateData["CalibrationInterval"]);
                                        }
                                        else if(fieldId==16020)
                                        {
                                            simpleField.FieldValue = Convert.ToString(SaveTemplateData["BumptestInterval"]);
                                        }
                                        else if (temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValue"] != null)
                                        {
                                            simpleField.FieldValue = Convert.ToString(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValue"]);
                                        }
                                    }
                                    else if (temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValue"] != null)
                                    {
                                        simpleField.FieldValue = Convert.ToString(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValue"]);
                                    }
                                }
                                else if (temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValue"] != null)
                                {
                                    simpleField.FieldValue = Convert.ToString(temp["SensorConfigArray"][i]["SensorProperties"][j]["FieldValue"]);
                                }
                            }
                            sensorConfigInfo.SensorProperties.Add(simpleField);
                            sensorConfigInfo.SensorCommonInfo = sensorCommonInfo;
                        }
                        updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo.SensorConfigArray.Add(sensorConfigInfo);
                    }
                }
                List<JObject> settingsdata = SaveTemplateData["SettingsData"].ToObject<List<JObject>>();
                List<SimpleField> currentdata = JsonConvert.DeserializeObject<List<SimpleField>>(Convert.ToString(temp["DeviceProperties"]));

                // Get the Updated Device Sensor List ID
                List<int> ids = new List<int>();
                // Pass one compares each stored device property with every SettingsData entry, and
                // each match on FieldId and repeatedId yields a new SimpleField with the submitted
                // value. With N stored properties and M entries this makes N×M comparisons and
                // adds N×M ids, duplicates included; only membership in ids matters later.
                for (int i = 0; i < temp["DeviceProperties"].Count(); i++)
                {
                    int fieldid = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["FieldId"]));

                    // A missing RepeatedId on the stored side counts as 0, so it pairs with an
                    // entry that lacks repeatedId or sends 0.
                    int repeadtedId = 0;
                    if (temp["DeviceProperties"][i]["RepeatedId"] != null)
                    {
                        repeadtedId = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["RepeatedId"]));
                    }
                    for (int j = 0; j < SaveTemplateData["SettingsData"].Count(); j++)
                    {
                        // SettingsData entries use the lowercase keys fieldId, repeatedId, value
                        // and valueArray, unlike the stored properties. A missing fieldId becomes
                        // "", and int.Parse throws on it.
                        int jfieldid = int.Parse(Convert.ToString(SaveTemplateData["SettingsData"][j]["fieldId"]));
                        
                        int jrepeadtedId = 0;
                        if (SaveTemplateData["SettingsData"][j]["repeatedId"] != null)
                        {
                            jrepeadtedId = int.Parse(Convert.ToString(SaveTemplateData["SettingsData"][j]["repeatedId"]));
                        }
                        // Every entry's fieldId is recorded, whether it matches or not; the second
                        // pass uses this list to find the stored properties that no entry names.
                        ids.Add(jfieldid);
                        // Two entries with the same fieldId and repeatedId each produce a
                        // property, so duplicates in SettingsData become duplicates in
                        // DeviceProperties.
                        if (fieldid == jfieldid)
                        {
                            // Fields 15077 and 16042 take this exact-match block, which needs both
                            // FieldId and RepeatedId to agree. A missing RepeatedId counts as 0 on
                            // either side.
                            if (fieldid == jfieldid && repeadtedId == jrepeadtedId && (fieldid == 15077 || fieldid == 16042))
                            {
                                // This copy carries FieldType, FieldId, RepeatedId, ParentId and a
                                // converted value, but no FieldValueArray.
                                SimpleField updateSimpleField = new SimpleField();
                                if (Convert.ToString(temp["DeviceProperties"][i]["FieldType"]) != null)
                                {
                                    string ftype = Convert.ToString(temp["DeviceProperties"][i]["FieldType"]);
                                    updateSimpleField.FieldType = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["FieldType"]));
                                }
                                if (Convert.ToString(temp["DeviceProperties"][i]["FieldId"]) != null)
                                {
                                    updateSimpleField.FieldId = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["FieldId"]));
                                }
                                if (temp["DeviceProperties"][i]["RepeatedId"] != null)
                                {
                                    updateSimpleField.RepeatedId = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["RepeatedId"]));
                                }
                                // The submitted value replaces the stored one only when the stored
                                // property has a FieldValue key; without that key, FieldValue
                                // keeps the SimpleField default.
                                if (temp["DeviceProperties"][i]["FieldValue"] != null)
                                {
                                    // The stored FieldType decides how the submitted text is
                                    // normalised. INTEGER keeps "42" as "42", but "4.5" throws, so
                                    // the whole call returns null. DECIMAL reprints the parsed
                                    // double, so "3.50" becomes "3.5" in a culture that uses a
                                    // decimal point. An empty value becomes "0" or "0.0".
                                    switch (int.Parse(Convert.ToString(temp["DeviceProperties"][i]["FieldType"])))
                                    {
                                        case ((int)SimpleField.FieldTypes.STRING):

                                            updateSimpleField.FieldValue = Convert.ToString(SaveTemplateData["SettingsData"][j]["value"]);
                                            break;
                                        case ((int)SimpleField.FieldTypes.INTEGER):
                                            if (Convert.ToString(SaveTemplateData["SettingsData"][j]["value"]) != "")
                                            {
                                                updateSimpleField.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToString(SaveTemplateData["SettingsData"][j]["value"])));
                                            }
                                            else
                                            {
                                                updateSimpleField.FieldValue = "0";
                                            }
                                            break;
                                        case ((int)SimpleField.FieldTypes.LONG):
                                            if (Convert.ToString(SaveTemplateData["SettingsData"][j]["value"]) != "")
                                            {
                                                updateSimpleField.FieldValue = Convert.ToString(Convert.ToInt64(Convert.ToString(SaveTemplateData["SettingsData"][j]["value"])));
                                            }
                                            else
                                            {
                                                updateSimpleField.FieldValue = "0";
                                            }
                                            break;
                                        case ((int)SimpleField.FieldTypes.DECIMAL):
                                            if (Convert.ToString(SaveTemplateData["SettingsData"][j]["value"]) != "")
                                            {
                                                updateSimpleField.FieldValue = Convert.ToString(Convert.ToDouble(Convert.ToString(SaveTemplateData["SettingsData"][j]["value"])));
                                            }
                                            else
                                            {
                                                updateSimpleField.FieldValue = "0.0";
                                            }
                                            break;
                                        case ((int)SimpleField.FieldTypes.DATE):
                                            if (Convert.ToString(SaveTemplateData["SettingsData"][j]["value"]) != "")
                                            {
                                                updateSimpleField.FieldValue = Convert.ToString(SaveTemplateData["SettingsData"][j]["value"]);
                                            }
                                            else
                                            {
                                                updateSimpleField.FieldValue = "0";
                                            }
                                            break;
                                        case ((int)SimpleField.FieldTypes.TIMESTAMP):
                                            // TIMESTAMP ignores the submitted value and stores
                                            // this fixed literal.
                                            updateSimpleField.FieldValue = "1320990060";
                                            break;
                                        // Types without a case, the array types among them, leave
                                        // FieldValue at its default.
                                        default:
                                            break;
                                    }

                                }
                                if (temp["DeviceProperties"][i]["ParentId"] != null)
                                {
                                    updateSimpleField.ParentId = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["ParentId"]));
                                }


                                // Fields 10008 and 10009 are never added: each of the three places
                                // that add device properties skips them, whatever the input.
                                if (fieldid != 10008 && fieldid != 10009)
                                {
                                    updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo.DeviceProperties.Add(updateSimpleField);
                                }


                            }
                            
                            // The block below runs for every SettingsData entry whose FieldId
                            // and repeatedId match. Fields 15077 and 16042 are sent
                            // only through the exact-match block above, and continue moves on to
                            // the next SettingsData entry.
                            if (fieldid == 15077)
                            {
                                continue;
                            }
                            else if (fieldid == 16042)
                            {
                                continue;
                            }
                            else if (repeadtedId == jrepeadtedId)
                            {
                                // Built the same way as in the exact-match block, with
                                // FieldValueArray handling added below.
                                SimpleField updateSimpleField = new SimpleField();
                                if (Convert.ToString(temp["DeviceProperties"][i]["FieldType"]) != null)
                                {
                                    string ftype = Convert.ToString(temp["DeviceProperties"][i]["FieldType"]);
                                    updateSimpleField.FieldType = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["FieldType"]));
                                }
                                if (Convert.ToString(temp["DeviceProperties"][i]["FieldId"]) != null)
                                {
                                    updateSimpleField.FieldId = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["FieldId"]));
                                }
                                if (temp["DeviceProperties"][i]["RepeatedId"] != null)
                                {
                                    updateSimpleField.RepeatedId = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["RepeatedId"]));
                                }
                                if (temp["DeviceProperties"][i]["FieldValue"] != null)
                                {
                                    // Scalar normalisation matches the exact-match block: the same
                                    // types, the same defaults for empty input and the same fixed
                                    // TIMESTAMP literal.
                                    switch (int.Parse(Convert.ToString(temp["DeviceProperties"][i]["FieldType"])))
                                    {
                                        case ((int)SimpleField.FieldTypes.STRING):
                                            updateSimpleField.FieldValue = Convert.ToString(SaveTemplateData["SettingsData"][j]["value"]);
                                            break;
                                        case ((int)SimpleField.FieldTypes.INTEGER):
                                            if (Convert.ToString(SaveTemplateData["SettingsData"][j]["value"]) != "")
                                            {
                                                updateSimpleField.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToString(SaveTemplateData["SettingsData"][j]["value"])));
                                            }
                                            else
                                            {
                                                updateSimpleField.FieldValue = "0";
                                            }
                                            break;
                                        case ((int)SimpleField.FieldTypes.LONG):
                                            if (Convert.ToString(SaveTemplateData["SettingsData"][j]["value"]) != "")
                                            {
                                                updateSimpleField.FieldValue = Convert.ToString(Convert.ToInt64(Convert.ToString(SaveTemplateData["SettingsData"][j]["value"])));
                                            }
                                            else
                                            {
                                                updateSimpleField.FieldValue = "0";
                                            }
                                            break;
                                        case ((int)SimpleField.FieldTypes.DECIMAL):
                                            if (Convert.ToString(SaveTemplateData["SettingsData"][j]["value"]) != "")
                                            {
                                                updateSimpleField.FieldValue = Convert.ToString(Convert.ToDouble(Convert.ToString(SaveTemplateData["SettingsData"][j]["value"])));
                                            }
                                            else
                                            {
                                                updateSimpleField.FieldValue = "0.0";
                                            }
                                            break;
                                        case ((int)SimpleField.FieldTypes.DATE):
                                            if (Convert.ToString(SaveTemplateData["SettingsData"][j]["value"]) != "")
                                            {
                                                updateSimpleField.FieldValue = Convert.ToString(SaveTemplateData["SettingsData"][j]["value"]);
                                            }
                                            else
                                            {
                                                updateSimpleField.FieldValue = "0";
                                            }
                                            break;
                                        case ((int)SimpleField.FieldTypes.TIMESTAMP):
                                            updateSimpleField.FieldValue = "1320990060";
                                            break;
                                        default:
                                            break;
                                    }

                                }
                                if (temp["DeviceProperties"][i]["ParentId"] != null)
                                {
                                    updateSimpleField.ParentId = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["ParentId"]));
                                }
                                // When the stored property carries FieldValueArray, the array is
                                // rebuilt from the entry's valueArray. A missing valueArray makes
                                // Count() run on null, which throws and ends in the catch block.
                                // An empty valueArray leaves FieldValueArray as the new
                                // SimpleField has it.
                                if (temp["DeviceProperties"][i]["FieldValueArray"] != null)
                                {
                                    int fieldType = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["FieldType"]));
                                    if (SaveTemplateData["SettingsData"][j]["valueArray"].Count() != 0)
                                    {

                                        int fieldValueArraySize = SaveTemplateData["SettingsData"][j]["valueArray"].ToObject<List<string>>().Count();
                                        List<string> tempValue = SaveTemplateData["SettingsData"][j]["valueArray"].ToObject<List<string>>();

                                        for (int x = 0; x < fieldValueArraySize; x++)
                                        {
                                            string fieldValue = "";
                                            // Each element is normalised by the stored array type:
                                            // ["07", "8"] under INTEGER_ARRAY becomes ["7", "8"],
                                            // and a non-numeric element throws. A FieldType that
                                            // is not an array type adds "" for every element, so
                                            // the count is kept.
                                            switch (fieldType)
                                            {
                                                case (int)SimpleField.FieldTypes.STRING_ARRAY:

                                                    fieldValue = Convert.ToString(tempValue[x]);
                                                    break;
                                                case (int)SimpleField.FieldTypes.INTEGER_ARRAY:
                                                    fieldValue = Convert.ToString(Convert.ToInt32(Convert.ToString(tempValue[x])));
                                                    break;
                                                case (int)SimpleField.FieldTypes.LONG_ARRAY:
                                                    fieldValue = Convert.ToString(Convert.ToInt64(Convert.ToString(tempValue[x])));
                                                    break;
                                                case (int)SimpleField.FieldTypes.DECIMAL_ARRAY:
                                                    fieldValue = Convert.ToString(Convert.ToDouble(Convert.ToString(tempValue[x])));
                                                    break;
                                                default:
                                                    break;

                                            }
                                            updateSimpleField.FieldValueArray.Add(fieldValue);
                                        }
                                    }
                                }

                                // The property is added once per matching SettingsData entry, in
                                // the order in which the outer and inner loops meet them.
                                if (fieldid != 10008 && fieldid != 10009)
                                {
                                    updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo.DeviceProperties.Add(updateSimpleField);
                                }
                            }
                        }
                    }
                }

                // Pass two copies unchanged every stored property whose FieldId no SettingsData
                // entry named, so fields the form did not send stay in the update. It runs after
                // pass one, so these properties follow the edited ones in DeviceProperties.
                for (int i = 0; i < temp["DeviceProperties"].Count(); i++)
                {
                    int fieldid = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["FieldId"]));
                    // The test uses FieldId alone: if any entry names a FieldId, every RepeatedId
                    // of it is skipped here, including those that pass one did not match.
                    if (ids.IndexOf(fieldid) < 0)
                    {
                        SimpleField updateSimpleField = new SimpleField();
                        updateSimpleField.FieldId = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["FieldId"]));
                        updateSimpleField.FieldType = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["FieldType"]));
                        if (temp["DeviceProperties"][i]["RepeatedId"] != null)
                        {
                            updateSimpleField.RepeatedId = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["RepeatedId"]));
                        }
                        if (temp["DeviceProperties"][i]["FieldValue"] != null)
                        {
                            updateSimpleField.FieldValue = Convert.ToString(temp["DeviceProperties"][i]["FieldValue"]);
                        }
                        if (temp["DeviceProperties"][i]["ParentId"] != null)
                        {
                            updateSimpleField.ParentId = int.Parse(Convert.ToString(temp["DeviceProperties"][i]["ParentId"]));
                        }
                        if (temp["DeviceProperties"][i]["FieldValueArray"] != null)
                        {
                            // The stored array is copied element by element as text, without the
                            // per-type conversion used in pass one.
                            int fieldValueArraySize = temp["DeviceProperties"][ i]["FieldValueArray"].ToObject<List<string>>().Count();
                            List<string> tempValue = temp["DeviceProperties"][i]["FieldValueArray"].ToObject<List<string>>();

                            for (int x = 0; x < fieldValueArraySize; x++)
                            {
                                updateSimpleField.FieldValueArray.Add(Convert.ToString(tempValue[x]));
                            }
                        }
                        if (fieldid != 10008 && fieldid != 10009)
                        {
                            updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo.DeviceProperties.Add(updateSimpleField);
                        }
                    }
                }


                // The assembled request goes to ApiPost.SendMessage with null as its second
                // argument. The reply becomes a JObject by serializing it and parsing the text
                // back.
                CommonResponse commonResponse = ApiPost.SendMessage<UpdateUserDefinedDeviceTemplate, CommonResponse>(updateUserDefinedDeviceTemplate, null);   // Api request

                // A null reply falls through to the final return null, the same result as a caught
                // exception, so callers cannot tell the two cases apart.
                if (commonResponse != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(commonResponse));
                }
            } catch (Exception ex)
            {
                // Every exception from building or sending is logged here at ERROR with its
                // message and is not rethrown; the method then returns null.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "updateUserDefinedDeviceTemplate", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\UpdateTemplateApi.cs", 572, "UpdateTemplate Exception: " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Sends an already built configuration instead of merging JSON: DeviceConfigInfo comes
        /// whole from SetDeviceConfiguration, and remarks and templateId are used as given. There
        /// is no try block, so a null SetDeviceConfiguration, a non-numeric templateId or an
        /// exception from the send reaches the caller.
        /// </summary>
        public JObject updateUserDefinedDeviceTemplate(SetDeviceConfiguration SetDeviceConfiguration, string remarks, string templateId)
        {
            UpdateUserDefinedDeviceTemplate updateUserDefinedDeviceTemplate = new UpdateUserDefinedDeviceTemplate();
            updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate = new UserDefinedDeviceTemplate();
            updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo = new DeviceConfigInfo();
            // These defaults are overwritten when DeviceConfigInfo is replaced below, so of the
            // objects made here only UserDefinedDeviceTemplate is kept.
            updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo.DeviceCommonInfo = new DeviceCommonInfo();

            if (HttpContext.Current.Session["User"] != null)
            {
                updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.UserName = (string)HttpContext.Current.Session["User"];
            }

            // Convert.ToInt32 on a string gives 0 for null and throws FormatException for text
            // such as "12a".
            updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.TemplateId = Convert.ToInt32(templateId);
            // The caller's DeviceConfigInfo goes into the request as it is; nothing here filters
            // out fields 10008 and 10009 or normalises values the way the JSON overload does.
            updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo = SetDeviceConfiguration.DeviceConfigInfo;
            updateUserDefinedDeviceTemplate.UserDefinedDeviceTemplate.Remarks = remarks;

            CommonResponse commonResponse = ApiPost.SendMessage<UpdateUserDefinedDeviceTemplate, CommonResponse>(updateUserDefinedDeviceTemplate, null);   // Api request

            // As in the JSON overload, a null reply leads to a null result.
            if (commonResponse != null)
            {
                return JObject.Parse(JsonConvert.SerializeObject(commonResponse));
            }
            return null;
        }
    }
}
