/*
 * Drives the device inventory and device status endpoints through a signed-in Browser session and
 * checks the JSON they answer. Each token-bearing request builds its token from the session token
 * plus the current page guid. Post replaces that guid whenever an answer carries a new Token
 * object, so calls within a test must go through Post in order for later tokens to stay valid.
 * List lays a caller's filter over the grid's default request, and Serials pulls the serial column
 * out of the answer, keeping row order so assertions can check sorting and paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace UspStandardWeb.Tests
{
    /// <summary>
    /// The device inventory page's calls (GetInventoryDevice/*, DeviceStatus/GetDeviceStatus) as the
    /// page makes them, signed in as administrator. Writes use their own devices: SL0002 (archive),
    /// CL4001 (assignment), the "DeviceInventoryTests" page (columns).
    /// </summary>
    [Collection("web")]
    public class DeviceInventoryTests
    {
        /// <summary>
        /// Shared through the "web" collection, so every test class in it talks to the same running
        /// web app and its stored devices.
        /// </summary>
        private readonly WebAppFixture app;
        /// <summary>
        /// Reassigned by SignIn, so a test that signs in again starts a new session and stops
        /// sending the old guid.
        /// </summary>
        private Browser browser;
        private string guid;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test body starts with a fresh
        /// sign-in.
        /// </summary>
        public DeviceInventoryTests(WebAppFixture app)
        {
            this.app = app;
            SignIn();
        }

        private void SignIn()
        {
            browser = new Browser(app.Web);
            browser.SignIn("administrator", "Admin#2026");
            browser.Open("/Index/Index");
            // Taken only after the index page is open; it is the starting guid that Token sends
            // and Post later replaces.
            guid = browser.Guid;
        }

        private string Token
        {
            // Rebuilt on every read, so it always carries the latest guid Post has stored. It is
            // serialized without indentation because endpoints receive it as a string inside their
            // JSON, for example {"Token":"…","guid":"…"}.
            get { return new JObject { { "Token", browser.SessionToken }, { "guid", guid } }.ToString(Formatting.None); }
        }

        /// <summary>Posts one form field as the page does, and keeps the guid when the action rotates it.</summary>
        private JToken Post(string path, string field, string value)
        {
            // The form holds exactly one field, named as the page names it.
            JToken answer = browser.Post(path, new Dictionary<string, string> { { field, value } }).Json;
            // The type checks let through, unchanged, a null answer (a replayed guid) and arrays
            // (the error code lists). Only an object whose Token is itself an object changes the
            // stored guid.
            if (answer is JObject && answer["Token"] is JObject)
            {
                guid = (string)answer["Token"]["guid"];
            }
            return answer;
        }

        /// <summary>The inventory grid's request: every device, by serial number, plus the filter given.</summary>
        private JToken List(JObject filter, string action = "GetInventoryDeviceList", string field = "GetInventoryListjson")
        {
            // With RequiredCount 0 and StartIndex 0, the tests treat the answer as the whole list,
            // as the comparisons against the unfiltered list rely on.
            var request = new JObject { { "RequiredCount", 0 }, { "StartIndex", 0 }, { "IsAsc", true }, { "OrderByOption", "SerialNumber" } };
            // Merge lets filter keys replace the defaults, so a filter's RequiredCount 2 or IsAsc
            // false wins over the values above.
            request.Merge(filter);
            // Set after the merge, so the filter cannot supply a token, and read fresh each call
            // so it carries the guid left by the previous answer.
            request["token"] = Token;
            // The auto dock list reuses this request shape and passes its own action and form
            // field names.
            return Post("/GetInventoryDevice/" + action, field, request.ToString());
        }

        private static string[] Serials(JToken list)
        {
            // Throws if the answer has no InventoryDevice array, for example an error answer. Rows
            // keep the server's order.
            return list["InventoryDevice"].Select(d => (string)d["DeviceCommonInfo"]["SerialNumber"]).ToArray();
        }

        [Fact]
        public void ListingFiltersPagesAndSortsTheOtherWay()
        {
            // Three comma-separated product names match three devices; RequiredCount 2 pages them
            // two at a time.
            var filter = new JObject { { "ProductName", "MultiRAE,ToxiRAE Pro,BW Ultra" }, { "RequiredCount", 2 } };

            JToken first = List(filter);
            JToken reversed = List(new JObject(filter) { ["IsAsc"] = false });

            Assert.Equal(0, (int)first["ErrorCode"]);
            // TotalCount counts every match, so it is 3 while the page holds only 2 rows.
            Assert.Equal(3, (int)first["TotalCount"]);
            Assert.Equal(new[] { "M01A000001", "T02B000002" }, Serials(first));
            // Descending order puts the third device first, and StartIndex 2 in ascending order
            // leaves only that device.
            Assert.Equal(new[] { "UL0001", "T02B000002" }, Serials(reversed));
            Assert.Equal(new[] { "UL0001" }, Serials(List(new JObject(filter) { ["StartIndex"] = 2 })));
            // The per-product counts describe the whole match, not the page.
            Assert.Equal(1, (int)first["ProductNameWithCount"].Single(p => (string)p["ProductName"] == "MultiRAE")["Count"]);
        }

        [Fact]
        public void AutoDockListHoldsTheDocksOfTheProductTypeAsked()
        {
            Assert.Equal(new[] { "MD0001", "MD0002" }, Serials(List(new JObject(), "GetAutoDockDeviceList", "GetAutoDockDeviceListjson")));
            // ProductType "3" swaps the docks for the devices of that product type.
            Assert.Equal(new[] { "M01A000001", "T02B000002" }, Serials(List(new JObject { { "ProductType", "3" } }, "GetAutoDockDeviceList", "GetAutoDockDeviceListjson")));
        }

        [Fact]
        public void ArchivingADeviceMovesItFromTheActiveListToTheArchivedOne()
        {
            var device = new JObject { { "Archived", true }, { "SerialNumber", "SL0002" }, { "ProductId", 1005 }, { "ProductName", "BW Solo" }, { "ModelName", "BW Solo" }, { "DeviceCategory", 4 }, { "ProductType", 1 } };

            // The body is the device as the page sends it, with Archived true. Unlike the grid
            // request, it carries no token.
            Assert.Equal(0, (int)Post("/GetInventoryDevice/IsArchived", "IsArchivedjson", device.ToString())["ErrorCode"]);

            Assert.DoesNotContain("SL0002", Serials(List(new JObject())));
            // The archived device drops out of the default list and appears only when the filter
            // asks for archived devices.
            Assert.Contains("SL0002", Serials(List(new JObject { { "Archived", true } })));
            device["SerialNumber"] = "NO-SUCH";
            // An unknown serial number is answered with 104.
            Assert.Equal(104, (int)Post("/GetInventoryDevice/IsArchived", "IsArchivedjson", device.ToString())["ErrorCode"]);
        }

        [Fact]
        public void AssigningADeviceShowsInItsRowAndInTheAssignedToList()
        {
            var assign = new JObject { { "ModelNumber", "BW Clip4" }, { "SerialNumber", "CL4001" }, { "ProductId", 1003 }, { "ProductName", "BW Clip4" }, { "ProductType", 1 }, { "UserName", "newhire" }, { "assigned", true } };
            // This action takes its token inside the body, so the current guid must be set before
            // posting.
            assign["token"] = Token;

            Assert.Equal(0, (int)Post("/GetInventoryDevice/AssignedDeviceToUser", "assignedToUserJson", assign.ToString())["ErrorCode"]);

            Assert.Equal("newhire", (string)List(new JObject { { "SerialNumber", "CL4001" } })["InventoryDevice"][0]["AssignedTo"]);
            Assert.Contains("CL4001", Serials(List(new JObject { { "AssignedTo", "newhire" } })));
            JToken workers = Post("/GetInventoryDevice/GetAssignedToList", "x", "");
            Assert.Contains("CL4001", workers["Workers"].Single(w => (string)w["UserName"] == "newhire")["SerialNumber"].Values<string>());
            assign["UserName"] = "nobody";
            // The earlier posts have replaced the guid, so the token is rebuilt; the first one
            // would no longer be answered.
            assign["token"] = Token;
            // Assigning to a user that does not exist is answered with 101.
            Assert.Equal(101, (int)Post("/GetInventoryDevice/AssignedDeviceToUser", "assignedToUserJson", assign.ToString())["ErrorCode"]);
        }

        [Fact]
        public void AssignedToListHoldsTheUsersWithTheirDevices()
        {
            JToken workers = Post("/GetInventoryDevice/GetAssignedToList", "x", "");

            // Subset checks that the listed user names are drawn only from these three; no other
            // user may appear.
            Assert.Subset(new HashSet<string>(workers["Workers"].Select(w => (string)w["UserName"])), new HashSet<string> { "administrator", "jsmith", "newhire" });
            JToken jsmith = workers["Workers"].Single(w => (string)w["UserName"] == "jsmith");
            Assert.Equal("Smith", (string)jsmith["LastName"]);
            // Each worker's serial numbers come back as an ordered array.
            Assert.Equal(new[] { "SL0001", "T02B000002" }, jsmith["SerialNumber"].Values<string>().ToArray());
        }

        [Fact]
        public void SavedColumnsAreReadBackAndAnUnknownUserIsRefused()
        {
            var columns = new JObject
            {
                { "UserName", "administrator" }, { "PageName", "DeviceInventoryTests" },
                { "DisplayColumnList", new JArray(new JObject { { "column_names", "SerialNumber" }, { "column_status", true } }, new JObject { { "column_names", "LastBump" }, { "column_status", false } }) }
            };

            Assert.Equal(0, (int)Post("/GetInventoryDevice/SetUserColumns", "SetUserColumnsJson", columns.ToString())["ErrorCode"]);
            JToken saved = Post("/GetInventoryDevice/GetUserColumns", "GetUserColumnsJson", new JObject { { "UserName", "administrator" }, { "PageName", "DeviceInventoryTests" } }.ToString());

            // Columns saved as column_names and column_status come back as ColumnName and
            // ColumnStatus. A JSON boolean joined into a string prints as True or False, hence
            // "SerialNumber:True".
            Assert.Equal(new[] { "SerialNumber:True", "LastBump:False" }, saved["DisplayColumnList"]["DisplayColumn"].Select(c => c["ColumnName"] + ":" + c["ColumnStatus"]).ToArray());
            Assert.Equal(101, (int)Post("/GetInventoryDevice/GetUserColumns", "GetUserColumnsJson", new JObject { { "UserName", "nobody" }, { "PageName", "x" } }.ToString())["ErrorCode"]);
        }

        [Fact]
        public void SensorDisplayIsStoredAndReadBack()
        {
            // The first read shows the stored value before this test sets its own.
            Assert.Equal("H2S", (string)Post("/GetInventoryDevice/GetDeviceSensorDisplay", "GetSensorDisplayJson", "{}")["SoloSensorsToDisplay"]);

            // The set call's answer is not checked; the read-back below proves the value was
            // stored.
            Post("/GetInventoryDevice/SetDeviceSensorDisplay", "sensorsToDisplayJson", new JObject { { "SoloSensorsToDisplay", "CO" }, { "UltraSensorsToDisplay", "O2,CO" } }.ToString());

            JToken display = Post("/GetInventoryDevice/GetDeviceSensorDisplay", "GetSensorDisplayJson", "{}");
            Assert.Equal("CO", (string)display["SoloSensorsToDisplay"]);
            Assert.Equal("O2,CO", (string)display["UltraSensorsToDisplay"]);
        }

        [Fact]
        public void SerialNumberAndDeviceNameListsComeFromTheDevices()
        {
            string[] serials = Post("/GetInventoryDevice/GetSerialNumberList", "x", "")["SerialNumber"].Values<string>().ToArray();
            string[] names = Post("/GetInventoryDevice/GetDeviceNameList", "x", "")["DeviceNames"].Values<string>().ToArray();

            // One serial number and one name per device, nine of each; dock names such as "North
            // Dock" are included.
            Assert.Equal(9, serials.Length);
            Assert.Contains("MC0009", serials);
            Assert.Equal(9, names.Length);
            Assert.Contains("North Dock", names);
        }

        [Fact]
        public void RequestListShowsQueuedCommandsWithTheirStatus()
        {
            // Each sync returns its request token, which reappears as MessageGUID in the request
            // list.
            Func<string, string> sync = serial => (string)Post("/Utility/SyncDateTime", "syncDateTimeJson", new JObject { { "SerialNumber", serial }, { "ProductType", 1 }, { "Action", "auto" } }.ToString())["syncdatetimeToken"];
            string connected = sync("SL0001");
            string disconnected = sync("UL0001");

            JToken requests = Post("/GetInventoryDevice/GetUserRequestList", "x", "")["Request"];

            JToken done = requests.Single(r => (string)r["MessageGUID"] == connected);
            Assert.Equal("SYNC_DATE_TIME", (string)done["CommandType"]);
            Assert.Equal("Completed", (string)done["Status"]);
            Assert.Equal("SYNC_DATE_TIME done on SL0001", (string)done["Result"]);
            // SL0001's command shows as completed with its result text, while UL0001's is still
            // queued.
            Assert.Equal("Queued", (string)requests.Single(r => (string)r["MessageGUID"] == disconnected)["Status"]);
        }

        [Fact]
        public void DeviceStatusCountsTheActiveDevicesInEachStatus()
        {
            // A fresh session is opened because this endpoint is read with a plain GET, not
            // through Post.
            SignIn();
            JToken status = JToken.Parse(browser.Open("/DeviceStatus/GetDeviceStatus").Body);

            Assert.Equal(1, (int)status["DeviceStatusInfo"].Single(s => (string)s["DeviceStatusName"] == "Repair")["DeviceCount"]);
            Assert.Equal(1, (int)status["DeviceStatusInfo"].Single(s => (string)s["DeviceStatusName"] == "Out of Service")["DeviceCount"]);
            // A browser that never signed in gets 105 instead of counts.
            Assert.Equal(105, (int)JToken.Parse(new Browser(app.Web).Open("/DeviceStatus/GetDeviceStatus").Body)["ErrorCode"]);
        }

        [Fact]
        public void ErrorCodeListsCarryTheCodesThePagesShow()
        {
            // Both lists come back as arrays, which Post passes through without touching the guid.
            JToken codes = Post("/GetInventoryDevice/ResponseErrorCode", "geterrorjson", new JObject { { "token", Token } }.ToString());
            JToken outer = Post("/GetInventoryDevice/OuterResponseErrorCode", "geterrorjson", new JObject { { "token", Token } }.ToString());

            Assert.Equal("Alert", (string)codes.Single(c => (string)c["id"] == "104")["Header"]);
            Assert.Equal("Message", (string)outer.Single(c => (string)c["id"] == "70007")["Header"]);
        }

        [Fact]
        public void FilterRulesOfTheGridRequest()
        {
            // Comma lists name several values; a serial number filter also matches device names.
            Assert.Equal(new[] { "SL0001", "UL0001" }, Serials(List(new JObject { { "SerialNumber", "SL0001,Ultra South 1" } })));
            // Only the Pac, hard-hat and other categories (4, 5, 7) filter; any other is dropped.
            Assert.Equal(new[] { "T02B000002" }, Serials(List(new JObject { { "DeviceCategory", "5" } })));
            // Category 1 is not one of the filtering categories, so the answer equals the
            // unfiltered list.
            Assert.Equal(Serials(List(new JObject())), Serials(List(new JObject { { "DeviceCategory", "1" } })));
            // A date range needs both ends, else it is no filter.
            Assert.Equal(new[] { "M01A000001", "T02B000002" }, Serials(List(new JObject { { "LastBumpFrom", 1780272000 }, { "LastBumpTo", 1788220800 } })));
            // An empty LastBumpTo leaves the range open, so no rows are dropped.
            Assert.Equal(Serials(List(new JObject())), Serials(List(new JObject { { "LastBumpFrom", 1780272000 }, { "LastBumpTo", "" } })));
            // Connectivity 3 (the default) is both; only newly added devices when asked.
            Assert.Equal(Serials(List(new JObject())), Serials(List(new JObject { { "ConnectivityStatus", 3 } })));
            // SL0001 is left out when connectivity status 2 is asked.
            Assert.DoesNotContain("SL0001", Serials(List(new JObject { { "ConnectivityStatus", 2 } })));
            Assert.Equal(new[] { "CL4001" }, Serials(List(new JObject { { "NewlyAdded", true } })));
            // Ordered by a date column; a page past the end is empty but keeps the total.
            Assert.Equal("T02B000002", Serials(List(new JObject { { "OrderByOption", "LastBump" } }))[0]);
            // The same device is first in ascending order and last in descending order.
            Assert.Equal("T02B000002", Serials(List(new JObject { { "OrderByOption", "LastBump" }, { "IsAsc", false } })).Last());
            // StartIndex 50 lies past every row: the page is empty, but TotalCount still counts
            // the matches.
            JToken past = List(new JObject { { "StartIndex", 50 }, { "RequiredCount", 10 } });
            Assert.Empty(Serials(past));
            Assert.True((int)past["TotalCount"] > 0);
        }

        [Fact]
        public void MalformedOrForgedRequestsGetTheCodesErrorAnswer()
        {
            // A body that is not JSON gets 999999 rather than an exception page.
            Assert.Equal(999999, (int)Post("/GetInventoryDevice/GetInventoryDeviceList", "GetInventoryListjson", "{not json")["ErrorCode"]);
            // OrderByOption must be sent.
            Assert.Equal(999999, (int)Post("/GetInventoryDevice/GetInventoryDeviceList", "GetInventoryListjson", new JObject { { "token", Token } }.ToString())["ErrorCode"]);
            // A column save without PageName or a column list gets the same 999999.
            Assert.Equal(999999, (int)Post("/GetInventoryDevice/SetUserColumns", "SetUserColumnsJson", new JObject { { "UserName", "administrator" } }.ToString())["ErrorCode"]);

            // A used guid has been rotated away, so the same request gets no answer.
            string used = Token;
            // The guid held in `used` is sent once here, and this answer moves the stored guid on.
            List(new JObject());
            var replay = new JObject { { "OrderByOption", "SerialNumber" }, { "token", used } };
            // Post returns null for a missing answer, and its type check leaves the stored guid
            // unchanged.
            Assert.Null(Post("/GetInventoryDevice/GetInventoryDeviceList", "GetInventoryListjson", replay.ToString()));
        }
    }
}
