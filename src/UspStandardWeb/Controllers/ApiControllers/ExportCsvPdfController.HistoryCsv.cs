/*
 * Turns a session-history payload posted by the page into a CSV report on disk and returns the
 * saved path. ExportCsvOfHistory first checks the request against session state and headers, then
 * reads the session summary, device and sensor details and per-record log rows from the JSON. It
 * writes them as five stacked sections of one GemBox worksheet, using the row cursor indexVal, and
 * saves the sheet as CSV with a locale-dependent separator. Each call that passes the request
 * checks removes the posted one-time guid from the session and returns a fresh one, which the
 * client must send on its next call.
 */
using com.honeywell.usp.common.applicationlogger;
using GemBox.Spreadsheet;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using UspStandardWeb.BusinessLayers.Utility;
using UspStandardWeb.Models;
using UspStandardWeb.USPConstants;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public partial class ExportCsvPdfController : Controller
    {
        /// <summary>
        /// Creates the Csv of the given session info.
        /// </summary>
        /// <returns>Code 0 on success and error code and details on Failure.</returns>
        [HttpPost]
        public JObject ExportCsvOfHistory(string data, string userLocale = null)
        {
            // Outer guard: any exception before or during the request checks, such as an unknown
            // locale name, malformed JSON or a missing X-Csrf-Token header, ends in error code
            // 999999 with no new guid issued.
            try
            {
                // The culture is switched before any parsing or formatting, because the CSV save
                // below takes CultureInfo.CurrentCulture as its format provider; with no locale
                // the thread keeps whatever culture it already had.
                if (userLocale != null)
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(userLocale);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(userLocale);
                }

                // The posted string must be a JSON object holding "token", "InfoCsv" and "LogCsv";
                // the token and both payloads are themselves JSON text nested as strings, hence
                // the second parse.
                JObject jsonObj = JObject.Parse(data);

                JObject token = JObject.Parse(Convert.ToString(jsonObj["token"]));

                string tokenNum1 = Convert.ToString(token["Token"]);
                string GuidVal = Convert.ToString(token["guid"]);

                // The session maps each issued one-time guid to itself, so a guid the server
                // issued earlier reads back equal to the posted value, and a reused or unknown
                // guid does not.
                string tempToken = (string)Session[GuidVal];
                // NameValueCollection.GetValues returns null when the header is absent, and
                // FirstOrDefault then throws, which lands in the outer catch.
                string customHeader = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string sessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                string sesionToken = System.Web.HttpContext.Current.Session.SessionID;

                // Numeric product type of the BW family, compared below with the device's reported
                // ProductType to choose how records are counted and whether the language and
                // lifetime fields are written.
                int productType = Convert.ToInt16(USPConstants.USPConstants.ProductType.BW);

                // All four must hold: the posted Token equals this session's ID, the posted guid
                // is one this session issued, the request is an AJAX call, and the CSRF header
                // matches the value stored in the session. Otherwise the method returns null and
                // leaves the session's guid in place.
                if (tokenNum1 == sesionToken &&
                    GuidVal == tempToken &&
                     Request.IsAjaxRequest()
                    && sessionHeaderAjax == customHeader

                    )
                {

                    try
                    {
                        // Inner guard: from here on any failure is logged and answered with error
                        // code 1 plus a rotated guid, so the client can still retry with a valid
                        // token.
                        JObject infoCsv = new JObject();
                        JArray logCsv = new JArray();

                        // Convert.ToString yields an empty string for a missing key, so an absent
                        // InfoCsv leaves an empty object. The next reads of SessionInformation
                        // then throw and end in error code 1.
                        if (Convert.ToString(jsonObj["InfoCsv"]) != "")
                        {
                            infoCsv = JObject.Parse(Convert.ToString(jsonObj["InfoCsv"]));
                        }

                        if (Convert.ToString(jsonObj["LogCsv"]) != "")
                        {
                            logCsv = JArray.Parse(Convert.ToString(jsonObj["LogCsv"]));
                        }

                        var sessInfoObject = infoCsv["SessionInformation"];

                        string startTime = Convert.ToString(infoCsv["_start"]);
                        string endTime = Convert.ToString(infoCsv["_end"]);
                        string durationTime = Convert.ToString(sessInfoObject["Duration"]);
                        string assignedTo = "";

                        // AssignedTo is re-parsed as its own array only to get the count; the
                        // names are still read through sessInfoObject.
                        JArray arr = JArray.Parse(Convert.ToString(sessInfoObject["AssignedTo"]));

                        // With one user the result is just that name. With several, each name gets
                        // a trailing comma: users "Ann Lee" and "Bo Ray" give "Ann Lee,Bo Ray,".
                        for (int j = 0; j < arr.Count; j++)
                        {
                            string userName = Convert.ToString(sessInfoObject["AssignedTo"][j]["User"]["FirstName"] + " " + sessInfoObject["AssignedTo"][j]["User"]["LastName"]);

                            if (arr.Count > 1)
                            {
                                assignedTo = assignedTo + userName + ",";
                            }
                            else
                            {
                                assignedTo = userName;
                            }
                        }
                        string strInterval = Convert.ToString(sessInfoObject["Interval"]);

                        // -99 in the Interval field is replaced with the literal text N/A; other
                        // values, including an empty one, are written as given.
                        if (!string.IsNullOrWhiteSpace(strInterval) && strInterval == "-99")
                        {
                            strInterval = "N/A";
                        }

                        string strAlarms = Convert.ToString(sessInfoObject["AlarmCount"]);

                        var deviceObject = infoCsv["SessionInformation"]["DeviceInformation"];

                        var productTyp = Convert.ToInt16(deviceObject["DeviceCommonInfo"]["ProductType"]);

                        var deviceName = Convert.ToString(deviceObject["DeviceCommonInfo"]["ProductName"]);

                        var modelName = Convert.ToString(deviceObject["DeviceCommonInfo"]["ModelName"]);

                        var serialNo = Convert.ToString(deviceObject["DeviceCommonInfo"]["SerialNumber"]);


                        // Spaces are stripped from the model name before comparing. A match
                        // overrides the interval, including an N/A set above, with the localized
                        // NA text.
                        if (modelName.Replace(" ", string.Empty) == USPConstants.USPConstants.bwDeviceType[3])
                        {
                            strInterval = LanguageHelper.GetValue("NA");
                        }

                        string recordCount = "";

                        // Devices of another product type take the count the session reported. BW
                        // devices take the number of log rows actually posted, so an export of 40
                        // rows shows 40 whatever the session's Records field says.
                        if (productTyp != productType)
                        {
                            recordCount = Convert.ToString(sessInfoObject["Records"]);
                        }
                        else
                        {
                            recordCount=  Convert.ToString(logCsv.Count);
                        }


                        // These four reads share one guard: when FirmwareVersion is missing or
                        // serializes to an empty string the value becomes empty. Otherwise
                        // FormattedVersion, Major, Minor and Revision are read as text, and only
                        // the formatted version is written to the sheet.
                        string strfwVersion = deviceObject != null
    && deviceObject["DeviceCommonInfo"] != null
    && deviceObject["DeviceCommonInfo"]["FirmwareVersion"] != null
    && !string.IsNullOrEmpty(deviceObject["DeviceCommonInfo"]["FirmwareVersion"].ToString())
        ? Convert.ToString(deviceObject["DeviceCommonInfo"]["FirmwareVersion"]["FormattedVersion"])
        : string.Empty;

                        string bwMajor = deviceObject != null
    && deviceObject["DeviceCommonInfo"] != null
    && deviceObject["DeviceCommonInfo"]["FirmwareVersion"] != null
    && !string.IsNullOrEmpty(deviceObject["DeviceCommonInfo"]["FirmwareVersion"].ToString())
        ? Convert.ToString(deviceObject["DeviceCommonInfo"]["FirmwareVersion"]["Major"])
        : string.Empty;

                        string bwMinor = deviceObject != null
    && deviceObject["DeviceCommonInfo"] != null
    && deviceObject["DeviceCommonInfo"]["FirmwareVersion"] != null
    && !string.IsNullOrEmpty(deviceObject["DeviceCommonInfo"]["FirmwareVersion"].ToString())
        ? Convert.ToString(deviceObject["DeviceCommonInfo"]["FirmwareVersion"]["Minor"])
        : string.Empty;

                        string bwRevision = deviceObject != null
    && deviceObject["DeviceCommonInfo"] != null
    && deviceObject["DeviceCommonInfo"]["FirmwareVersion"] != null
    && !string.IsNullOrEmpty(deviceObject["DeviceCommonInfo"]["FirmwareVersion"].ToString())
        ? Convert.ToString(deviceObject["DeviceCommonInfo"]["FirmwareVersion"]["Revision"])
        : string.Empty;


                        var strOperational = Convert.ToString(deviceObject["RunningMode"]);

                        var Diagnostic = Convert.ToString(deviceObject["DiagnosticMode"]);

                        // The comparison ignores case, so "True" or "FALSE" become the localized
                        // Yes or No; any other text passes through unchanged.
                        if (Diagnostic.ToLower() == "false")
                        {
                            Diagnostic = LanguageHelper.GetValue("No");
                        }
                        else if (Diagnostic.ToLower() == "true")
                        {
                            Diagnostic = LanguageHelper.GetValue("Yes");
                        }

                        var datalogMode = Convert.ToString(deviceObject["DatalogMode"]);

                        var strStopReason = Convert.ToString(deviceObject["StopReason"]);

                        var language = Convert.ToString(deviceObject["Language"]);

                        var RemainingLifeTime = Convert.ToString(deviceObject["RemainingLifeTime"]);

                        var RemainingHibernateTime = Convert.ToString(deviceObject["RemainingHibernateTime"]);

                        var userId = Convert.ToString(deviceObject["UserID"]);

                        var siteId = Convert.ToString(deviceObject["SiteID"]);

                        // GemBox requires the license to be set before an ExcelFile is created;
                        // the workbook stays in memory until the CSV save.
                        SpreadsheetInfo.SetLicense("GEMBOX-LICENSE-KEY");

                        // Create a new workbook in memory.
                        // A workbook must have a least one worksheet.
                        ExcelFile excelFile = new ExcelFile();

                        // Create a worksheet where you will add cell values.
                        ExcelWorksheet worksheet = excelFile.Worksheets.Add("Hello World");

                        // Row cursor for the stacked sections; GemBox rows and columns are
                        // zero-based. Each section writes its title at indexVal + 2 and its first
                        // data row at indexVal + 3.
                        int indexVal = 0;

                        // Session summary: rows 0 and 1 stay empty, the title goes in row 2, and
                        // row 3 holds label/value pairs in columns 1 to 16.
                        worksheet.Cells[indexVal + 2, 0].Value = LanguageHelper.GetValue("SESSION SUMMARY");

                        worksheet.Cells[indexVal + 3, 1].Value = LanguageHelper.GetValue("ASSIGNED TO");
                        worksheet.Cells[indexVal + 3, 2].Value = assignedTo;

                        worksheet.Cells[indexVal + 3, 3].Value = LanguageHelper.GetValue("START TIME");
                        worksheet.Cells[indexVal + 3, 4].Value = startTime;

                        worksheet.Cells[indexVal + 3, 5].Value = LanguageHelper.GetValue("DURATION");
                        worksheet.Cells[indexVal + 3, 6].Value = durationTime;

                        worksheet.Cells[indexVal + 3, 7].Value = LanguageHelper.GetValue("RECORDS");
                        worksheet.Cells[indexVal + 3, 8].Value = recordCount;


                        worksheet.Cells[indexVal + 3, 9].Value = LanguageHelper.GetValue("INTERVAL");
                        worksheet.Cells[indexVal + 3, 10].Value = strInterval;


                        worksheet.Cells[indexVal + 3, 11].Value = LanguageHelper.GetValue("END TIME");
                        worksheet.Cells[indexVal + 3, 12].Value = endTime;

                        worksheet.Cells[indexVal + 3, 13].Value = LanguageHelper.GetValue("SITE ID");
                        worksheet.Cells[indexVal + 3, 14].Value = siteId;

                        worksheet.Cells[indexVal + 3, 15].Value = LanguageHelper.GetValue("USER ID");
                        worksheet.Cells[indexVal + 3, 16].Value = userId;

                        // Cursor moves to 3, so the calibration title lands in row 5 and sensor
                        // rows start at row 6.
                        indexVal = indexVal + 3;

                        // SensorInformation must be a JSON array; its order fixes the row order in
                        // both the calibration and the sensor-details sections.
                        var sensorInfoObj = JArray.Parse(Convert.ToString(infoCsv["SessionInformation"]["DeviceInformation"]["SensorInformation"]));

                        worksheet.Cells[indexVal + 2, 0].Value = LanguageHelper.GetValue("CALIBRATION DETAILS");

                        // One row per sensor. Columns 0 to 6 hold the name, last-calibrated date,
                        // measurement gas and correction factor, each value passed through
                        // LanguageHelper.GetValue.
                        for (int i = 0; i < sensorInfoObj.Count; i++)
                        {
                            string sensorName = Convert.ToString(sensorInfoObj[i]["SensorCommonInfo"]["SensorName"]);
                            worksheet.Cells[indexVal + 3 + i, 0].Value = sensorName;

                            worksheet.Cells[indexVal + 3 + i, 1].Value = LanguageHelper.GetValue("LAST CALIBRATED DATE");
                            worksheet.Cells[indexVal + 3 + i, 2].Value = LanguageHelper.GetValue(Convert.ToString(sensorInfoObj[i]["CalibrationInformation"]["_LastCalibrationDate"]));

                            worksheet.Cells[indexVal + 3 + i, 3].Value = LanguageHelper.GetValue("MEASUREMENT GAS");

                            worksheet.Cells[indexVal + 3 + i, 4].Value = LanguageHelper.GetValue(Convert.ToString(sensorInfoObj[i]["CalibrationInformation"]["MeasurementGas"]));

                            worksheet.Cells[indexVal + 3 + i, 5].Value = LanguageHelper.GetValue("CORRECTION FACTOR");
                            worksheet.Cells[indexVal + 3 + i, 6].Value = LanguageHelper.GetValue(Convert.ToString(sensorInfoObj[i]["CalibrationInformation"]["CorrectionFactor"]));

                            // Both span values start as the localized NA text. Each pass
                            // overwrites them when its SetPointId is exactly "Span" or "Span
                            // High", so the last matching entry wins.
                            var sensorSetPointObj = JArray.Parse(Convert.ToString(sensorInfoObj[i]["CalibrationInformation"]["SensorSetPoint"]));

                            string Span1 = LanguageHelper.GetValue("NA");
                            string Span2 = LanguageHelper.GetValue("NA");

                            for (int j = 0; j < sensorSetPointObj.Count; j++)
                            {
                                var spanPoint = Convert.ToString(sensorInfoObj[i]["CalibrationInformation"]["SensorSetPoint"][j]["SetPointId"]);
                                if (spanPoint == "Span")
                                {
                                    Span1 = Convert.ToString(sensorInfoObj[i]["CalibrationInformation"]["SensorSetPoint"][j]["SetPointValue"]);
                                }
                                if (spanPoint == "Span High")
                                {
                                    Span2 = Convert.ToString(sensorInfoObj[i]["CalibrationInformation"]["SensorSetPoint"][j]["SetPointValue"]);
                                }

                                // These four cells are written inside the set-point loop, so a
                                // sensor with no set points leaves columns 7 to 10 of its row
                                // empty instead of showing NA.
                                worksheet.Cells[indexVal + 3 + i, 7].Value = LanguageHelper.GetValue("SPAN POINT1");
                                worksheet.Cells[indexVal + 3 + i, 8].Value = Span1;

                                worksheet.Cells[indexVal + 3 + i, 9].Value = LanguageHelper.GetValue("SPAN POINT2");
                                worksheet.Cells[indexVal + 3 + i, 10].Value = Span2;
                            }

                        }

                        // Cursor skips the calibration rows plus two: with 2 sensors it goes from
                        // 3 to 7, putting the sensor-details title in row 9 and sensor rows in
                        // rows 10 and 11.
                        indexVal = indexVal + sensorInfoObj.Count + 2;

                        worksheet.Cells[indexVal + 2, 0].Value = LanguageHelper.GetValue("SENSOR DETAILS");

                        for (int i = 0; i < sensorInfoObj.Count; i++)
                        {
                            string sensorName = Convert.ToString(sensorInfoObj[i]["SensorCommonInfo"]["SensorName"]);

                            var sensorSetPointObj = JArray.Parse(Convert.ToString(sensorInfoObj[i]["CalibrationInformation"]["SensorSetPoint"]));

                            worksheet.Cells[indexVal + 3 + i, 0].Value = LanguageHelper.GetValue("SENSOR NAME");
                            worksheet.Cells[indexVal + 3 + i, 1].Value = Convert.ToString(sensorInfoObj[i]["SensorCommonInfo"]["SensorName"]);

                            worksheet.Cells[indexVal + 3 + i, 2].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                            worksheet.Cells[indexVal + 3 + i, 3].Value = LanguageHelper.GetValue("NA");

                            var serialNoValue = Convert.ToString(sensorInfoObj[i]["SensorCommonInfo"]["SerialNumber"]);

                            // Empty or "undefined" serial numbers keep the NA text written just
                            // above; any other value replaces it.
                            if(serialNoValue !="" && serialNoValue !=null && serialNoValue !="undefined")
                            {
                                worksheet.Cells[indexVal + 3 + i, 3].Value = LanguageHelper.GetValue(serialNoValue);

                            }

                            worksheet.Cells[indexVal + 3 + i, 4].Value = LanguageHelper.GetValue("UNIT NAME");
                            worksheet.Cells[indexVal + 3 + i, 5].Value = LanguageHelper.GetValue(Convert.ToString(sensorInfoObj[i]["SensorCommonInfo"]["UnitName"]));

                            // newRowIndex grows in step with j, so set point j lands in columns
                            // 6+2j and 7+2j: pairs at 6/7, 8/9, 10/11 and so on.
                            int newRowIndex = 0;
                            for (int j = 0; j < sensorSetPointObj.Count; j++)
                            {
                                var setPointIdVal = Convert.ToString(sensorInfoObj[i]["CalibrationInformation"]["SensorSetPoint"][j]["SetPointId"]);
                                var setPointValueVal = Convert.ToString(sensorInfoObj[i]["CalibrationInformation"]["SensorSetPoint"][j]["SetPointValue"]);

                                if (setPointValueVal == "-99")
                                {
                                    setPointValueVal = LanguageHelper.GetValue("NA");
                                }

                                // The lowercased sensor name is compared with the localized value
                                // for "motion". A match shifts this sensor's pairs two columns
                                // right, so its first pair starts at columns 8/9.
                                if (Convert.ToString(sensorInfoObj[i]["SensorCommonInfo"]["SensorName"]).ToLower() == LanguageHelper.GetValue("motion"))
                                {
                                    int motionindex = 2;
                                    worksheet.Cells[indexVal + 3 + i, 6 + j + newRowIndex + motionindex].Value = setPointIdVal;
                                    worksheet.Cells[indexVal + 3 + i, 7 + j + newRowIndex + motionindex].Value = setPointValueVal;
                                }
                                else
                                {
                                    worksheet.Cells[indexVal + 3 + i, 6 + j + newRowIndex].Value = setPointIdVal;
                                    worksheet.Cells[indexVal + 3 + i, 7 + j + newRowIndex].Value = setPointValueVal;
                                }

                                newRowIndex = newRowIndex + 1;
                            }

                        }

                        // Same advance as after calibration: with 2 sensors the cursor goes from 7
                        // to 11, giving the device title in row 13 and its values in row 14.
                        indexVal = indexVal + sensorInfoObj.Count + 2;

                        // Device information: one row of label/value pairs. Device name, model and
                        // mode values are also passed through LanguageHelper.GetValue, while the
                        // firmware version and device serial number are written as read.
                        worksheet.Cells[indexVal + 2, 0].Value = LanguageHelper.GetValue("DEVICE INFORMATION");
                        worksheet.Cells[indexVal + 3, 1].Value = LanguageHelper.GetValue("DEVICE");
                        worksheet.Cells[indexVal + 3, 2].Value = LanguageHelper.GetValue(deviceName);

                        worksheet.Cells[indexVal + 3, 3].Value = LanguageHelper.GetValue("MODEL NUMBER");
                        worksheet.Cells[indexVal + 3, 4].Value = LanguageHelper.GetValue(modelName);

                        worksheet.Cells[indexVal + 3, 5].Value = LanguageHelper.GetValue("FIRMWARE VERSION");

                        worksheet.Cells[indexVal + 3, 6].Value = strfwVersion;

                        worksheet.Cells[indexVal + 3, 7].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                        worksheet.Cells[indexVal + 3, 8].Value = serialNo;

                        worksheet.Cells[indexVal + 3, 9].Value = LanguageHelper.GetValue("RUNNING MODE");
                        worksheet.Cells[indexVal + 3, 10].Value = LanguageHelper.GetValue(strOperational);

                        worksheet.Cells[indexVal + 3, 11].Value = LanguageHelper.GetValue("DIAGNOSTIC MODE");
                        // The diagnostic value goes in column 13, leaving column 12 empty, and the
                        // next pair starts at 14.
                        worksheet.Cells[indexVal + 3, 13].Value = LanguageHelper.GetValue(Diagnostic);

                        worksheet.Cells[indexVal + 3, 14].Value = LanguageHelper.GetValue("DATALOG MODE");
                        worksheet.Cells[indexVal + 3, 15].Value = LanguageHelper.GetValue(datalogMode);

                        worksheet.Cells[indexVal + 3, 16].Value = LanguageHelper.GetValue("STOP REASON");
                        worksheet.Cells[indexVal + 3, 17].Value = LanguageHelper.GetValue(strStopReason);

                        // Language is written only for BW product types. The remaining life and
                        // hibernate times are added only when the device name is exactly "BW
                        // Clip", in columns 20 to 23.
                        if (productTyp == productType)
                        {
                            worksheet.Cells[indexVal + 3, 18].Value = LanguageHelper.GetValue("LANGUAGE");
                            worksheet.Cells[indexVal + 3, 19].Value = language;

                            if (deviceName.Equals("BW Clip"))
                            {
                                worksheet.Cells[indexVal + 3, 20].Value = LanguageHelper.GetValue("REMAINING LIFE TIME");
                                worksheet.Cells[indexVal + 3, 21].Value = RemainingLifeTime;

                                worksheet.Cells[indexVal + 3, 22].Value = LanguageHelper.GetValue("REMAINING HIBERNATE TIME");
                                worksheet.Cells[indexVal + 3, 23].Value = RemainingHibernateTime;
                            }
                        }

                        // Cursor moves 4 rows past the device row: with 2 sensors it goes from 11
                        // to 18, so the log header is row 18 and log entry i goes in row 19 + i.
                        indexVal = indexVal + 7;

                        // One worksheet row per log entry. Header cells in row indexVal are
                        // rewritten on every pass, so an empty log writes no header row at all.
                        for (int i = 0; i < logCsv.Count; i++)
                        {
                            worksheet.Cells[indexVal, 0].Value = LanguageHelper.GetValue("TIMESTAMP");
                            worksheet.Cells[indexVal + i + 1, 0].Value = LanguageHelper.GetValue(Convert.ToString(logCsv[i]["DateTime"]));

                            string strLat = Convert.ToString(logCsv[i]["Latitude"]);
                            string strLong = Convert.ToString(logCsv[i]["Longitude"]);
                            string unitStatusVal = "";

                            unitStatusVal = Convert.ToString(logCsv[i]["AlarmStatus"]);

                            // A 0/0 position is shown as NA for both coordinates; "undefined" is
                            // replaced per coordinate. Latitude and longitude sit in columns 2 and
                            // 4, leaving columns 3 and 5 empty.
                            if (strLat == "0" && strLong == "0")
                            {
                                strLong = LanguageHelper.GetValue("NA");
                                strLat = LanguageHelper.GetValue("NA");
                            }

                            if (strLat == "undefined")
                            {
                                strLat = LanguageHelper.GetValue("NA");
                            }
                            if (strLong == "undefined")
                            {
                                strLong = LanguageHelper.GetValue("NA");
                            }

                            worksheet.Cells[indexVal, 1].Value = LanguageHelper.GetValue("UNIT STATUS");
                            worksheet.Cells[indexVal + i + 1, 1].Value = LanguageHelper.GetValue(unitStatusVal);

                            worksheet.Cells[indexVal, 2].Value = LanguageHelper.GetValue("LATITUDE");
                            worksheet.Cells[indexVal + i + 1, 2].Value = strLat;

                            worksheet.Cells[indexVal, 4].Value = LanguageHelper.GetValue("LONGITUDE");
                            worksheet.Cells[indexVal + i + 1, 4].Value = strLong;


                            // An empty, zero or "undefined" satellite count is shown as NA.
                            string sateliteCount = Convert.ToString(logCsv[i]["GpsSateliteCount"]);

                            if (sateliteCount == "" || sateliteCount == "0" || sateliteCount == "undefined")
                            {

                                sateliteCount = LanguageHelper.GetValue("NA");
                            }

                            worksheet.Cells[indexVal, 6].Value = LanguageHelper.GetValue("SATELLITE COUNT");
                            worksheet.Cells[indexVal + i + 1, 6].Value = sateliteCount;


                            // SensorSummary must be a JSON array for every log row; a missing or
                            // malformed one throws and the whole export answers with error code 1.
                            var sensorSummaryArr = new JArray();

                            sensorSummaryArr = JArray.Parse(Convert.ToString(logCsv[i]["SensorSummary"]));

                            // Sensor columns start at column 8. spaceVal adds, per sensor, the
                            // columns that sensor used beyond one, so each sensor's block starts
                            // after the previous one.
                            var K = 8;
                            int spaceVal = 0;

                            // With a blank device or model name no sensor columns are written for
                            // the row. A name containing "bw" or a model accepted by
                            // IsBWDeviceType sends the row to WriteBWSessionSensorDataLogPoints,
                            // which gets the same row index, cursor and start column and returns
                            // the worksheet to keep writing into.
                            if (!string.IsNullOrWhiteSpace(deviceName) && !string.IsNullOrWhiteSpace(modelName))
                            {
                                if (deviceName.ToLower().Contains("bw") || IsBWDeviceType(modelName))
                                {
                                    worksheet = WriteBWSessionSensorDataLogPoints(logCsv, sensorSummaryArr, worksheet, i, indexVal, K, modelName);
                                }
                                else
                                {
                                    for (int j = 0; j < sensorSummaryArr.Count; j++)
                                    {
                                        var sensorNameVal = Convert.ToString(logCsv[i]["SensorSummary"][j]["SensorCommonInfo"]["SensorName"]);

                                        var sensorNameUnitVal = Convert.ToString(logCsv[i]["SensorSummary"][j]["SensorCommonInfo"]["SensorName"]) + "  " + Convert.ToString(logCsv[i]["SensorSummary"][j]["SensorCommonInfo"]["UnitName"]);

                                        var alarm = Convert.ToString(logCsv[i]["SensorSummary"][j]["AlarmStatus"]);
                                        var currentReading = Convert.ToString(logCsv[i]["SensorSummary"][j]["gridReading"]);

                                        var avgReading = Convert.ToString(logCsv[i]["SensorSummary"][j]["AverageReading"]);

                                        var maxReading = Convert.ToString(logCsv[i]["SensorSummary"][j]["MaximumReading"]);

                                        // On devices whose name contains "rae", a motion sensor's
                                        // real-time value is the log row's AlarmStatus rather than
                                        // its RealTimeReading. A real value of -99 is written as
                                        // an empty cell.
                                        var realReading = deviceName.ToLower().Contains("rae") && sensorNameVal.ToLower().Contains("motion") ? unitStatusVal : Convert.ToString(logCsv[i]["SensorSummary"][j]["RealTimeReading"]);

                                        var minReading = Convert.ToString(logCsv[i]["SensorSummary"][j]["MinimumReading"]);
                                        // TWA and STEL readings pass through CheckAlarmreading
                                        // before being written; the other readings are written as
                                        // received.
                                        var twaReading = CheckAlarmreading((Convert.ToString(logCsv[i]["SensorSummary"][j]["TWAReading"])));
                                        var stelReading = CheckAlarmreading(Convert.ToString(logCsv[i]["SensorSummary"][j]["STELReading"]));

                                        var doseReading = Convert.ToString(logCsv[i]["SensorSummary"][j]["DoseReading"]);

                                        // Every sensor gets Avg, Max, Real and Min in the first
                                        // four columns of its block, headed "name  unit - label".
                                        worksheet.Cells[indexVal, K + j + spaceVal].Value = sensorNameUnitVal + " - " + LanguageHelper.GetValue("Avg");
                                        worksheet.Cells[indexVal + i + 1, K + j + spaceVal].Value = (avgReading);

                                        worksheet.Cells[indexVal, K + j + 1 + spaceVal].Value = sensorNameUnitVal + " - " + LanguageHelper.GetValue("Max");
                                        worksheet.Cells[indexVal + i + 1, K + j + 1 + spaceVal].Value = (maxReading);

                                        worksheet.Cells[indexVal, K + j + 2 + spaceVal].Value = sensorNameUnitVal + " - " + LanguageHelper.GetValue("Real");
                                        worksheet.Cells[indexVal + i + 1, K + j + 2 + spaceVal].Value = (realReading == "-99") ? "" : realReading;

                                        worksheet.Cells[indexVal, K + j + 3 + spaceVal].Value = sensorNameUnitVal + " - " + LanguageHelper.GetValue("Min");
                                        worksheet.Cells[indexVal + i + 1, K + j + 3 + spaceVal].Value = (minReading);

                                        // Sensors other than gamma, VOC, LEL, OXY and O2 add TWA,
                                        // STEL and Status, filling 7 columns and adding 7 to
                                        // spaceVal. The first such sensor fills columns 8 to 14
                                        // and the next starts at 8 + 1 + 7 = 16.
                                        if (!sensorNameVal.Trim().ToLower().Equals("gamma") && !sensorNameVal.Trim().ToLower().Equals("voc") && !sensorNameVal.Trim().ToLower().Equals("lel") && !sensorNameVal.Trim().ToLower().Equals("oxy") && !sensorNameVal.Trim().ToLower().Equals("o2"))
                                        {
                                            worksheet.Cells[indexVal, K + j + 4 + spaceVal].Value = sensorNameUnitVal + " - " + LanguageHelper.GetValue("TWA");
                                            worksheet.Cells[indexVal + i + 1, K + j + 4 + spaceVal].Value = twaReading;

                                            worksheet.Cells[indexVal, K + j + 5 + spaceVal].Value = sensorNameUnitVal + " - " + LanguageHelper.GetValue("STEL");
                                            worksheet.Cells[indexVal + i + 1, K + j + 5 + spaceVal].Value = stelReading;

                                            worksheet.Cells[indexVal, K + j + 6 + spaceVal].Value = sensorNameUnitVal + " - " + LanguageHelper.GetValue("Status"); ;
                                            worksheet.Cells[indexVal + i + 1, K + j + 6 + spaceVal].Value = (LanguageHelper.GetValue(alarm));

                                            spaceVal = spaceVal + 7;

                                        }

                                        else if (sensorNameVal.Trim().ToLower().Equals("voc") || sensorNameVal.Trim().ToLower().Equals("lel") || sensorNameVal.Trim().ToLower().Equals("oxy") || sensorNameVal.Trim().ToLower().Equals("o2"))
                                        {
                                            // VOC, LEL, OXY and O2 add only Status after Min,
                                            // filling 5 columns and adding 5 to spaceVal.
                                            worksheet.Cells[indexVal, K + j + 4 + spaceVal].Value = sensorNameUnitVal + " - " + LanguageHelper.GetValue("Status"); ;
                                            worksheet.Cells[indexVal + i + 1, K + j + 4 + spaceVal].Value = (LanguageHelper.GetValue(alarm));

                                            spaceVal = spaceVal + 5;

                                        }
                                        else if (!sensorNameVal.Trim().ToLower().Equals("gamma"))
                                        {
                                            spaceVal = spaceVal + 8;

                                        }


                                        // Gamma adds Dose and Status after Min, filling 6 columns
                                        // and adding 6 to spaceVal, because none of the branches
                                        // above applied to it.
                                        if (sensorNameVal.Trim().ToLower().Equals("gamma"))
                                        {
                                            worksheet.Cells[indexVal, K + j + 4 + spaceVal].Value = sensorNameUnitVal + " - " + LanguageHelper.GetValue("DOSE");
                                            worksheet.Cells[indexVal + i + 1, K + j + 4 + spaceVal].Value = doseReading;


                                            worksheet.Cells[indexVal, K + j + 5 + spaceVal].Value = sensorNameUnitVal + " - " + LanguageHelper.GetValue("Status");
                                            worksheet.Cells[indexVal + i + 1, K + j + 5 + spaceVal].Value = LanguageHelper.GetValue(alarm);

                                            spaceVal = spaceVal + 6;
                                        }

                                    }
                                }
                            }


                        }

                        // The directory named by pathString is created if absent, and the CSV file
                        // name is that same path with "_History.csv" appended.
                        Directory.CreateDirectory(pathString);

                        string path = pathString + "_History.csv";

                        // The CSV uses the list separator returned by ListSeperatorByLocale and
                        // formats cell values with the culture set from userLocale at the top.
                        excelFile.Save(path, new CsvSaveOptions(ListSeperatorByLocale()) { FormatProvider = System.Globalization.CultureInfo.CurrentCulture });

                        JObject Pathobj = new JObject();
                        JObject jsonResult = new JObject();

                        // The posted guid is consumed and a new one is stored under itself,
                        // matching the lookup done in the request checks. The reply returns the
                        // unchanged session token together with the new guid.
                        string newToken = Convert.ToString(System.Guid.NewGuid());
                        Session.Remove(GuidVal);
                        Pathobj.Add("ErrorCode", 0);
                        Pathobj.Add("Path", path);
                        jsonResult.Add("Token", tokenNum1);
                        jsonResult.Add("guid", newToken);
                        Session[newToken] = newToken;
                        Pathobj.Add("Token", jsonResult);

                        return Pathobj;

                    }
                    catch (Exception ex)
                    {
                        // A failure while building or saving logs the exception and still rotates
                        // the guid, so the client gets error code 1 with a usable token.
                        ApplicationLogger.Instance.LogEntry(LogLevel.Debug, ex, "Save Sesssion CSV Exception: " + ex.Message);
                        JObject errorResult = new JObject();
                        JObject jsonResult = new JObject();
                        string newToken = Convert.ToString(System.Guid.NewGuid());
                        Session.Remove(GuidVal);
                        jsonResult.Add("Token", tokenNum1);
                        jsonResult.Add("guid", newToken);
                        Session[newToken] = newToken;
                        errorResult.Add("Token", jsonResult);
                        errorResult.Add("ErrorCode", 1);
                        return errorResult;
                    }
                }
                else { return null; }
            }
            catch (Exception ex)
            {
                // This reply carries no token object, so the guid stored in the session is left as
                // it was before the call.
                ApplicationLogger.Instance.LogEntry(LogLevel.Debug, ex, "ExportCsvOfHistory Exception: " + ex.Message);
                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }

        
    }
}
