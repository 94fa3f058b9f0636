/*
 * Builds one device set-configuration request by merging two JSON payloads: the device's current
 * configuration and the user's save data, which carries sensor alarm edits and a SettingsData list
 * of property edits. GeCurrentDeviceInfo runs first to choose the source token and copy the common
 * identity fields. Sensors are rebuilt next, and only the sensor named by SelectedGasName takes
 * the user's values. Device properties are then built in three passes that depend on each other
 * through shared index and parent lists, so their order matters. A MicroDock product gets a
 * dock-station section as well, and the request is posted, with its response returned as a JObject
 * or null.
 */
using System;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message;
using com.honeywell.usp.message.operations.devicemanagement;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.models.common;
using log4net;
using System.Collections.Generic;
using System.Reflection;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    /// <summary>
    /// Stateless request builder: each call to SetDeviceConfiguration creates its own request
    /// object, so calls share nothing except the static logger.
    /// </summary>
    public class SetControllerCradleConfigurationApi
    {
        /// <summary>
        /// log4net logger named after this class's type.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// call Controller CRADLE Device configuration service
        /// </summary>
        /// <param name="CurrentDeviceData"></param>
        /// <param name="SaveDeviceData"></param>
        /// <returns></returns>
        public JObject SetDeviceConfiguration(JObject CurrentDeviceData, JObject SaveDeviceData)
        {
            // Any exception thrown below is logged in the catch and the method returns null. This
            // includes the FormatException thrown by int.Parse on a missing or non-numeric value,
            // so callers cannot tell a bad payload from a failed send.
            try
            {
                // The nested DeviceConfigInfo and DeviceCommonInfo objects must exist before
                // GeCurrentDeviceInfo runs, because that helper writes straight into
                // DeviceConfigInfo.DeviceCommonInfo.
                SetDeviceConfiguration setDeviceConfiguration = new SetDeviceConfiguration();
                setDeviceConfiguration.DeviceConfigInfo = new DeviceConfigInfo();
                setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo = new DeviceCommonInfo();
                {

                    // Fields in this list are taken only from the user's edits, in the pairing
                    // loop when they pair and otherwise in the SettingsData loop near the end.
                    // 18011 and 18501–18507 are also kept out of the carry-over from current settings.
                    List<int> DevicePropertyFieldId = new List<int>() { 18011,18501,18502,18503,18504,18505,18506,18507,10003,10008,10009,10120,10121,20721,70100,70101};
                    // With New Implemenation receiving  16021 ,16022,16025 and 16026  else these need to be part of List so that XML can be framed correctly

                    List<int> SensorConfigFieldId = new List<int>{601, 602, 603, 604, 605};

                    // DeviceInfo is the current DeviceConfigInfo token, or DockStationConfigInfo
                    // when DeviceConfigInfo is JSON null. The sensor and property loops below
                    // still read CurrentDeviceData["DeviceConfigInfo"] directly, not DeviceInfo.
                    JToken DeviceInfo = GeCurrentDeviceInfo(CurrentDeviceData, setDeviceConfiguration);
                    // Firmware is copied only when the token exists and prints as non-empty;
                    // otherwise FirmwareVersion keeps whatever the DeviceCommonInfo constructor
                    // gives it.
                    if (DeviceInfo["DeviceCommonInfo"]["FirmwareVersion"] != null && !string.IsNullOrEmpty(DeviceInfo["DeviceCommonInfo"]["FirmwareVersion"].ToString()))
                    {
                        //Firmware version is not present in Device config response hence need to pass as empty while sending setdevice configuration
                        setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.FirmwareVersion = new FirmwareVersion();
                        // Convert.ToInt32 on a missing sub-token receives null and yields 0, so a
                        // firmware object without Major, Minor or Revision sends 0 for that part
                        // rather than failing.
                        setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.FirmwareVersion.Major = Convert.ToInt32(DeviceInfo["DeviceCommonInfo"]["FirmwareVersion"]["Major"]);
                        setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.FirmwareVersion.Minor = Convert.ToInt32(DeviceInfo["DeviceCommonInfo"]["FirmwareVersion"]["Minor"]);
                        setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.FirmwareVersion.Revision = Convert.ToInt32(DeviceInfo["DeviceCommonInfo"]["FirmwareVersion"]["Revision"]);
                        setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.FirmwareVersion.FormattedVersion = Convert.ToString(DeviceInfo["DeviceCommonInfo"]["FirmwareVersion"]["FormattedVersion"]);
                    }
                  

                    // The loop count comes from DeviceInfo's sensor array, but each index is
                    // looked up in CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"].
                    if (DeviceInfo["SensorConfigArray"] != null)
                    {
                        for (int sensorcnt = 0; sensorcnt < DeviceInfo["SensorConfigArray"].Count(); sensorcnt++)
                        {
                            // A fresh SensorConfigInfo and SensorCommonInfo are built for every
                            // sensor index and filled from the current data in one of the two
                            // branches below.
                            SensorConfigInfo sconfig = new SensorConfigInfo();
                            SensorCommonInfo sonConfig = new SensorCommonInfo();


                            // The sensor whose SensorName equals SaveDeviceData["SelectedGasName"]
                            // takes the user's edits, and every other sensor is copied unchanged
                            // in the else branch. When DeviceConfigInfo is JSON null its ToString
                            // is empty, so neither branch runs and that sensor is left out of the
                            // request.
                            if (!string.IsNullOrEmpty(CurrentDeviceData["DeviceConfigInfo"].ToString()) && (Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["SensorName"]) == Convert.ToString(SaveDeviceData["SelectedGasName"])))
                            {
                                // SensorId, UnitId and DecimalPoint go through int.Parse, so a
                                // missing value becomes an empty string and throws, which ends the
                                // call in the catch.
                                sonConfig.SensorId = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["SensorId"]));
                                sonConfig.SensorName = Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["SensorName"]);
                                sonConfig.UnitId = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["UnitId"]));
                                sonConfig.UnitName = Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["UnitName"]);
                                sonConfig.DecimalPoint = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["DecimalPoint"]));
                                sonConfig.SerialNumber = Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["SerialNumber"]);

                                // Every property of the selected sensor is rebuilt. FieldId,
                                // FieldType and ParentId are copied only when present in the
                                // current data, and FieldValue comes from the switch below.
                                for (int sensorPropcnt = 0; sensorPropcnt < CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"].Count(); sensorPropcnt++)
                                {
                                    SimpleField sensorProp = new SimpleField();
                                    // The switch key is read before the null checks; a missing
                                    // FieldId converts to 0 and falls into the default case.
                                    int fieldId = Convert.ToInt32(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldId"]);
                                    if (CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldId"] != null)
                                    {
                                        sensorProp.FieldId = Convert.ToInt32(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldId"]);
                                    }
                                    if (CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldType"] != null)
                                    {
                                        sensorProp.FieldType = Convert.ToInt32(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldType"]);
                                    }
                                    if (CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["ParentId"] != null)
                                    {
                                        sensorProp.ParentId = Convert.ToInt32(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["ParentId"]);
                                    }
                                    // Known sensor field IDs take their value from a named key of
                                    // SaveDeviceData, and all other IDs keep the current value.
                                    // For example, field 16031 gets SaveDeviceData["LowAlarm"]. If
                                    // that key is absent, Convert.ToString(null) gives an empty
                                    // string, so an empty value is sent for that field.
                                    switch (fieldId)
                                    {
                                        case 16031:
                                            sensorProp.FieldValue = Convert.ToString(SaveDeviceData["LowAlarm"]);
                                            break;
                                        case 16032:
                                            sensorProp.FieldValue = Convert.ToString(SaveDeviceData["HighAlarm"]);
                                            break;
                                        case 16041:
                                            sensorProp.FieldValue = Convert.ToString(SaveDeviceData["OverrangeAlarm"]);
                                            break;
                                        case 16030:
                                            sensorProp.FieldValue = Convert.ToString(SaveDeviceData["SpanLevel"]);
                                            break;
                                        case 16035:
                                            sensorProp.FieldValue = Convert.ToString(SaveDeviceData["StelAlarm"]);
                                            break;
                                        case 16036:
                                            sensorProp.FieldValue = Convert.ToString(SaveDeviceData["TwaAlarm"]);
                                            break;
                                        case 16010:
                                            sensorProp.FieldValue = Convert.ToString(SaveDeviceData["calibrationto"]);
                                            break;
                                        case 16011:
                                            sensorProp.FieldValue = Convert.ToString(SaveDeviceData["Measuring"]);
                                            break;
                                        case 16002:
                                            sensorProp.FieldValue = Convert.ToString(SaveDeviceData["EnableSensor"]);
                                            break;
                                        case 16019:
                                            sensorProp.FieldValue = Convert.ToString(SaveDeviceData["CalibrationInterval"]);
                                            break;
                                        case 16020:
                                            sensorProp.FieldValue = Convert.ToString(SaveDeviceData["BumptestInterval"]);
                                            break;
                                        default:
                                            if (!sensorProp.FieldValue.Equals(""))
                                            {
                                                if (sensorProp.FieldValueArray.Count != 0)
                                                {
                                                    for (int arraycnt = 0; arraycnt < sensorProp.FieldValueArray.Count; arraycnt++)
                                                    {
                                                        sensorProp.FieldValueArray.Add(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldValue"]));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Property IDs with no case above keep the value
                                                // from the current configuration, converted to a
                                                // string.
                                                sensorProp.FieldValue = Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldValue"]);
                                            }
                                            break;
                                    }


                                    // The SensorCommonInfo is assigned inside the property loop,
                                    // so a sensor with zero properties is still added, but its
                                    // SensorCommonInfo stays as constructed.
                                    sconfig.SensorProperties.Add(sensorProp);
                                    sconfig.SensorCommonInfo = sonConfig;
                                }
                                // The edited sensor is added in the same position order as in the
                                // current configuration array.
                                setDeviceConfiguration.DeviceConfigInfo.SensorConfigArray.Add(sconfig);
                            } else if (!string.IsNullOrEmpty(CurrentDeviceData["DeviceConfigInfo"].ToString())) {
                                // Sensors not selected by SelectedGasName get the same common-info
                                // copy as above, and int.Parse again requires SensorId, UnitId and
                                // DecimalPoint to be present.
                                sonConfig.SensorId = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["SensorId"]));
                                sonConfig.SensorName = Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["SensorName"]);
                                sonConfig.UnitId = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["UnitId"]));
                                sonConfig.UnitName = Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["UnitName"]);
                                sonConfig.DecimalPoint = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["DecimalPoint"]));
                                sonConfig.SerialNumber = Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorCommonInfo"]["SerialNumber"]);

                                // Each property of the unselected sensor is copied with its
                                // current FieldId, FieldType, ParentId and value; no key of
                                // SaveDeviceData is consulted here.
                                for (int sensorPropcnt = 0; sensorPropcnt < CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"].Count(); sensorPropcnt++)
                                {
                                    SimpleField sensorProp = new SimpleField();

                                    if (CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldId"] != null)
                                    {
                                        sensorProp.FieldId = Convert.ToInt32(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldId"]);
                                    }
                                    if (CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldType"] != null)
                                    {
                                        sensorProp.FieldType = Convert.ToInt32(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldType"]);
                                    }
                                    if (CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["ParentId"] != null)
                                    {
                                        sensorProp.ParentId = Convert.ToInt32(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["ParentId"]);
                                    }
                                    if (!sensorProp.FieldValue.Equals(""))
                                    {
                                        if (sensorProp.FieldValueArray.Count != 0)
                                        {
                                            for (int arraycnt = 0; arraycnt < sensorProp.FieldValueArray.Count; arraycnt++)
                                            {
                                                sensorProp.FieldValueArray.Add(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldValue"]));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The current FieldValue is carried over as a string
                                        // unchanged.
                                        sensorProp.FieldValue = Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["SensorConfigArray"][sensorcnt]["SensorProperties"][sensorPropcnt]["FieldValue"]);
                                    }


                                    sconfig.SensorProperties.Add(sensorProp);
                                    sconfig.SensorCommonInfo = sonConfig;
                                }
                                // Unselected sensors are added after their properties, so the
                                // request's SensorConfigArray keeps the order of the current
                                // configuration.
                                setDeviceConfiguration.DeviceConfigInfo.SensorConfigArray.Add(sconfig);
                            }
                        }
                    }
                    // SettingsData must be present; if the key is missing, ToObject is called on
                    // null and throws, and the method returns null through the catch.
                    List<JObject> devpropDataList = SaveDeviceData["SettingsData"].ToObject<List<JObject>>();
                    if (!string.IsNullOrEmpty(CurrentDeviceData["DeviceConfigInfo"].ToString()))
                    {
                        List<SimpleField> devicePropertiesList = JsonConvert.DeserializeObject<List<SimpleField>>(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"]));
                    }

                    // pairedCurrentList records indexes into the current DeviceProperties that
                    // matched an edit, and pairedEditList records indexes into SettingsData that
                    // matched. The second and third passes use these to avoid sending a property
                    // twice.
                    List<int> pairedCurrentList = new List<int>();
                    List<int> pairedEditList = new List<int>();
                    // zonelist holds the ParentIds under which listed FieldIds may be sent in the
                    // final pass. It starts with 101, and every ParentId of a matched edit is
                    // added to it.
                    List<int> zonelist = new List<int> { 101 };
                    if (!string.IsNullOrEmpty(CurrentDeviceData["DeviceConfigInfo"].ToString()))
                    {
                        // The first pass compares every current property with every edit, so its
                        // cost is the product of the two list sizes. Each match emits one
                        // SimpleField that carries the current metadata and the edit's value.
                        for (int arraycnt = 0; arraycnt < CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"].Count(); arraycnt++)
                        {
                            // FieldId and ParentId of a current property go through int.Parse, so
                            // a property lacking either aborts the whole call.
                            int fieldid = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldId"]));
                            // -1 marks an absent RepeatedId on both sides, which lets two
                            // unrepeated entries compare equal.
                            int repeatedId = -1;
                            if (CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["RepeatedId"] != null)
                            {
                                repeatedId = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["RepeatedId"]));
                            }
                            int parentid = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["ParentId"]));
                            for (int arraycnt1 = 0; arraycnt1 < SaveDeviceData["SettingsData"].Count(); arraycnt1++)
                            {
                                // Edits use the lower-case keys fieldId, value and valueArray,
                                // while ParentId, RepeatedId and FieldType keep the same casing as
                                // the current data.
                                int fieldid1 = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["fieldId"]));
                                int parentid1 = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["ParentId"]));
                                int repeatedId1 = -1;
                                if (SaveDeviceData["SettingsData"][arraycnt1]["RepeatedId"] != null)
                                {
                                    repeatedId1 = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["RepeatedId"]));
                                }
                                // A current property and an edit pair up only when FieldId,
                                // ParentId and RepeatedId all agree. A missing RepeatedId reads as
                                // -1 on both sides, so if both lack it they pair on FieldId and
                                // ParentId alone. For example, current {FieldId 10003, ParentId
                                // 101} pairs with an edit of fieldId 10003 under ParentId 101.
                                if (fieldid == fieldid1 && parentid == parentid1 && repeatedId == repeatedId1)
                                {
                                    // Recording the edit's parent here lets the final pass send
                                    // listed FieldIds under that parent even when they have no
                                    // current counterpart.
                                    if (zonelist.IndexOf(parentid1) == -1)
                                        zonelist.Add(parentid1);
                                    // The index lists hold each index once. A current property
                                    // that matches two SettingsData entries is still emitted
                                    // twice, because the Add below runs once per match.
                                    if (pairedEditList.IndexOf(arraycnt1) == -1)
                                        pairedEditList.Add(arraycnt1);
                                    if (pairedCurrentList.IndexOf(arraycnt) == -1)
                                        pairedCurrentList.Add(arraycnt);
                                    SimpleField deviceProp = new SimpleField();
                                    if (Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldType"]) != null)
                                    {
                                        Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldType"]);
                                        // FieldType is taken from the current property rather than
                                        // the edit, and it decides how the edit's value is
                                        // normalised below.
                                        deviceProp.FieldType = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldType"]));
                                    }
                                    if (Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldId"]) != null)
                                    {
                                        deviceProp.FieldId = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldId"]));
                                    }
                                    if (CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["RepeatedId"] != null)
                                    {
                                        // The RepeatedId comes from the edit, which equals the
                                        // current one because the match condition required it.
                                        deviceProp.RepeatedId = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["RepeatedId"]));
                                    }
                                    // The edit's value is used only when the current property has
                                    // a FieldValue key; otherwise FieldValue keeps the SimpleField
                                    // default.
                                    if (CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldValue"] != null)
                                    {
                                        int fieldtype = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldType"]));
                                        // FieldType picks the normalisation. Type 1 rounds through
                                        // double to int: "12.7" gives 12.7, then 13, then "13",
                                        // and Convert.ToInt32 rounds a half to even. Type 2 must
                                        // be a whole number, since Int64.Parse rejects "12.5".
                                        // Type 3 is reformatted, so "1.50" becomes "1.5", using
                                        // the current culture for parsing and printing. Types 4
                                        // and 6 pass through. An empty value becomes "0" for types
                                        // 1, 2, 4 and 6, "0.0" for type 3, and stays empty for
                                        // type 0. Any other type leaves FieldValue unset.
                                        switch (fieldtype)
                                        {

                                            case 0:
                                                deviceProp.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["value"]);
                                                break;
                                            case 1:
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["value"]) != "") { deviceProp.FieldValue = Convert.ToString(Convert.ToInt32(Convert.ToDouble(Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["value"])))); } else { deviceProp.FieldValue = "0"; }
                                                break;
                                            case 2:
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["value"]) != "") { deviceProp.FieldValue = Convert.ToString(Int64.Parse(Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["value"]))); } else { deviceProp.FieldValue = "0"; }
                                                break;
                                            case 3:
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["value"]) != "") { deviceProp.FieldValue = Convert.ToString(Double.Parse(Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["value"]))); } else { deviceProp.FieldValue = "0.0"; }
                                                break;
                                            case 4:
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["value"]) != "") { deviceProp.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["value"]); } else { deviceProp.FieldValue = "0"; }
                                                break;
                                            case 6:
                                                if (Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["value"]) != "") { deviceProp.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["value"]); } else { deviceProp.FieldValue = "0"; }
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    if (CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["ParentId"] != null)
                                    {
                                        deviceProp.ParentId = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["ParentId"]));
                                    }
                                    // When the current property has a FieldValueArray, the array
                                    // is filled from the edit's valueArray. An edit without
                                    // valueArray makes Count throw on null and ends the call in
                                    // the catch.
                                    if (CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldValueArray"] != null)
                                    {
                                        if (SaveDeviceData["SettingsData"][arraycnt1]["valueArray"].Count() != 0)
                                        {
                                            // The valueArray elements are converted to strings and
                                            // appended in order; an empty valueArray leaves
                                            // FieldValueArray as constructed.
                                            int arrcnt = SaveDeviceData["SettingsData"][arraycnt1]["valueArray"].ToObject<List<string>>().Count();
                                            List<string> dostring = SaveDeviceData["SettingsData"][arraycnt1]["valueArray"].ToObject<List<string>>();
                                            for (int arraycnt2 = 0; arraycnt2 < arrcnt; arraycnt2++)
                                            {
                                                deviceProp.FieldValueArray.Add(Convert.ToString(dostring[arraycnt2]));
                                            }
                                        }
                                    }
                                    // Matched properties are added before the carry-over and
                                    // listed-edit passes, so edited values appear first in
                                    // DeviceProperties.
                                    setDeviceConfiguration.DeviceConfigInfo.DeviceProperties.Add(deviceProp);


                                }
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(CurrentDeviceData["DeviceConfigInfo"].ToString()))
                    {
                        // The second pass keeps every current property that matched no edit, which
                        // is what preserves settings the user did not touch.
                        for (int arraycnt = 0; arraycnt < CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"].Count(); arraycnt++)
                        {
                            int fieldid = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldId"]));
                            // This carries over current properties that paired with no edit, so
                            // the other repeats and parents of an edited FieldId stay. 18011 and
                            // 18501–18507 are never carried over; they are sent only when an edit
                            // supplies them in the loop below.
                            if(fieldid != 18501 && fieldid != 18502 && fieldid != 18503  && fieldid != 18504  && fieldid != 18505 && fieldid != 18506 && fieldid != 18507  && fieldid != 18011  &&  pairedCurrentList.IndexOf(arraycnt) < 0) {
                                // The property is copied as it is. FieldType goes through
                                // int.Parse without a presence check here, so an unmatched
                                // property lacking FieldType aborts the call.
                                SimpleField deviceProp = new SimpleField();
                                deviceProp.FieldId = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldId"]));
                                deviceProp.FieldType = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldType"]));
                                if (CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["RepeatedId"] != null)
                                {
                                    deviceProp.RepeatedId = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["RepeatedId"]));
                                }
                                // FieldValue and FieldValueArray are copied only when the current
                                // property has those keys, and the value is sent exactly as the
                                // current data gives it.
                                if (CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldValue"] != null)
                                {
                                    deviceProp.FieldValue = Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldValue"]);
                                }
                                if (CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["ParentId"] != null)
                                {
                                    deviceProp.ParentId = int.Parse(Convert.ToString(CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["ParentId"]));
                                }
                                if (CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldValueArray"] != null)
                                {
                                    int arrcnt = CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldValueArray"].ToObject<List<string>>().Count();
                                    List<string> dostring = CurrentDeviceData["DeviceConfigInfo"]["DeviceProperties"][arraycnt]["FieldValueArray"].ToObject<List<string>>();
                                    for (int arraycnt2 = 0; arraycnt2 < arrcnt; arraycnt2++)
                                    {
                                        deviceProp.FieldValueArray.Add(Convert.ToString(dostring[arraycnt2]));
                                    }
                                }
                                // Unchanged properties follow the edited ones in the request list.
                                setDeviceConfiguration.DeviceConfigInfo.DeviceProperties.Add(deviceProp);
                            }
                        }
                    }

                    List<int> devicePropertyFieldIdExceptZone = new List<int>();
                    // The third pass adds edits for FieldIds in DevicePropertyFieldId that did not
                    // match in the first pass, using only the edit's own keys.
                    for (int arraycnt1 = 0; arraycnt1 < SaveDeviceData["SettingsData"].Count(); arraycnt1++)
                    {
                        int fieldid1 = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["fieldId"]));
                        // Unlike the first pass, a missing ParentId converts to 0 instead of
                        // throwing, so such an edit is sent only if parent 0 was added to zonelist
                        // by a match.
                        int parentid1 = Convert.ToInt32(SaveDeviceData["SettingsData"][arraycnt1]["ParentId"]);
                        // Edits whose FieldId is in DevicePropertyFieldId are sent straight from
                        // SettingsData, with no paired current property needed, as long as their
                        // ParentId is 101 or a parent that paired above. For example, fieldId
                        // 18502 under ParentId 101 is always sent; under ParentId 205 it is sent
                        // only if some edit under 205 paired with a current property. Edits that
                        // already paired above are not sent again.
                        if (DevicePropertyFieldId.IndexOf(fieldid1) > -1 && zonelist.IndexOf(parentid1) > -1 && pairedEditList.IndexOf(arraycnt1) < 0)
                        {
                            SimpleField deviceProp = new SimpleField();
                            deviceProp.FieldId = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["fieldId"]));
                            // FieldType and RepeatedId are optional here and are copied only when
                            // the edit supplies them.
                            if (SaveDeviceData["SettingsData"][arraycnt1]["FieldType"] != null)
                            {
                                deviceProp.FieldType = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["FieldType"]));
                            }
                            if (SaveDeviceData["SettingsData"][arraycnt1]["RepeatedId"] != null)
                            {
                                deviceProp.RepeatedId = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["RepeatedId"]));
                            }
                            // The value is sent as the raw string from the edit; the FieldType
                            // normalisation of the first pass is not applied in this pass.
                            if (SaveDeviceData["SettingsData"][arraycnt1]["value"] != null)
                            {
                                deviceProp.FieldValue = Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["value"]);
                            }
                            if (SaveDeviceData["SettingsData"][arraycnt1]["ParentId"] != null)
                            {
                                deviceProp.ParentId = int.Parse(Convert.ToString(SaveDeviceData["SettingsData"][arraycnt1]["ParentId"]));
                            }
                            // valueArray is copied element by element only when present, so an
                            // edit without it sends the FieldValueArray as constructed.
                            if (SaveDeviceData["SettingsData"][arraycnt1]["valueArray"] != null)
                            {
                                int arrcnt = SaveDeviceData["SettingsData"][arraycnt1]["valueArray"].ToObject<List<string>>().Count();
                                List<string> dostring = SaveDeviceData["SettingsData"][arraycnt1]["valueArray"].ToObject<List<string>>();
                                for (int arraycnt2 = 0; arraycnt2 < arrcnt; arraycnt2++)
                                {
                                    deviceProp.FieldValueArray.Add(Convert.ToString(dostring[arraycnt2]));
                                }
                            }
                            // These properties go at the end of DeviceProperties, after the
                            // matched and carried-over ones.
                            setDeviceConfiguration.DeviceConfigInfo.DeviceProperties.Add(deviceProp);
                        }
                    }

                    // ProductName was set by GeCurrentDeviceInfo from the current data, and the
                    // check ignores case, so "MicroDock" and "MICRODOCK ..." both take this
                    // branch.
                    if (setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.ProductName.ToLower().Contains("microdock"))
                    {
                        // check for modules and add it for paring and removing modules
                        setDeviceConfiguration.ProductName = "MicroDock";
                        // A MicroDock request carries a DockStationConfigInfo section, and the
                        // device category is forced to 1 whatever value was read from the current
                        // data.
                        setDeviceConfiguration.DockStationConfigInfo = new DockStationConfigInfo();
                        setDeviceConfiguration.DockStationConfigInfo.DeviceCommonInfo = new DeviceCommonInfo();
                        setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.DeviceCategory = 1;
                        // Modules are read only when SaveDeviceData has a non-empty modules token;
                        // otherwise the dock-station section is sent with its constructed module
                        // list.
                        if (SaveDeviceData["modules"] != null && !string.IsNullOrEmpty(SaveDeviceData["modules"].ToString()))
                        {
                            foreach (JToken module in SaveDeviceData["modules"])
                            {
                                DockModules moduleinfo = new DockModules();
                                // Each module is read by position, not by key: its first
                                // property's value becomes Module and its second property's value
                                // becomes ProductName. For example, a module object whose first
                                // value is 3 yields Module 3. An object with fewer than two
                                // properties fails here.
                                JProperty module2 = module.First.Value<JProperty>();

                                JProperty module3 = (module.First.Next).Value<JProperty>();

                                moduleinfo.Module = Convert.ToInt32(module2.Value);
                                moduleinfo.ProductName = Convert.ToString(module3.Value);

                                setDeviceConfiguration.DockStationConfigInfo.Modules.Add(moduleinfo);
                            }

                            // The built module list is kept in the ASP.NET session under
                            // "modules", so this path needs a current HTTP request context.
                            HttpContext.Current.Session["modules"] = setDeviceConfiguration.DockStationConfigInfo.Modules;
                        }
                        // Assign Common Info
                        setDeviceConfiguration.DockStationConfigInfo.DeviceCommonInfo = new DeviceCommonInfo();
                        // The dock station now refers to the same DeviceCommonInfo object as the
                        // device section, so both carry DeviceCategory 1 and the same identity
                        // fields.
                        setDeviceConfiguration.DockStationConfigInfo.DeviceCommonInfo = setDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo;
                    }
                    // The assembled request goes through ApiPost.SendMessage, which returns a
                    // typed SetDeviceConfigurationResponse; the second argument is passed as null.
                    var setconfigresponse = ApiPost.SendMessage<SetDeviceConfiguration, SetDeviceConfigurationResponse>(setDeviceConfiguration, null);
                    if (setconfigresponse != null)
                    {
                        // The typed response is serialized and parsed again to give callers a
                        // JObject with the response's own property names.
                        return JObject.Parse(JsonConvert.SerializeObject(setconfigresponse));
                    }
                    // A null response from SendMessage is passed on as null, the same result as a
                    // failure.
                    return null;
                }

            }
            catch (Exception ex)
            {
                // The exception and its message are written through the application logger at
                // error level, and execution falls through to the null return.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR_INT, ex, 0, "", "SetDeviceConfiguration", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\SetControllerCradleConfigurationApi.cs", 437, "GetDeviceConfiguration Exception: " + ex.Message, "", Array.Empty<object>());
            }
            // Reached only after an exception; the successful paths return inside the try.
            return null;
        }

        /// <summary>
        /// Chooses which section of the current data describes the device and copies its six
        /// identity fields into the request's DeviceCommonInfo. The
        /// CurrentDeviceData["DeviceConfigInfo"] key must exist, because reading .Type on a missing
        /// key throws. The chosen token must contain DeviceCommonInfo. Missing numeric fields
        /// convert to 0 and missing strings to an empty string.
        /// </summary>
        private static JToken GeCurrentDeviceInfo(JObject CurrentDeviceData, SetDeviceConfiguration SetDeviceConfiguration)
        {
            // Only an explicit JSON null in DeviceConfigInfo switches to DockStationConfigInfo; an
            // empty object or other value keeps DeviceConfigInfo.
            JToken DeviceInfo = CurrentDeviceData["DeviceConfigInfo"].Type == JTokenType.Null ? CurrentDeviceData["DockStationConfigInfo"] : CurrentDeviceData["DeviceConfigInfo"];
            SetDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.ProductId = Convert.ToInt64(DeviceInfo["DeviceCommonInfo"]["ProductId"]);
            SetDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.ProductName = Convert.ToString(DeviceInfo["DeviceCommonInfo"]["ProductName"]);
            SetDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.ProductType = Convert.ToInt32(DeviceInfo["DeviceCommonInfo"]["ProductType"]);
            SetDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.SerialNumber = Convert.ToString(DeviceInfo["DeviceCommonInfo"]["SerialNumber"]);
            SetDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.ModelName = Convert.ToString(DeviceInfo["DeviceCommonInfo"]["ModelName"]);
            // For MicroDock products the caller later overwrites this category with 1.
            SetDeviceConfiguration.DeviceConfigInfo.DeviceCommonInfo.DeviceCategory = Convert.ToInt32(DeviceInfo["DeviceCommonInfo"]["DeviceCategory"]);
            return DeviceInfo;
        }
    }
}
