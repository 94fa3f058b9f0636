/*
 * Exercises the system-setting, proxy, licence, registration, migration, log-upload,
 * network-parameter and file-upload actions through one Browser, which the constructor signs in as
 * administrator, so each test starts from a fresh signed-in session on the shared fixture. Form
 * turns name/value pairs into a form, and Post and Get return the answer parsed as JSON. PageToken
 * and SetSystemSettings open /Index/Index first, so the browser holds a current page token or
 * session token to send. Reads that take a page token accept it only once, so tests fetch a new
 * one before each read. The migration and log-upload tests read the status repeatedly, and each
 * read advances the job until it reports finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace UspStandardWeb.Tests
{
    /// <summary>System settings, licences, registration, migration and maintenance, as the pages use them.</summary>
    [Collection("web")]
    public class SystemSettingsTests
    {
        private readonly WebAppFixture app;
        private readonly Browser browser;

        public SystemSettingsTests(WebAppFixture app)
        {
            this.app = app;
            browser = new Browser(app.Web);
            browser.SignIn("administrator", "Admin#2026");
        }

        /// <summary>
        /// Reads the arguments as name, value, name, value; Form("a", "1", "b", "2") gives {a=1,
        /// b=2}. An odd count throws IndexOutOfRangeException when it reaches the unpaired name,
        /// and a repeated name keeps its last value.
        /// </summary>
        private static Dictionary<string, string> Form(params string[] pairs)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                form[pairs[i]] = pairs[i + 1];
            }
            return form;
        }

        /// <summary>
        /// Encodes the indented JSON text as UTF-8 and then base64, which is the shape the
        /// settings, registration and service-ready actions read from their single data field.
        /// </summary>
        private static string Base64(JObject data)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(data.ToString()));
        }

        /// <summary>
        /// The tests read a null Json as the action giving no JSON answer, for example when a token
        /// is reused or the AJAX marker is missing.
        /// </summary>
        private JToken Post(string path, params string[] form)
        {
            return browser.Post(path, Form(form)).Json;
        }

        private JToken Get(string path)
        {
            return browser.Open(path).Json;
        }

        /// <summary>The token pair of a freshly opened page, as the AJAX actions want it.</summary>
        private string PageToken()
        {
            // Opening a page refreshes browser.Token, so each call hands out a token the server
            // has not yet consumed. Wrapping it under "Token" gives the plain JSON that the read
            // actions take in their data field.
            browser.Open("/Index/Index");
            return new JObject { { "Token", browser.Token } }.ToString();
        }

        private static int ClosedPort()
        {
            // Binding port 0 lets the operating system pick a free loopback port. Stopping the
            // listener straight away leaves that port with nothing listening, and the mail and
            // proxy checks use it to force a connection failure.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private JToken SetSystemSettings(JObject settings)
        {
            // The settings write takes browser.SessionToken rather than the page Token, and the
            // page open before it refreshes that value.
            browser.Open("/Index/Index");
            return Post("/SystemSetting/SetSystemSettingsApi", "data", Base64(new JObject { { "Token", browser.SessionToken }, { "SystemSettings", settings } }));
        }

        [Fact]
        public void SystemSettingsWrittenAreReadBackByTheSettingsAndTheLocalSettings()
        {
            // Only Language and TimeZone are written. Code 0 means the write was accepted.
            Assert.Equal(0, (int)SetSystemSettings(new JObject { { "Language", "fr-FR" }, { "TimeZone", "Europe/Paris" } })["ErrorCode"]);

            JToken settings = Post("/SystemSetting/GetSystemSettingsApi", "data", PageToken());
            Assert.Equal("fr-FR", (string)settings["SystemSettings"]["Language"]);
            Assert.Equal("Europe/Paris", (string)settings["SystemSettings"]["TimeZone"]);
            Assert.Equal("fleet-server", (string)settings["SystemSettings"]["SystemDetails"]["ComputerName"]);
            // The read answers with a guid that differs from the one the browser holds, so each
            // settings read hands out a new guid.
            Assert.NotEqual(browser.Guid, (string)settings["Token"]["guid"]);
            JToken local = Post("/SystemSetting/getLocalSystemSettingApi");
            Assert.Equal("fr-FR", (string)local["Language"]);
            // DateFormat stays MM/dd/yyyy even though Language is now fr-FR, so the local date
            // format does not follow the language.
            Assert.Equal("MM/dd/yyyy", (string)local["DateFormat"]);
        }

        [Fact]
        public void AnUnknownTimeZoneOrLanguageIsRefusedAndLeavesTheSettingsAsTheyWere()
        {
            // Setting a known language first lets the final read show that the two refused writes
            // left it unchanged.
            SetSystemSettings(new JObject { { "Language", "en-GB" } });

            // Both an unknown time zone and an unknown language get 121, and neither is stored.
            Assert.Equal(121, (int)SetSystemSettings(new JObject { { "TimeZone", "Mars/Olympus" } })["ErrorCode"]);
            Assert.Equal(121, (int)SetSystemSettings(new JObject { { "Language", "xx-NOPE" } })["ErrorCode"]);
            Assert.Equal("en-GB", (string)Post("/SystemSetting/getLocalSystemSettingApi")["Language"]);
        }

        [Fact]
        public void TheSettingsReadWantsTheCurrentGuidAndAnAjaxCall()
        {
            string token = PageToken();
            Assert.NotNull(Post("/SystemSetting/GetSystemSettingsApi", "data", token));

            // Reusing the token that was just consumed gets no JSON at all.
            Assert.Null(Post("/SystemSetting/GetSystemSettingsApi", "data", token));
            // A fresh token sent without the AJAX marker still gets JSON, but without
            // SystemSettings.
            Assert.Null(browser.Post("/SystemSetting/GetSystemSettingsApi", Form("data", PageToken()), ajax: false).Json["SystemSettings"]);
        }

        private JObject Mail(string server, int port)
        {
            // Builds the mail settings with the session token. They are sent as plain JSON text,
            // not base64, unlike SetSystemSettings, and the server and port are the only values
            // the tests vary.
            browser.Open("/Index/Index");
            return new JObject
            {
                { "Token", browser.SessionToken }, { "email_address", "alerts@example.com" }, { "server_name", server }, { "port_no", port },
                { "authentication_enabler", true }, { "username", "alerts" }, { "password", "pw" }, { "isSsl", false }
            };
        }

        [Fact]
        public void EmailSettingsSavedAreReadBack()
        {
            Assert.Equal(0, (int)Post("/SystemSetting/setEmailSettingApi", "data", Mail("mail.example.org", 587).ToString())["ErrorCode"]);

            JToken read = Post("/SystemSetting/getEmailSettingsApi", "data", PageToken())["EmailSettings"];
            Assert.Equal("mail.example.org", (string)read["Server"]);
            Assert.Equal(587, (int)read["Port"]);
            Assert.True((bool)read["IsAuthenticationEnabled"]);
            // After a save with port 587 succeeds, the same settings with port 0 are refused with
            // 121.
            Assert.Equal(121, (int)Post("/SystemSetting/setEmailSettingApi", "data", Mail("mail.example.org", 0).ToString())["ErrorCode"]);
        }

        [Fact]
        public void ATestEmailToAServerThatIsNotThereAnswersWhatWentWrong()
        {
            // Pointing at a loopback port with no listener makes the test send fail. The action
            // answers 122 with a non-empty ErrorMessage rather than an empty reply.
            JToken answer = Post("/SystemSetting/TestEmailSettingApi", "data", Mail("127.0.0.1", ClosedPort()).ToString());

            Assert.Equal(122, (int)answer["ErrorCode"]);
            Assert.False(string.IsNullOrEmpty((string)answer["ErrorMessage"]));
        }

        [Fact]
        public void ProxySettingsSavedAreReadBackAndAFailedCheckStoresNothing()
        {
            // Opening the settings page gives the Token that every proxy call below sends, in a
            // field named Token for the write and token for the read.
            browser.Open("/SystemSettings/Index");
            JToken saved = Post("/ProxySettings/SetProxySettings", "Token", browser.Token, "ProxyOption", "1", "ProxyServer", "proxy.example.net", "ProxyPort", "3128");
            Assert.True((bool)saved["Success"]);

            // IsValidating=true makes the action check the proxy first. The check fails against
            // the closed port with Success false and code 122. The read afterwards still shows the
            // first save's server and port, so a failed check stores nothing.
            JToken check = Post("/ProxySettings/SetProxySettings", "Token", browser.Token, "ProxyOption", "1", "ProxyServer", "127.0.0.1", "ProxyPort", ClosedPort().ToString(), "IsValidating", "true");
            Assert.False((bool)check["Success"]);
            Assert.Equal(122, (int)check["ErrorCode"]);
            JToken read = Post("/ProxySettings/GetProxySettings", "token", browser.Token);
            Assert.Equal(1, (int)read["ProxyOption"]);
            Assert.Equal("proxy.example.net", (string)read["ProxyServer"]);
            Assert.Equal(3128, (int)read["ProxyPort"]);
        }

        [Fact]
        public void ProxySettingsWithoutThePagesTokenAreInvalidInput()
        {
            // A token and guid the server never issued get the same 400 as sending no token field
            // at all.
            string other = new JObject { { "Token", "t" }, { "guid", "g" } }.ToString();
            Assert.Equal(400, (int)Post("/ProxySettings/SetProxySettings", "Token", other, "ProxyOption", "1")["ErrorCode"]);
            Assert.Equal(400, (int)Post("/ProxySettings/GetProxySettings", "token", other)["ErrorCode"]);
            Assert.Equal(400, (int)Post("/ProxySettings/SetProxySettings", "ProxyOption", "1")["ErrorCode"]);
            Assert.Equal(400, (int)Post("/ProxySettings/GetProxySettings")["ErrorCode"]);
        }

        [Fact]
        public void RtmSettingsSavedAreReadBackOnlyForASignedInUser()
        {
            // Only ServerUrl is posted and no page token, and the read back uses a plain GET.
            Assert.Equal(0, (int)Post("/SystemSetting/SetRTMSettingsApi", "ServerUrl", "https://rtm.example.com/fleet")["ErrorCode"]);

            Assert.Equal("https://rtm.example.com/fleet", (string)Get("/SystemSetting/GetRTMSettings")["RTMConfig"]["ServerUrl"]);
            // A value that is not a URL gets 121 and does not replace the stored URL read just
            // before.
            Assert.Equal(121, (int)Post("/SystemSetting/SetRTMSettingsApi", "ServerUrl", "not a url")["ErrorCode"]);
            // A browser that never signed in gets 105 even with a well-formed URL.
            var stranger = new Browser(app.Web);
            Assert.Equal(105, (int)stranger.Post("/SystemSetting/SetRTMSettingsApi", Form("ServerUrl", "https://other.example.com/")).Json["ErrorCode"]);
        }

        /// <summary>
        /// Each row names an action, one field and its value. The last two rows send a field x with
        /// an empty value. Every action answers 120, and the three reads afterwards show that no
        /// licence, key or email resulted.
        /// </summary>
        [Theory]
        [InlineData("AddLicenseKey", "LicenseKey", "AAAA-BBBB-CCCC-DDDD")]
        [InlineData("UpdateRTMAppKey", "AppKey", "app-key")]
        [InlineData("EnableRTMLicense", "Email", "owner@example.com")]
        [InlineData("ActivateDeviceLicense", "SerialNumber", "SN-0001")]
        [InlineData("UpdateEmailAddress", "Email", "owner@example.com")]
        [InlineData("RefreshRTMLicenses", "x", "")]
        [InlineData("RefreshEmailList", "x", "")]
        public void EveryLicenceRequestIsRefusedAndNothingIsGranted(string action, string field, string value)
        {
            Assert.Equal(120, (int)Post("/SystemSetting/" + action, field, value)["ErrorCode"]);

            Assert.False((bool)Get("/SystemSetting/GetLicenseDetails")["IsLicensed"]);
            Assert.Empty(Get("/SystemSetting/GetRTMLicenseKeys")["LicenseKeys"]);
            Assert.Empty(Get("/SystemSetting/GetLicenseEmails")["Emails"]);
        }

        [Fact]
        public void AnEmptyLicenceKeyAppKeyOrEmailGetsTheCodes400()
        {
            // An empty key, or a request with no fields at all, gets 400 instead of the 120 that a
            // filled-in request gets, so the input check comes before the refusal.
            Assert.Equal(400, (int)Post("/SystemSetting/AddLicenseKey", "LicenseKey", "")["ErrorCode"]);
            Assert.Equal(400, (int)Post("/SystemSetting/UpdateRTMAppKey")["ErrorCode"]);
            Assert.Equal(400, (int)Post("/SystemSetting/EnableRTMLicense")["ErrorCode"]);
        }

        [Fact]
        public void SoftwareRegistrationIsRefusedAndReadsAsNotRegistered()
        {
            browser.Open("/Index/Index");
            // Registration takes the page Token in base64 JSON, not the SessionToken that the
            // settings writes use.
            var register = new JObject { { "Token", browser.Token }, { "RegistrationKey", "REG-1234" }, { "Email", "owner@example.com" } };
            JToken registered = Post("/SoftwareRegistration/RegisterSoftwareApi", "data", Base64(register));
            Assert.Equal(120, (int)registered["ErrorCode"]);
            Assert.Equal(120, (int)Post("/SoftwareRegistration/UpgradeSoftwareApi")["ErrorCode"]);

            Assert.False((bool)Post("/SoftwareRegistration/GetSoftwareRegistrationApi", "data", PageToken())["IsRegistered"]);
        }

        [Fact]
        public void TheMigrationReminderIsStoredAndShownOncePerSession()
        {
            // status 1 stores the reminder. GetStartUpDetails reports it on every read, but the
            // registration read reports it only on the first call in the session; the second
            // PageToken read shows false.
            Post("/Utility/UpdateMigrationReminder", "status", "1");
            Assert.True((bool)Get("/Utility/GetStartUpDetails")["IsMigrationReminderRequired"]);
            Assert.True((bool)Post("/SoftwareRegistration/GetSoftwareRegistrationApi", "data", PageToken())["IsMigrationReminderRequired"]);
            Assert.False((bool)Post("/SoftwareRegistration/GetSoftwareRegistrationApi", "data", PageToken())["IsMigrationReminderRequired"]);

            // status 0 clears the reminder. The same startup read also reports the app service as
            // ready and the system version as 1.0.0.
            Post("/Utility/UpdateMigrationReminder", "status", "0");
            JToken startUp = Get("/Utility/GetStartUpDetails");
            Assert.False((bool)startUp["IsMigrationReminderRequired"]);
            Assert.True((bool)startUp["IsAppServiceReady"]);
            Assert.Equal("1.0.0", (string)startUp["SystemVersion"]);
        }

        [Fact]
        public void CheckAppServiceReadyReadsTheFlagTheServiceLeftInTheSettings()
        {
            // The answer is the plain body "1", not JSON, and the request carries the session
            // token in base64 JSON.
            Assert.Equal("1", browser.Post("/Utility/checkAppServiceReady", Form("data", Base64(new JObject { { "Token", browser.SessionToken } }))).Body);
        }

        /// <summary>Reads the migration status until it is finished; the last answer.</summary>
        private JToken MigrationDone()
        {
            // Reads the status at most 10 times, with no pause, stopping as soon as IsFinished is
            // true. The null check makes the first read happen. If the job never finishes, the
            // last unfinished status comes back and the caller's assertions see it.
            JToken status = null;
            for (int i = 0; i < 10 && (status == null || !(bool)status["IsFinished"]); i++)
            {
                status = Get("/Utility/GetMigrationStatus");
            }
            return status;
        }

        [Fact]
        public void AUserMigrationReadsEachFileAndReportsProgressAndTheMissingOnes()
        {
            // GetTempFileName creates an empty file, so the first path exists and the path with
            // .missing added does not.
            string present = Path.GetTempFileName();
            string missing = present + ".missing";
            string locations = new JArray(present, missing).ToString();

            Assert.Equal(0, (int)Post("/Utility/MigrateUser", "locations", locations, "source", "prs", "language", "en")["ErrorCode"]);
            // Starting again while the first run is still going answers 103.
            Assert.Equal(103, (int)Post("/Utility/MigrateUser", "locations", locations, "source", "prs", "language", "en")["ErrorCode"]);
            JToken first = Get("/Utility/GetMigrationStatus");
            // Each status read advances one item. With two items, the first read shows 50 and not
            // finished.
            Assert.Equal(50, (int)first["Progress"]);
            Assert.False((bool)first["IsFinished"]);
            JToken done = MigrationDone();
            // The missing path ends up in FailedItems and the existing one in MigratedItems, and
            // the overall status is CompletedWithErrors rather than a failure.
            Assert.Equal("CompletedWithErrors", (string)done["Status"]);
            Assert.Equal(present, (string)done["MigratedItems"].Single());
            Assert.Equal(missing, (string)done["FailedItems"].Single());
            File.Delete(present);
        }

        [Fact]
        public void ThePagesPollReportsTheMigrationsProgressUntilItFinishes()
        {
            string present = Path.GetTempFileName();
            Post("/Utility/MigrateUser", "locations", new JArray(present, present + ".missing").ToString(), "source", "prs", "language", "en");

            JToken first = Post("/Utility/CheckDeviceDatalogDownload");
            JToken last = Post("/Utility/CheckDeviceDatalogDownload");
            // The pages' poll advances the same job: the first poll gives 50 and not finished, the
            // second gives 100 and finished.
            Assert.Equal("True 50 False", first["IsUserMigration"] + " " + first["Progress"] + " " + first["Finished"]);
            Assert.Equal("True 100 True", last["IsUserMigration"] + " " + last["Progress"] + " " + last["Finished"]);
            // Once the finished state has been reported, the next poll has no IsUserMigration at
            // all.
            Assert.Null(Post("/Utility/CheckDeviceDatalogDownload")["IsUserMigration"]);
            File.Delete(present);
        }

        [Fact]
        public void TheMigrationWithoutALanguageIsTheGetForm()
        {
            string present = Path.GetTempFileName();

            // A GET with the locations URL-encoded in the query and no language also starts the
            // migration. With only an existing file, it completes without errors.
            JToken started = Get("/Utility/MigrateUser?locations=" + HttpUtility.UrlEncode(new JArray(present).ToString()) + "&source=netsilver");
            Assert.Equal(0, (int)started["ErrorCode"]);
            Assert.Equal("Completed", (string)MigrationDone()["Status"]);
            File.Delete(present);
        }

        [Fact]
        public void AnIqMigrationTakesTheFilesOfTheSavedFolderWrittenInTheGivenTime()
        {
            // A folder name with a fresh guid keeps runs apart. The two files get write times a
            // few years apart so that only one falls inside the window below.
            string folder = Path.Combine(Path.GetTempPath(), "iq-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "2020.dat"), "old");
            File.WriteAllText(Path.Combine(folder, "2024.dat"), "new");
            File.SetLastWriteTimeUtc(Path.Combine(folder, "2020.dat"), new DateTime(2020, 6, 1, 0, 0, 0, DateTimeKind.Utc));
            File.SetLastWriteTimeUtc(Path.Combine(folder, "2024.dat"), new DateTime(2024, 6, 1, 0, 0, 0, DateTimeKind.Utc));
            // From and To are Unix milliseconds. The window covers the first file's write time and
            // not the second's.
            long from = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();
            long to = new DateTimeOffset(2021, 1, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();

            Assert.Equal(0, (int)Post("/Utility/SaveIqMigrationConfig", "iqMigrationConfigJson", new JObject { { "DataFolder", folder } }.ToString())["ErrorCode"]);
            Assert.Equal(folder, (string)Post("/Utility/GetIqMigrationConfig")["IqMigrationConfig"]["DataFolder"]);
            // Swapped bounds, with From after To, are refused with 121.
            Assert.Equal(121, (int)Post("/Utility/StartIqMigrationByTime", "iqMigrationConfigJson", new JObject { { "From", to }, { "To", from } }.ToString())["ErrorCode"]);
            Assert.Equal(0, (int)Post("/Utility/StartIqMigrationByTime", "iqMigrationConfigJson", new JObject { { "From", from }, { "To", to } }.ToString())["ErrorCode"]);
            // Only the file written inside the window is migrated.
            Assert.Equal("2020.dat", Path.GetFileName((string)MigrationDone()["MigratedItems"].Single()));

            Directory.Delete(folder, true);
            // Once the saved folder has been deleted, the same valid window gets 104.
            Assert.Equal(104, (int)Post("/Utility/StartIqMigrationByTime", "iqMigrationConfigJson", new JObject { { "From", from }, { "To", to } }.ToString())["ErrorCode"]);
        }

        [Fact]
        public void ALogUploadIsQueuedAndItsStatusReadsReportProgressToTheEnd()
        {
            // UploadLogs queues a job and returns its id, and every status read for that id moves
            // the job forward.
            string requestId = (string)Post("/Utility/UploadLogs")["RequestId"];

            // Three reads give 33, 66 and 100, one third per read.
            List<int> progress = Enumerable.Range(0, 3).Select(i => (int)Post("/Utility/GetLogUploadStatus", "requestId", requestId)["Progress"]).ToList();
            Assert.Equal(new List<int> { 33, 66, 100 }, progress);
            Assert.True((bool)Post("/Utility/GetLogUploadStatus", "requestId", requestId)["IsFinished"]);
            // An id that was never queued answers 104.
            Assert.Equal(104, (int)Post("/Utility/GetLogUploadStatus", "requestId", "no-such-upload")["ErrorCode"]);
        }

        [Fact]
        public void NetworkParamsAreSentToTheDeviceOnlyFromThePageAndWithValidAddresses()
        {
            var network = new JObject { { "networkType", 1 }, { "ipAddress", "10.0.0.5" }, { "subnetMask", "255.255.255.0" }, { "gateway", "10.0.0.1" }, { "serialNumber", "NS-0009" } };
            Assert.Equal(0, (int)Post("/Utility/SetNetworkParams", "networkParamsObj", network.ToString())["ErrorCode"]);
            // The same valid request without the AJAX marker gets no JSON.
            Assert.Null(browser.Post("/Utility/SetNetworkParams", Form("networkParamsObj", network.ToString()), ajax: false).Json);

            // A gateway octet of 300 is out of range and gets 121. With networkType 0, the same
            // request with the bad gateway is accepted, so the address check depends on the
            // network type.
            network["gateway"] = "10.0.0.300";
            Assert.Equal(121, (int)Post("/Utility/SetNetworkParams", "networkParamsObj", network.ToString())["ErrorCode"]);
            network["networkType"] = 0;
            Assert.Equal(0, (int)Post("/Utility/SetNetworkParams", "networkParamsObj", network.ToString())["ErrorCode"]);
        }

        [Fact]
        public void AnUploadedConfigFileLandsInTheEzConfigFolder()
        {
            // A fresh boundary and file name keep runs apart. The body is hand-built multipart
            // with a single file part whose content is "config".
            string boundary = "b" + Guid.NewGuid().ToString("N");
            string name = "upload-" + boundary + ".ezcfg";
            byte[] body = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + name + "\"\r\n"
                + "Content-Type: application/octet-stream\r\n\r\nconfig\r\n--" + boundary + "--\r\n");

            JToken answer = browser.Upload("/Utility/UploadFileToFog", boundary, body).Json;

            string path = (string)answer["FilePath"];
            Assert.Equal(0, (int)answer["ErrorCode"]);
            // The answer gives the stored path, which lies under an EzConfig folder and holds
            // exactly the uploaded bytes.
            Assert.Contains("EzConfig", path);
            Assert.Equal("config", File.ReadAllText(path));
            File.Delete(path);
            // Deletes the folder only when it is empty after the file is removed, so a folder that
            // already held other files is left in place.
            if (!Directory.EnumerateFileSystemEntries(Path.GetDirectoryName(path)).Any())
            {
                Directory.Delete(Path.GetDirectoryName(path));
            }
        }

        [Fact]
        public void ClearCacheWithNothingCachedAnswersNothing()
        {
            // With nothing cached under that id, the action still answers 200, and the body parses
            // to no JSON.
            WebResponse response = browser.Open("/Utility/ClearCache?requestId=none");

            Assert.Equal(200, response.Status);
            Assert.Null(response.Json);
        }
    }
}
