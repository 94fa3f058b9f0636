/*
 * Serves AJAX posts that pass a four-part request check and then return bump-calibration data from
 * session or store history filter choices in session. It also turns device log JSON into
 * spreadsheet cells. Both actions compare the form token with the session ID, look up a guid that
 * session stores under itself, require an AJAX request, and match the X-Csrf-Token header to a
 * session value. The two worksheet writers map the model name through GetCommonModelType to
 * per-gas column offsets. They then write a header row and one value row per log entry into the
 * worksheet they are given, and return it.
 */
using com.honeywell.usp.common.applicationlogger;
using GemBox.Spreadsheet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NReco.PdfGenerator;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Xml.Linq;

using UspStandardWeb.BusinessLayers;
using UspStandardWeb.BusinessLayers.Utility;
using UspStandardWeb.Models;
using Microsoft.AspNet.SignalR;
namespace UspStandardWeb.Controllers.ApiControllers
{
    public partial class ExportCsvPdfController : Controller
    {

        /// <summary>
        /// Returns the JSON held in Session["BumpCalInfo"] with ErrorCode 0 added when all four
        /// request checks pass, otherwise null. Unlike SetHistoryFilterJson it neither removes nor
        /// reissues the guid, so the same guid keeps passing the check on later calls.
        /// </summary>
        [System.Web.Mvc.HttpPost]
        public JObject BumpCalCerificateDataJson(string data)
        {
            // The "token" value is converted to text and parsed again, so it may arrive as nested
            // JSON text or as an object; missing "Token" or "guid" properties read as "".
            JObject tokenValue = JObject.Parse(Convert.ToString(JObject.Parse(data)["token"]));
            string tokenForm = Convert.ToString(tokenValue["Token"]);
            string GuidForm = Convert.ToString(tokenValue["guid"]);
            // The guid doubles as a session key whose value is the guid itself (see
            // SetHistoryFilterJson), so only a guid issued by the server and not yet removed
            // compares equal below; an unknown guid gives null.
            string GuidFormSession = (string)Session[GuidForm];
            string tokenHeader = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
            string tokenSession = Convert.ToString(Session["SessionHeaderAjax"]);
            string tokenSessionCook = System.Web.HttpContext.Current.Session.SessionID;
            // All four conditions must hold; any mismatch returns null with no error code.
            if ((tokenForm == tokenSessionCook) && (GuidForm == GuidFormSession) && (Request.IsAjaxRequest()) && (tokenSession == tokenHeader))
            {
                JObject GetBumpCalData = new JObject();
                // Parsing builds a new object, so adding ErrorCode changes only the response and
                // not the string kept in session. The session value must be JSON object text,
                // because an empty or missing value makes JObject.Parse throw.
                JObject resulttext = JObject.Parse(Convert.ToString(Session["BumpCalInfo"]));
                resulttext.Add("ErrorCode", 0);
                return resulttext;
            }
            else
            {
                return null;
            }

        }


        /// <summary>
        /// Saves the five history filter fields from the request into Session["HistoryFilters"] and
        /// issues a fresh guid. It returns the new token pair on success, null when the checks
        /// fail, and {"ErrorCode":999999} after logging any exception.
        /// </summary>
        [System.Web.Mvc.HttpPost]
        public JObject SetHistoryFilterJson(string data)
        {
            try
            {
                JObject dataraw = JObject.Parse(data);
                JObject tokenValue = JObject.Parse(Convert.ToString(dataraw["token"]));
                string tokenForm = Convert.ToString(tokenValue["Token"]);
                string GuidForm = Convert.ToString(tokenValue["guid"]);
                string GuidFormSession = (string)Session[GuidForm];
                string tokenHeader = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string tokenSession = Convert.ToString(Session["SessionHeaderAjax"]);
                string tokenSessionCook = System.Web.HttpContext.Current.Session.SessionID;
                if ((tokenForm == tokenSessionCook) && (GuidForm == GuidFormSession) && (Request.IsAjaxRequest()) && (tokenSession == tokenHeader))
                {
                    Session["HistoryFilters"] ="";

                    JObject GetHistoryFilter = new JObject();

                    // A field missing from the request reads as a null token, which
                    // Convert.ToString turns into "", so the stored filter always has all five
                    // keys.
                    GetHistoryFilter.Add("SaveStartTime", Convert.ToString(dataraw["SaveStartTime"]));
                    GetHistoryFilter.Add("SaveStopTime", Convert.ToString(dataraw["SaveStopTime"]));
                    GetHistoryFilter.Add("SaveDeviceHistoryEventType", Convert.ToString(dataraw["SaveDeviceHistoryEventType"]));
                    GetHistoryFilter.Add("SaveAlarmStatus", Convert.ToString(dataraw["SaveAlarmStatus"]));
                    GetHistoryFilter.Add("SaveWorker", Convert.ToString(dataraw["SaveWorker"]));

                    JObject resultdata = new JObject();
                    JObject Tokenvalue = new JObject();
                    // The used guid is removed and a new one is stored under itself, the shape the
                    // guid check expects. The client must send this new guid next time, since the
                    // old one no longer matches; the Token part is echoed unchanged.
                    string random = Convert.ToString(Guid.NewGuid());
                    Session.Remove(GuidForm);
                    Tokenvalue.Add("Token", tokenForm);
                    Tokenvalue.Add("guid", random);
                    Session[random] = random;
                    resultdata.Add("Token", Tokenvalue);

                   


                    // Stored as a JObject, whereas BumpCalInfo is read back as text and parsed.
                    Session["HistoryFilters"] = GetHistoryFilter;
                    return resultdata;
                }
                else
                {
                    return null;
                }


            }
            catch (Exception error)
            {
                // Only the generic error code reaches the caller; the message goes to the log.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, error, 0, "", "SetHistoryFilterJson", "Controllers\\ApiControllers\\ExportCsvPdfController.cs", 5566, "set default history filters  Exception: " + error.Message);
                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }


        /// <summary>
        /// Returns true at the first entry whose SensorTestDataType text equals testtype exactly
        /// (case-sensitive), and false for an empty array or no match. An entry lacking that
        /// property reads as "", so testtype "" matches it.
        /// </summary>
        public bool naCheckPoint(JArray SensorRaw, string testtype)
        {
            for (int count = 0; count < SensorRaw.Count; count++)
            {
                if (Convert.ToString(SensorRaw[count]["SensorTestDataType"]) == testtype)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Returns the first entry whose SetPointId equals Id and whose value is neither "" nor
        /// "-99"; matching entries holding those values are skipped and the scan goes on. For
        /// period or alarm ids, a value equal to that group's not-applicable marker returns
        /// localized NA at once. Example: Id "X" (not one of those four) with entries
        /// {X,"-99"},{X,"35"} gives "35"; with no usable entry the result is NA.
        /// </summary>
        public string checkAlarmreading(JArray SensorSetPoint, string Id)
        {
            for (int count = 0; count < SensorSetPoint.Count; count++)
            {
                string SetpointId = Convert.ToString(SensorSetPoint[count]["SetPointId"]);
                string SetPointValue = Convert.ToString(SensorSetPoint[count]["SetPointValue"]);
                if ((SetpointId == Id) && (SetPointValue != "") && (SetPointValue != "-99"))
                {
                    if (Id == stelPeriod || Id == twaPeriod)
                    {
                        if (SetPointValue != stelTwaNotAppplicable)
                        {
                            return SetPointValue;
                        }
                        else { return LanguageHelper.GetValue("NA");
                        }
                    }
                    else if ((Id == stelAlarm) || (Id == twaAlarm))
                    {
                        if (SetPointValue != StelTwaAlarmNotApplicableData)
                        {
                            return SetPointValue;
                        }
                        else { return LanguageHelper.GetValue("NA"); }
                    }
                    else
                    {
                        return SetPointValue;
                    }
                }
            }
            return LanguageHelper.GetValue("NA");
        }
        /// <summary>
        /// Maps a model name to a ModelTypes value by lowercased substring tests, returning 0 for a
        /// null, blank or unmatched name. The first test that matches wins, so "bw clip4" must stay
        /// before "bw clip", which every "bw clip4" name also contains, and "Ultra Solo" maps to
        /// Ultra. MaxXT accepts "maxxt", "max-xt" and "max xt".
        /// </summary>
        private int GetCommonModelType(string modelName)
        {
            int modelType = 0;
            if (!string.IsNullOrWhiteSpace(modelName))
            {
                if (modelName.ToLower().Contains("ultra"))
                {
                    modelType = (int)ModelTypes.Ultra;
                }
                else if (modelName.ToLower().Contains("solo"))
                {
                    modelType = (int)ModelTypes.Solo;
                }
                else if (modelName.ToLower().Contains("maxxt") || modelName.ToLower().Contains("max-xt") || modelName.ToLower().Contains("max xt"))
                {
                    modelType = (int)ModelTypes.MaxXT;
                }
                else if (modelName.ToLower().Contains("quattro"))
                {
                    modelType = (int)ModelTypes.Quattro;
                }
                else if (modelName.ToLower().Contains("microclip"))
                {
                    modelType = (int)ModelTypes.MicroClip;
                }
                else if (modelName.ToLower().Contains("bw clip4") || modelName.ToLower().Contains("bwclip4"))
                {
                    modelType = (int)ModelTypes.BWClip4;
                }
                else if (modelName.ToLower().Contains("bw clip") || modelName.ToLower().Contains("bwclip"))
                {
                    modelType = (int)ModelTypes.BWClip;
                }
                else if (modelName.ToLower().Contains("micro5"))
                {
                    modelType = (int)ModelTypes.Micro5;
                }
                else if (modelName.ToLower().Contains("extreme"))
                {
                    modelType = (int)ModelTypes.Extreme;
                }
            }
            return modelType;
        }
        /// <summary>
        /// True for any name GetCommonModelType recognises, false otherwise. Every branch sets
        /// true, so test order does not matter here, but adding a model to only one of the two
        /// methods makes them disagree.
        /// </summary>
        private bool IsBWDeviceType(string modelName)
        {
            bool isBW = false;
            if (!string.IsNullOrWhiteSpace(modelName))
            {
                if (modelName.ToLower().Contains("ultra"))
                {
                    isBW = true;
                }
                else if (modelName.ToLower().Contains("solo"))
                {
                    isBW = true;
                }
                else if (modelName.ToLower().Contains("maxxt") || modelName.ToLower().Contains("max-xt") || modelName.ToLower().Contains("max xt"))
                {
                    isBW = true;
                }
                else if (modelName.ToLower().Contains("quattro"))
                {
                    isBW = true;
                }
                else if (modelName.ToLower().Contains("microclip"))
                {
                    isBW = true;
                }
                else if (modelName.ToLower().Contains("bw clip4") || modelName.ToLower().Contains("bwclip4"))
                {
                    isBW = true;
                }
                else if (modelName.ToLower().Contains("bw clip") || modelName.ToLower().Contains("bwclip"))
                {
                    isBW = true;
                }
                else if (modelName.ToLower().Contains("micro5"))
                {
                    isBW = true;
                }
                else if (modelName.ToLower().Contains("extreme"))
                {
                    isBW = true;
                }
            }
            return isBW;
        }

        /// <summary>
        /// For each sensor in one log entry, writes labels in row rowIndex and values in row
        /// rowIndex + jsonIndex + 1, from columnIndex plus that gas's offset. Avg, Max, Real and
        /// Min come first. Most sensors then get TWA, STEL and Status; gamma gets DOSE and Status;
        /// lel, oxy and o2 get Status; voc gets nothing more. Each call rewrites the same labels,
        /// and the given worksheet is changed and returned.
        /// </summary>
        private ExcelWorksheet WriteBWSessionSensorDataLogPoints(JArray LogCsvJson, JArray sensorsummary, ExcelWorksheet ws, int jsonIndex, int rowIndex, int columnIndex, string ModelName)
        {
            int modelType = GetCommonModelType(ModelName);
            // Defaults, kept for unlisted models, give seven columns to H2S (0–6) and CO (7–13)
            // and five to O2 (14–18) and LEL (19–23), with other gases from 24. These match the
            // widths written below: seven with TWA, STEL and Status, five with Status alone.
            int h2sCol = 0;
            int coCol = 7;
            int o2Col = 14;
            int lelCol = 19;
            int unknownCol = 24;
            int startIndex = 0;
            switch (modelType)
            {
                // These models use offset 0 for every gas, so each sensor's block starts at
                // columnIndex itself.
                case (int)ModelTypes.Solo:
                case (int)ModelTypes.Extreme:
                case (int)ModelTypes.BWClip:
                    h2sCol = 0; coCol = 0; o2Col = 0; lelCol = 0; unknownCol = 0;
                    startIndex = 0;
                    break;
                // This group does not reassign unknownCol, so it stays 24.
                case (int)ModelTypes.MicroClip:
                case (int)ModelTypes.MaxXT:
                case (int)ModelTypes.Quattro:
                case (int)ModelTypes.BWClip4:
                    h2sCol = 0; coCol = 7; o2Col = 14; lelCol = 19;
                    startIndex = 0;
                    break;
                case (int)ModelTypes.Ultra:
                case (int)ModelTypes.Micro5:
                    h2sCol = 0; coCol = 7; o2Col = 14; lelCol = 19; unknownCol = 24;
                    startIndex = 0;
                    break;

                default:
                    break;
            }


            // The loop count comes from sensorsummary, but names and readings come from
            // LogCsvJson[jsonIndex]["SensorSummary"], which must be at least as long.
            for (int sensorCount = 0; sensorCount < sensorsummary.Count; sensorCount++)
            {
                int i = 0;
                string SensorName = Convert.ToString(LogCsvJson[jsonIndex]["SensorSummary"][sensorCount]["SensorCommonInfo"]["SensorName"]);
                // Offsets follow lowercased substring tests in order: "h2s"; "co" without "co2",
                // "coh" or "co-h"; "o2" only when the name has no c, n or s; "lel" without "ir";
                // anything else goes to unknownCol. Example: "SO2" contains "o2" and "s", and
                // "Oxy" lacks "o2", so both take unknownCol.
                if (SensorName.ToLower().Contains("h2s"))
                {
                    startIndex = h2sCol;
                }
                else if (SensorName.ToLower().Contains("co") && !SensorName.ToLower().Contains("co2") && !SensorName.ToLower().Contains("coh") && !SensorName.ToLower().Contains("co-h"))
                {
                    startIndex = coCol;
                }
                else if (SensorName.ToLower().Contains("o2") && !SensorName.ToLower().Contains("c") && !SensorName.ToLower().Contains("n") && !SensorName.ToLower().Contains("s"))
                {
                    startIndex = o2Col;
                }
                else if (SensorName.ToLower().Contains("lel") && !SensorName.ToLower().Contains("ir"))
                {
                    startIndex = lelCol;
                }
                else
                {
                    startIndex = unknownCol;
                }
                // The label prefix is name, two spaces, then unit, for example "CO  ppm" followed
                // by " - " and the localized suffix.
                string SensorUnit = Convert.ToString(LogCsvJson[jsonIndex]["SensorSummary"][sensorCount]["SensorCommonInfo"]["SensorName"]) + "  " + Convert.ToString(LogCsvJson[jsonIndex]["SensorSummary"][sensorCount]["SensorCommonInfo"]["UnitName"]);
                string gridReading = Convert.ToString(LogCsvJson[jsonIndex]["SensorSummary"][sensorCount]["gridReading"]);
                string AverageReading = Convert.ToString(LogCsvJson[jsonIndex]["SensorSummary"][sensorCount]["AverageReading"]);
                string MaximumReading = Convert.ToString(LogCsvJson[jsonIndex]["SensorSummary"][sensorCount]["MaximumReading"]);
                string RealTimeReading = Convert.ToString(LogCsvJson[jsonIndex]["SensorSummary"][sensorCount]["RealTimeReading"]);
                string MinimumReading = Convert.ToString(LogCsvJson[jsonIndex]["SensorSummary"][sensorCount]["MinimumReading"]);
                // TWA and STEL go through the one-argument CheckAlarmreading, not the
                // checkAlarmreading above; the other readings are written as received.
                string TWAReading = CheckAlarmreading(Convert.ToString(LogCsvJson[jsonIndex]["SensorSummary"][sensorCount]["TWAReading"]));
                string STELReading = CheckAlarmreading(Convert.ToString(LogCsvJson[jsonIndex]["SensorSummary"][sensorCount]["STELReading"]));
                string DoseReading = Convert.ToString(LogCsvJson[jsonIndex]["SensorSummary"][sensorCount]["DoseReading"]);
                string AlarmStatus = Convert.ToString(LogCsvJson[jsonIndex]["SensorSummary"][sensorCount]["AlarmStatus"]);
                i = 0;
                // Example: columnIndex 1, rowIndex 2, jsonIndex 0 and sensor "CO" under default
                // offsets give startIndex 7, so labels fill row 2, columns 8 to 14, and values
                // fill row 3.
                ws.Cells[rowIndex, columnIndex + i + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Avg");
                ws.Cells[rowIndex + jsonIndex + 1, columnIndex + i + startIndex].Value = AverageReading; //row, col

                ws.Cells[rowIndex, columnIndex + i + 1 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Max");
                ws.Cells[rowIndex + jsonIndex + 1, columnIndex + i + 1 + startIndex].Value = MaximumReading; //row, col

                ws.Cells[rowIndex, columnIndex + i + 2 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Real");
                // Only the real-time reading turns "-99" into an empty cell; the other readings
                // keep "-99" as text.
                ws.Cells[rowIndex + jsonIndex + 1, columnIndex + i + 2 + startIndex].Value = RealTimeReading != "-99" ? RealTimeReading : ""; //row, col

                ws.Cells[rowIndex, columnIndex + i + 3 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Min");
                ws.Cells[rowIndex + jsonIndex + 1, columnIndex + i + 3 + startIndex].Value = MinimumReading; //row, col
                // Trailing columns depend on the exact trimmed name, while the offset used
                // substrings, so "Oxy" sits at unknownCol yet gets the Status-only layout. "voc"
                // matches none of these branches and keeps only the four reading columns.
                if (!SensorName.Trim().ToLower().Equals("gamma") && !SensorName.Trim().ToLower().Equals("voc") && !SensorName.Trim().ToLower().Equals("lel") && !SensorName.Trim().ToLower().Equals("oxy") && !SensorName.Trim().ToLower().Equals("o2"))
                {
                    ws.Cells[rowIndex, columnIndex + i + 4 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("TWA");
                    ws.Cells[rowIndex + jsonIndex + 1, columnIndex + i + 4 + startIndex].Value = TWAReading; //row, col

                    ws.Cells[rowIndex, columnIndex + i + 5 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("STEL");
                    ws.Cells[rowIndex + jsonIndex + 1, columnIndex + i + 5 + startIndex].Value = STELReading;

                    ws.Cells[rowIndex, columnIndex + i + 6 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Status");
                    // AlarmStatus is a lookup key, so the cell holds its localized text.
                    ws.Cells[rowIndex + jsonIndex + 1, columnIndex + i + 6 + startIndex].Value = LanguageHelper.GetValue(AlarmStatus);
                }
                // Gamma replaces TWA and STEL with DOSE, ending with Status at offset 5.
                if (SensorName.Trim().ToLower().Equals("gamma"))
                {
                    ws.Cells[rowIndex, columnIndex + i + 4 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("DOSE");
                    ws.Cells[rowIndex + jsonIndex + 1, columnIndex + i + 4 + startIndex].Value = DoseReading;

                    ws.Cells[rowIndex, columnIndex + i + 5 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Status");
                    ws.Cells[rowIndex + jsonIndex + 1, columnIndex + i + 5 + startIndex].Value = LanguageHelper.GetValue(AlarmStatus);
                }
                else if (SensorName.Trim().ToLower().Equals("lel") || SensorName.Trim().ToLower().Equals("oxy") || SensorName.Trim().ToLower().Equals("o2"))
                {
                    ws.Cells[rowIndex, columnIndex + i + 4 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Status");
                    ws.Cells[rowIndex + jsonIndex + 1, columnIndex + i + 4 + startIndex].Value = LanguageHelper.GetValue(AlarmStatus);
                }
            }

            return ws;
        }

        /// <summary>
        /// Same layout as WriteBWSessionSensorDataLogPoints, but reads
        /// AllLogCsvJson[jsonIndex]["data"][l]: jsonIndex picks the outer record, l the entry, and
        /// values go in row rowIndex + l + 1. Offsets differ from the single-entry writer, so one
        /// sensor can land in different columns in the two exports.
        /// </summary>
        private ExcelWorksheet WriteBWAllSessionSensorDataLogPoints(JArray AllLogCsvJson, JArray sensorsummary, ExcelWorksheet ws, int jsonIndex, int l, int rowIndex, int columnIndex, string ModelName)
        {
            int modelType = GetCommonModelType(ModelName);
            // Every offset starts at 0, so the default branch, including Extreme, which this
            // switch does not list, puts every sensor at columnIndex.
            int h2sColumn = 0; int coColumn = 0; int o2Column = 0; int lelColumn = 0; int unknownColumn = 0; int startIndex = 0;
            switch (modelType)
            {
                case (int)ModelTypes.Solo:
                case (int)ModelTypes.BWClip:
                    h2sColumn = 0; coColumn = 0; o2Column = 0; lelColumn = 0; unknownColumn = 0; startIndex = 0;
                    break;
                // This group places LEL at 21 and leaves unknownColumn at 0, so unmatched gases
                // start at the H2S columns.
                case (int)ModelTypes.MaxXT:
                case (int)ModelTypes.MicroClip:
                case (int)ModelTypes.BWClip4:
                case (int)ModelTypes.Quattro:
                    h2sColumn = 0; coColumn = 7; o2Column = 14; lelColumn = 21;
                    break;
                // Same offsets as the single-entry writer's defaults, with other gases from 24.
                case (int)ModelTypes.Ultra:
                case (int)ModelTypes.Micro5:
                    h2sColumn = 0; coColumn = 7; o2Column = 14; lelColumn = 19; unknownColumn = 24; startIndex = 0;
                    break;
                default:
                    break;
            }

            // As in the single-entry writer, sensorsummary only sets the count; the nested
            // SensorSummary array supplies the data.
            for (int sensorCount = 0; sensorCount < sensorsummary.Count; sensorCount++)
            {
                int i = 0;
                string SensorName = Convert.ToString(AllLogCsvJson[jsonIndex]["data"][l]["SensorSummary"][sensorCount]["SensorCommonInfo"]["SensorName"]);
                if (SensorName.ToLower().Contains("h2s"))
                {
                    startIndex = h2sColumn;
                }
                else if (SensorName.ToLower().Contains("co") && !SensorName.ToLower().Contains("co2") && !SensorName.ToLower().Contains("coh") && !SensorName.ToLower().Contains("co-h"))
                {
                    startIndex = coColumn;
                }
                else if (SensorName.ToLower().Contains("o2") && !SensorName.ToLower().Contains("c") && !SensorName.ToLower().Contains("n") && !SensorName.ToLower().Contains("s"))
                {
                    startIndex = o2Column;
                }
                else if (SensorName.ToLower().Contains("lel") && !SensorName.ToLower().Contains("ir"))
                {
                    startIndex = lelColumn;
                }
                else
                {
                    startIndex = unknownColumn;
                }
                string SensorUnit = Convert.ToString(AllLogCsvJson[jsonIndex]["data"][l]["SensorSummary"][sensorCount]["SensorCommonInfo"]["SensorName"]) + "  " + Convert.ToString(AllLogCsvJson[jsonIndex]["data"][l]["SensorSummary"][sensorCount]["SensorCommonInfo"]["UnitName"]);
                string gridReading = Convert.ToString(AllLogCsvJson[jsonIndex]["data"][l]["SensorSummary"][sensorCount]["gridReading"]);
                string AverageReading = Convert.ToString(AllLogCsvJson[jsonIndex]["data"][l]["SensorSummary"][sensorCount]["AverageReading"]);
                string MaximumReading = Convert.ToString(AllLogCsvJson[jsonIndex]["data"][l]["SensorSummary"][sensorCount]["MaximumReading"]);
                string RealTimeReading = Convert.ToString(AllLogCsvJson[jsonIndex]["data"][l]["SensorSummary"][sensorCount]["RealTimeReading"]);
                string MinimumReading = Convert.ToString(AllLogCsvJson[jsonIndex]["data"][l]["SensorSummary"][sensorCount]["MinimumReading"]);
                string TWAReading = CheckAlarmreading(Convert.ToString(AllLogCsvJson[jsonIndex]["data"][l]["SensorSummary"][sensorCount]["TWAReading"]));
                string STELReading = CheckAlarmreading(Convert.ToString(AllLogCsvJson[jsonIndex]["data"][l]["SensorSummary"][sensorCount]["STELReading"]));
                string DoseReading = Convert.ToString(AllLogCsvJson[jsonIndex]["data"][l]["SensorSummary"][sensorCount]["DoseReading"]);
                string AlarmStatus = Convert.ToString(AllLogCsvJson[jsonIndex]["data"][l]["SensorSummary"][sensorCount]["AlarmStatus"]);
                i = 0;
                ws.Cells[rowIndex, columnIndex + i + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Avg");
                // Example: rowIndex 4 and l 2 put this entry's values in row 7, while every entry
                // rewrites the labels in row 4.
                ws.Cells[rowIndex + l + 1, columnIndex + i + startIndex].Value = AverageReading; //row, col

                ws.Cells[rowIndex, columnIndex + i + 1 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Max");
                ws.Cells[rowIndex + l + 1, columnIndex + i + 1 + startIndex].Value = MaximumReading; //row, col

                ws.Cells[rowIndex, columnIndex + i + 2 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Real");
                ws.Cells[rowIndex + l + 1, columnIndex + i + 2 + startIndex].Value = RealTimeReading != "-99" ? RealTimeReading : ""; //row, col

                ws.Cells[rowIndex, columnIndex + i + 3 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Min");
                ws.Cells[rowIndex + l + 1, columnIndex + i + 3 + startIndex].Value = MinimumReading; //row, col

                // Trailing columns follow the single-entry rules: seven in all for most gases, six
                // for gamma, five for lel, oxy and o2, four for voc.
                if (!SensorName.Trim().ToLower().Equals("gamma") && !SensorName.Trim().ToLower().Equals("voc") && !SensorName.Trim().ToLower().Equals("lel") && !SensorName.Trim().ToLower().Equals("oxy") && !SensorName.Trim().ToLower().Equals("o2"))
                {
                    ws.Cells[rowIndex, columnIndex + i + 4 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("TWA");
                    ws.Cells[rowIndex + l + 1, columnIndex + i + 4 + startIndex].Value = TWAReading; //row, col

                    ws.Cells[rowIndex, columnIndex + i + 5 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("STEL");
                    ws.Cells[rowIndex + l + 1, columnIndex + i + 5 + startIndex].Value = STELReading; //row, col

                    ws.Cells[rowIndex, columnIndex + i + 6 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Status");
                    ws.Cells[rowIndex + l + 1, columnIndex + i + 6 + startIndex].Value = LanguageHelper.GetValue(AlarmStatus);
                }
                if (SensorName.Trim().ToLower().Equals("gamma"))
                {
                    ws.Cells[rowIndex, columnIndex + i + 4 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("DOSE");
                    ws.Cells[rowIndex + l + 1, columnIndex + i + 4 + startIndex].Value = DoseReading;

                    ws.Cells[rowIndex, columnIndex + i + 5 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Status");
                    ws.Cells[rowIndex + l + 1, columnIndex + i + 5 + startIndex].Value = LanguageHelper.GetValue(AlarmStatus);
                }
                else if (SensorName.Trim().ToLower().Equals("lel") || SensorName.Trim().ToLower().Equals("oxy") || SensorName.Trim().ToLower().Equals("o2"))
                {
                    ws.Cells[rowIndex, columnIndex + i + 4 + startIndex].Value = SensorUnit + " - " + LanguageHelper.GetValue("Status");
                    ws.Cells[rowIndex + l + 1, columnIndex + i + 4 + startIndex].Value = LanguageHelper.GetValue(AlarmStatus);
                }

            }

            // The same worksheet instance passed in is returned after the writes.
            return ws;
        }



    }
}
