/*
 * Exercises certificate templates, custom reports, download and report schedules and the report
 * hub through a signed-in Browser, and calls some server classes directly inside the web app's
 * domain through app.Web.Run. Helpers shape each request as a form: Certificate puts the session
 * token first, CsvReport adds the report and file types, Schedule and History send JSON payloads,
 * and Hub wraps a report in the SignalR send form. Results are read from the JSON answers or from
 * the files whose paths those answers name. LatestTests and DisplaySettings are static because
 * they run in the other domain. They sign in on their own and use no instance state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.user;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UspStandardWeb.BusinessLayers.DataHandler;
using UspStandardWeb.BusinessLayers.DeviceHandler;
using UspStandardWeb.SignalR;
using WebApplication.Utilities;
using Xunit;

namespace UspStandardWeb.Tests
{
    /// <summary>
    /// Certificates, custom reports, schedules and the report hub as the pages use them, signed in as
    /// administrator; then the latest-test report and the report display setting, called directly in
    /// the web app's domain. Reports read the stored tests and events of UL0001, M01A000001 and
    /// T02B000002 before 1790000000 (other tests change SL0001, SL0002 and CL4001).
    /// </summary>
    [Collection("web")]
    public class ReportTests
    {
        /// <summary>
        /// Used only to run LatestTests and DisplaySettings inside the web app's domain.
        /// </summary>
        private readonly WebAppFixture app;
        private readonly Browser browser;
        /// <summary>
        /// The sign-in answer's access token. Hub calls carry it in the report body, because they
        /// have no form Token field.
        /// </summary>
        private readonly string accessToken;

        public ReportTests(WebAppFixture app)
        {
            browser = new Browser(app.Web);
            accessToken = (string)browser.SignIn("administrator", "Admin#2026")["AccessToken"];
            // Each test gets its own session; the index page is opened before any action is
            // posted.
            browser.Open("/Index/Index");
            this.app = app;
        }

        private JObject Post(string path, params string[] fields)
        {
            // Fields must come in name, value pairs. An odd count makes fields[i + 1] run past the
            // array, and a repeated name keeps its last value.
            var form = new Dictionary<string, string>();
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            // `as` yields null for an array answer, so only object answers can be indexed by the
            // tests.
            return browser.Post(path, form).Json as JObject;
        }

        private JObject Get(string path)
        {
            return browser.Open(path).Json as JObject;
        }

        private JObject Certificate(string action, params string[] fields)
        {
            // The session's token is sent first as the Token field; the caller's pairs follow
            // unchanged.
            return Post("/Certificate/" + action, new[] { "Token", browser.Token }.Concat(fields).ToArray());
        }

        private JObject CsvReport(JObject template, string file = "csv")
        {
            // The reportType field is copied from the template, so a template without ReportType
            // sends null there. The file type defaults to csv, and "xlsx" is refused with "400".
            return Post("/CustomReport/GenerateCsvReport", "data", template.ToString(), "reportType", (string)template["ReportType"], "fileType", file);
        }

        private JObject Schedule(string action, JObject schedule)
        {
            return Post("/SchedulerDevice/" + action, "getScheduleDatajson", schedule.ToString());
        }

        private JObject History(string action, long from)
        {
            // The payload travels URL-encoded in the query string, with end_date always 0. In the
            // due-schedule tests, a schedule starting before `from` shows its run on the first
            // fetch, and a second fetch adds no second run.
            return Get("/SchedulerDevice/" + action + "?historyPayload=" + HttpUtility.UrlEncode(new JObject { { "start_date", from }, { "end_date", 0 } }.ToString()));
        }

        private JToken Scheduled(int type, int id)
        {
            // Returns null once the schedule is gone. Type 0 is the download schedule list used
            // throughout these tests.
            return Get("/SchedulerDevice/GetScheduler?scheduleType=" + type)["ScheduleDownloadDataList"].SingleOrDefault(s => (int)s["ScheduleId"] == id);
        }

        private static JObject ReportSchedule(string name, int templateId, string type, long start, int occurence = 3)
        {
            // ScheduleType 1 and ReportScheduleInfo mark a report schedule. Occurence keeps its
            // spelling because the server reads that key.
            return new JObject { { "ScheduleType", 1 }, { "Occurence", occurence }, { "start_date_time", start }, { "ReportScheduleInfo", new JObject { { "ReportName", name }, { "ReportTemplateId", templateId }, { "ReportType", type } } } };
        }

        private static JObject DownloadSchedule(long start, int occurence, params string[] serials)
        {
            // day_interval is fixed at 1, which comes back as OccurInDays 1. The With helper
            // replaces it to test a 0 interval.
            return new JObject { { "Occurence", occurence }, { "day_interval", 1 }, { "start_date_time", start }, { "DeviceCommonInfo", new JArray(serials.Select(s => new JObject { { "SerialNumber", s } })) } };
        }

        /// <summary>Calls the report hub as the page does and answers what it broadcast.</summary>
        private JArray Hub(JObject report)
        {
            // args is a JSON array whose single element is the report's JSON text, not a nested
            // object.
            var form = new Dictionary<string, string> { { "hub", "REPORThub" }, { "method", "Send" }, { "args", new JArray(report.ToString()).ToString() } };
            // The answer is the array of broadcasts, each with a method name and its args.
            return (JArray)browser.Post("/signalr/send", form, false).Json;
        }

        private static long Now
        {
            // Whole seconds since the Unix epoch, the unit of start_date_time; Now + 86400 is one
            // day later.
            get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        [Fact]
        public void SaveTemplateKeepsTheTemplateThatGetTemplateDetailsReadsBack()
        {
            // Sections given as "1, 3" are read back as the list 1,3, and "true" as True.
            Assert.Equal(0, (int)Certificate("SaveTemplate", "Id", "0", "TestType", "2", "Name", "Saved bump", "Orientation", "1", "Logo", "data:image/png;base64,AA", "Sections", "1, 3", "IsHeaderLogoFullWidth", "true")["ErrorCode"]);
            JToken saved = Get("/CustomReport/GetReportTemplatesByType?reportType=BumpReport")["CustomReportTemplate"].Single(t => (string)t["Name"] == "Saved bump");
            JObject read = Certificate("GetTemplateDetails", "Id", (string)saved["Id"]);
            // All fields are joined into one string so a single assertion shows every mismatch
            // together.
            Assert.Equal("0 Saved bump 1 data:image/png;base64,AA 1,3 True", read["ErrorCode"] + " " + read["CertificateTemplate"]["Name"] + " " + read["CertificateTemplate"]["Orientation"] + " "
                + read["CertificateTemplate"]["Logo"] + " " + string.Join(",", read["CertificateTemplate"]["Sections"]) + " " + read["CertificateTemplate"]["IsHeaderLogoFullWidth"]);
        }

        [Fact]
        public void DeleteTemplateRemovesTheTemplate()
        {
            Certificate("SaveTemplate", "Id", "0", "TestType", "1", "Name", "Deleted calibration");
            string id = (string)Get("/CustomReport/GetReportTemplatesByType?reportType=CalReport")["CustomReportTemplate"].Single(t => (string)t["Name"] == "Deleted calibration")["Id"];
            Assert.Equal(0, (int)Certificate("DeleteTemplate", "Id", id)["ErrorCode"]);
            // Once deleted, both a read and a second delete are answered with 104.
            Assert.Equal(104, (int)Certificate("GetTemplateDetails", "Id", id)["ErrorCode"]);
            Assert.Equal(104, (int)Certificate("DeleteTemplate", "Id", id)["ErrorCode"]);
        }

        [Fact]
        public void GenerateBumpCalReportMakesTheCertificateOfTheDevicesLastTestAsARequest()
        {
            JObject started = Certificate("generateBumpCalReport", "Id", "1", "SerialNumber", "UL0001");
            // The request entry is pipe-separated: index 1 holds the serial number, index 2 the
            // request id polled below, and index 4 the request kind.
            string[] entry = ((string)started["RequestInProgress"]).Split('|');
            // 100 means the certificate was started as a request, not finished.
            Assert.Equal("100 UL0001 CertificateExport", started["ErrorCode"] + " " + entry[1] + " " + entry[4]);
            JObject done = Post("/Utility/CheckBumpCalStarted", "updatestartCalBumpToken", entry[2]);
            string html = (string)done["HtmlContent"];
            Assert.True((bool)done["Finished"]);
            Assert.Contains("<h2>Bump Test Certificate</h2>", html);
            Assert.Contains("<td>UL0001</td>", html);
            Assert.Contains("<tr><td>SO2</td><td>ppm</td>", html);
            // The file at FilePath holds exactly the HTML returned in the answer.
            Assert.Equal(html, File.ReadAllText((string)done["FilePath"]));
        }

        [Fact]
        public void ExportBumpCalReportWritesTheCertificateIntoTheFolderAsked()
        {
            // A new folder per run, so the certificate file found below can only come from this
            // export.
            string folder = Path.Combine(Path.GetTempPath(), "certificates-" + Guid.NewGuid());
            // Content is empty; the certificate is built from the device's stored test and
            // template 2.
            Assert.Equal(0, (int)Certificate("exportBumpCalReport", "Content", "", "FolderLocation", folder, "deviceSerialNo", "M01A000001", "TestType", "1", "Id", "2")["ErrorCode"]);
            // The file is named after the serial number and the certificate kind.
            string html = File.ReadAllText(Path.Combine(folder, "M01A000001_CalibrationCertificate.html"));
            Assert.Contains("<h2>Calibration Certificate</h2>", html);
            Assert.Contains("Tested 2026-07-20 11:00:00 UTC by administrator", html);
            Assert.Contains("@page { size: landscape }", html);
        }

        [Fact]
        public void GetAllCustomReportTemplatesListsTheStoredTemplates()
        {
            // ReportId 1 is the stored template that later report schedules use as templateId 1.
            JToken seeded = Get("/CustomReport/GetAllCustomReportTemplates")["CustomReportTemplate"].First(t => (int)t["ReportId"] == 1);
            Assert.Equal("Overdue for a test DevicesNeitherBumpedNorCalibratedWithinInterval", seeded["ReportName"] + " " + seeded["ReportType"]);
        }

        [Fact]
        public void GetReportTemplatesByTypeAnswersCertificateTemplatesForCertificatesAndCustomTemplatesForTheRest()
        {
            Assert.Contains("Standard calibration", Get("/CustomReport/GetReportTemplatesByType?reportType=CalReport")["CustomReportTemplate"].Select(t => (string)t["Name"]));
            Assert.Contains("Overdue for a test", Get("/CustomReport/GetReportTemplatesByType?reportType=DevicesNeitherBumpedNorCalibratedWithinInterval")["CustomReportTemplate"].Select(t => (string)t["ReportName"]));
            // Templates of another report type are left out of the list.
            Assert.Empty(Get("/CustomReport/GetReportTemplatesByType?reportType=NonActiveDevices")["CustomReportTemplate"].Where(t => (string)t["ReportName"] == "Overdue for a test"));
            // An empty reportType is answered with the string "400".
            Assert.Equal("400", (string)Get("/CustomReport/GetReportTemplatesByType?reportType=")["ErrorCode"]);
        }

        [Fact]
        public void GetTemplateByNameAndReportTypeAnswersTheTemplateOfThatNameAndType()
        {
            // The name is matched without regard to case, since the lower-case name finds the
            // template.
            JObject found = Get("/CustomReport/GetTemplateByNameAndReportType?templateName=overdue%20for%20a%20test&reportType=DevicesNeitherBumpedNorCalibratedWithinInterval");
            Assert.Equal("0 1 SerialNumber,DeviceName,LastBump,LastCalibration", found["ErrorCode"] + " " + found["ReportId"] + " " + string.Join(",", found["Fields"]));
            // The right name with the wrong report type is answered with 104.
            Assert.Equal(104, (int)Get("/CustomReport/GetTemplateByNameAndReportType?templateName=Overdue%20for%20a%20test&reportType=NonActiveDevices")["ErrorCode"]);
        }

        [Fact]
        public void GetAllFieldsListsTheFieldsAReportCanShow()
        {
            Assert.Equal("SerialNumber,DeviceName,ProductName,ModelName,Location,AssignedTo,DeviceStatus,LastBump,LastCalibration,LastCommunication,"
                + "TestTime,TestType,Result,Worker,EventTime,EventType,AlarmStatus,SensorName,PeakReading,UnitName", string.Join(",", Get("/CustomReport/GetAllFields")["Fields"]));
        }

        [Fact]
        public void GenerateReportKeepsTheTemplateAndItsReportComesBackAsHtml()
        {
            var template = new JObject { { "ReportName", "Lab events" }, { "ReportType", "AllDevicesEvents" }, { "SerialNumbers", new JArray("M01A000001") }, { "Fields", new JArray("SerialNumber", "EventTime", "PeakReading") }, { "StartDate", 1788200000 }, { "EndDate", 1788300000 } };
            JObject started = Post("/CustomReport/GenerateReport", "data", template.ToString());
            // 100 means the report was started, not written; the template is stored by name at the
            // same time.
            Assert.Equal(100, (int)started["ErrorCode"]);
            Assert.Equal(1788200000, (long)Get("/CustomReport/GetTemplateByNameAndReportType?templateName=Lab%20events&reportType=AllDevicesEvents")["StartDate"]);
            // Index 2 of the pipe-separated Data is the message guid that the download check lists
            // under ReportGeneration.
            JToken report = browser.Post("/Utility/CheckDeviceDatalogDownload", new Dictionary<string, string>()).Json["ReportGeneration"].Single(r => (string)r["MessageGuid"] == ((string)started["Data"]).Split('|')[2]);
            Assert.Equal("True Lab events AllDevicesEvents 2 rows", report["Finished"] + " " + report["DeviceName"] + " " + report["Source"] + " " + report["Result"]);
            // Rows follow the template's field order: serial number, event time, peak reading.
            Assert.Contains("<tr><td>M01A000001</td><td>2026-09-01 13:00:00</td><td>120.0</td></tr>", File.ReadAllText((string)report["FilePath"]));
        }

        [Fact]
        public void GenerateCsvReportWritesTheReportFile()
        {
            // The report type is spelled as the server expects it; with no Fields, the file uses
            // this report type's default columns.
            JObject written = CsvReport(new JObject { { "ReportName", "Lab latest" }, { "ReportType", "Lastest Test For Active Device" }, { "SerialNumbers", new JArray("M01A000001") }, { "EndDate", 1790000000 } });
            Assert.Equal("0", (string)written["ErrorCode"]);
            Assert.Equal(new[] { "SerialNumber,DeviceName,ModelName,TestType,TestTime,Result,Worker", "M01A000001,Lab PID 1,MultiRAE Pro,BUMPTEST,2026-08-30 14:00:00,Pass,administrator" }, File.ReadAllLines((string)written["Path"]));
        }

        [Fact]
        public void CreateScheduleStoresADownloadScheduleThatGetSchedulerLists()
        {
            // The start lies a day ahead, so the schedule is listed as waiting rather than run.
            JObject created = Schedule("createSchedule", DownloadSchedule(Now + 86400, 5, "UL0001", "T02B000002"));
            JToken listed = Scheduled(0, (int)created["ScheduleId"]);
            Assert.Equal("0 Scheduled 1 UL0001,T02B000002", created["ErrorCode"] + " " + listed["Status"] + " " + listed["OccurInDays"] + " " + string.Join(",", listed["DeviceCommonInfo"].Select(d => d["SerialNumber"])));
        }

        [Fact]
        public void CreateReportScheduleIsFoundByItsReportNameAndTemplate()
        {
            Assert.Equal(0, (int)Schedule("CreateReportSchedule", ReportSchedule("Weekly overdue", 1, "DevicesNeitherBumpedNorCalibratedWithinInterval", Now + 86400))["ErrorCode"]);
            JObject found = Get("/SchedulerDevice/GetSchedulerByReportNameTemplateId?reportName=Weekly%20overdue&templateId=1");
            // ReportScheduleInfo comes back as JSON text and is parsed a second time.
            Assert.Equal("Weekly overdue", (string)JObject.Parse((string)found["ScheduleDownloadDataList"].Single()["ReportScheduleInfo"])["ReportName"]);
            // The same report name with another template finds nothing.
            Assert.Empty(Get("/SchedulerDevice/GetSchedulerByReportNameTemplateId?reportName=Weekly%20overdue&templateId=2")["ScheduleDownloadDataList"]);
        }

        [Fact]
        public void CancelScheduleStopsTheSchedule()
        {
            int id = (int)Schedule("createSchedule", DownloadSchedule(Now + 86400, 2, "UL0001"))["ScheduleId"];
            // The cancel request is JSON in the query string; the schedule then stays listed with
            // its status changed.
            Assert.Equal(0, (int)Get("/SchedulerDevice/cancelSchedule?cancelRequest=" + HttpUtility.UrlEncode(new JObject { { "ScheduleId", id } }.ToString()))["ErrorCode"]);
            Assert.Equal("Cancelled", (string)Scheduled(0, id)["Status"]);
        }

        [Fact]
        public void DeleteScheduleRemovesTheSchedules()
        {
            int first = (int)Schedule("createSchedule", DownloadSchedule(Now + 86400, 2, "UL0001"))["ScheduleId"];
            int second = (int)Schedule("createSchedule", DownloadSchedule(Now + 86400, 3, "UL0001"))["ScheduleId"];
            // One call deletes several schedules, and both then vanish from the list.
            Assert.Equal(0, (int)Post("/SchedulerDevice/DeleteSchedule", "deleteScheduleDataJson", new JObject { { "ScheduleIds", new JArray(first, second) } }.ToString())["ErrorCode"]);
            Assert.Null(Scheduled(0, first));
            Assert.Null(Scheduled(0, second));
        }

        [Fact]
        public void GetScheduleHistoryHasARunOfADueDownloadSchedule()
        {
            long start = Now;
            // Starting a minute in the past makes the schedule due; the history counts a run over
            // two devices as 2 total, 1 succeeded and 1 failed.
            int id = (int)Schedule("createSchedule", DownloadSchedule(start - 60, 5, "MD0001", "UL0001"))["ScheduleId"];
            JToken run = History("getScheduleHistory", start - 60)["ScheduleSummary"].Single(r => (int)r["ScheduleId"] == id);
            Assert.Equal("2 1 1", run["Total"] + " " + run["Succeeded"] + " " + run["Failed"]);
        }

        [Fact]
        public void GetReportScheduleHistoryHasTheReportOfADueReportSchedule()
        {
            long start = Now;
            int id = (int)Schedule("CreateReportSchedule", ReportSchedule("Due overdue", 1, "DevicesNeitherBumpedNorCalibratedWithinInterval", start - 60))["ScheduleId"];
            JToken run = History("GetReportScheduleHistory", start - 60)["ReportScheduleHistory"].Single(r => (int)r["ScheduleId"] == id);
            Assert.Equal("0 Due overdue", run["ErrorCode"] + " " + run["ReportName"]);
            // The report file's header is template 1's field list.
            Assert.Equal("SerialNumber,DeviceName,LastBump,LastCalibration", File.ReadLines((string)run["FilePath"]).First());
        }

        [Fact]
        public void TheHubBroadcastsTheEventLogReportOfADeviceDayByDay()
        {
            // Every value is sent as a string, as the page sends it. The span yields two days,
            // each with one session.
            JArray sent = Hub(new JObject
            {
                { "ReportType", "Event Log" }, { "SerialNumber", "UL0001" }, { "ProductType", "6" }, { "StartTime", "1794873600" }, { "StopTime", "1795046399" }, { "IsRequireTotalCount", "true" },
                { "StartIndex", "0" }, { "RequiredCount", "0" }, { "TimeZone", "0" }, { "token", accessToken }, { "userId", "administrator" }
            });
            // Single requires exactly one broadcast; its first argument is the report.
            JToken report = sent.Single()["args"][0];
            Assert.Equal("broadcastMessage", (string)sent[0]["method"]);
            Assert.Equal("Event Log UL0001 administrator", report["ReportType"] + " " + report["SerialNumber"] + " " + report["userId"]);
            Assert.Equal(new[] { "UL0001-1", "UL0001-2" }, report["DataResponse"].Select(day => (string)day["SessionsOfEvents"].Single()["SessionId"]));
        }

        [Fact]
        public void TheHubBroadcastsTheFileOfACustomReport()
        {
            var template = new JObject { { "SerialNumbers", new JArray("T02B000002", "UL0001") }, { "Fields", new JArray("SerialNumber") }, { "StartDate", 1785000000 } };
            // Only one of the two devices asked is non-active, so the file holds the SerialNumber
            // header and one row. DataResponse carries the file path.
            JToken report = Hub(new JObject { { "ReportType", "NonActiveDevices" }, { "reportType", "NonActiveDevices" }, { "fileType", "csv" }, { "data", template.ToString() } }).Single()["args"][0];
            Assert.Equal(0, (int)report["ErrorCode"]);
            Assert.Equal(new[] { "SerialNumber", "T02B000002" }, File.ReadAllLines((string)report["DataResponse"]));
        }

        [Fact]
        public void TheHubAnswersAnUnknownReportTypeWithUnsupportedReport()
        {
            // The compact JSON is compared in full, so key order and the string "2" must match
            // exactly.
            Assert.Equal("{\"ErrorCode\":\"2\",\"ReportType\":\"Weekly\",\"DataResponse\":\"Unsupported Report\"}", Hub(new JObject { { "ReportType", "Weekly" } }).Single()["args"][0].ToString(Formatting.None));
        }

        private static string LatestTests()
        {
            // This method runs inside the web app's domain with no browser, so it signs in through
            // ApiPost directly.
            string token = ApiPost.SendMessage<Login, LoginResponse>(new Login { UserName = "administrator", Password = "Admin#2026" }).AccessToken;
            var hub = new REPORThub();
            // GenerateLatestTestReport is not public, so reflection invokes it on a new hub.
            typeof(REPORThub).GetMethod("GenerateLatestTestReport", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hub, new object[]
            {
                new JObject { { "token", token }, { "ReportType", "Lastest Test For Active Device" }, { "TestType", "2" }, { "StartTime", "0" }, { "StopTime", "1790000000" }, { "ProductType", "3" } }
            });
            // The hub's non-public Calls property records what it broadcast; Single requires
            // exactly one call.
            JToken sent = ((JArray)typeof(HubClients).GetProperty("Calls", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hub.Clients)).Single()["args"][0];
            // The same report is asked directly with TestInterval 30, then with an empty request
            // and no token. In the expected string, that empty request gives 105.
            LastestTestReportResponse calibrations = new GetReport().GetLastestTest(new LastestTestReportRequest { TestType = "1", EndDate = 1790000000, TestInterval = 30 }, token);
            return sent["ErrorCode"] + " " + sent["DataResponse"]["reportDisplaySetting"]["reportTitle"] + ": " + string.Join(",", sent["DataResponse"]["ReportData"].Select(t => t["SerialNumber"] + " " + t["TestTime"]))
                + "; " + string.Join(",", calibrations.ReportData.Select(t => t.SerialNumber)) + "; " + new GetReport().GetLastestTest(new LastestTestReportRequest()).ErrorCode;
        }

        [Fact]
        public void GenerateLatestTestReportBroadcastsTheLastTestOfEachActiveDeviceOfTheProduct()
        {
            // Run executes LatestTests inside the web app's domain and returns its string, so all
            // three results are checked at once.
            Assert.Equal("0 Lastest Test For Active Device: M01A000001 1788098400,T02B000002 1781161200; UL0001; 105", app.Web.Run(LatestTests));
        }

        private static string DisplaySettings()
        {
            LoginResponse login = ApiPost.SendMessage<Login, LoginResponse>(new Login { UserName = "administrator", Password = "Admin#2026" });
            // CustomReportApi is given a request context whose session holds the access token
            // under "AccessToken".
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("direct", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current.Session["AccessToken"] = login.AccessToken;
            try
            {
                var api = new CustomReportApi();
                Func<string, string, CustomReportTemplate> template = (heading, logo) => new CustomReportTemplate { ReportName = "All", ReportDisplaySetting = new ReportDisplaySetting { ReportHeading = heading, ReportHeaderLogo = logo } };
                Func<object, string> show = answer => JObject.FromObject(answer).ToString(Formatting.None);
                return string.Join("\n",
                    show(api.UpdateReportDisplaySetting(new UpdateReportDisplaySetting { CustomReportTemplate = template("Fleet", null) })),
                    show(api.SaveReportDisplaySetting(new CreateReportDisplaySetting { CustomReportTemplate = template("Fleet", "logo.png") })),
                    show(api.SaveReportDisplaySetting(new CreateReportDisplaySetting { CustomReportTemplate = template("Other", null) })),
                    show(api.UpdateReportDisplaySetting(new UpdateReportDisplaySetting { CustomReportTemplate = template("Fleet 2", "logo.png") })),
                    show(api.RemoveReportDisplaySetting(template(null, "logo.png"))),
                    show(api.GetReportDisplaySetting()),
                    show(api.RemoveReportDisplaySetting(template("Fleet 2", null))),
                    show(api.GetReportDisplaySetting()));
            }
            finally
            {
                // Cleared so no later code on this thread sees the fabricated context.
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void TheReportDisplaySettingIsCreatedOnceThenUpdatedAndRemovedPartByPart()
        {
            // Trace, one line per call: update before any setting exists gives 104; the first save
            // gives 0; a second save gives 103; the update replaces both parts; removing with only
            // the logo clears the logo and keeps the heading, and a read shows that; removing the
            // heading clears it, and the last read shows both null.
            Assert.Equal(string.Join("\n",
                "{\"ErrorCode\":104,\"ResponseData\":{\"Heading\":null,\"ReportHeaderLogo\":null}}",
                "{\"ErrorCode\":0,\"ResponseData\":{\"Heading\":\"Fleet\",\"ReportHeaderLogo\":\"logo.png\"}}",
                "{\"ErrorCode\":103,\"ResponseData\":{\"Heading\":null,\"ReportHeaderLogo\":null}}",
                "{\"ErrorCode\":0,\"ResponseData\":{\"Heading\":\"Fleet 2\",\"ReportHeaderLogo\":\"logo.png\"}}",
                "{\"ErrorCode\":0,\"ResponseData\":{\"Heading\":\"Fleet 2\",\"ReportHeaderLogo\":null}}",
                "{\"ErrorCode\":0,\"ResponseData\":{\"Heading\":\"Fleet 2\",\"ReportHeaderLogo\":null}}",
                "{\"ErrorCode\":0,\"ResponseData\":{\"Heading\":null,\"ReportHeaderLogo\":null}}",
                "{\"ErrorCode\":0,\"ResponseData\":{\"Heading\":null,\"ReportHeaderLogo\":null}}"), app.Web.Run(DisplaySettings));
        }

        [Fact]
        public void CertificateActionsAnswerAnErrorCodeForABlankOrForeignTokenAndForBadSections()
        {
            // A blank Token is answered with 10003.
            Assert.Equal(10003, (int)Post("/Certificate/SaveTemplate", "Token", "", "Name", "x", "TestType", "2")["ErrorCode"]);
            // A Token that is not the session's gets 10004, even with the session's own guid.
            Assert.Equal(10004, (int)Post("/Certificate/GetTemplateDetails", "Token", new JObject { { "Token", "other" }, { "guid", browser.Guid } }.ToString(), "Id", "1")["ErrorCode"]);
            // An empty entry in Sections is refused with 10004, and the template is not stored.
            Assert.Equal(10004, (int)Certificate("SaveTemplate", "Id", "0", "TestType", "2", "Name", "Bad sections", "Sections", "1,,3")["ErrorCode"]);
            Assert.DoesNotContain("Bad sections", Get("/CustomReport/GetReportTemplatesByType?reportType=BumpReport")["CustomReportTemplate"].Select(t => (string)t["Name"]));
        }

        [Fact]
        public void TemplateNamesAreUniquePerTestTypeAndADefaultTemplateEndsTheOthersDefault()
        {
            Assert.Equal(0, (int)Certificate("SaveTemplate", "Id", "0", "TestType", "1", "Name", "Site calibration", "IsDefault", "true")["ErrorCode"]);
            // Names are compared without regard to case or trailing space within one test type, so
            // this save gets 103.
            Assert.Equal(103, (int)Certificate("SaveTemplate", "Id", "0", "TestType", "1", "Name", "site calibration ")["ErrorCode"]);
            // The same name under another test type is allowed.
            Assert.Equal(0, (int)Certificate("SaveTemplate", "Id", "0", "TestType", "2", "Name", "Site calibration")["ErrorCode"]);
            // Saving with an Id that is not stored is answered with 104.
            Assert.Equal(104, (int)Certificate("SaveTemplate", "Id", "999", "TestType", "1", "Name", "Lost")["ErrorCode"]);
            JToken[] calibrations = Get("/CustomReport/GetReportTemplatesByType?reportType=CalReport")["CustomReportTemplate"].ToArray();
            // Saving a new default clears the default flag of every other template of that type.
            Assert.Equal("Site calibration", (string)calibrations.Single(t => (bool)t["IsDefault"])["Name"]);
            string id = (string)calibrations.Single(t => (string)t["Name"] == "Site calibration")["Id"];
            // Template 2 is saved again as the default, and the added template is deleted,
            // restoring the calibration templates other tests read.
            Assert.Equal(0, (int)Certificate("SaveTemplate", "Id", "2", "TestType", "1", "Name", "Standard calibration", "Orientation", "1", "Sections", "1,2,3,4", "IsDefault", "true")["ErrorCode"]);
            Certificate("DeleteTemplate", "Id", id);
        }

        [Fact]
        public void ACertificateNeedsATemplateAndATestOfItsTypeOnAKnownDevice()
        {
            // Each certificate needs a stored template and a test of its type on a known device;
            // any missing piece gives 104.
            Assert.Equal(104, (int)Certificate("generateBumpCalReport", "Id", "1", "SerialNumber", "MD0002")["ErrorCode"]);
            Assert.Equal(104, (int)Certificate("generateBumpCalReport", "Id", "999", "SerialNumber", "UL0001")["ErrorCode"]);
            Assert.Equal(104, (int)Certificate("exportBumpCalReport", "FolderLocation", Path.GetTempPath(), "deviceSerialNo", "NO-SUCH", "TestType", "2", "Id", "1")["ErrorCode"]);
            // An empty folder location is answered with 106.
            Assert.Equal(106, (int)Certificate("exportBumpCalReport", "FolderLocation", "", "deviceSerialNo", "UL0001", "TestType", "2", "Id", "1")["ErrorCode"]);
        }

        private string Kind(string kind, long start, long end = 0, string fields = "SerialNumber")
        {
            // Always the same three devices; fields are a comma list, and end defaults to 0.
            var template = new JObject { { "ReportType", kind }, { "SerialNumbers", new JArray("UL0001", "M01A000001", "T02B000002") }, { "Fields", new JArray(fields.Split(',')) }, { "StartDate", start }, { "EndDate", end } };
            // The header line is skipped and rows are joined with ";", so "a;b" means two rows.
            return string.Join(";", File.ReadAllLines((string)CsvReport(template)["Path"]).Skip(1));
        }

        [Fact]
        public void EachReportKindPicksItsDevicesFromTheirTestsEventsAndCommunication()
        {
            Assert.Equal("UL0001,CALIBRATION;M01A000001,BUMPTEST;T02B000002,BUMPTEST", Kind("Lastest Test For Active Device", 0, 1790000000, "SerialNumber,TestType"));
            Assert.Equal("T02B000002", Kind("DevicesNeitherBumpedNorCalibratedAfterDate", 1785000000));
            Assert.Equal("M01A000001;T02B000002", Kind("DevicesNeitherBumpedNorCalibratedWithinInterval", 1789000000, 1790000000));
            Assert.Equal("T02B000002", Kind("NonActiveDevices", 1785000000));
            // Both events of one device are listed, type 4 before type 1, in the file's order.
            Assert.Equal("M01A000001,4;M01A000001,1", Kind("AllDevicesEvents", 1788200000, 1788300000, "SerialNumber,EventType"));
        }

        [Fact]
        public void AReportOfAnUnknownKindFieldOrDeviceOrFileTypeIsRefused()
        {
            Func<JObject, int> generate = t => (int)Post("/CustomReport/GenerateReport", "data", t.ToString())["ErrorCode"];
            // An unknown report type gets 106, and so does a field the report type cannot show.
            Assert.Equal(106, generate(new JObject { { "ReportType", "Weekly" } }));
            Assert.Equal(106, generate(new JObject { { "ReportType", "NonActiveDevices" }, { "Fields", new JArray("EventTime") } }));
            // An unknown serial number gets 104.
            Assert.Equal(104, generate(new JObject { { "ReportType", "NonActiveDevices" }, { "SerialNumbers", new JArray("NO-SUCH") } }));
            Assert.Equal("400", (string)CsvReport(new JObject { { "ReportType", "NonActiveDevices" } }, "xlsx")["ErrorCode"]);
        }

        [Fact]
        public void SchedulesAreRefusedWithoutTheirIntervalDevicesOrTemplateAndOncePerReportNameAndTemplate()
        {
            // With replaces day_interval by 0, which is refused with 106.
            Assert.Equal(106, (int)Schedule("createSchedule", DownloadSchedule(Now, 5, "UL0001").With("day_interval", 0))["ErrorCode"]);
            Assert.Equal(104, (int)Schedule("createSchedule", DownloadSchedule(Now, 2, "NO-SUCH"))["ErrorCode"]);
            // An unknown ScheduleId or template is answered with 104.
            Assert.Equal(104, (int)Schedule("createSchedule", DownloadSchedule(Now, 2, "UL0001").With("ScheduleId", 999))["ErrorCode"]);
            Assert.Equal(104, (int)Schedule("CreateReportSchedule", ReportSchedule("Missing", 999, "NonActiveDevices", Now))["ErrorCode"]);
            Assert.Equal(0, (int)Schedule("CreateReportSchedule", ReportSchedule("Monthly bumps", 1, "BumpReport", Now + 86400))["ErrorCode"]);
            // A second schedule with the same report name and template gets 103.
            Assert.Equal(103, (int)Schedule("CreateReportSchedule", ReportSchedule("Monthly bumps", 1, "BumpReport", Now + 86400))["ErrorCode"]);
            // An empty report name is answered with -101010.
            Assert.Equal(-101010, (int)Get("/SchedulerDevice/GetSchedulerByReportNameTemplateId?reportName=&templateId=1")["ErrorCode"]);
            Assert.Equal(104, (int)Post("/SchedulerDevice/DeleteSchedule", "deleteScheduleDataJson", new JObject { { "ScheduleIds", new JArray(999) } }.ToString())["ErrorCode"]);
        }

        [Fact]
        public void ADueScheduleRunsOnceUntilItsNextTimeAOnceScheduleCompletesAndACancelledOneNeverRuns()
        {
            long start = Now;
            int daily = (int)Schedule("createSchedule", DownloadSchedule(start - 60, 2, "UL0001"))["ScheduleId"];
            int once = (int)Schedule("createSchedule", DownloadSchedule(start - 60, 1, "UL0001"))["ScheduleId"];
            int cancelled = (int)Schedule("createSchedule", DownloadSchedule(start - 60, 2, "UL0001"))["ScheduleId"];
            Get("/SchedulerDevice/cancelSchedule?cancelRequest=" + HttpUtility.UrlEncode(new JObject { { "ScheduleId", cancelled } }.ToString()));
            // The first fetch lets the due schedules run; the second fetch's summary is the one
            // counted.
            History("getScheduleHistory", start - 60);
            int[] runs = History("getScheduleHistory", start - 60)["ScheduleSummary"].Select(r => (int)r["ScheduleId"]).ToArray();
            // The daily and the one-time schedule run once each, and the cancelled one never runs.
            Assert.Equal("1 1 0", runs.Count(r => r == daily) + " " + runs.Count(r => r == once) + " " + runs.Count(r => r == cancelled));
            // The schedule with Occurence 2 stays Scheduled, and the one with Occurence 1 is
            // Completed.
            Assert.Equal("Scheduled Completed", Scheduled(0, daily)["Status"] + " " + Scheduled(0, once)["Status"]);
        }

        [Fact]
        public void AReportScheduleOfCertificatesWritesTheCertificatesOfTheLastTestsOfItsType()
        {
            long start = Now;
            int id = (int)Schedule("CreateReportSchedule", ReportSchedule("Due calibrations", 2, "CalReport", start - 60))["ScheduleId"];
            JToken run = History("GetReportScheduleHistory", start - 60)["ReportScheduleHistory"].Single(r => (int)r["ScheduleId"] == id);
            string html = File.ReadAllText((string)run["FilePath"]);
            Assert.Contains("<td>T02B000002</td>", html);
            // Certificates are written only for devices with a last test of the template's type;
            // MC0009 has none.
            Assert.DoesNotContain("MC0009", html);
        }

        [Fact]
        public void TheHubsEventLogOfAnUnknownDeviceBroadcastsTheServicesErrorAndNoDays()
        {
            JToken report = Hub(new JObject { { "ReportType", "Event Log" }, { "SerialNumber", "NO-SUCH" }, { "ProductType", "1" }, { "StartTime", "0" }, { "StopTime", "0" }, { "IsRequireTotalCount", "false" },
                { "StartIndex", "0" }, { "RequiredCount", "0" }, { "TimeZone", "0" }, { "token", accessToken } })
                .Single()["args"][0];
            // An unknown device gets the service's 104 and an empty list of days.
            Assert.Equal("104 0", report["ErrorCode"] + " " + report["DataResponse"].Count());
        }
    }

    /// <summary>
    /// Adds a chaining setter to JObject for the schedule tests.
    /// </summary>
    internal static class JObjectWith
    {
        public static JObject With(this JObject json, string name, object value)
        {
            // Replaces any existing key in place and returns the same object, so the caller's
            // object is changed, not copied.
            json[name] = JToken.FromObject(value);
            return json;
        }
    }
}
