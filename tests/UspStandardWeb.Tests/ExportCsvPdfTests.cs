/*
 * Drives the export actions of the web app end to end through a signed-in Browser on the shared
 * "web" fixture. Call opens the index page for a fresh token, puts it inside the posted data JSON
 * with an optional locale field and posts to an ExportCsvPdf action. Download checks ErrorCode 0,
 * fetches the written file by the returned Path and splits it into CRLF rows, and Row finds
 * section headers so that assertions address rows relative to them. The constant records are
 * single-quoted JSON, which JObject.Parse accepts, and tests derive variants from them with string
 * Replace, which leaves the text unchanged if its search text stops matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using com.honeywell.usp.message.models.device.generic;
using Newtonsoft.Json.Linq;
using Xunit;

namespace UspStandardWeb.Tests
{
    /// <summary>
    /// CSV and PDF exports: the page posts the device's records (as it got them from the service)
    /// and downloads the file the action wrote.
    /// </summary>
    [Collection("web")]
    public class ExportCsvPdfTests
    {
        /// <summary>
        /// The device record nested in Session; its single sensor feeds the calibration and sensor
        /// sections of the history export.
        /// </summary>
        private const string Device = "{'DeviceCommonInfo':{'ProductType':1,'ProductName':'BW Ultra','ModelName':'BW Ultra','SerialNumber':'U091-T8',"
            + "'FirmwareVersion':{'FormattedVersion':'2.4.1'}},'RunningMode':'Normal','DiagnosticMode':'false','DatalogMode':'Continuous','StopReason':'Docked',"
            + "'Language':'English','SensorInformation':[{'SensorCommonInfo':{'SensorName':'H2S','UnitName':'ppm'},'CalibrationInformation':"
            + "{'_LastCalibrationDate':'2026-11-02','MeasurementGas':'H2S','CorrectionFactor':'1.00','SensorSetPoint':[{'SetPointId':'Span','SetPointValue':'25'}]}}]}";
        /// <summary>
        /// Session with Interval -99 and one assigned user; the first row after SESSION SUMMARY
        /// shows the interval as N/A and the user's first and last names joined.
        /// </summary>
        private const string Session = "{'SessionIndex':4,'_start':'2026-11-03 08:00','_end':'2026-11-03 16:00','SessionInformation':{'Duration':'08:00:00',"
            + "'AssignedTo':[{'User':{'FirstName':'Jo','LastName':'Smith'}}],'Interval':'-99','Records':1,'DeviceInformation':" + Device + "}}";
        /// <summary>
        /// One log record at a 0,0 position with no satellites and -99 real-time and STEL readings,
        /// so every history test can check how those special values are written.
        /// </summary>
        private const string Log = "[{'DateTime':'2026-11-03 08:01:00','Latitude':'0','Longitude':'0','AlarmStatus':'Low Alarm','GpsSateliteCount':'0','SensorSummary':"
            + "[{'SensorCommonInfo':{'SensorName':'H2S','UnitName':'ppm'},'AlarmStatus':'Low Alarm','AverageReading':'11.2','MaximumReading':'12',"
            + "'RealTimeReading':'-99','MinimumReading':'0.5','TWAReading':'0.4','STELReading':'-99'}]}]";
        // Set points: 16031 low, 16032 high, 16035 STEL and 16036 TWA alarms; 31331 STEL and 31332 TWA periods; 20103 lower test.
        private const string Test = "{'currentDate':'2026-11-04 10:00','_TestDate':'2026-11-03 07:55','TestResult':'Pass','HardwareVersion':'B','_SensorSummary':["
            + "{'SensorCommonInfo':{'SensorName':'H2S','UnitName':'ppm'},'EnabledFlag':'Enabled','TestResult':'Pass','OverdueDueIn':'30','_OverdueDate':'2026-12-03',"
            + "'SensorSetPoint':[{'SetPointId':'16031','SetPointValue':'10'},{'SetPointId':'16032','SetPointValue':'-99'},{'SetPointId':'16032','SetPointValue':'15'},"
            + "{'SetPointId':'16035','SetPointValue':'0'},{'SetPointId':'31331','SetPointValue':'15'},{'SetPointId':'31332','SetPointValue':'99'},{'SetPointId':'20103','SetPointValue':'5'}],"
            + "'SensorRaw':[{'SensorTestDataType':'3','TestGasInlet':'1','_SensorTestResult':'Pass','GasConcentration':'0','AfterTestReading':'0.1'}]},"
            + "{'SensorCommonInfo':{'SensorName':'O2','UnitName':'%Vol'},'EnabledFlag':'Enabled','TestResult':'N/A','OverdueDueIn':'30','_OverdueDate':'2026-12-03',"
            + "'SensorSetPoint':[{'SetPointId':'16031','SetPointValue':'19.5'},{'SetPointId':'31331','SetPointValue':'15'}],"
            + "'SensorRaw':[{'SensorTestDataType':'2','TestGasInlet':'1','_SensorTestResult':'Pass'}]}]}";
        /// <summary>
        /// Posted as JSON text under InstrumentTested, not as an object; its four fields, with
        /// HardwareVersion from Test, fill the INSTRUMENT TESTED row.
        /// </summary>
        private const string Instrument = "{'SessionProductName':'BW Ultra','model_number':'BW Ultra','serial_number':'U091-T8','firmwareversion':'2.4.1'}";

        /// <summary>
        /// xUnit hands the same fixture instance to every class in the "web" collection.
        /// </summary>
        private readonly WebAppFixture app;

        public ExportCsvPdfTests(WebAppFixture app)
        {
            this.app = app;
        }

        /// <summary>Signs in as the sign-in page does: the user check (which loads the texts), then the password.</summary>
        private Browser SignIn()
        {
            // Each test builds its own Browser over the fixture's web app and signs in anew.
            var browser = new Browser(app.Web);
            browser.SignIn("administrator", "Admin#2026");
            return browser;
        }

        /// <summary>Takes a fresh token pair from a page and posts the export with it.</summary>
        private static JObject Call(Browser browser, string action, string data, string locale = "en-US", string localeField = "userLocale", bool ajax = true)
        {
            // Opening a page before reading browser.Token is what gives each post a token it has
            // not yet used.
            browser.Open("/Index/Index");
            JObject json = JObject.Parse(data);
            // The token travels inside the data JSON rather than as its own form field, replacing
            // any token already there.
            json["token"] = browser.Token;
            var form = new Dictionary<string, string> { { "data", json.ToString() } };
            // A null locale sends no locale field at all; localeField lets the PDF exports send
            // "locale" instead of "userLocale".
            if (locale != null) form[localeField] = locale;
            // An explicit cast of a null JToken gives null, so an action that answers no JSON
            // returns null here instead of throwing.
            return (JObject)browser.Post("/ExportCsvPdf/" + action, form, ajax).Json;
        }

        private static string Filters(params string[] on)
        {
            // Each named filter becomes a true property, e.g. Filters("Sensor") gives {"Sensor":
            // true}; it is returned as text because Filtercontent is posted as a string.
            return new JObject(on.Select(f => new JProperty(f, true))).ToString();
        }

        private static string TestData(string field, string[] filters, string productType = "1", string test = Test)
        {
            // The test record goes under the field name the action reads (ExportBumpCsvData,
            // ExportCalCsvData or ExportBumpPdfData), while Instrument and the filters stay JSON
            // strings.
            return new JObject { { "productType", productType }, { field, JObject.Parse(test) }, { "InstrumentTested", Instrument }, { "Filtercontent", Filters(filters) } }.ToString();
        }

        private static List<string> Download(Browser browser, JObject answer, string contentType = "Text/csv")
        {
            // A failed export fails here, before any download is tried.
            Assert.Equal(0, (int)answer["ErrorCode"]);
            // The returned Path is URL-encoded so that it survives as one query value.
            WebResponse file = browser.Open("/ExportCsvPdf/CSVDownload?Path=" + HttpUtility.UrlEncode((string)answer["Path"]));
            // Assert.Equal compares ordinally, so the header must be exactly "Text/csv" in this
            // case.
            Assert.Equal(contentType, file.Headers["Content-Type"]);
            // The byte order mark is dropped from the first row, and StringSplitOptions.None keeps
            // blank rows, so blank separator lines keep their indexes.
            return file.Body.TrimStart('\uFEFF').Split(new[] { "\r\n" }, StringSplitOptions.None).ToList();
        }

        private static int Row(List<string> rows, string start)
        {
            // Returns the first row with the prefix, or -1 when none has it; prefixes such as
            // "TIMESTAMP," include the separator so they cannot match a section title.
            return rows.FindIndex(r => r.StartsWith(start));
        }

        [Fact]
        public void HistoryExportWritesTheSessionSectionsInOrderAndDownloadsAsCsv()
        {
            Browser browser = SignIn();
            // Session and Log are added as string values, so InfoCsv and LogCsv are posted as JSON
            // text inside the data JSON.
            string data = new JObject { { "InfoCsv", Session }, { "LogCsv", Log } }.ToString();

            List<string> rows = Download(browser, Call(browser, "ExportCsvOfHistory", data));

            int[] sections = { Row(rows, "SESSION SUMMARY"), Row(rows, "CALIBRATION DETAILS"), Row(rows, "SENSOR DETAILS"), Row(rows, "DEVICE INFORMATION"), Row(rows, "TIMESTAMP,") };
            // Each section takes three rows; the log header is row 16, so the single log record is
            // row 17.
            Assert.Equal(new[] { 2, 5, 8, 11, 16 }, sections);
            // Interval -99 is N/A; a 0,0 position and no satellites are NA; real -99 is empty, STEL -99 is NA.
            Assert.StartsWith(",ASSIGNED TO,Jo Smith,START TIME,2026-11-03 08:00,DURATION,08:00:00,RECORDS,1,INTERVAL,N/A,", rows[3]);
            // After the position cells come the sensor's average 11.2, maximum 12, real-time,
            // minimum 0.5, TWA 0.4 and STEL, then the sensor's alarm status.
            Assert.Equal("2026-11-03 08:01:00,Low Alarm,NA,,NA,,NA,,11.2,12,,0.5,0.4,NA,Low Alarm", rows[17]);

            // Another maker's device whose first sensor, O2, has no TWA or STEL columns.
            string session = Session.Replace("'ProductName':'BW Ultra','ModelName':'BW Ultra'", "'ProductName':'MultiRAE','ModelName':'MultiRAE'");
            // The Replace puts an O2 summary ahead of the H2S one, so O2 becomes the first sensor
            // of the log record.
            string log = Log.Replace("'SensorSummary':[{", "'SensorSummary':[{'SensorCommonInfo':{'SensorName':'O2','UnitName':'%Vol'},'AlarmStatus':'Normal','AverageReading':'20.9',"
                + "'MaximumReading':'21','RealTimeReading':'20.8','MinimumReading':'20.1'},{");
            rows = Download(browser, Call(browser, "ExportCsvOfHistory", new JObject { { "InfoCsv", session }, { "LogCsv", log } }.ToString()));
            // O2 gives five cells (20.9, 21, 20.8, 20.1, Normal) with no TWA or STEL, then H2S
            // gives the same seven cells as before.
            Assert.Equal("2026-11-03 08:01:00,Low Alarm,NA,,NA,,NA,,20.9,21,20.8,20.1,Normal,,11.2,12,,0.5,0.4,NA,Low Alarm", rows[17]);
        }

        [Fact]
        public void TheSeparatorAndTheDatesFollowTheUserLocale()
        {
            Browser browser = SignIn();
            string data = new JObject { { "InfoCsv", Session }, { "LogCsv", Log } }.ToString();

            // en-GB keeps the comma; de-DE switches the separator to a semicolon.
            Assert.StartsWith(",ASSIGNED TO,Jo Smith,", Download(browser, Call(browser, "ExportCsvOfHistory", data, "en-GB"))[3]);
            Assert.StartsWith(";ASSIGNED TO;Jo Smith;", Download(browser, Call(browser, "ExportCsvOfHistory", data, "de-DE"))[3]);

            // Posted without Call, so the data carries no token, yet the download below still
            // succeeds.
            var report = new JObject { { "ReportType", "Lastest Test For Active Device" }, { "StartTime", "1793750400" }, { "EndTime", "0" }, { "DataResponse", JObject.Parse(
                "{'ReportData':[{'DeviceSerialNumber':'U091-T8','DeviceType':'BW Ultra','LastTestDate':1793779200,'DeviceUser':'Jo Smith','DeviceTestType':'bump'}],"
                + "'ReportRequest':{'DeviceType':'BW Ultra','TestType':'bump'}}") } };
            JObject answer = (JObject)browser.Post("/ExportCsvPdf/ExportCsvOfReports", new Dictionary<string, string> { { "data", report.ToString() }, { "userLocale", "de-DE" } }).Json;
            List<string> rows = Download(browser, answer);
            // The regex pins the de-DE day.month.year order and the semicolons but not the digits
            // of the time; the lowercase test type comes out as BUMP.
            Assert.Matches(@"^U091-T8;BW Ultra;\d\d\.\d\d\.2026 \d\d:\d\d:\d\d;Jo Smith;BUMP$", rows[Row(rows, "SERIAL NUMBER;") + 1]);
            // The total row uses the same locale separator as the data rows.
            Assert.Equal("Total number of reports;1", rows[Row(rows, "Total")]);
        }

        [Fact]
        public void AlldayExportAppendsEachLaterCallBelowTheRowsAlreadyWritten()
        {
            Browser browser = SignIn();
            // AllLogCsv wraps the log array as {"data": [...]}, and CallCount marks whether this
            // is the first call or a later one.
            Func<string, string> data = call => new JObject { { "CallCount", call }, { "AllInfoCsv", Session }, { "AllLogCsv", new JObject { { "data", JArray.Parse(Log) } }.ToString() } }.ToString();

            Download(browser, Call(browser, "ExportCsvOfAllday", data("firstcall")));
            // The "next" call appends to the file the "firstcall" call wrote, so its download
            // holds both sessions.
            List<string> rows = Download(browser, Call(browser, "ExportCsvOfAllday", data("next")));

            // The second SESSION SUMMARY is the one the later call wrote.
            int second = rows.FindLastIndex(r => r == "SESSION SUMMARY");
            Assert.Equal(2, rows.Count(r => r == "SESSION SUMMARY"));
            // The log header names the session by its SessionIndex, 4.
            Assert.Equal("LOG INFORMATION,Session 4", rows[Row(rows, "LOG INFORMATION")]);
            // Above the second session come three blank rows, and above those the last log row of
            // the first call.
            Assert.Equal("2026-11-03 08:01:00,Low Alarm,NA,,NA,,NA,,11.2,12,,0.5,0.4,NA,Low Alarm", rows[second - 4]);
            Assert.Equal(new[] { "", "", "" }, rows.Skip(second - 3).Take(3));
        }

        [Fact]
        public void BumpTestCsvWritesTheChosenSectionsWithTheAlarmAndPeriodChecks()
        {
            Browser browser = SignIn();

            // Without the Summary filter the bump test summary section is left out, as the next
            // assertion checks.
            List<string> rows = Download(browser, Call(browser, "ExportCsvOfBumpTest", TestData("ExportBumpCsvData", new[] { "Instrument", "Sensor", "Alarmsettingchkbox" })));

            Assert.Equal(-1, Row(rows, "BUMP TEST SUMMARY"));
            Assert.Equal(3, Row(rows, "INSTRUMENT TESTED"));
            // The hardware version comes from the test record, the other values from Instrument.
            Assert.Equal(",PRODUCT NAME,BW Ultra,MODEL NAME,BW Ultra,SERIAL NUMBER,U091-T8,FIRMWARE,2.4.1,HARDWARE VERSION,B", rows[4]);
            int sensors = Row(rows, "SENSOR INFORMATION"), alarms = Row(rows, ",ALARM SETTINGS");
            Assert.True(sensors > 4 && alarms > sensors);
            // A TWA period of 99 is not applicable; a sensor whose result is N/A shows no periods.
            Assert.Equal(",H2S ppm,Enabled,Pass,30,15,NA,2026-12-03", rows[sensors + 1]);
            // O2's result is N/A, so both period cells are NA even though its STEL period is 15.
            Assert.Equal(",O2 %Vol,Enabled,N/A,30,NA,NA,2026-12-03", rows[sensors + 2]);
            // -99 is skipped for a later value of the same set point; a STEL alarm of 0 and a missing one are NA.
            Assert.Equal(",H2S ppm,10,15,NA,NA", rows[alarms + 1]);
            // O2 has only a low alarm of 19.5; its high, STEL and TWA alarms are missing and come
            // out as NA.
            Assert.Equal(",O2 %Vol,19.5,NA,NA,NA", rows[alarms + 2]);
        }

        [Fact]
        public void CalibrationCsvGivesASensorWithoutAZeroReadingAnNARowAndEachReadingTheRowOfItsSensor()
        {
            Browser browser = SignIn();
            // H2S's span reading comes before its zero reading.
            string test = Test.Replace("'SensorRaw':[{'SensorTestDataType':'3'", "'SensorRaw':[{'SensorTestDataType':'2','TestGasInlet':'2','GasConcentration':'25'},{'SensorTestDataType':'3'");

            List<string> rows = Download(browser, Call(browser, "ExportCsvOfCalibration", TestData("ExportCalCsvData", new[] { "Detailed", "ZeroCalibration", "SpanCalibration" }, test: test)));

            int zero = Row(rows, "ZERO CALIBRATION RESULTS");
            // With the Detailed filter on and no Summary filter, the zero calibration section
            // starts at row 8.
            Assert.Equal(8, zero);
            Assert.Equal("ZERO CALIBRATION RESULTS,SENSORS ENABLED,GAS INLET,RESULT,CONCENTRATION,LOWER TEST,HIGHER TEST,AFTER CALIBRATION", rows[zero]);
            // Inlet 1, result Pass and concentration 0 come from the type-3 reading, the lower
            // test 5 from set point 20103, and 0.1 from its after-test reading.
            Assert.Equal(",H2S ppm,1,Pass,0,5,NA,0.1", rows[zero + 1]);
            // O2 has no type-3 reading, so every cell of its zero row is NA.
            Assert.Equal(",O2 %Vol,NA,NA,NA,NA,NA,NA", rows[zero + 2]);
            int span = Row(rows, "SPAN CALIBRATION RESULTS");
            // The inserted type-2 reading fills the H2S span row (inlet 2, concentration 25); it
            // has no after-test reading, so the last cell is NA.
            Assert.Equal(",H2S ppm,2,Pass,25,5,NA,NA", rows[span + 1]);
            // O2's own type-2 reading fills its span row; the result cell shows N/A while the
            // reading's result is Pass.
            Assert.Equal(",O2 %Vol,1,N/A,NA,NA,NA,NA", rows[span + 2]);
        }

        [Fact]
        public void EventReportNamesTheEventsAndListsOneRowPerSensor()
        {
            Browser browser = SignIn();
            // SensorProps is JSON text nested inside EventReportData, which is itself JSON text;
            // event types are sent as the enum's numbers, as strings.
            string props = new JObject { { "SensorProps", new JObject {
                { "1", new JObject { { "EventType", ((int)EventType.HIGH_ALARM).ToString() }, { "SensorName", "H2S" }, { "SensorResponse", "31" } } },
                { "2", new JObject { { "EventType", ((int)EventType.STEL_ALARM).ToString() }, { "SensorName", "CO" }, { "SensorResponse", "60" } } } } } }.ToString();
            var row = new JObject { { "DeviceSerialNumber", "U091-T8" }, { "DeviceType", "BW Ultra" }, { "LastTestDate", 1793779200 }, { "DeviceUser", "Jo Smith" },
                { "EventReportData", new JObject { { "Duration", 42 }, { "SensorProps", props } }.ToString() } };
            var report = new JObject { { "ReportType", "AllDevicesEvents" }, { "StartTime", "" }, { "EndTime", "" },
                { "DataResponse", new JObject { { "ReportData", new JArray(row) }, { "ReportRequest", new JObject { { "DeviceType", "BW Ultra" }, { "TestType", "" } } } } } };

            JToken answer = browser.Post("/ExportCsvPdf/ExportCsvOfReports", new Dictionary<string, string> { { "data", report.ToString() }, { "userLocale", "en-US" } }).Json;
            List<string> rows = Download(browser, (JObject)answer);

            Assert.Equal("Multidevice Gas Alarm Event Report", rows[0]);
            // An event report writes no TEST TYPE row, even with TestType present but empty.
            Assert.Equal(-1, Row(rows, "TEST TYPE"));
            int header = Row(rows, "SERIAL NUMBER,");
            Assert.Equal("SERIAL NUMBER,DEVICE TYPE,START TIME,DEVICE USER,DURATIONSECS,EVENT TYPE,SENSOR NAME,PEAK VALUE", rows[header]);
            // The first sensor shares the device's row; later sensors get rows whose five device
            // cells are empty.
            Assert.EndsWith(",Jo Smith,42,High Alarm,H2S,31", rows[header + 1]);
            Assert.Equal(",,,,,Stel Alarm,CO,60", rows[header + 2]);
            // One row separates the last sensor row from the total.
            Assert.Equal("Total number of reports,1", rows[header + 4]);
        }

        [Fact]
        public void ReportsWithoutDataOrLocaleGetTheCodesAnswers()
        {
            Browser browser = SignIn();

            // A post with no data field answers ErrorCode 100.
            Assert.Equal(100, (int)browser.Post("/ExportCsvPdf/ExportCsvOfReports", new Dictionary<string, string> { { "userLocale", "en-US" } }).Json["ErrorCode"]);
            // A post with no userLocale field answers no JSON at all.
            Assert.Null(browser.Post("/ExportCsvPdf/ExportCsvOfReports", new Dictionary<string, string> { { "data", "{}" } }).Json);
        }

        [Fact]
        public void CsvExportsTakeNoLocaleWhereItIsOptionalAndRefuseAMissingCsrfHeaderOrAUsedGuid()
        {
            Browser browser = SignIn();
            var exports = new Dictionary<string, string>
            {
                { "ExportCsvOfHistory", new JObject { { "InfoCsv", Session }, { "LogCsv", Log } }.ToString() },
                { "ExportCsvOfAllday", new JObject { { "CallCount", "firstcall" }, { "AllInfoCsv", Session } }.ToString() },
                { "ExportCsvOfBumpTest", TestData("ExportBumpCsvData", new[] { "Sensor" }) },
                { "ExportCsvOfCalibration", TestData("ExportCalCsvData", new[] { "Sensor" }) },
            };
            foreach (var export in exports)
            {
                // Without a locale, only the all-day export is refused with 999999; the other
                // three still succeed.
                Assert.Equal(export.Key == "ExportCsvOfAllday" ? 999999 : 0, (int)Call(browser, export.Key, export.Value, locale: null)["ErrorCode"]);
                // With ajax false the same post is refused with 999999.
                Assert.Equal(999999, (int)Call(browser, export.Key, export.Value, ajax: false)["ErrorCode"]);
                // The guid those calls carried is still unused; a successful call spends it.
                JObject again = JObject.Parse(export.Value);
                again["token"] = browser.Token;
                var form = new Dictionary<string, string> { { "data", again.ToString() }, { "userLocale", "en-US" } };
                // Reposts the same data with the current token and a locale, which succeeds.
                Assert.Equal(0, (int)browser.Post("/ExportCsvPdf/" + export.Key, form).Json["ErrorCode"]);
                // The identical form sent again carries a guid that is now spent, so the answer is
                // null.
                Assert.Null(browser.Post("/ExportCsvPdf/" + export.Key, form).Json);
            }
        }

        [Fact]
        public void BumpTestAndCalibrationPagesDownloadAsPdfOfTheConfiguredPageSize()
        {
            Browser browser = SignIn();
            // A test made without a docking station.
            string test = Test.Replace("{'currentDate'", "{'Dockstation':null,'currentDate'");
            // Both PDF actions read the test record from the same ExportBumpPdfData field and take
            // the locale as "locale".
            foreach (var export in new[] { "ExportPdfOfBumpTest", "ExportPdfOfCalibration" })
            {
                JObject answer = Call(browser, export, TestData("ExportBumpPdfData", new[] { "Summary", "Instrument", "Sensor", "Alarmsettingchkbox" }, test: test), "en", "locale");
                Assert.Equal(0, (int)answer["ErrorCode"]);

                // Unlike Download, the Path goes into the query without URL encoding.
                WebResponse pdf = browser.Open("/ExportCsvPdf/PdfDownload?Path=" + answer["Path"]);

                Assert.Equal("application/pdf", pdf.Headers["Content-Type"]);
                Assert.StartsWith("attachment; filename=History_", pdf.Headers["Content-Disposition"]);
                Assert.StartsWith("%PDF-", pdf.Body);
                // A4 width and the 170 mm page height the action sets, in points.
                Assert.Contains("/MediaBox [0 0 595.000000 482.000000]", pdf.Body);
            }
        }

        [Fact]
        public void CertificateInformationIsKeptForTheCertificatePageAndFiltersRotateTheGuid()
        {
            Browser browser = SignIn();
            // cerificateInfo is JSON text whose fields come back at the top level of the kept
            // answer, while InstrmentTested comes back as a parsed object.
            string info = new JObject { { "cerificateInfo", "{'SerialNumber':'U091-T8','TestType':'Calibration'}" }, { "InstrmentTested", Instrument },
                { "SaveStartTime", "1793750400" }, { "SaveStopTime", "1793836800" }, { "SaveDeviceHistoryEventType", "Calibration" }, { "SaveAlarmStatus", "" }, { "SaveWorker", "Jo Smith" } }.ToString();

            // Saving the certificate information answers with a new token guid.
            Assert.NotNull(Call(browser, "BumpCalCerificateJson", info)["Token"]["guid"]);
            // Posting "{}" returns the information kept by the call before.
            JObject kept = Call(browser, "BumpCalCerificateDataJson", "{}");

            Assert.Equal(0, (int)kept["ErrorCode"]);
            Assert.Equal("U091-T8", (string)kept["SerialNumber"]);
            Assert.Equal("BW Ultra", (string)kept["InstrmentTested"]["SessionProductName"]);
            Assert.Equal("Jo Smith", (string)kept["SaveWorker"]);

            string filter = "{'SaveStartTime':'1793750400','SaveWorker':'Jo Smith'}";
            Assert.NotNull(Call(browser, "SetHistoryFilterJson", filter)["Token"]["guid"]);
            JObject replay = JObject.Parse(filter);
            // browser.Token still holds the token that the filter call used and spent, so the
            // replay is answered with null.
            replay["token"] = browser.Token;
            Assert.Null(browser.Post("/ExportCsvPdf/SetHistoryFilterJson", new Dictionary<string, string> { { "data", replay.ToString() } }).Json);
        }

        [Fact]
        public void LoginPdfGeneratorMakesAPdfAndAnswersNothing()
        {
            Browser browser = SignIn();

            // pdfgenerator makes its PDF from the posted sendmailjson and answers 200 with an
            // empty body.
            WebResponse answer = browser.Post("/Login/pdfgenerator", new Dictionary<string, string> { { "sendmailjson", "{}" } });

            Assert.Equal(200, answer.Status);
            Assert.Equal("", answer.Body);
        }
    }
}
