/*
 * Drives the device-log and device-command endpoints through a signed-in Browser against the
 * shared web fixture, then calls the business classes directly inside the web app's domain through
 * app.Web.Run and Signed. Every page call goes through Post, which takes up the guid each answer
 * hands on, so later posts carry the latest guid forward. Queued work is started by one call and
 * its outcome read by a separate status call that matches on the message guid in the start answer.
 * Tests that change the fixture's shared store (serial numbers, registration) put it back in a
 * finally block so the other tests in the "web" collection still find the seeded devices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.deviceupload;
using com.honeywell.usp.message.operations.user;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UspStandardWeb.BusinessLayers.DeviceHandler;
using UspStandardWeb.UIModels.GetDeviceModel;
using WebApplication.Utilities;
using WebRole1.BusinessLayers.DeviceHandler;
using WebRole1.UIModels.GetDeviceModel;
using Xunit;

namespace UspStandardWeb.Tests
{
    /// <summary>
    /// Device data and device commands as the pages use them (DeviceLog/*, the Utility device
    /// actions), signed in as administrator, then the business classes that nothing calls yet,
    /// called directly in the web app's domain. Reads use UL0001's records; commands go to SL0001
    /// (connected), UL0001 (disconnected), CL4001 (its serial number, put back), MD0001 (password),
    /// SL0003 (registered, then put back).
    /// </summary>
    [Collection("web")]
    public class DeviceDataTests
    {
        /// <summary>
        /// Shared across the "web" collection; tests read and change its AppService.Store directly,
        /// so any change to seeded devices has to be undone before the test ends.
        /// </summary>
        private readonly WebAppFixture app;
        /// <summary>
        /// Carries the page token, session token and current guid; each post reads and updates
        /// these, so the order of calls within a test matters.
        /// </summary>
        private readonly Browser browser;

        /// <summary>
        /// Signs in the way the pages do: open "/" for a token, check the user exists, then post
        /// the login. The guid the login hands on is saved across the opening of /Index/Index and
        /// written back, so later posts send the login's guid whatever the page load does to it.
        /// </summary>
        public DeviceDataTests(WebAppFixture app)
        {
            this.app = app;
            browser = new Browser(app.Web);
            browser.Open("/");
            Call("/User/IsUserExisted", "data", new JObject { { "UserId", "administrator" }, { "Token", browser.Token } });
            var login = new JObject { { "UserId", "administrator" }, { "Password", "Admin#2026" }, { "token", browser.Token } };
            // The login JSON is UTF-8 encoded and Base64 encoded before it goes into the
            // getlogindatajson field.
            Call("/Login/DoLogin", "getlogindatajson", Convert.ToBase64String(Encoding.UTF8.GetBytes(login.ToString())));
            string guid = browser.Guid;
            browser.Open("/Index/Index");
            browser.Guid = guid;
        }

        /// <summary>Posts form fields as the page does and takes up the guid the answer hands on.</summary>
        private JToken Post(string path, Dictionary<string, string> form)
        {
            JToken answer = browser.Post(path, form).Json;
            // The guid is taken only when the answer is an object holding a "Token" object;
            // arrays, plain values and answers without one leave browser.Guid unchanged.
            string guid = (string)((answer as JObject)?["Token"] as JObject)?["guid"];
            if (guid != null)
            {
                browser.Guid = guid;
            }
            return answer;
        }

        private JToken Call(string path, string field, object value)
        {
            // value must be a JObject, which is sent as compact JSON, or a string, which is sent
            // as it is; any other type fails the cast.
            return Post(path, new Dictionary<string, string> { { field, value is JObject ? ((JObject)value).ToString(Formatting.None) : (string)value } });
        }

        private static Dictionary<string, string> Device(string serial, long productId, string product, int type)
        {
            // ModelName repeats the product name, and the numbers are sent as decimal strings, so
            // Device("SL0001", 1001, p, 1) gives ProductId "1001" and ProductType "1".
            return new Dictionary<string, string> { { "SerialNumber", serial }, { "ProductId", productId.ToString() }, { "ProductName", product }, { "ProductType", type.ToString() }, { "ModelName", product } };
        }

        private JToken Download(string serial, long productId, string product, int type)
        {
            // Each field is prefixed for model binding of a one-element list, so SerialNumber
            // becomes "DeviceLogRequests[0].SerialNumber".
            var form = Device(serial, productId, product, type).ToDictionary(p => "DeviceLogRequests[0]." + p.Key, p => p.Value);
            form["Token"] = browser.Token;
            // With GetDeviceLogForAll false the server works from the listed requests rather than
            // from an inventory filter.
            form["GetDeviceLogForAll"] = "false";
            return Post("/DeviceLog/BatchDataDownload", form);
        }

        private JToken Status(string id)
        {
            // Reads the status of a queued request by its id; the tests use this endpoint for
            // datalog downloads as well as for serial-number updates.
            return Call("/Utility/CheckUpdatePCBSerialNumber", "updatepcbToken", id);
        }

        [Fact]
        public void BatchDataDownloadWritesTheDatalogFileThatThePollReports()
        {
            // Each DevicesInProgress entry has the form name|serial|guid; the third field is the
            // message guid that the status list is matched on below.
            string entry = (string)Download("SL0001", 1001, "BW Solo", 1)["DevicesInProgress"];
            Assert.StartsWith("Solo North 1|SL0001|", entry);

            // The status is read right after the request and asserted finished, so for the
            // connected SL0001 the download is complete by the time of the poll.
            JToken done = Call("/Utility/CheckDeviceDatalogDownload", "x", "")["DatalogDownload"].Single(d => (string)d["MessageGuid"] == entry.Split('|')[2]);

            Assert.True((bool)done["Finished"]);
            Assert.Equal(0, (int)done["ErrorCode"]);
            Assert.Contains("SL0001,1795093200,H2S,12.5", File.ReadAllLines((string)done["FilePath"]));
        }

        [Fact]
        public void BatchDataDownloadForAllTakesTheInventoryFilterAndEmptyOrForgedRequestsGetTheCodesAnswers()
        {
            var all = new Dictionary<string, string> { { "Token", browser.Token }, { "GetDeviceLogForAll", "true" }, { "Filter", "{\"SerialNumber\":\"SL0001,CL4001\",\"OrderByOption\":\"SerialNumber\",\"IsAsc\":true}" } };
            // The filter selects two serials in ascending serial order, and each comma-separated
            // entry is split on '|' to take its serial field.
            Assert.Equal(new[] { "CL4001", "SL0001" }, ((string)Post("/DeviceLog/BatchDataDownload", all)["DevicesInProgress"]).Split(',').Select(e => e.Split('|')[1]));

            // Three refusals are checked in turn: no requests with GetDeviceLogForAll false gives
            // 10001, no Token gives 10000, and a token rebuilt from the session token with the
            // guid "forged" gives 10002.
            Assert.Equal(10001, (int)Post("/DeviceLog/BatchDataDownload", new Dictionary<string, string> { { "Token", browser.Token }, { "GetDeviceLogForAll", "false" } })["ErrorCode"]);
            Assert.Equal(10000, (int)Post("/DeviceLog/BatchDataDownload", new Dictionary<string, string> { { "GetDeviceLogForAll", "true" } })["ErrorCode"]);
            var forged = new JObject { { "Token", browser.SessionToken }, { "guid", "forged" } }.ToString();
            Assert.Equal(10002, (int)Post("/DeviceLog/BatchDataDownload", new Dictionary<string, string> { { "Token", forged }, { "GetDeviceLogForAll", "true" } })["ErrorCode"]);
            // Docks keep no datalog: a batch of them has nothing to download.
            Assert.Equal(50, (int)Download("MD0001", 3001, "IntelliDoX", 2)["ErrorCode"]);
        }

        [Fact]
        public void ExportDeviceLogWritesTheLogsAskedForIntoTheFolderAsked()
        {
            // The folder name is unique and is not created beforehand, so the export itself has to
            // place its file there.
            string folder = Path.Combine(Path.GetTempPath(), "device-log-export-" + Guid.NewGuid());
            var form = new Dictionary<string, string>
            {
                { "Token", browser.Token }, { "LogType", "EVENTLOG" }, { "ExportType", "CSV" }, { "FolderLocation", folder },
                { "Filter[0].DeviceSerialNumber", "UL0001" }, { "Filter[0].LogDate", "1794960000" }, { "Filter[0].ExportDeviceLogFor", "EVENTLOG" }
            };

            JToken started = Post("/DeviceLog/ExportDeviceLog", form);
            // RequestInProgress has the same name|serial|guid form, and the export's status is
            // found in the EventLogExport list rather than in DatalogDownload.
            JToken done = Call("/Utility/CheckDeviceDatalogDownload", "x", "")["EventLogExport"].Single(d => (string)d["MessageGuid"] == ((string)started["RequestInProgress"]).Split('|')[2]);

            Assert.Equal(100, (int)started["ErrorCode"]);
            Assert.Equal(folder, Path.GetDirectoryName((string)done["FilePath"]));
            // Expects a header line followed by UL0001's two events, in that order; empty cells
            // stand for fields the first event lacks.
            Assert.Equal(new[] { "SerialNumber,EventTime,EventType,AlarmStatus,Sensor,PeakReading,Unit,Worker", "UL0001,1794988800,4,7,,,,newhire", "UL0001,1795006800,1,3,O2,19.1,%VOL,newhire" },
                File.ReadAllLines((string)done["FilePath"]));
            // The same form is posted again with an unknown serial, which gives 104.
            form["Filter[0].DeviceSerialNumber"] = "NO-SUCH";
            Assert.Equal(104, (int)Post("/DeviceLog/ExportDeviceLog", form)["ErrorCode"]);
        }

        [Fact]
        public void SyncDateTimeIsQueuedAndItsStatusCheckReportsItDone()
        {
            var sync = new JObject { { "SerialNumber", "SL0001" }, { "ProductId", 1001 }, { "ProductName", "BW Solo" }, { "ProductType", 1 }, { "ModelName", "BW Solo" }, { "Action", "manual" }, { "datetime", 1797000000 } };
            // UL0001 is not docked, so its sync stays queued.
            var undocked = new JObject { { "SerialNumber", "UL0001" }, { "ProductId", 1002 }, { "ProductName", "BW Ultra" }, { "ProductType", 6 }, { "ModelName", "BW Ultra" }, { "Action", "manual" }, { "datetime", 1797000000 } };
            // The undocked request is sent first; its token is kept to show that it alone is still
            // listed after SL0001's finished request has been reported.
            string queued = (string)Call("/Utility/SyncDateTime", "syncDateTimeJson", undocked)["syncdatetimeToken"];
            string id = (string)Call("/Utility/SyncDateTime", "syncDateTimeJson", sync)["syncdatetimeToken"];

            JToken done = Call("/Utility/Checkprocesssyncdatetime", "x", "")["SyncDatetime"].Single(s => (string)s["MessageGuid"] == id);

            Assert.True((bool)done["Finished"]);
            // The requested time comes back as a string in the status entry.
            Assert.Equal("1797000000", (string)done["datetime"]);
            Assert.Equal("SYNC_DATE_TIME done on SL0001", (string)done["Result"]);
            // The second poll returns exactly one entry, the still-queued UL0001 request, so the
            // finished SL0001 entry no longer appears in it.
            Assert.Equal(queued, (string)Call("/Utility/Checkprocesssyncdatetime", "x", "")["SyncDatetime"].Single()["MessageGuid"]);
        }

        [Fact]
        public void UpdatePcbSerialNumberRenamesTheDeviceInTheInventoryWithItsRecords()
        {
            // Posts a serial-number update for a device with product id 1003 and returns the
            // answer, which holds either a status token or an ErrorCode.
            Func<string, string, JToken> update = (serial, updated) =>
            {
                var form = Device(serial, 1003, "BW Clip4", 1);
                form["Token"] = browser.Token;
                form["UpdatedPCBSerialNumber"] = updated;
                return Post("/Utility/UpdatePCBSerialNumber", form);
            };
            // Lists the inventory serial numbers that match the given serial, using the same JSON
            // request the inventory page sends.
            Func<string, string[]> inventory = serial => Call("/GetInventoryDevice/GetInventoryDeviceList", "GetInventoryListjson",
                new JObject { { "OrderByOption", "SerialNumber" }, { "SerialNumber", serial }, { "token", browser.Token } })["InventoryDevice"].Select(d => (string)d["DeviceCommonInfo"]["SerialNumber"]).ToArray();

            // Renames CL4001 to CL4001-P and reads that request's status in one step.
            JToken done = Call("/Utility/CheckUpdatePCBSerialNumber", "updatepcbToken", (string)update("CL4001", "CL4001-P")["updatepcbToken"]);
            try
            {
                Assert.Equal("UPDATE_PCB_SERIAL_NUMBER done on CL4001: serial number now CL4001-P", (string)done["Result"]);
                Assert.Equal(new[] { "CL4001-P" }, inventory("CL4001-P"));
                Assert.Empty(inventory("CL4001"));
                // The rename also moves the device's records: both test results seeded for CL4001
                // now carry CL4001-P.
                Assert.Equal(2, app.AppService.Store.TestResults.Count(t => t.SerialNumber == "CL4001-P"));
                // Taking an existing serial gives 103, a blank serial gives 106, and an unknown
                // source device gives 104.
                Assert.Equal(103, (int)update("CL4001-P", "SL0001")["ErrorCode"]);
                Assert.Equal(106, (int)update("CL4001-P", " ")["ErrorCode"]);
                Assert.Equal(104, (int)update("NO-SUCH", "X1")["ErrorCode"]);
            }
            finally
            {
                // The rename back runs even when an assertion fails, so the other tests still find
                // CL4001; it must also finish, or the store is left changed.
                Assert.True((bool)Status((string)update("CL4001-P", "CL4001")["updatepcbToken"])["Finished"]);
            }
            // Set only after the restore, which needs the real guid; a valid token paired with a
            // wrong guid then gives 105.
            browser.Guid = "forged";
            Assert.Equal(105, (int)update("CL4001", "X2")["ErrorCode"]);
        }

        [Fact]
        public void RegisteringADeviceMovesItFromTheNonregisteredListToTheInventory()
        {
            // Reads the non-registered device list with the session's token.
            Func<JToken> nonregistered = () => Call("/Utility/CheckNonregistereddevices", "GetNonregisteredDevicestoken", new JObject { { "token", browser.Token } });
            // The device list is itself serialized to a JSON string and nested inside the request
            // object, so it reaches the server encoded twice.
            Func<string, JToken> register = serial => Call("/Utility/CheckRegisterDevices", "RegisterDevicestoken", new JObject
            {
                { "token", browser.Token }, { "Autoregistration", "false" },
                { "registerdevicelist", new JArray(new JObject { { "SerialNumber", serial }, { "ProductId", "1006" }, { "ProductName", "BW Solo" }, { "ModelName", "BW Solo" }, { "ProductType", "1" } }).ToString() }
            });
            Assert.Contains("SL0003", nonregistered()["DeviceCommonInfo"].Select(d => (string)d["SerialNumber"]));
            try
            {
                Assert.Equal(0, (int)register("SL0003")["ErrorCode"]);

                Assert.DoesNotContain("SL0003", nonregistered()["DeviceCommonInfo"].Select(d => (string)d["SerialNumber"]));
                // A device registered by hand is marked NewlyAdded in the store.
                Assert.True(app.AppService.Store.FindDevice("SL0003").NewlyAdded);
                // Registering the same serial again gives 103, and an unknown serial gives 104.
                Assert.Equal(103, (int)register("SL0003")["ErrorCode"]);
                Assert.Equal(104, (int)register("NO-SUCH")["ErrorCode"]);
            }
            finally
            {
                // Puts SL0003 back at the head of the non-registered list; the null check covers a
                // registration that failed before the device moved.
                var store = app.AppService.Store;
                var device = store.FindDevice("SL0003");
                if (device != null)
                {
                    store.Devices.Remove(device);
                    store.NonregisteredDevices.Insert(0, device);
                }
            }
        }

        [Fact]
        public void AbortCancelsAQueuedDownloadAndADoneOneStaysDone()
        {
            // UL0001 is not connected, so its download stays queued, which is what lets it be
            // aborted.
            string id = ((string)Download("UL0001", 1002, "BW Ultra", 6)["DevicesInProgress"]).Split('|')[2];
            Assert.False((bool)Call("/Utility/CheckDeviceDatalogDownload", "x", "")["DatalogDownload"].Single(d => (string)d["MessageGuid"] == id)["Finished"]);

            // Each deviceInfo entry names the queue through Source and the request through its
            // guid.
            JToken aborted = Call("/Utility/AbortDownloadRequest", "cancelDownloadTokenJson", new JObject { { "token", browser.Token }, { "deviceInfo", new JArray(new JObject { { "Source", "Datalog" }, { "guid", id } }) } });

            Assert.Equal(0, (int)aborted["ErrorCode"]);
            JToken status = Status(id);
            // After the abort the request reports 123 and counts as finished.
            Assert.Equal(123, (int)status["ErrorCode"]);
            Assert.True((bool)status["Finished"]);
            // The abort also shows in the user's request list, with the status "Cancelled".
            Assert.Equal("Cancelled", (string)Call("/GetInventoryDevice/GetUserRequestList", "x", "")["Request"].Single(r => (string)r["MessageGUID"] == id)["Status"]);
            Assert.Equal(104, (int)Status(Guid.NewGuid().ToString())["ErrorCode"]);
            // The direct-call half, run in the web app's domain, expects 124 for aborting a
            // finished request and 104 for an unknown id.
            Assert.Equal("124 104", app.Web.Run(CancelDoneAndUnknown));
        }

        [Fact]
        public void OutOfBoxAndExitShippingModeAreQueuedAndReportedDone()
        {
            // Sent as JSON with a language code of 1 and the "auto" action; the answer's token is
            // then passed to the status check.
            var oob = new JObject { { "SerialNumber", "SL0001" }, { "ProductId", 1001 }, { "ProductName", "BW Solo" }, { "ProductType", 1 }, { "ModelName", "BW Solo" }, { "Action", "auto" }, { "language", 1 } };
            string id = (string)Call("/Utility/OutofBox", "outOfBoxJson", oob)["outOfBoxModeToken"];
            Assert.Equal("OUTOFBOX_MODE done on SL0001", (string)Call("/Utility/CheckOutOfBoxStatus", "outOfBoxModeToken", id)["Result"]);

            var exit = Device("SL0001", 1001, "BW Solo", 1);
            exit["Token"] = browser.Token;
            // Unlike out-of-box mode, exiting shipping mode is posted as form fields, not as JSON.
            id = (string)Post("/Utility/ExitShippingMode", exit)["exitShippingModeToken"];
            Assert.Equal("EXIT_SHIPPING_MODE done on SL0001", (string)Call("/Utility/CheckExitShippingMode", "exitShippingModeToken", id)["Result"]);
        }

        [Fact]
        public void StartingABumpTestRecordsItsResultAndTheDetailsShowTheGasLastUsed()
        {
            // Returns the single sensor entry of SL0001's bump and calibration details.
            Func<JToken> details = () =>
            {
                var form = Device("SL0001", 1001, "BW Solo", 1);
                form["Token"] = browser.Token;
                return Post("/Utility/GetBumpCalDetails", form)["SensorDetails"].Single();
            };
            var start = Device("SL0001", 1001, "BW Solo", 1);
            start["Token"] = browser.Token;
            // TestType is sent as the numeric value of the STARTBUMP command.
            start["TestType"] = ((int)DeviceCommandType.STARTBUMP).ToString();
            start["SensorDetails[0].ID"] = "1";
            start["SensorDetails[0].Name"] = "H2S";
            start["SensorDetails[0].Unit"] = "ppm";
            start["SensorDetails[0].Value"] = "30";
            start["SensorDetails[0].Threshold"] = "40";
            // Before the start, SL0001's only sensor is H2S.
            Assert.Equal("H2S", (string)details()["Name"]);

            string id = (string)Post("/Utility/UpdateBumpCalDetails", start)["updatestartCalBumpToken"];

            Assert.Equal("STARTBUMP done on SL0001: Pass", (string)Call("/Utility/CheckBumpCalStarted", "updatestartCalBumpToken", id)["Result"]);
            // After the bump the details show the value and threshold sent in the start form;
            // details() is called twice, once for each field.
            Assert.Equal("30 40", details()["Value"] + " " + details()["Threshold"]);
            // LastBump is compared in Unix seconds and has to fall within the last minute.
            Assert.True(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - app.AppService.Store.FindDevice("SL0001").LastBump < 60);
        }

        [Fact]
        public void ResetWebAppPasswordResetsTheDocksPasswordToItsSerialNumber()
        {
            // This request sends ModelNumber, not the ModelName key the other commands use.
            var reset = new JObject { { "SerialNumber", "MD0001" }, { "ProductId", 3001 }, { "ProductName", "IntelliDoX" }, { "ModelNumber", "IntelliDoX" }, { "ProductType", 2 } };

            Assert.Equal(0, (int)Call("/Utility/ResetWebAppPassword", "resetDevicePasswordJson", reset)["ErrorCode"]);

            // The last request of that command type is taken, because earlier runs against the
            // same fixture can leave more than one.
            JToken request = Call("/GetInventoryDevice/GetUserRequestList", "x", "")["Request"].Last(r => (string)r["CommandType"] == "SerialNumber_UsernamePasswordReset");
            Assert.Equal("Completed", (string)request["Status"]);
            // After the reset, the dock's stored password equals its serial number.
            Assert.Equal("MD0001", app.AppService.Store.DevicePasswords["MD0001"]);
        }

        [Fact]
        public void DownloadDataUsbReadsTheDatalogFilesOfTheFolder()
        {
            // The folder holds one CSV with two rows for SL0002 and one for an unknown serial;
            // only the two known rows are counted as read.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "usb-" + Guid.NewGuid())).FullName;
            File.WriteAllLines(Path.Combine(folder, "log.csv"), new[] { "SerialNumber,LogTime,Sensor,Value", "SL0002,1796000000,H2S,3.5", "SL0002,1796000060,H2S,4.0", "NO-SUCH,1796000000,H2S,1.0" });

            string id = (string)Call("/Utility/DownloadDataUSB", "data", new JObject { { "Path", folder }, { "token", browser.Token } })["DatalogDownloadToken"];

            JToken done = Call("/Utility/CheckDeviceDatalogDownload", "x", "")["DatalogDownload"].Single(d => (string)d["MessageGuid"] == id);
            Assert.Equal("2 datalog records read from 1 files in " + folder, (string)done["Result"]);
            // The second row's reading is kept in the store as the string "4.0".
            Assert.Equal("4.0", app.AppService.Store.Datalogs.Single(l => l.SerialNumber == "SL0002" && l.LogTime == 1796000060).DataLogSummary[0].Value);
        }

        [Fact]
        public void DeleteQueueForgetsTheDownloadsAndFirmwareCheckHasNoneToReport()
        {
            // A download is queued first so the queue has something to forget.
            Download("SL0001", 1001, "BW Solo", 1);

            // The answer is plain text, not JSON, so the Browser is used directly instead of Post.
            Assert.Equal("success", browser.Post("/Utility/DeleteQueue", new Dictionary<string, string> { { "updatestatus", "{\"datadownload\":0,\"firmwareupdate\":0}" } }).Body);

            // After the delete, the one remaining entry reports 104.
            Assert.Equal(104, (int)Call("/Utility/CheckDeviceDatalogDownload", "x", "")["DatalogDownload"].Single()["ErrorCode"]);
            Assert.Equal("", browser.Post("/Utility/CheckFirmwareUpdate", new Dictionary<string, string>()).Body);
        }

        [Fact]
        public void DeviceRecordReadsFilterPageAndCount()
        {
            // Reads returns one line per read: a page of two datalog times from StartIndex 1 out
            // of a total of 4, the event count, the two test times, the session, the filter
            // values, the datalog summary, the export grid, and the two error codes.
            Assert.Equal(string.Join("\n",
                "4:1794920400,1794992400", "4 events", "bump 1794984300", "calibration 1789466400", "session UL0001-1",
                "types 1,4 alarms 3,7 workers newhire", "datalogs 1794906000,1794920400,1794992400,1795006800 O2=19.1 keys O2,LEL,H2S,CO,SO2",
                "grid 4: UL0001 EVENTLOG 1794960000,UL0001 EVENTLOG 1794873600", "105 104"), app.Web.Run(Reads));
            var store = app.AppService.Store;
            // The used count is the sum of the store's four record collections; against a capacity
            // of 1000 the percentage is integer-divided, so 37 records give "37 of 1000: 3%".
            long used = store.Datalogs.Count + store.DeviceEvents.Count + store.DeviceSessions.Count + store.TestResults.Count;
            Assert.Equal(used + " of 1000: " + used * 100 / 1000 + "%", app.Web.Run(DatabaseUsed));
        }

        [Fact]
        public void EventSummariesAndSessionsHoldTheEventsThatPassTheFilters()
        {
            // Expected in order: an alarm-3 summary, a one-day page of the summary, an empty
            // result for an unknown worker, the filtered sessions, and 104 for an unknown serial.
            Assert.Equal(string.Join("\n", "1: 1794960000x1", "2: 1794960000x2", "0: ", "1: UL0001-1 1794920400", "104"), app.Web.Run(EventReports));
        }

        [Fact]
        public void DownloadsFromDevicesWriteTheirFilesAndAListOfNoDevicesIsRefused()
        {
            // Expected in order: the datalog download succeeded and wrote its file, the
            // calibration line of the test-result file, and 106 for each download request that
            // names no device.
            Assert.Equal(string.Join("\n", "True True", "SL0001,1790931600,CALIBRATION,Pass,H2S,25,25,ppm,jsmith", "106 106"), app.Web.Run(Downloads));
        }

        [Fact]
        public void FirmwareUpgradeTakesTheFileOfTheProductAndTheLatestIsOffered()
        {
            // Expected in order: the latest firmware offered, the upgrade result, 104 for a
            // missing file and 106 for another product's file, and 104 for a product with no
            // firmware.
            Assert.Equal(string.Join("\n", "2.1.0 BWSolo_2.1.0.bin", "FIRMWARE_UPGRADE done on SL0001: 2.0.0", "104 106", "104"), app.Web.Run(Firmware));
        }

        [Fact]
        public void BulkDatalogExportWritesOneDeviceAStatusRead()
        {
            // Expected in order: 0 then 103 for a second start, a first status read at 50 and not
            // finished, a second at 100 and finished with 2 files, and 21 lines in UL0001's file.
            Assert.Equal(string.Join("\n", "0 103", "50 False", "100 True 2", "21"), app.Web.Run(BulkExport));
        }

        /// <summary>Runs code in the web app's domain with a session signed in as administrator.</summary>
        private static string Signed(Func<string> code)
        {
            // Signs in through the message API to get an access token, then builds an HttpContext
            // with an in-process session holding that token, which the business classes read.
            // HttpContext.Current is cleared in finally so no later code in the domain sees this
            // session.
            LoginResponse login = ApiPost.SendMessage<Login, LoginResponse>(new Login { UserName = "administrator", Password = "Admin#2026" });
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("direct", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current.Session["AccessToken"] = login.AccessToken;
            try
            {
                return code();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        private static string CancelDoneAndUnknown()
        {
            return Signed(() =>
            {
                // Queues a time sync on SL0001 and reads its status through CheckFirmwareUpdate,
                // so the request is finished before it is aborted; aborting it then gives 124, and
                // aborting an unknown guid gives 104.
                string id = (string)new SendCommandToDeviceApi().SyncDateTime("SL0001", 1001, "BW Solo", 1, "BW Solo", 0)["syncdatetimeToken"];
                new GetRequestProcessedResultApi().CheckFirmwareUpdate(id);
                return new AbortDownloadRequestApi().AbortDownloadRequest(id).ErrorCode + " " + new AbortDownloadRequestApi().AbortDownloadRequest(Guid.NewGuid().ToString()).ErrorCode;
            });
        }

        private static string Reads()
        {
            string invalid = (string)new GetDeviceDatalogApi().GetDeviceDatalog(new GetDeviceDatalogModel { SerialNumber = "UL0001" })["ErrorCode"];
            return Signed(() =>
            {
                // StartIndex 1 with RequiredCount 2 returns two log times, while
                // IsRequireTotalCount still reports all 4.
                JObject logs = new GetDeviceDatalogApi().GetDeviceDatalog(new GetDeviceDatalogModel { SerialNumber = "UL0001", StartIndex = 1, RequiredCount = 2, IsRequireTotalCount = true });
                JObject events = new GetDeviceEventApi().GetDeviceEvent(new GetDeviceEventModel { SerialNumber = "UL0001", IsRequireTotalCount = true });
                // Takes the TestTime of UL0001's single test result of the given type.
                Func<WebRole1.UIModels.UserUIModel.testtype, string> test = type => (string)new GetDeviceTestResultApi()
                    .GetDeviceTestResult(new GetDeviceTestResultModel { SerialNumber = "UL0001", TestType = type })["DeviceTestResult"].Single()["TestTime"];
                JObject session = new GetSessionLogsApi().GetSessionLogs(new GetSessionLogsModel { SerialNumber = "UL0001", EventTime = 1794920400 });
                JObject filters = new GetValidFiltersOfEventsApi().GetValidFiltersOfEvent(new GetValidFiltersOfEventModel { SerialNumber = "UL0001", StartTime = 1794960000, StopTime = 1795046399 });
                JObject datalog = new DataLogApi().GetDataLog(new GetDataLog { SerialNumber = "UL0001" });
                // The grid request uses relaxed JSON (unquoted keys, single quotes), which
                // JObject.Parse accepts; it asks for two rows sorted by LogDate descending for a
                // comma-separated list of serials.
                JObject grid = new DataLogApi().GetDataLogFilters(JObject.Parse("{StartIndex:0,PageSize:2,LogType:'EVENTLOG',sortBy:'LogDate',sortvalue:'desc',FilterRequest:[{FieldName:'SerialNumber',FieldValue:'UL0001,T02B000002'}]}"));
                return string.Join("\n",
                    logs["TotalCount"] + ":" + string.Join(",", logs["DeviceDatalog"].Select(l => l["LogTime"])),
                    events["DeviceEvent"].Count() + " events",
                    "bump " + test(WebRole1.UIModels.UserUIModel.testtype.DTT_BUMPTEST),
                    "calibration " + test(WebRole1.UIModels.UserUIModel.testtype.DTT_CALIBRATION),
                    "session " + session["DeviceSession"].Single()["SessionId"],
                    "types " + string.Join(",", filters["DeviceHistoryEventType"]) + " alarms " + string.Join(",", filters["AlarmStatus"]) + " workers " + string.Join(",", filters["Worker"]),
                    "datalogs " + string.Join(",", datalog["DatalogResponse"].Select(l => l["LogTime"])) + " O2=" + datalog["DatalogResponse"][1]["DataLogSummary"]["O2"] + " keys " + string.Join(",", datalog["DataLogSummary"]),
                    "grid " + grid["TotalCount"] + ": " + string.Join(",", grid["DeviceLog"].Select(r => r["SerialNumber"] + " " + r["LogType"] + " " + r["LogDate"])),
                    invalid + " " + new GetDeviceDatalogApi().GetDeviceDatalog(new GetDeviceDatalogModel { SerialNumber = "NO-SUCH" })["ErrorCode"]);
            });
        }

        private static string DatabaseUsed()
        {
            return Signed(() =>
            {
                JObject used = new GetDatabaseUsedStatusApi().GetDatabaseUsedStatus();
                return used["UsedRecords"] + " of " + used["Capacity"] + ": " + used["UsedPercentage"] + "%";
            });
        }

        private static string EventReports()
        {
            return Signed(() =>
            {
                // Fills in the serial, a fixed time range and the total-count flag on whatever
                // filter model it is given, then formats each day as time x count.
                Func<GetSummaryOfEventsModel, string> summary = model =>
                {
                    model.SerialNumber = "UL0001";
                    model.StartTime = 1794873600;
                    model.StopTime = 1795046399;
                    model.IsRequireTotalCount = true;
                    JObject days = new GetSummaryOfEventsApi().GetSummaryOfEvent(model);
                    return days["TotalCount"] + ": " + string.Join(",", days["SummaryOfEvents"].Select(d => d["DateTime"] + "x" + d["EventCount"]));
                };
                // Only sessions that hold an event of type 1 with alarm status 4 in the range are
                // expected back.
                JObject sessions = new GetSessionsOfEventsApi().GetSessionsOfEvents(new GetSessionsOfEventsModel
                {
                    SerialNumber = "UL0001", StartTime = 1794873600, StopTime = 1795046399, IsRequireTotalCount = true, DeviceHistoryEventType = new List<int> { 1 }, AlarmStatus = new List<int> { 4 }
                });
                return string.Join("\n",
                    summary(new GetSummaryOfEventsModel { AlarmStatus = new List<int> { 3 } }),
                    summary(new GetSummaryOfEventsModel { StartIndex = 1, RequiredCount = 1 }),
                    summary(new GetSummaryOfEventsModel { Worker = new List<string> { "nobody" } }),
                    sessions["TotalCount"] + ": " + string.Join(",", sessions["SessionsOfEvents"].Select(s => s["SessionId"] + " " + string.Join(",", s["DeviceEvent"].Select(e => e["EventTime"])))),
                    new GetSessionsOfEventsApi().GetSessionsOfEvents(new GetSessionsOfEventsModel { SerialNumber = "NO-SUCH" })["ErrorCode"]);
            });
        }

        private static string Downloads()
        {
            return Signed(() =>
            {
                // This model spells its model-name property modelname, in lower case.
                var device = new DownloadDeviceDatalogModel { SerialNumber = "SL0001", ProductId = 1001, ProductName = "BW Solo", ProductType = 1, modelname = "BW Solo" };
                Guid id = Guid.NewGuid();
                // The request is filed under the guid passed in, so its status can be read later
                // with id.ToString().
                int datalog = new DownloadDeviceDatalogApi().DownloadDeviceDatalog(device, "Datalog", id).ErrorCode;
                JObject tests = new DownloadDeviceTestResltApi().DownloadDeviceTestReslt(device);
                // Reads a request's file path through the same status call used for firmware
                // updates.
                Func<string, string> file = token => (string)new GetRequestProcessedResultApi().CheckFirmwareUpdate(token)["FilePath"];
                return string.Join("\n",
                    (datalog == 0) + " " + File.Exists(file(id.ToString())),
                    File.ReadAllLines(file((string)tests["DownloadTestResultToken"])).Single(l => l.Contains("CALIBRATION")),
                    new DownloadDeviceEventApi().DownloadDeviceDatalog(new DownloadDeviceEventModel { SerialNumber = "SL0001" })["ErrorCode"] + " "
                    + new DownloadDeviceTestResultApi().DownloadDeviceDatalog(new DownloadDeviceTestModel { SerialNumber = "SL0001" })["ErrorCode"]);
            });
        }

        private static string Firmware()
        {
            return Signed(() =>
            {
                string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "firmware-" + Guid.NewGuid())).FullName;
                // Writes a small placeholder file with the given name into the temporary folder
                // and returns its path.
                Func<string, string> firmware = name =>
                {
                    File.WriteAllText(Path.Combine(folder, name), "firmware");
                    return Path.Combine(folder, name);
                };
                JObject latest = new GetLatestFirmwareVersion().GetLatestFirmwareDevice(new JObject { { "ProductName", "BW Solo" } });
                // The file is named for SL0001's product and version 2.0.0, and the result reports
                // that version; the last argument is given here but left out in the later calls.
                JObject upgrade = new UpgradeFirmare().UpgradeFirmwareApi("SL0001", "BW Solo", "1001", "BW Solo", firmware("BWSolo_2.0.0.bin"), 1);
                return string.Join("\n",
                    latest["FirmwareVersion"]["FormattedVersion"] + " " + latest["FirmwareFilePath"],
                    new GetRequestProcessedResultApi().CheckFirmwareUpdate((string)upgrade["firmwareUpdateToken"])["Result"],
                    new UpgradeFirmare().UpgradeFirmwareApi("SL0001", "BW Solo", "1001", "BW Solo", Path.Combine(folder, "missing.bin"))["ErrorCode"] + " "
                    + new UpgradeFirmare().UpgradeFirmwareApi("SL0001", "BW Solo", "1001", "BW Solo", firmware("IntelliDoX_4.2.1.bin"))["ErrorCode"],
                    new GetLatestFirmwareVersion().GetLatestFirmwareDevice(new JObject { { "ProductName", "MultiRAE" } })["ErrorCode"]);
            });
        }

        private static string BulkExport()
        {
            return Signed(() =>
            {
                // The export folder is not created here; the file read at the end has to be
                // written into it by the export.
                string folder = Path.Combine(Path.GetTempPath(), "bulk-" + Guid.NewGuid());
                var export = new InitBulkDatalogExport { FolderLocation = folder };
                export.SerialNumber.AddRange(new[] { "UL0001", "T02B000002" });
                var api = new DatalogExportApi();
                // The second start comes while the first export is still running and is refused
                // with 103.
                string started = api.InitBulkDataExport(export)["ErrorCode"] + " " + api.InitBulkDataExport(export)["ErrorCode"];
                // Each status read advances the export: the first reports half done, and the
                // second reports it finished with a file for each of the two serials.
                JObject half = api.GetDatalogExportStatus();
                JObject done = api.GetDatalogExportStatus();
                return string.Join("\n", started, half["Progress"] + " " + half["IsFinished"], done["Progress"] + " " + done["IsFinished"] + " " + done["ExportedFiles"].Count(),
                    File.ReadAllLines(Path.Combine(folder, "UL0001_datalog.csv")).Length);
            });
        }
    }
}
