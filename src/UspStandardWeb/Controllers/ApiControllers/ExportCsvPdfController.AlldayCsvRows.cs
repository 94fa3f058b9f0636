/*
 * Fills a GemBox worksheet with a report for a list of sessions: a session summary, calibration
 * details, sensor details, device information and then the logged data points, stacked top to
 * bottom in that order. One row offset, s, runs through all five sections. Each section writes
 * relative to s and then moves it past its own height plus a gap, so the sections must run in this
 * order. Session data comes from InfoJson and log rows come from AllLogCsvJson, matched by index.
 * The device section also records the product and model names that later decide how the sensor log
 * columns are laid out.
 */
using GemBox.Spreadsheet;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Web.Http;
using System.Web.Mvc;
using UspStandardWeb.BusinessLayers.Utility;
using UspStandardWeb.USPConstants;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public partial class ExportCsvPdfController : Controller
    {
        /// <summary>
        /// Writes into ws starting at row offset s and always returns null, so the result is the
        /// worksheet's changed cells. ws is reassigned locally by the BW log helper call, which
        /// does not change the caller's reference. BwProductType is compared with each device's
        /// ProductType to decide whether the language and remaining-time columns appear.
        /// </summary>
        public string createcsvfile(JArray InfoJson, JArray AllLogCsvJson, ExcelWorksheet ws, int s, int BwProductType)
        {
            string vDeviceType = string.Empty;
            string vModelName = string.Empty;
            // Section one writes one row per session at s+i+3, with its title at s+2; with s=0 and
            // three sessions, the title is on row 2 and the sessions are on rows 3, 4 and 5.
            for (int i = 0; i < InfoJson.Count; i++)
            {
                string strAssignedTo = "";
                // AssignedTo is turned back into JSON text and parsed again only to get its count;
                // if the key is absent, Convert.ToString gives an empty string and JArray.Parse
                // throws.
                JArray jObj1 = JArray.Parse(Convert.ToString(InfoJson[i]["SessionInformation"]["AssignedTo"]));
                string strModelName = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["DeviceCommonInfo"]["ModelName"]);
                for (int j = 0; j < jObj1.Count; j++)
                {
                    string strUserName = Convert.ToString(InfoJson[i]["SessionInformation"]["AssignedTo"][j]["User"]["FirstName"] + " " + InfoJson[i]["SessionInformation"]["AssignedTo"][j]["User"]["LastName"]);
                    // Names are joined with ", " in array order, so two users give "First Last,
                    // First Last"; with no users the cell is left empty.
                    strAssignedTo = (j == 0) ? strUserName : strAssignedTo + ", " + strUserName;
                }

                string sessionid = Convert.ToString(InfoJson[i]["SessionIndex"]);

                // The title cell is the same for every session, so rewriting it on each pass still
                // leaves a single title.
                ws.Cells[s + 2, 0].Value = LanguageHelper.GetValue("SESSION SUMMARY");

                ws.Cells[s + i + 3, 0].Value = ("Session " + sessionid);
                ws.Cells[s + i + 3, 1].Value = LanguageHelper.GetValue("ASSIGNED TO");
                ws.Cells[s + i + 3, 2].Value = strAssignedTo;

                ws.Cells[s + i + 3, 3].Value = LanguageHelper.GetValue("START TIME");
                ws.Cells[s + i + 3, 4].Value = Convert.ToString(InfoJson[i]["_start"]);

                ws.Cells[s + i + 3, 5].Value = LanguageHelper.GetValue("DURATION");
                ws.Cells[s + i + 3, 6].Value = Convert.ToString(InfoJson[i]["SessionInformation"]["Duration"]);

                ws.Cells[s + i + 3, 7].Value = LanguageHelper.GetValue("RECORDS");
                ws.Cells[s + i + 3, 8].Value = Convert.ToString(InfoJson[i]["SessionInformation"]["Records"]);

                ws.Cells[s + i + 3, 9].Value = LanguageHelper.GetValue("INTERVAL");

                // The model name, with spaces removed, is compared with entry 3 of bwDeviceType; a
                // match shows the NA label instead of an interval.
                if (strModelName.Replace(" ", string.Empty) == USPConstants.USPConstants.bwDeviceType[3])
                {
                    ws.Cells[s + i + 3, 10].Value = LanguageHelper.GetValue("NA");
                }
                else
                {
                    string intervaldata = Convert.ToString(InfoJson[i]["SessionInformation"]["Interval"]);
                    // Only the exact text "-99" is mapped, and it becomes a fixed "N/A" rather
                    // than a GetValue lookup; empty or whitespace intervals are written as they
                    // are.
                    if (!string.IsNullOrWhiteSpace(intervaldata))
                    {
                        if (intervaldata.Equals("-99"))
                        {
                            intervaldata = "N/A";
                        }
                    }
                    ws.Cells[s + i + 3, 10].Value = intervaldata;

                }

                ws.Cells[s + i + 3, 11].Value = LanguageHelper.GetValue("END TIME");

                ws.Cells[s + i + 3, 12].Value = Convert.ToString(InfoJson[i]["_end"]);

                ws.Cells[s + i + 3, 13].Value = LanguageHelper.GetValue("SITE ID");
                ws.Cells[s + i + 3, 14].Value = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SiteID"]);

                ws.Cells[s + i + 3, 15].Value = LanguageHelper.GetValue("USER ID");
                ws.Cells[s + i + 3, 16].Value = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["UserID"]);
            }
            // Moves s past the title and session rows: with s=0 and three sessions, s becomes 6,
            // so the next title lands on row 8 and rows 6 and 7 stay blank.
            s = s + InfoJson.Count + 3;

            // Calibration details get one block per session: a title and session label on row s+2,
            // then one row per sensor from s+3.
            for (int i = 0; i < InfoJson.Count; i++)
            {
                // The same parse-to-count step as AssignedTo; a missing SensorInformation key
                // makes JArray.Parse throw.
                JArray jObjSensorInformation = JArray.Parse(Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"]));
                string sessionid = Convert.ToString(InfoJson[i]["SessionIndex"]);
                ws.Cells[s + 2, 0].Value = LanguageHelper.GetValue("CALIBRATION DETAILS");
                ws.Cells[s + 2, 2].Value = ("Session " + sessionid);
                for (int j = 0; j < jObjSensorInformation.Count; j++)
                {
                    string strSensorName = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["SensorCommonInfo"]["SensorName"]);

                    ws.Cells[s + 3 + j, 0].Value = strSensorName;
                    ws.Cells[s + 3 + j, 1].Value = LanguageHelper.GetValue("LAST CALIBRATED DATE");
                    ws.Cells[s + 3 + j, 2].Value = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["CalibrationInformation"]["_LastCalibrationDate"]);
                    ws.Cells[s + 3 + j, 3].Value = LanguageHelper.GetValue("MEASUREMENT GAS");
                    ws.Cells[s + 3 + j, 4].Value = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["CalibrationInformation"]["MeasurementGas"]);
                    ws.Cells[s + 3 + j, 5].Value = LanguageHelper.GetValue("CORRECTION FACTOR");
                    ws.Cells[s + 3 + j, 6].Value = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["CalibrationInformation"]["CorrectionFactor"]);

                    // Both span values default to the NA label and are replaced only by a set
                    // point whose id is exactly "Span" or "Span High"; a later match overwrites an
                    // earlier one.
                    JArray jObjSetPointSub = JArray.Parse(Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["CalibrationInformation"]["SensorSetPoint"]));
                    string tmpSpan = LanguageHelper.GetValue("NA");
                    string tmpSpanHigh = LanguageHelper.GetValue("NA");

                    for (int k = 0; k < jObjSetPointSub.Count; k++)
                    {
                        string tmpstrsetpointid = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["CalibrationInformation"]["SensorSetPoint"][k]["SetPointId"]);
                        if (tmpstrsetpointid == "Span")
                        {
                            tmpSpan = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["CalibrationInformation"]["SensorSetPoint"][k]["SetPointValue"]);
                        }
                        if (tmpstrsetpointid == "Span High")
                        {
                            tmpSpanHigh = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["CalibrationInformation"]["SensorSetPoint"][k]["SetPointValue"]);
                        }
                        // These four cells are written inside the set point loop, so a sensor with
                        // no set points leaves columns 7 to 10 empty; with set points, the last
                        // pass holds the final values.
                        ws.Cells[s + 3 + j, 7].Value = LanguageHelper.GetValue("SPAN POINT1");
                        ws.Cells[s + 3 + j, 8].Value = tmpSpan;
                        ws.Cells[s + 3 + j, 9].Value = LanguageHelper.GetValue("SPAN POINT2");
                        ws.Cells[s + 3 + j, 10].Value = tmpSpanHigh;
                    }
                }
                // Advances by sensor count plus 2: at s=6 with two sensors, the block uses rows 8
                // to 10, s becomes 10 and the next session's title falls on row 12, leaving row 11
                // blank.
                s = s + jObjSensorInformation.Count + 2;
            }
            // Adds two more rows of gap before the sensor details begin at s+2.
            s = s + 2;

            // Sensor details reuse the calibration layout: one block per session, one row per
            // sensor, and the same advance of s per session.
            for (int i = 0; i < InfoJson.Count; i++)
            {
                JArray jObjSensorInformation = JArray.Parse(Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"]));
                string sessionid = Convert.ToString(InfoJson[i]["SessionIndex"]);
                ws.Cells[s + 2, 0].Value = LanguageHelper.GetValue("SENSOR DETAILS");
                ws.Cells[s + 2, 2].Value = LanguageHelper.GetValue("Session") + " " + sessionid;
                for (int j = 0; j < jObjSensorInformation.Count; j++)
                {

                    string strsensorname = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["SensorCommonInfo"]["SensorName"]);
                    JArray jObjSetPointSub = JArray.Parse(Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["CalibrationInformation"]["SensorSetPoint"]));
                    ws.Cells[s + 3 + j, 0].Value = LanguageHelper.GetValue("SENSOR NAME");
                    ws.Cells[s + 3 + j, 1].Value = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["SensorCommonInfo"]["SensorName"]);

                    ws.Cells[s + 3 + j, 2].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                    ws.Cells[s + 3 + j, 3].Value = LanguageHelper.GetValue("NA");
                    string sensorSerialNumber = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["SensorCommonInfo"]["SerialNumber"]);
                    // The serial number replaces the NA placeholder only when it is non-empty and
                    // not the text "undefined".
                    if (sensorSerialNumber != "" && sensorSerialNumber != null && sensorSerialNumber != "undefined")
                    {
                        ws.Cells[s + 3 + j, 3].Value = sensorSerialNumber;
                    }
                    ws.Cells[s + 3 + j, 4].Value = LanguageHelper.GetValue("UNIT NAME");
                    ws.Cells[s + 3 + j, 5].Value = LanguageHelper.GetValue(Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["SensorCommonInfo"]["UnitName"]));
                    // kk counts the pairs already written, so each set point takes two columns,
                    // its id at 6+2k and its value at 7+2k; the third set point (k=2, kk=2) goes
                    // to columns 10 and 11.
                    int kk = 0;
                    for (int k = 0; k < jObjSetPointSub.Count; k++)
                    {
                        string tmpstrsetpointid = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["CalibrationInformation"]["SensorSetPoint"][k]["SetPointId"]);
                        string tmpstrsetpointval = Convert.ToString(InfoJson[i]["SessionInformation"]["DeviceInformation"]["SensorInformation"][j]["CalibrationInformation"]["SensorSetPoint"][k]["SetPointValue"]);
                        // A set point value of "-99" is shown as "N/A".
                        tmpstrsetpointval = (tmpstrsetpointval == "-99") ? "N/A" : tmpstrsetpointval;
                        ws.Cells[s + 3 + j, 6 + k + kk].Value = tmpstrsetpointid;
                        ws.Cells[s + 3 + j, 7 + k + kk].Value = tmpstrsetpointval;
                        kk = kk + 1;
                    }
                }
                s = s + jObjSensorInformation.Count + 2;
            }
            s = s + 2;

            // Device information puts one row per session at s+i+3 under a title on s+2, like the
            // summary section.
            for (int i = 0; i < InfoJson.Count; i++)
            {
                JToken deviceInfo = InfoJson[i]["SessionInformation"]["DeviceInformation"];
                string strdevicename = Convert.ToString(deviceInfo["DeviceCommonInfo"]["ProductName"]);
                // vDeviceType and vModelName are overwritten on every pass, so after the loop they
                // hold the last session's names, and the log section applies those to every
                // session.
                vDeviceType = strdevicename;
                string strmodelnumber = Convert.ToString(deviceInfo["DeviceCommonInfo"]["ModelName"]);
                vModelName = strmodelnumber;
                string strSerialNumber = Convert.ToString(deviceInfo["DeviceCommonInfo"]["SerialNumber"]);
                // Firmware counts as present only when the token exists and its text is non-empty;
                // otherwise the version cell is written as an empty string.
                bool IsFirmwareVersion = (deviceInfo["DeviceCommonInfo"]["FirmwareVersion"] != null && !string.IsNullOrEmpty(Convert.ToString(deviceInfo["DeviceCommonInfo"]["FirmwareVersion"])));
                string strFirmwareVersion1 = IsFirmwareVersion ? Convert.ToString(deviceInfo["DeviceCommonInfo"]["FirmwareVersion"]["Major"]) : string.Empty;
                string strFirmwareVersion2 = IsFirmwareVersion ? Convert.ToString(deviceInfo["DeviceCommonInfo"]["FirmwareVersion"]["Minor"]) : string.Empty;
                string strFirmwareVersion3 = IsFirmwareVersion ? Convert.ToString(deviceInfo["DeviceCommonInfo"]["FirmwareVersion"]["Revision"]) : string.Empty;

                string strFirmwareVersion = IsFirmwareVersion ? Convert.ToString(deviceInfo["DeviceCommonInfo"]["FirmwareVersion"]["FormattedVersion"]) : string.Empty;

                string strModeState = Convert.ToString(deviceInfo["RunningMode"]);

                short intProductType = Convert.ToInt16(deviceInfo["DeviceCommonInfo"]["ProductType"]);
                string strDiagMode = Convert.ToString(deviceInfo["DiagnosticMode"]);
                // DiagnosticMode text "true" or "false", in any letter case, becomes the Yes or No
                // lookup; any other value is kept, and either way the result goes through GetValue
                // again when written.
                if (strDiagMode.ToLower() == ("false"))
                {
                    strDiagMode = LanguageHelper.GetValue("No");
                }
                else if (strDiagMode.ToLower() == ("true"))
                {
                    strDiagMode = LanguageHelper.GetValue("Yes");
                }
                string strDataLogMode = Convert.ToString(deviceInfo["DatalogMode"]);
                string strStopReason = Convert.ToString(deviceInfo["StopReason"]);
                string strLanguage = Convert.ToString(deviceInfo["Language"]);
                string strRemainingLiftTime = Convert.ToString(deviceInfo["RemainingLifeTime"]);
                string strRemainingHibernateTime = Convert.ToString(deviceInfo["RemainingHibernateTime"]);
                string strSessionIndex = Convert.ToString(InfoJson[i]["SessionIndex"]);
                ws.Cells[s + 2, 0].Value = LanguageHelper.GetValue("DEVICE INFORMATION");
                ws.Cells[s + i + 3, 0].Value = LanguageHelper.GetValue("Session") + " " + strSessionIndex;
                ws.Cells[s + i + 3, 1].Value = LanguageHelper.GetValue("DEVICE");
                ws.Cells[s + i + 3, 2].Value = LanguageHelper.GetValue(strdevicename);

                ws.Cells[s + i + 3, 3].Value = LanguageHelper.GetValue("MODEL NUMBER");
                ws.Cells[s + i + 3, 4].Value = LanguageHelper.GetValue(strmodelnumber);

                ws.Cells[s + i + 3, 5].Value = LanguageHelper.GetValue("FIRMWARE VERSION");
                ws.Cells[s + i + 3, 6].Value = strFirmwareVersion;

                ws.Cells[s + i + 3, 7].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                ws.Cells[s + i + 3, 8].Value = strSerialNumber;

                ws.Cells[s + i + 3, 9].Value = LanguageHelper.GetValue("RUNNING MODE");
                ws.Cells[s + i + 3, 10].Value = strModeState;

                ws.Cells[s + i + 3, 11].Value = LanguageHelper.GetValue("DIAGNOSTIC MODE");
                ws.Cells[s + i + 3, 13].Value = LanguageHelper.GetValue(strDiagMode);

                ws.Cells[s + i + 3, 14].Value = LanguageHelper.GetValue("DATALOG MODE");
                ws.Cells[s + i + 3, 15].Value = LanguageHelper.GetValue(strDataLogMode);

                ws.Cells[s + i + 3, 16].Value = LanguageHelper.GetValue("STOP REASON");
                ws.Cells[s + i + 3, 17].Value = LanguageHelper.GetValue(strStopReason);

                // Language is written only when the device's ProductType equals BwProductType, and
                // the two remaining-time columns only when, in addition, the product name is
                // exactly "BW Clip".
                if (intProductType == BwProductType)
                {
                    ws.Cells[s + i + 3, 18].Value = LanguageHelper.GetValue("LANGUAGE");
                    ws.Cells[s + i + 3, 19].Value = LanguageHelper.GetValue(strLanguage);
                    if (strdevicename.Equals("BW Clip"))
                    {
                        ws.Cells[s + i + 3, 20].Value = LanguageHelper.GetValue("REMAINING LIFE TIME");
                        ws.Cells[s + i + 3, 21].Value = strRemainingLiftTime;

                        ws.Cells[s + i + 3, 22].Value = LanguageHelper.GetValue("REMAINING HIBERNATE TIME");
                        ws.Cells[s + i + 3, 23].Value = strRemainingHibernateTime;
                    }
                }

            }
            // Skips past the device rows plus two blank rows; the first log block then starts
            // directly at row s rather than s+2.
            s = s + InfoJson.Count + 5;

            // Each log block has its title and session label on row s; after s += 1, a header row
            // sits at s and one data row per log entry follows from s+1. The session label is read
            // from InfoJson at the same index, so InfoJson needs at least as many entries as
            // AllLogCsvJson.
            for (int i = 0; i < AllLogCsvJson.Count; i++)
            {
                ws.Cells[s, 0].Value = LanguageHelper.GetValue("LOG INFORMATION");
                string strsessionid = Convert.ToString(InfoJson[i]["SessionIndex"]);
                ws.Cells[s, 1].Value = LanguageHelper.GetValue("Session") + " " + strsessionid;
                s = s + 1;

                JArray dataobj = new JArray();
                // Convert.ChangeType only succeeds when data already holds a JArray; the header
                // cells in row s below are rewritten with the same text for each entry.
                JArray jObjSensorInformation = (JArray)Convert.ChangeType(AllLogCsvJson[i]["data"], typeof(JArray));

                for (int j = 0; j < jObjSensorInformation.Count; j++)
                {
                    ws.Cells[s, 0].Value = LanguageHelper.GetValue("TIMESTAMP");
                    ws.Cells[s + j + 1, 0].Value = Convert.ToString(AllLogCsvJson[i]["data"][j]["DateTime"]);

                    string lati = Convert.ToString(AllLogCsvJson[i]["data"][j]["Latitude"]);
                    string longi = Convert.ToString(AllLogCsvJson[i]["data"][j]["Longitude"]);

                    string logstatus = "";
                    logstatus = Convert.ToString(AllLogCsvJson[i]["data"][j]["AlarmStatus"]);

                    // Latitude and longitude that are both exactly "0" count as no position and
                    // show the NA label; either value can also be "undefined" on its own.
                    if (lati == "0" && longi == "0")
                    {
                        longi = LanguageHelper.GetValue("NA");
                        lati = LanguageHelper.GetValue("NA");
                    }
                    if (lati == "undefined")
                    {
                        lati = LanguageHelper.GetValue("NA");
                    }
                    if (longi == "undefined")
                    {
                        longi = LanguageHelper.GetValue("NA");
                    }
                    ws.Cells[s, 1].Value = LanguageHelper.GetValue("UNIT STATUS");
                    ws.Cells[s + j + 1, 1].Value = LanguageHelper.GetValue(logstatus);

                    ws.Cells[s, 2].Value = LanguageHelper.GetValue("LATITUDE");
                    ws.Cells[s + j + 1, 2].Value = lati;

                    ws.Cells[s, 4].Value = LanguageHelper.GetValue("LONGITUDE");
                    ws.Cells[s + j + 1, 4].Value = longi;

                    string strgpssatellitecount = Convert.ToString(AllLogCsvJson[i]["data"][j]["GpsSateliteCount"]);
                    // An empty, "0" or "undefined" satellite count shows the NA label.
                    if (strgpssatellitecount == "" || strgpssatellitecount == "0" || strgpssatellitecount == "undefined")
                    {
                        strgpssatellitecount = LanguageHelper.GetValue("NA");
                    }
                    ws.Cells[s, 6].Value = LanguageHelper.GetValue("SATELLITE COUNT");
                    ws.Cells[s + j + 1, 6].Value = strgpssatellitecount;

                    JArray jObjSensorSummary = new JArray();
                    jObjSensorSummary = JArray.Parse(Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"]));
                    // Sensor columns start at column 8; ikk holds the columns that earlier sensors
                    // took beyond one each, so sensor k starts at 8+k+ikk.
                    int Index = 8;
                    int ikk = 0;
                    // If either name from the device section is blank, no sensor columns are
                    // written for any entry, only the timestamp, status, position and satellite
                    // cells.
                    if (!string.IsNullOrWhiteSpace(vDeviceType) && !string.IsNullOrWhiteSpace(vModelName))
                    {
                        // A product name containing "bw" in any letter case, or a model that
                        // IsBWDeviceType accepts, hands the sensor columns to
                        // WriteBWAllSessionSensorDataLogPoints with the current session, entry,
                        // row offset and start column.
                        if (vDeviceType.ToLower().Contains("bw") || IsBWDeviceType(vModelName))
                        {
                            ws = WriteBWAllSessionSensorDataLogPoints(AllLogCsvJson, jObjSensorSummary, ws, i, j, s, Index, vModelName);
                        }
                        else
                        {
                            for (int k = 0; k < jObjSensorSummary.Count; k++)
                            {
                                string sensorname = Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"][k]["SensorCommonInfo"]["SensorName"]);
                                string sensornamewithunit = Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"][k]["SensorCommonInfo"]["SensorName"]) + "  " + Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"][k]["SensorCommonInfo"]["UnitName"]);
                                string strreading = Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"][k]["gridReading"]);

                                string strIavg = Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"][k]["AverageReading"]);
                                string strImax = Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"][k]["MaximumReading"]);
                                string strrealreading = Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"][k]["RealTimeReading"]);
                                string strImin = Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"][k]["MinimumReading"]);
                                string strTWAreading = CheckAlarmreading(Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"][k]["TWAReading"]));
                                string strSTELreading = CheckAlarmreading(Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"][k]["STELReading"]));
                                string strdose = Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"][k]["DoseReading"]);
                                string strSensorAlarmStatus = Convert.ToString(AllLogCsvJson[i]["data"][j]["SensorSummary"][k]["AlarmStatus"]);


                                // Every sensor first gets Avg, Max, Real and Min at start+0 to
                                // start+3; each header is the sensor name, two spaces, the unit, "
                                // - " and the label.
                                ws.Cells[s, Index + k + ikk].Value = (sensornamewithunit + " - " + LanguageHelper.GetValue("Avg"));
                                ws.Cells[s + j + 1, Index + k + ikk].Value = strIavg;

                                ws.Cells[s, Index + k +1 + ikk].Value = (sensornamewithunit + " - " + LanguageHelper.GetValue("Max"));
                                ws.Cells[s + j + 1, Index + k +1 + ikk].Value = strImax;

                                ws.Cells[s, Index + k + 2 + ikk].Value = (sensornamewithunit + " - " + LanguageHelper.GetValue("Real"));
                                // A real-time reading of "-99" leaves the cell empty.
                                ws.Cells[s + j + 1, Index + k + 2 + ikk].Value = (strrealreading == "-99") ? "" : strrealreading;

                                ws.Cells[s, Index + k + 3 + ikk].Value = (sensornamewithunit + " - " + LanguageHelper.GetValue("Min"));
                                ws.Cells[s + j + 1, Index + k + 3 + ikk].Value = strImin;

                                // Branches on the trimmed lower-case sensor name; sensors outside
                                // the listed five add TWA, STEL and Status at start+4 to start+6
                                // and grow ikk by 7, so a first such sensor uses columns 8 to 14
                                // and the next starts at 8+1+7=16, leaving column 15 empty.
                                if (!((sensorname.Trim().ToLower().Equals("gamma")) || (sensorname.Trim().ToLower().Equals("voc")) || (sensorname.Trim().ToLower().Equals("lel")) || (sensorname.Trim().ToLower().Equals("oxy")) || (sensorname.Trim().ToLower().Equals("o2"))))
                                {
                                    ws.Cells[s, Index + k + 4 + ikk].Value = (sensornamewithunit + " - " + LanguageHelper.GetValue("TWA"));
                                    ws.Cells[s + j + 1, Index + k + 4 + ikk].Value = strTWAreading;

                                    ws.Cells[s, Index + k + 5 + ikk].Value = (sensornamewithunit + " - " + LanguageHelper.GetValue("STEL"));
                                    ws.Cells[s + j + 1, Index + k + 5 + ikk].Value = strSTELreading;

                                    ws.Cells[s, Index + k + 6 + ikk].Value = (sensornamewithunit + " - " + LanguageHelper.GetValue("Status"));
                                    ws.Cells[s + j + 1, Index + k + 6 + ikk].Value = LanguageHelper.GetValue(strSensorAlarmStatus);
                                    ikk = ikk + 7;
                                }
                                else if (sensorname.Trim().ToLower().Equals("lel") || sensorname.Trim().ToLower().Equals("oxy") || sensorname.Trim().ToLower().Equals("o2"))
                                {
                                    ws.Cells[s, Index + k + 4 + ikk].Value = (sensornamewithunit + " - " + LanguageHelper.GetValue("Status"));
                                    ws.Cells[s + j + 1, Index + k + 4 + ikk].Value = LanguageHelper.GetValue(strSensorAlarmStatus);
                                    ikk = ikk + 5;
                                }
                                else if (!sensorname.Trim().ToLower().Equals("gamma"))
                                {
                                    ikk = ikk + 8;
                                }

                                // Gamma passes through all three branches above unchanged and gets
                                // DOSE and Status at start+4 and start+5; ikk grows by 6, so after
                                // a first gamma sensor in columns 8 to 13 the next starts at 15.
                                if (sensorname.Trim().ToLower().Equals("gamma"))
                                {
                                    ws.Cells[s, Index + k + 4 + ikk].Value = (sensornamewithunit + " - " + LanguageHelper.GetValue("DOSE"));
                                    ws.Cells[s + j + 1, Index + k + 4 + ikk].Value = strdose;
                                    ws.Cells[s, Index + k + 5 + ikk].Value = (sensornamewithunit + " - " + LanguageHelper.GetValue("Status"));
                                    ws.Cells[s + j + 1, Index + k + 5 + ikk].Value = LanguageHelper.GetValue(strSensorAlarmStatus);
                                    ikk = ikk + 6;
                                }
                            }

                        }
                    }
                }


                // Moves s past the header, the data rows and one blank row: with three entries,
                // the data fills s+1 to s+3, s+4 stays blank and the next title lands on s+5.
                s = s + jObjSensorInformation.Count + 2;
            }
            // The report exists only in ws; no text is returned.
            return null;
        }

    }
}
