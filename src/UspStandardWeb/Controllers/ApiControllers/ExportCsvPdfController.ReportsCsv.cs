/*
 * Turns a JSON report payload into a CSV file on disk and returns its path with a session token.
 * ExportCsvOfReports parses the payload, asks GetReportNameAndSetColumns for the title and column
 * list, then lays out a title block, a header row, one or more rows per record and a count footer
 * on a GemBox worksheet. It saves the sheet with a separator chosen by ListSeperatorByLocale. The
 * current thread culture, optionally replaced from the caller's locale, shapes dates, numbers and
 * that separator, so it has to be set before any text is written. Timestamps arrive as Unix
 * seconds and go through FromUnixTime before conversion to server local time, and smaller helpers
 * turn event codes, empty readings and file names into display text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web.Mvc;
using com.honeywell.usp.message.models.device.generic;
using UspStandardWeb.BusinessLayers.Utility;
using UspStandardWeb.Models;
using GemBox.Spreadsheet;
using AbstractRange = GemBox.Spreadsheet.AbstractRange;
using ExcelFile = GemBox.Spreadsheet.ExcelFile;
using ExcelWorksheet = GemBox.Spreadsheet.ExcelWorksheet;
using ExcelCell = GemBox.Spreadsheet.ExcelCell;
using CsvSaveOptions = GemBox.Spreadsheet.CsvSaveOptions;
using CsvType = GemBox.Spreadsheet.CsvType;
using NReco.PdfGenerator;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public partial class ExportCsvPdfController : Controller
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Export folder under the machine-wide application data folder; it ends with a backslash
        /// so a file name can be appended directly.
        /// </summary>
        private string pathString = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                    $@"\Honeywell\SafetySuite\DeviceConfigurator\Export\";
        /// <summary>
        /// Computed once per controller instance in the sortable "s" format, with colons swapped
        /// for underscores so the text can sit in a file name.
        /// </summary>
        private string Curdatetime = System.DateTime.Now.ToString("s").Replace(":", "_");

        private string usedinlets = "1";
        private string stelAlarm = "16035";
        private string twaAlarm = "16036";
        private string stelPeriod = "31331";
        private string twaPeriod = "31332";
        private string stelTwaNotAppplicable = "99";
        private string StelTwaAlarmNotApplicableData = "0";

        /// <summary>
        /// Succeeds with ErrorCode 0, the saved file's Path and a Token object carrying a new guid,
        /// and returns ErrorCode 100 when data is null. Any exception thrown inside, such as a
        /// missing key, a non-numeric timestamp, an unknown locale name or a file error, ends in a
        /// null return instead of an error code.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject ExportCsvOfReports(string data, string userLocale = null)
        {
            try
            {
                Newtonsoft.Json.Linq.JObject respObj1 = new Newtonsoft.Json.Linq.JObject();
                if (data == null)
                {
                    respObj1.Add("ErrorCode", 100);
                    return respObj1;
                }

                // Maps column ids to their localized, upper-cased header text. Every id that
                // GetReportNameAndSetColumns can add has an entry here, because the header loop
                // looks each one up with the indexer and a missing key would throw.
                Dictionary<string, string> supportedColumnMapping = new Dictionary<string, string>
                {
                    {"DeviceSerialNumber", LanguageHelper.GetValue("SERIAL NUMBER").ToUpper()},
                    {"DeviceType", LanguageHelper.GetValue("DEVICE TYPE").ToUpper()},
                    {"LastTestDate", LanguageHelper.GetValue("LAST TEST DATE").ToUpper()},
                    {"DeviceTestType", LanguageHelper.GetValue("TEST").ToUpper()},
                    {"DeviceUser", LanguageHelper.GetValue("DEVICE USER").ToUpper()},
                    {"RequiredTestDate", LanguageHelper.GetValue("REQUIRED TEST DATE").ToUpper()},
                    {"RequiredInterval", LanguageHelper.GetValue("REQUIRED INTERVAL").ToUpper()},
                    {"ActualInterval", LanguageHelper.GetValue("ACTUAL INTERVAL").ToUpper()},
                    {"DeviceStatus", LanguageHelper.GetValue("DEVICE STATUS").ToUpper()},
                    {"Duration", LanguageHelper.GetValue("DURATIONSECS").ToUpper()}
                };
                // The culture set here drives the date and time text, DateTime.Now.ToString(), the
                // list separator and the CSV format provider. A null userLocale keeps the thread's
                // culture.
                if (userLocale != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(userLocale);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(userLocale);
                }

                // Expected shape: ReportType, StartTime and EndTime at the top, and under
                // DataResponse a ReportData array plus a ReportRequest holding DeviceType and
                // TestType. A missing key yields null, and the following ToString or indexer call
                // throws, giving a null response.
                JObject obj1 = JObject.Parse(data);
                var reportType = obj1["ReportType"].ToString();
                var startTime = obj1["StartTime"].ToString();
                var endTime = obj1["EndTime"].ToString();

                var dataResponse = obj1["DataResponse"];
                var reportData = dataResponse["ReportData"];
                var reportRequest = dataResponse["ReportRequest"];
                var deviceType = reportRequest["DeviceType"];
                var testType = reportRequest["TestType"];

                List<string> supportedColumns = new List<string>();
                List<string> supportedEventColumns = new List<string>();

                // Fills both column lists as a side effect, so it must run before any header or
                // data row is written.
                string reportName = GetReportNameAndSetColumns(reportType, supportedColumns, supportedEventColumns);

                //write in csv 
                SpreadsheetInfo.SetLicense("YOUR-GEMBOX-LICENSE-KEY");
                ExcelFile excelFile = new ExcelFile();

                ExcelWorksheet wsReports = excelFile.Worksheets.Add("Reports");
                wsReports.DefaultColumnWidth = 7680; // this value is set to standardize the column width in xlsx and csv

                // Row layout: the title goes in row 0, and every metadata line is written at
                // currRow + 1, which leaves row 1 empty. With both times present on a non-event
                // report, FROM lands in row 2, TO in 3, DEVICE TYPE in 4, TEST TYPE in 5 and
                // GENERATED ON in 6.
                int currRow = 0;
                AbstractRange cell = (AbstractRange) wsReports.Cells[currRow++, 0];
                cell.Value = reportName;

                if (!string.IsNullOrEmpty(startTime))
                {
                    DateTime startTimeLocal = FromUnixTime(Convert.ToInt64(startTime));
                    // ToLocalTime uses the server's time zone; the user locale only changes how
                    // the result is formatted.
                    DateTime fromTime = startTimeLocal.ToLocalTime();

                    cell = (wsReports.Cells[currRow + 1, 0]);
                    cell.Value = LanguageHelper.GetValue("FROM");
                    cell = (wsReports.Cells[currRow + 1, 1]);
                    cell.Value = fromTime.ToShortDateString() + " " + fromTime.ToLongTimeString();
                    currRow++;
                }

                // An end time of "0" is treated as absent, while a start time of "0" is still
                // shown as the epoch converted to local time.
                if (!string.IsNullOrEmpty(endTime) && endTime != "0")
                {
                    DateTime endTimeLocal = FromUnixTime(Convert.ToInt64(endTime));
                    DateTime toTime = endTimeLocal.ToLocalTime();

                    cell = (wsReports.Cells[currRow + 1, 0]);
                    cell.Value = LanguageHelper.GetValue("TO");
                    cell = (wsReports.Cells[currRow + 1, 1]);
                    cell.Value = toTime.ToShortDateString() + " " + toTime.ToLongTimeString();
                    currRow++;
                }

                cell = (wsReports.Cells[currRow + 1, 0]);
                cell.Value = LanguageHelper.GetValue("DEVICE TYPE");
                cell = (wsReports.Cells[currRow + 1, 1]);
                cell.Value = deviceType.ToString().ToUpper();
                currRow++;

                // The event report has no single test type, so this line is skipped and the
                // following rows move up by one.
                if (reportType != "AllDevicesEvents")
                {
                    cell = (wsReports.Cells[currRow + 1, 0]);
                    cell.Value = LanguageHelper.GetValue("TEST TYPE");
                    cell = (wsReports.Cells[currRow + 1, 1]);
                    cell.Value = testType.ToString().ToUpper();
                    currRow++;
                }

                cell = (wsReports.Cells[currRow + 1, 0]);
                cell.Value = LanguageHelper.GetValue("GENERATED ON");
                cell = (wsReports.Cells[currRow + 1, 1]);
                cell.Value = DateTime.Now.ToString();

                // GENERATED ON does not advance currRow. In the trace above currRow is 5, so it
                // becomes 8 and the header goes in row 9, leaving rows 7 and 8 empty.
                currRow +=3;//To add one empty line before the header row in the excel

                // ReportData must be a JSON array; any other token throws InvalidCastException
                // here, which ends in a null response.
                JArray jArray = (JArray)reportData;
                var wsColumn = 0;
                foreach (var column in supportedColumns)
                {
                    // In the event report the LastTestDate column holds the event's start, so only
                    // its header text changes; the data loop still reads LastTestDate.
                    if (column == "LastTestDate" && reportType == "AllDevicesEvents")
                    {
                        cell = (wsReports.Cells[currRow + 1, wsColumn]);
                        cell.Value = LanguageHelper.GetValue("START TIME");
                    }
                    else
                    {
                        cell = (wsReports.Cells[currRow + 1, wsColumn]);
                        cell.Value = supportedColumnMapping[column];
                    }
                    wsColumn++;
                }

                // Event columns follow the record columns, and then come three fixed headers for
                // the sensor columns that the data loop fills from SensorProps.
                if (reportType == "AllDevicesEvents")
                {
                    foreach (var column in supportedEventColumns)
                    {
                        wsReports.Cells[currRow + 1, wsColumn].Style.Font.Color = SpreadsheetColor.FromName((ColorName)71);
                        cell = (wsReports.Cells[currRow + 1, wsColumn]);
                        cell.Value = supportedColumnMapping[column];
                        wsColumn++;
                    }
                    
                    cell = (wsReports.Cells[currRow + 1, wsColumn]); cell.Value = LanguageHelper.GetValue("EVENT TYPE");
                    cell = (wsReports.Cells[currRow + 1, wsColumn+1]); cell.Value = LanguageHelper.GetValue("SENSOR NAME");
                    cell = (wsReports.Cells[currRow + 1, wsColumn + 2]); cell.Value = LanguageHelper.GetValue("PEAK VALUE");
                }

                // Each record first advances currRow, so the first record lands in the row after
                // the header (row 10 in the trace above).
                foreach (var jToken in jArray)
                {
                    currRow++;

                    wsColumn = 0;
                    foreach (var column in supportedColumns)
                    {
                        // Both date columns hold Unix seconds and are shown as a local short date
                        // plus long time.
                        if (column == "LastTestDate" || column == "RequiredTestDate")
                        {
                            var lastTimestamp = FromUnixTime(Convert.ToInt64(jToken[column]));
                            var lastTestLocalTime = lastTimestamp.ToLocalTime();
                            cell = (wsReports.Cells[currRow + 1, wsColumn]);
                            cell.Value = lastTestLocalTime.ToShortDateString() + " " + lastTestLocalTime.ToLongTimeString();
                        }
                        else if (column == "DeviceTestType")
                        {
                            cell = (wsReports.Cells[currRow + 1, wsColumn]);
                            cell.Value = jToken[column].ToString().ToUpper();
                        }
                        else
                        {
                            cell = (wsReports.Cells[currRow + 1, wsColumn]);
                            cell.Value = jToken[column];
                        }
                        wsColumn++;
                    }

                    // An event record spans one row per sensor entry: the record and event cells
                    // go on its first row and the sensor triples stack below in the same columns.
                    if (reportType == "AllDevicesEvents")
                    {
                        // EventReportData and SensorProps are each read back from their string
                        // form, so either an embedded object or a JSON string holding one parses.
                        // SensorProps is nested one level deeper under a second SensorProps key.
                        var eventReport = JObject.Parse(jToken["EventReportData"].ToString());
                        string sensorPropsData = JObject.Parse(eventReport["SensorProps"].ToString())["SensorProps"].ToString();
                        var sensorProps = JsonConvert.DeserializeObject<Dictionary<string, EventDescription>>(sensorPropsData);

                        foreach(var column in supportedEventColumns) //writing device, event level data.
                        {
                            if(jToken[column] == null)
                            {
                                cell = (wsReports.Cells[currRow + 1, wsColumn]);
                                cell.Value = LanguageHelper.GetValue("NA");
                            }
                            if(column == "EventType")
                            {
                                cell = (wsReports.Cells[currRow + 1, wsColumn]);
                                cell.Value = GetEventNameByType(jToken[column].ToString());
                            }
                            else
                            {
                                cell = (wsReports.Cells[currRow + 1, wsColumn]);
                                cell.Value = jToken[column];
                            }
                            wsColumn++;
                        }

                        // The Duration column above had the record's own value; the event's
                        // duration replaces it in the same column.
                        cell = (wsReports.Cells[currRow + 1, wsColumn - 1]);//For Duration
                        cell.Value = eventReport["Duration"];

                        // Holds the column, not the row, where the three sensor columns begin;
                        // each sensor entry returns to it and then moves down one row.
                        int sensorPropsRow = wsColumn;
                        foreach(var sensorProp in sensorProps) // Writing Sensor Props Data
                        {
                            wsColumn = sensorPropsRow;
                            
                            cell = (wsReports.Cells[currRow + 1, wsColumn]);
                            cell.Value = GetEventNameByType(sensorProp.Value.EventType);
                            wsColumn++;

                            cell = (wsReports.Cells[currRow + 1, wsColumn]);
                            cell.Value = sensorProp.Value.SensorName;
                            wsColumn++;

                            cell = (wsReports.Cells[currRow + 1, wsColumn]);
                            cell.Value = sensorProp.Value.SensorResponse;
                            wsColumn++;

                            currRow++;
                        }
                        // Steps back over the last sensor row's advance so the next record's
                        // currRow++ lands directly below it. For example, a record starting at row
                        // 10 with three sensors fills rows 10 to 12, and the next record starts at
                        // row 13.
                        currRow--;
                    }
                }

                // If the last record was written at row L + 1, currRow is L, so the footer goes in
                // row L + 3 with row L + 2 left empty. Its count is the number of records, not the
                // number of sensor rows.
                currRow += 2;//To add one empty line before the report-count footer in the excel
                cell = (AbstractRange)(wsReports.Cells[currRow + 1, 0]);
                cell.Value = LanguageHelper.GetValue("Total number of reports");
                cell = (AbstractRange)(wsReports.Cells[currRow + 1, 1]);
                cell.Value = jArray.Count;

                // Does nothing if the folder already exists.
                Directory.CreateDirectory(pathString);

                // Spaces and slashes are removed, so a title "A B/C" gives "ABCReport.csv". Every
                // export with the same title reuses the same path.
                string reportfilename = reportName.Replace(" ", string.Empty).Replace("/", "");
                var filePath = pathString + reportfilename + "Report.csv";

                // The separator and the format provider both come from the current culture, so the
                // culture set above decides how the CSV is delimited and how numbers and dates in
                // cells are written.
                excelFile.Save(filePath, new CsvSaveOptions(ListSeperatorByLocale())
                {
                    FormatProvider = CultureInfo.CurrentCulture
                });
                
                // The new guid is kept in session state under its own value, so a later request in
                // the same session can look up the token returned here.
                JObject tokenObj = new JObject();
                string guid = Convert.ToString(Guid.NewGuid());
                respObj1.Add("ErrorCode", 0);
                respObj1.Add("Path", filePath);
                tokenObj.Add("guid", guid);
                Session[guid] = guid;
                respObj1.Add("Token", tokenObj);
                return respObj1;
            }
            catch (Exception)
            {
                
            }
            // Reached only after an exception has been caught.
            return null;
        }

        /// <summary>
        /// Every report starts with serial number, device type, last test date and device user, in
        /// that order, and each case appends report-specific columns after them. An unrecognized
        /// reportType keeps those four columns and returns an empty name.
        /// </summary>
        private static string GetReportNameAndSetColumns(string reportType, List<string> supportedColumns, List<string> supportedEventColumns)
        {
            supportedColumns.Add("DeviceSerialNumber");
            supportedColumns.Add("DeviceType");
            supportedColumns.Add("LastTestDate");
            supportedColumns.Add("DeviceUser");

            string reportName = "";
            switch (reportType)//Latest Test For Active Device
            {
                // The label must match the incoming ReportType exactly as spelled here.
                case "Lastest Test For Active Device":
                    supportedColumns.Add("DeviceTestType");

                    reportName = LanguageHelper.GetValue("Latest Test For Active Devices");
                    break;

                //Devices Not BumpedCalibrated After Date
                case "DevicesNeitherBumpedNorCalibratedAfterDate":
                    supportedColumns.Add("DeviceTestType");

                    reportName = LanguageHelper.GetValue("Devices Not BumpedCalibrated After Date");
                    break;

                //Devices Not BumpedCalibrated Within Interval
                case "DevicesNeitherBumpedNorCalibratedWithinInterval":
                    reportName = LanguageHelper.GetValue("Devices Not BumpedCalibrated Within Interval");

                    supportedColumns.Add("DeviceTestType");
                    supportedColumns.Add("DeviceUser");
                    supportedColumns.Add("RequiredTestDate");
                    supportedColumns.Add("RequiredInterval");
                    supportedColumns.Add("ActualInterval");
                    break;

                //Devices With No Activity
                case "NonActiveDevices":
                    reportName = LanguageHelper.GetValue("Devices With No Activity");

                    supportedColumns.Add("DeviceTestType");
                    supportedColumns.Add("DeviceStatus");
                    // This report has no test date to show, so the base column is dropped while
                    // the order of the other columns is kept.
                    supportedColumns.Remove("LastTestDate");

                    break;
                // Duration goes into the event column list, so it is written after the record
                // columns and only for this report.
                case "AllDevicesEvents":
                    reportName = LanguageHelper.GetValue("Multidevice Gas Alarm Event Report");

                    supportedEventColumns.Add("Duration");

                    break;
            }

            return reportName;
        }

        /// <summary>
        /// Treats the value as whole seconds since the Unix epoch and returns a UTC DateTime; for
        /// example, 86400 gives 2 January 1970 at 00:00 UTC.
        /// </summary>
        private static DateTime FromUnixTime(long unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Parses the text as an integer and maps the matching EventType to fixed English text that
        /// is not localized. Any value without a case becomes "Alarm", and text that is not a
        /// number throws FormatException.
        /// </summary>
        private static string GetEventNameByType(string eventType)
        {
            EventType type = (EventType)Convert.ToInt32(eventType);
            string eventName = "";
            switch(type)
            {
                case EventType.HIGH_ALARM:
                    eventName = "High Alarm";
                break;

                case EventType.LOW_ALARM:
                    eventName = "Low Alarm";
                break;

                case EventType.EXTRA_HIGH_ALARM:
                    eventName = "Extra High Alarm";
                break;

                case EventType.EXTRA_LOW_ALARM:
                    eventName = "Extra Low Alarm";
                break;

                case EventType.TWA_ALARM:
                    eventName = "Twa Alarm";
                break;

                case EventType.STEL_ALARM:
                    eventName = "Stel Alarm";
                break;

                case EventType.STEL_HIGH_ALARM:
                    eventName = "Stel High Alarm";
                break;

                case EventType.STEL_LOW_ALARM:
                    eventName = "Stel Low Alarm";
                break;

                case EventType.MAN_DOWN_ALARM:
                    eventName = "Mandown Alarm";
                break;

                case EventType.CUSTOM_OVERRANGE:
                    eventName = "Custom Overrange";
                break;

                case EventType.MULTI_ALARM:
                    eventName = "Multi Alarm";
                break;

                case EventType.NO_ALARM:
                    eventName = "No Alarm";
                break;

                case EventType.PEAK_EXPOSURE:
                    eventName = "Peek Exposure";
                break;

                case EventType.SENSOR_ALARM:
                    eventName = "Sensor Alarm";
                break;

                case EventType.ZERO:
                    eventName = "Zero";
                break;

                case EventType.R1_OVERLIMIT_OVERRRANGE:
                    eventName = "Overrange Overlimit";
                break;

                case EventType.SENSOR_NEGATIVE_ALARM:
                    eventName = "Negative Alarm";
                break;

                default:
                    eventName = "Alarm";
                break;
            }

            return eventName;
        }

        /// <summary>
        /// A culture whose list separator is ";" (for example de-DE) gives semicolon-delimited
        /// output, and any other separator falls back to comma-delimited.
        /// </summary>
        public  CsvType ListSeperatorByLocale()
        {
            CsvType SeparatorSet = new CsvType();
            string sep = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            if (sep == ";")
            {
                SeparatorSet = CsvType.SemicolonDelimited;
            }
            else
            {
                SeparatorSet = CsvType.CommaDelimited;
            }
            //Just for debugging, creates a log file of the set seperator and locale. 
            System.IO.File.WriteAllText("C:\\ProgramData\\HONEYWELL\\SafetySuite\\DeviceConfigurator\\SeperatorMVC.txt",
                string.Format("Locale: {0}  Seperator: {1}", CultureInfo.CurrentCulture.Name, SeparatorSet));
            // Each call overwrites a text file at a fixed path with the culture name and chosen
            // type. If that write fails, the exception leaves this method, and in
            // ExportCsvOfReports it ends in a null response.
            return SeparatorSet;

        }

        /// <summary>
        /// An empty string or "-99" becomes the localized NA text; any other value, including null,
        /// is returned unchanged.
        /// </summary>
        private string CheckAlarmreading(string sensorSetPointValue)
        {
            if (sensorSetPointValue != "" && sensorSetPointValue != "-99")
            {
                sensorSetPointValue = Convert.ToString(sensorSetPointValue);
                return sensorSetPointValue;
            }
            return LanguageHelper.GetValue("NA");
        }

        /// <summary>
        /// Only names ending in ".xlsx", ignoring case and surrounding spaces, count as "excel";
        /// every other name is "csv".
        /// </summary>
        private string GetContentType(string fileName)
        {
            if (fileName.Trim().EndsWith(".xlsx", StringComparison.InvariantCultureIgnoreCase))
                return "excel";
            return "csv";
        }

        /// <summary>
        /// Keeps the part after the last backslash and returns everything from its first dot, so
        /// "C:\x\report.v2.csv" gives ".v2.csv". A name without a dot makes IndexOf return -1, and
        /// Substring then throws.
        /// </summary>
        private string GetFileExtension(string fileName)
        {
            fileName = fileName.Split('\\').Last();
            return (fileName.Substring(fileName.IndexOf(".", StringComparison.Ordinal)));
        }

        /// <summary>
        /// Null, empty or any casing of "null" becomes the localized NA text; other input is
        /// returned as is.
        /// </summary>
        private string GetCellDisplayValue(string strInstrmentTested)
        {
            var strlbl1 = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(strInstrmentTested) && Convert.ToString(strInstrmentTested).ToLower() != "null")
                {
                    strlbl1 = strInstrmentTested;
                }
                else
                {
                    strlbl1 = LanguageHelper.GetValue("NA");
                }
                return strlbl1;
            }
            catch (Exception)
            {
                strlbl1 = LanguageHelper.GetValue("NA");
            }
            return strlbl1;
        }
    }
}
