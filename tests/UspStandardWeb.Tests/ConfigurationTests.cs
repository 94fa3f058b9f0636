/*
 * Tests the configuration and template features in two ways: over HTTP through a signed-in
 * Browser, and by calling business classes directly inside the web app through InWeb. InWeb sends
 * a serializable Job that signs in again through ApiPost and builds an HttpContext whose session
 * holds the access token. Template calls must carry the session's current guid. Each answer hands
 * on a new guid, which the Template helper stores in browser.Guid for the next call. Files made by
 * TempFile are deleted in Dispose. Some tests read app.AppService.Store directly to see what a
 * call wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;
using com.honeywell.usp.message.operations.user;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UspStandardWeb.BusinessLayers.DeviceHandler;
using UspStandardWeb.UIModels.GetDeviceModel;
using WebApplication.Utilities;
using Xunit;

namespace UspStandardWeb.Tests
{
    /// <summary>
    /// Device configuration, configuration files, templates, and custom and location fields: the
    /// Configuration and Template pages' calls over HTTP, then the business classes called in the web
    /// app's domain. Writes use their own records: UL0001 and MC0009 (device settings), MD0001 (iDoX),
    /// MD0002 (dock), T02B000002 (cradle), M01A000001 and SL0001 (fields), templates and files by name.
    /// </summary>
    [Collection("web")]
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// The shared fixture of the "web" collection. Its Web runs Jobs inside the web app, and
        /// its AppService.Store holds the device, configuration and passcode records the tests
        /// check.
        /// </summary>
        private readonly WebAppFixture app;
        private readonly Browser browser;
        /// <summary>
        /// Every path handed out by TempFile, whether or not a test wrote to it, so that Dispose
        /// can remove it.
        /// </summary>
        private readonly List<string> files = new List<string>();

        public ConfigurationTests(WebAppFixture app)
        {
            this.app = app;
            browser = new Browser(app.Web);
            // xUnit builds a new instance for each test, so every test starts from a new sign-in
            // and the index page.
            browser.SignIn("administrator", "Admin#2026");
            browser.Open("/Index/Index");
        }

        public void Dispose()
        {
            // File.Delete does not throw for a path that was never created, so names used only to
            // test missing files (such as none.BWT) are fine here.
            files.ForEach(File.Delete);
        }

        private string TempFile(string name)
        {
            // Only a name is made here, not a file. The random part keeps tests and runs from
            // sharing a path, and the given name is kept at the end so the extension (.BWT, .txt)
            // stays as the page expects.
            files.Add(Path.Combine(Path.GetTempPath(), "uspcfg-" + Guid.NewGuid().ToString("N") + "-" + name));
            return files.Last();
        }

        /// <summary>Posts plain form fields, as the configuration pages do.</summary>
        private JToken Form(string path, params string[] pairs)
        {
            var form = new Dictionary<string, string>();
            // Pairs alternate name, value. An odd count throws on the missing value, and a
            // repeated name keeps its last value.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                form[pairs[i]] = pairs[i + 1];
            }
            return browser.Post(path, form).Json;
        }

        /// <summary>Posts one JSON field with the token pair, and takes up the guid the answer hands on.</summary>
        private JToken Template(string action, string field, JObject data)
        {
            // The token goes inside the JSON, and the whole JSON is posted under the one form
            // field name the action reads, which differs from action to action.
            data["token"] = browser.Token;
            JToken answer = browser.Post("/Template/" + action, new Dictionary<string, string> { { field, data.ToString() } }).Json;
            // Only an object answer with a Token object moves the guid on. An empty or non-object
            // answer leaves browser.Guid as it was.
            if (answer is JObject && answer["Token"] is JObject)
            {
                browser.Guid = (string)answer["Token"]["guid"];
            }
            return answer;
        }

        /// <summary>Runs code in the web app's domain, in a request signed in as administrator.</summary>
        private JObject InWeb(Func<JObject, JToken> code, JObject input = null)
        {
            // The code and input travel inside a Job and the answer comes back as a string, which
            // is parsed again here. A null string, from a null or JSON-null result, gives null,
            // which several tests assert.
            string answer = app.Web.Run(new Job(code, (input ?? new JObject()).ToString()).Run);
            return answer == null ? null : JObject.Parse(answer);
        }

        /// <summary>
        /// The work item run inside the web app. It is Serializable and keeps its input as a string
        /// so that it can be handed over whole.
        /// </summary>
        [Serializable]
        private class Job
        {
            private readonly Func<JObject, JToken> code;
            private readonly string input;

            public Job(Func<JObject, JToken> code, string input)
            {
                this.code = code;
                this.input = input;
            }

            public string Run()
            {
                // Each Job signs in again through the message API with the same administrator
                // account, so the business classes find a real access token in the session.
                LoginResponse login = ApiPost.SendMessage<Login, LoginResponse>(new Login { UserName = "administrator", Password = "Admin#2026" });
                // A new context for a request to the loopback root. Anything written to the
                // response goes to a StringWriter that nothing reads.
                HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
                // Adds an in-process session (id "direct", 20-minute timeout, cookie mode) so that
                // the session reads done by business classes find the values set below.
                SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("direct", new SessionStateItemCollection(),
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                HttpContext.Current.Session["AccessToken"] = login.AccessToken;
                HttpContext.Current.Session["User"] = "administrator";
                try
                {
                    JToken answer = code(JObject.Parse(input));
                    // JSON null and a missing result both come back as null, so a caller cannot
                    // tell the two apart. Otherwise the answer is compact JSON.
                    return answer == null || answer.Type == JTokenType.Null ? null : answer.ToString(Formatting.None);
                }
                finally
                {
                    // Runs even when the code throws, so a later Job never inherits this session.
                    HttpContext.Current = null;
                }
            }
        }

        private JObject Read(string serial)
        {
            // The same read the pages use. Its answer holds DeviceConfigInfo for a device, or
            // DockStationConfigInfo for a dock, and ErrorCode 104 for an unknown serial.
            return InWeb(i => new GetDeviceConfigurationApi().GetDeviceConfigResult(i.ToObject<GetDeviceConfigurationModel>()), new JObject { { "SerialNumber", serial } });
        }

        private JObject Set(JObject current, JObject save, string operation = "device", string path = "")
        {
            // The third argument is always false here. The operation chooses what the save does:
            // the default "device" writes to the device, while SaveTemplate, UpdateTemplate and
            // saveconfigtofile (which uses path) are tested further down.
            return InWeb(i => new SetDeviceConfigurationApi().SetDeviceConfiguration((JObject)i["current"], (JObject)i["save"], false, (string)i["op"], (string)i["path"]),
                new JObject { { "current", current }, { "save", save }, { "op", operation }, { "path", path } });
        }

        private JObject AddTemplate(string remarks, JObject config)
        {
            // The config is wrapped as DeviceConfigInfo of a SetDeviceConfiguration. This goes
            // around the Template page, so it does not move browser.Guid.
            return InWeb(i => new SaveAsTemplateApi().addUserDefinedDeviceTemplate(i["config"].ToObject<SetDeviceConfiguration>(), (string)i["remarks"]),
                new JObject { { "config", new JObject { { "DeviceConfigInfo", config } } }, { "remarks", remarks } });
        }

        private JToken TemplateNamed(string remarks)
        {
            // Lists every template, with no product filter or paging. SingleOrDefault gives null
            // when no template has these remarks and throws when two do, so remarks stay unique
            // across the tests.
            JToken list = Template("GetUserDefinceDeviceTemplateList", "GetUserDefinedDeviceTemplateLisJson", new JObject { { "SortBy", 3 }, { "Order", true } });
            return list["UserDefinedDeviceTemplate"].SingleOrDefault(t => (string)t["Remarks"] == remarks);
        }

        private static JObject Field(int id, int type, string value, int repeated = 0, int parent = 0)
        {
            // A template field as the stored configurations hold it. The name and value array are
            // left empty, and ParentId and RepeatedId default to 0, which is what Value matches
            // on.
            return new JObject { { "FieldId", id }, { "FieldType", type }, { "FieldName", "" }, { "FieldValue", value }, { "FieldValueArray", new JArray() }, { "ParentId", parent }, { "RepeatedId", repeated } };
        }

        private static JObject Setting(int id, string value)
        {
            // A SettingsData entry as the pages post it, with lower-case keys, unlike the stored
            // fields built by Field.
            return new JObject { { "fieldId", id }, { "value", value }, { "valueArray", new JArray() } };
        }

        private static JObject Sensor(int id, string name, int decimals, params JObject[] properties)
        {
            // The unit is always 1/PPM. The sensor's serial is "S-" plus its name, so "S-LEL" is
            // the LEL sensor's serial.
            return new JObject
            {
                { "SensorCommonInfo", new JObject { { "SensorId", id }, { "SensorName", name }, { "UnitId", 1 }, { "UnitName", "PPM" }, { "DecimalPoint", decimals }, { "SerialNumber", "S-" + name } } },
                { "SensorProperties", new JArray(properties) }
            };
        }

        private static JObject Config(string serial, string product, JArray sensors, params JObject[] properties)
        {
            // Every config built here claims ProductId 1001, ProductType 1 and no firmware, unless
            // a test overwrites a value afterwards.
            var common = new JObject { { "SerialNumber", serial }, { "ProductName", product }, { "ModelName", product }, { "ProductType", 1 }, { "ProductId", 1001 }, { "DeviceCategory", 0 }, { "FirmwareVersion", null } };
            return new JObject { { "DeviceCommonInfo", common }, { "SensorConfigArray", sensors }, { "DeviceProperties", new JArray(properties) } };
        }

        /// <summary>The value of the first field with this id (and repeat) in a list of fields.</summary>
        private static string Value(JToken fields, int id, int repeated = 0)
        {
            // Matches on FieldId and RepeatedId only. A field with the same id under another
            // ParentId also matches, so the first one in list order wins. A field without
            // RepeatedId makes the cast throw.
            JToken field = fields.FirstOrDefault(f => (int)f["FieldId"] == id && (int)f["RepeatedId"] == repeated);
            return field == null ? null : (string)field["FieldValue"];
        }

        private static JToken SensorNamed(JToken config, string name)
        {
            // Single throws unless exactly one sensor has this name, so a wrong name fails the
            // test here rather than in the assertion.
            return config["SensorConfigArray"].Single(s => (string)s["SensorCommonInfo"]["SensorName"] == name)["SensorProperties"];
        }

        private static JObject DockEntry(JToken dock, string product)
        {
            // Picks the dock entry whose device has this product name, and throws unless exactly
            // one does.
            return (JObject)dock["DeviceConfiguration"].Single(e => (string)e["DeviceProperties"]["DeviceCommonInfo"]["ProductName"] == product);
        }

        // ---- Configuration page ----

        [Fact]
        public void DefaultFilePathNamesTheMicroDockDefaultWhichReadsBackWithItsModules()
        {
            JToken path = Form("/Configuration/GetDefaultConfigurationFilePath", "deviceType", "MicroDock II");
            JToken config = Form("/Configuration/GetMicroDockConfigurationFromFile", "filePath", (string)path["ConfigFilePath"]);

            Assert.Equal(0, (int)path["ErrorCode"]);
            Assert.Equal(0, (int)config["ErrorCode"]);
            Assert.Equal("GasAlertMicroClip", (string)config["DockStationConfigInfo"]["Modules"][0]["ProductName"]);
            // 104 is the code these tests expect whenever a serial, file, template or field is not
            // found.
            Assert.Equal(104, (int)Form("/Configuration/GetMicroDockConfigurationFromFile", "filePath", TempFile("none.BWT"))["ErrorCode"]);
        }

        [Fact]
        public void DockConfigurationSavedToAFileReadsBackWithTheChange()
        {
            string file = TempFile("idox.BWT");
            string defaults = (string)Form("/Configuration/GetDefaultConfigurationFilePath", "deviceType", "IntelliDoX")["ConfigFilePath"];
            JObject opened = (JObject)Form("/Configuration/GetIDoxConfigurationFromFile", "filePath", defaults);
            // The form carries the opened file, the dock product to edit, and the settings to
            // change. 20001 goes from LOT-1 in the defaults to LOT-9.
            var saved = new JObject { { "setdeviceconfiguration", opened }, { "ProductName", "IntelliDoXForBWSolo" }, { "SettingsData", new JArray(Setting(20001, "LOT-9")) } };

            // The payload is URL-encoded before posting, and the action is expected to decode it.
            JToken answer = Form("/Configuration/SetDockConfigurationToFile", "savedConfiguration", HttpUtility.UrlEncode(saved.ToString()), "configFilePath", file, "deviceType", "IntelliDoX");
            JToken back = Form("/Configuration/GetIDoxConfigurationFromFile", "filePath", file);

            Assert.Equal(0, (int)answer["ErrorCode"]);
            Assert.Equal("LOT-9", Value(back["DockStationConfigInfo"]["DeviceConfiguration"][0]["DockStationProperties"], 20001));
            // The default file still reads LOT-1, so LOT-9 can only have come from SettingsData.
            Assert.Equal("LOT-1", Value(opened["DockStationConfigInfo"]["DeviceConfiguration"][0]["DockStationProperties"], 20001));
            saved["ProductName"] = "NoSuchDock";
            // A product the opened file does not hold gives ErrorCode 1, not 104.
            Assert.Equal(1, (int)Form("/Configuration/SetDockConfigurationToFile", "savedConfiguration", HttpUtility.UrlEncode(saved.ToString()), "configFilePath", file, "deviceType", "IntelliDoX")["ErrorCode"]);
        }

        [Fact]
        public void DeviceConfigurationSavedToAFileHoldsItsTemplateFieldsWithTheChanges()
        {
            string file = TempFile("microclip.BWT");
            string defaults = (string)Form("/Configuration/GetDefaultConfigurationFilePath", "deviceType", "MicroDock II")["ConfigFilePath"];
            JObject opened = (JObject)Form("/Configuration/GetMicroDockConfigurationFromFile", "filePath", defaults);
            var saved = new JObject { { "setdeviceconfiguration", opened }, { "ProductName", "GasAlertMicroClip" }, { "SettingsData", new JArray(Setting(15002, "30"), Setting(20002, "1")) } };

            JToken answer = Form("/Configuration/SetDockConfigurationToFile", "savedConfiguration", HttpUtility.UrlEncode(saved.ToString()), "configFilePath", file, "deviceType", "MicroDock II");

            Assert.Equal(0, (int)answer["ErrorCode"]);
            JToken written = JObject.Parse(File.ReadAllText(file))["DockStationConfigInfo"]["DeviceConfiguration"][0];
            // Single: of the device's settings, only the edited 15002 is written out, under the
            // name "Datalog interval", which the posted setting does not carry.
            JToken datalog = written["DeviceProperties"]["DeviceProperties"].Single();
            Assert.Equal(new[] { "Datalog interval", "30" }, new[] { (string)datalog["FieldName"], (string)datalog["FieldValue"] });
            Assert.Equal("1", Value(written["DockStationProperties"], 20002));
        }

        [Fact]
        public void ConfigurationToFileAddsTheOtherDeviceOfTheOpenedFile()
        {
            string file = TempFile("pair.BWT");
            // The opened file, as kept in the session, holds two devices with empty serials.
            var opened = new JObject { { "DockStationConfigInfo", new JObject { { "DeviceConfiguration", new JArray(
                new JObject { { "DeviceProperties", Config("", "BW Solo", new JArray()) } }, new JObject { { "DeviceProperties", Config("", "BW Clip4", new JArray()) } }) } } } };

            // Names in the dotted savedConfiguration.… form are bound field by field, and they
            // only mention BW Solo.
            JToken answer = Form("/Configuration/SetDeviceConfigurationToFile",
                "savedConfiguration.DockStationConfigInfo.DeviceCommonInfo.ProductName", "IntelliDoX",
                "savedConfiguration.DockStationConfigInfo.DeviceConfiguration[0].DeviceProperties.DeviceCommonInfo.ProductName", "BW Solo",
                "configFilePath", file, "configFromSession", opened.ToString());

            Assert.Equal(0, (int)answer["ErrorCode"]);
            JToken written = JObject.Parse(File.ReadAllText(file))["DockStationConfigInfo"]["DeviceConfiguration"];
            // The written file still lists BW Clip4 after the edited BW Solo, taken from
            // configFromSession.
            Assert.Equal(new[] { "BW Solo", "BW Clip4" }, written.Select(e => (string)e["DeviceProperties"]["DeviceCommonInfo"]["ProductName"]).ToArray());
        }

        [Fact]
        public void EzConfigThatRanOnADeviceReadsBack()
        {
            string file = TempFile("ez.txt");
            // ExecEzConfig reads this text from the file, and ReadEzConfig is expected to hand
            // back the same text for the device.
            File.WriteAllText(file, "bump=daily");

            Assert.Equal(0, (int)Form("/Configuration/ExecEzConfig", "SerialNumber", "MD0001", "ConfigFilePath", file)["ErrorCode"]);
            JToken read = Form("/Configuration/ReadEzConfig", "SerialNumber", "MD0001");

            Assert.Equal("bump=daily", (string)read["Configuration"]);
            // A missing file gives 1, while an unknown device gives 104.
            Assert.Equal(1, (int)Form("/Configuration/ExecEzConfig", "SerialNumber", "MD0001", "ConfigFilePath", TempFile("none.txt"))["ErrorCode"]);
            Assert.Equal(104, (int)Form("/Configuration/ReadEzConfig", "SerialNumber", "NO-SUCH")["ErrorCode"]);
        }

        // ---- Template page ----

        [Fact]
        public void TemplateListFiltersByProductSortsAndPages()
        {
            JObject config = Config("", "ToxiRAE Pro", new JArray(Sensor(15, "CO", 0)));
            // Added B before A, with the same product and config, so the order seen below comes
            // from the sort and not from insertion.
            AddTemplate("List B", config);
            AddTemplate("List A", config);
            var query = new JObject { { "ProductNameList", "ToxiRAE Pro" }, { "SortBy", 1 }, { "Order", true }, { "StartIndex", 0 }, { "RequiredCount", 0 } };

            JToken ascending = Template("GetUserDefinceDeviceTemplateList", "GetUserDefinedDeviceTemplateLisJson", query);
            // Descending order is B, A. Starting at index 1 with a count of 1 leaves only A.
            // TotalCount still counts both matches, not just the page. A RequiredCount of 0 above
            // returns everything.
            JToken page = Template("GetUserDefinceDeviceTemplateList", "GetUserDefinedDeviceTemplateLisJson", new JObject(query) { ["Order"] = false, ["StartIndex"] = 1, ["RequiredCount"] = 1 });

            Assert.Equal(new[] { "List A", "List B" }, ascending["UserDefinedDeviceTemplate"].Select(t => (string)t["Remarks"]).ToArray());
            Assert.Equal(2, (int)page["TotalCount"]);
            Assert.Equal("List A", (string)page["UserDefinedDeviceTemplate"].Single()["Remarks"]);
        }

        [Fact]
        public void TemplateIsFoundByProductAndSensorsAndReadById()
        {
            JObject config = Config("", "BW Clip4", new JArray(Sensor(21, "CO", 0), Sensor(22, "H2S", 0)));
            // 7701 is used by no other test, so only this template can match the lookup.
            config["DeviceCommonInfo"]["ProductId"] = 7701;
            AddTemplate("Found", config);
            // AddTemplate runs through InWeb and does not touch browser.Guid. The guid taken here
            // shows that the Template calls below move it on.
            string guid = browser.Guid;

            // The sensors are given in the other order (22,21) and still match, while the single
            // sensor 21 below gives 104.
            JToken found = Template("IsTemplateExist", "checkTemplateExistJson", new JObject { { "ProductId", 7701 }, { "Sensors", "22,21" } });
            JToken read = Template("GetTemplateConfiguration", "getdeviceconfigjson", new JObject { { "TemplateId", found["UserDefinedDeviceTemplate"]["TemplateId"] } });

            Assert.Equal("Found", (string)found["UserDefinedDeviceTemplate"]["Remarks"]);
            Assert.NotEqual(guid, browser.Guid);
            // The supported sensor names are joined with a comma, CO before H2S.
            Assert.Equal("CO,H2S", (string)read["UserDefinedDeviceTemplate"]["SupportedSensorName"]);
            Assert.Equal(104, (int)Template("IsTemplateExist", "checkTemplateExistJson", new JObject { { "ProductId", 7701 }, { "Sensors", "21" } })["ErrorCode"]);
        }

        [Fact]
        public void SaveTemplateHandsBackTheConfigurationAndATokenThatPassesOnce()
        {
            // Posted without the helper, so browser.Guid is not replaced by the answer and the
            // same guid is sent twice.
            var save = new Dictionary<string, string> { { "SaveAsTemplateJson", new JObject { { "token", browser.Guid }, { "setTemplateconfiguration", "{\"Remarks\":\"New\"}" } }.ToString() } };

            JToken first = browser.Post("/Template/SaveTemplateConfiguration", save).Json;
            JToken again = browser.Post("/Template/SaveTemplateConfiguration", save).Json;
            save["SaveAsTemplateJson"] = new JObject { { "token", first["Token"] }, { "setTemplateconfiguration", "{}" } }.ToString();

            Assert.Equal("New", (string)first["Remarks"]);
            // The second post with the same guid gets an empty answer: a guid passes only once.
            Assert.Null(again);
            // The Token in the first answer is good for the next call.
            Assert.NotNull(browser.Post("/Template/SaveTemplateConfiguration", save).Json["Token"]);
        }

        [Fact]
        public void UpdatedTemplateReadsBackChangedAndADeletedOneIsGone()
        {
            // H2S has a low alarm of 10, a high alarm of 15, and 0 decimals. Device setting 15002
            // is 15.
            JObject config = Config("", "BW Solo", new JArray(Sensor(3, "H2S", 0, Field(16031, 3, "10"), Field(16032, 3, "15"))), Field(15002, 1, "15"));
            AddTemplate("Update me", config);
            JToken template = TemplateNamed("Update me");
            var update = new JObject
            {
                { "setdeviceconfiguration", template.ToString() }, { "TemplateId", template["TemplateId"] }, { "Remarks", "Updated" },
                { "SelectedGasName", "H2S" }, { "LowAlarm", "12.5" }, { "HighAlarm", "20" }, { "SettingsData", new JArray(Setting(15002, "30")) }
            };

            Assert.Equal(0, (int)Template("UpdateTemplateConfiguration", "SaveAsTemplateJson", update)["ErrorCode"]);
            JToken read = Template("GetTemplateConfiguration", "getdeviceconfigjson", new JObject { { "TemplateId", template["TemplateId"] } })["UserDefinedDeviceTemplate"];

            Assert.Equal("Updated", (string)read["Remarks"]);
            // The 12.5 sent as LowAlarm reads back as 12, rounded to the sensor's 0 decimals.
            Assert.Equal("12", Value(SensorNamed(read["DeviceConfigInfo"], "H2S"), 16031));
            Assert.Equal("30", Value(read["DeviceConfigInfo"]["DeviceProperties"], 15002));
            Assert.Equal(0, (int)Template("DeleteUserDefinceDeviceTemplate", "DeleteUserDefinedDeviceTemplateJson", new JObject { { "TemplateId", template["TemplateId"] } })["ErrorCode"]);
            // A second delete of the same id finds nothing and gives 104.
            Assert.Equal(104, (int)Template("DeleteUserDefinceDeviceTemplate", "DeleteUserDefinedDeviceTemplateJson", new JObject { { "TemplateId", template["TemplateId"] } })["ErrorCode"]);
            Assert.Null(TemplateNamed("Updated"));
        }

        [Fact]
        public void ATemplateNameTakenOrEmptyIsRefused()
        {
            JObject config = Config("", "BW Solo", new JArray(Sensor(3, "H2S", 0)));

            // "solo standard" is refused as taken, and so is "Solo standard" in the update below.
            // A blank name gives 106.
            Assert.Equal(103, (int)AddTemplate("solo standard", config)["ErrorCode"]);
            Assert.Equal(106, (int)AddTemplate(" ", config)["ErrorCode"]);
            AddTemplate("Second", config);
            JToken second = TemplateNamed("Second");
            var update = new JObject { { "setdeviceconfiguration", second.ToString() }, { "TemplateId", second["TemplateId"] }, { "Remarks", "Solo standard" }, { "SettingsData", new JArray() } };
            Assert.Equal(103, (int)Template("UpdateTemplateConfiguration", "SaveAsTemplateJson", update)["ErrorCode"]);
        }

        [Fact]
        public void TemplateCallsWithoutTheSessionGuidGetNothingAndBadJsonTheErrorCode()
        {
            // The token object carries the real session token with a guid the session never
            // issued.
            var query = new JObject { { "token", new JObject { { "Token", browser.SessionToken }, { "guid", "stale" } }.ToString() } };

            // A stale guid gets an empty body, not a JSON error, while JSON that does not parse
            // gets ErrorCode 999999.
            Assert.Equal("", browser.Post("/Template/GetUserDefinceDeviceTemplateList", new Dictionary<string, string> { { "GetUserDefinedDeviceTemplateLisJson", query.ToString() } }).Body);
            Assert.Equal(999999, (int)browser.Post("/Template/GetTemplateConfiguration", new Dictionary<string, string> { { "getdeviceconfigjson", "{" } }).Json["ErrorCode"]);
        }

        // ---- Business classes no page calls ----

        [Fact]
        public void DeviceConfigurationSetThenReadShowsTheTwoChanges()
        {
            // UL0001's CO low alarm reads 35 before the save. Its H2S low alarm, 10, must not
            // change.
            JObject current = Read("UL0001");
            var save = new JObject
            {
                { "ProductName", "BW Ultra" }, { "SerialNumber", "UL0001" }, { "ProductType", 6 }, { "SelectedGasName", "CO" }, { "SelectedSerialNumber", "UL0001-CO" },
                { "SensorSerialNumber", "UL0001-CO" }, { "LowAlarm", "50" }, { "HighAlarm", "200" }, { "EnableSensor", "1" }, { "CalibrationInterval", "180" },
                { "BumptestInterval", "30" }, { "SettingsData", new JArray(Setting(15002, "30")) }
            };

            Assert.Equal(0, (int)Set(current, save)["ErrorCode"]);
            JObject after = Read("UL0001");

            Assert.Equal("35", Value(SensorNamed(current["DeviceConfigInfo"], "CO"), 16031));
            Assert.Equal("50", Value(SensorNamed(after["DeviceConfigInfo"], "CO"), 16031));
            Assert.Equal("30", Value(after["DeviceConfigInfo"]["DeviceProperties"], 15002));
            Assert.Equal("10", Value(SensorNamed(after["DeviceConfigInfo"], "H2S"), 16031));
            // Read of an unknown serial answers with ErrorCode 104 rather than a missing object.
            Assert.Equal(104, (int)Read("NO-SUCH")["ErrorCode"]);
        }

        [Fact]
        public void DefaultsHierarchyAndHistoryAnswerFromTheDevices()
        {
            // SL0002's defaults hold the single sensor H2S.
            JObject defaults = InWeb(i => new GetDeviceDefaultConfigurationApi().getDeviceDefaultConfiguration(i.ToObject<GetDeviceConfigurationModel>()),
                new JObject { { "SerialNumber", "SL0002" }, { "ProductType", 1 }, { "ProductName", "BW Solo" } });
            Func<JObject, JToken> hierarchy = i => new GetDeviceHierarchyApi().GetHierarchy(i);
            JObject ofSolo = InWeb(hierarchy, new JObject { { "SerialNumber", "SL0001" }, { "ProductType", 1 } });

            Assert.Equal(new[] { "H2S" }, defaults["DeviceConfigInfo"]["SensorConfigArray"].Select(s => (string)s["SensorCommonInfo"]["SensorName"]).ToArray());
            Assert.Equal("MD0001", (string)ofSolo["DeviceHierarchy"].Single()["DockCommonInfo"]["SerialNumber"]);
            // The hierarchy for SL0001 is its one dock, MD0001, with that dock's devices in order:
            // SL0001, then CL4001.
            Assert.Equal(new[] { "SL0001", "CL4001" }, ofSolo["DeviceHierarchy"][0]["Devices"].Select(d => (string)d["SerialNumber"]).ToArray());
            // With only a product type given, every matching dock comes back: two for type 2.
            Assert.Equal(2, InWeb(hierarchy, new JObject { { "ProductType", 2 } })["DeviceHierarchy"].Count());
            Assert.Equal(104, (int)InWeb(hierarchy, new JObject { { "SerialNumber", "NO-SUCH" } })["ErrorCode"]);
            // An empty history query gives no answer at all.
            Assert.Null(InWeb(i => new GetDeviceConfigurationHistoryApi().GetDeviceConfigurationHistory(new GetDeviceConfigurationHistoryModel())));
        }

        [Fact]
        public void CradleConfigurationChangesTheSelectedSensorAndTheEditedSetting()
        {
            JObject current = Read("T02B000002");
            // The cradle save needs ParentId and RepeatedId on each SettingsData entry, which the
            // plain Setting helper leaves out.
            var save = new JObject { { "SelectedGasName", "CO" }, { "LowAlarm", "40" }, { "HighAlarm", "250" }, { "SettingsData", new JArray(new JObject(Setting(15002, "30")) { ["ParentId"] = 0, ["RepeatedId"] = 0 }) } };

            Assert.Equal(0, (int)InWeb(i => new SetControllerCradleConfigurationApi().SetDeviceConfiguration((JObject)i["current"], (JObject)i["save"]),
                new JObject { { "current", current }, { "save", save } })["ErrorCode"]);
            JObject after = Read("T02B000002");

            Assert.Equal("40", Value(SensorNamed(after["DeviceConfigInfo"], "CO"), 16031));
            Assert.Equal("30", Value(after["DeviceConfigInfo"]["DeviceProperties"], 15002));
        }

        [Fact]
        public void IdoxPasscodeIsStoredForAKnownDevice()
        {
            Func<JObject, JToken> save = i => new SaveIdoxPasscode().Save(i);

            Assert.Equal(0, (int)InWeb(save, new JObject { { "SerialNumber", "MD0001" }, { "Passcode", "2468" } })["ErrorCode"]);
            Assert.Equal("2468", app.AppService.Store.IdoxPasscodes["MD0001"].Passcode);
            // Saving also sets the stored DeviceStatus to 1.
            Assert.Equal(1, app.AppService.Store.IdoxPasscodes["MD0001"].DeviceStatus);
            Assert.Equal(104, (int)InWeb(save, new JObject { { "SerialNumber", "NO-SUCH" }, { "Passcode", "1" } })["ErrorCode"]);
            // Without a serial, or with a passcode left out and DeviceStatus sent as text, no
            // answer comes back.
            Assert.Null(InWeb(save, new JObject { { "Passcode", "1" } }));
            Assert.Null(InWeb(save, new JObject { { "SerialNumber", "MD0001" }, { "DeviceStatus", "on" } }));
        }

        [Fact]
        public void LocationFieldsAreEditedAndGivenToADevice()
        {
            Func<JObject, JToken> edit = i =>
            {
                var api = new LocationFieldsApi();
                var field = i["field"].ToObject<LocationFields>();
                switch ((string)i["edit"])
                {
                    case "Add": return api.AddLocationField(field);
                    case "Update": return api.UpdateLocationField(field);
                    case "Delete": return api.DeleteLocationField(field);
                    // Gives the field to SL0001 by adding it through the collection initializer.
                    case "Give": return api.UpdateDeviceLocationField(new DeviceLocationFields { DeviceSerialNumber = "SL0001", LocationFields = { field } });
                    case "Device": return api.GetDeviceLocationFields("SL0001");
                    default: return api.GetLocationFields();
                }
            };
            // Every call is a separate Job, and so a separate sign-in and session. "Device" and
            // "List" pass a null field, and any edit name not in the switch lists all fields.
            Func<string, JObject, JObject> call = (what, field) => InWeb(edit, new JObject { { "edit", what }, { "field", field } });

            JObject added = call("Add", new JObject { { "LocationName", "Bay 7" } });
            int id = (int)added["LocationFields"]["LocationFieldId"];
            call("Update", new JObject { { "LocationFieldId", id }, { "LocationName", "Bay 8" }, { "IsActive", true } });
            call("Give", new JObject { { "LocationFieldId", id } });

            Assert.Equal(0, (int)added["ErrorCode"]);
            Assert.Equal("Bay 8", (string)call("Device", null)["DeviceLocationFieldsList"]["LocationFields"].Single()["LocationName"]);
            // "Old Yard" is the last in the list, even with "Bay 8" present.
            Assert.Equal("Old Yard", (string)call("List", null)["LocationFields"].Last()["LocationName"]);
            // "north plant" is refused as taken. An empty name gives 106.
            Assert.Equal(103, (int)call("Add", new JObject { { "LocationName", "north plant" } })["ErrorCode"]);
            Assert.Equal(106, (int)call("Add", new JObject { { "LocationName", "" } })["ErrorCode"]);
            Assert.Equal(0, (int)call("Delete", new JObject { { "LocationFieldId", id } })["ErrorCode"]);
            // Deleting a field also takes it away from the device that had it, and giving the
            // deleted id back to the device afterwards gives 104.
            Assert.Empty(call("Device", null)["DeviceLocationFieldsList"]["LocationFields"]);
            Assert.Equal(104, (int)call("Give", new JObject { { "LocationFieldId", id } })["ErrorCode"]);
        }

        [Fact]
        public void CustomFieldsAreEditedAndADeviceKeepsItsValues()
        {
            Func<JObject, JToken> edit = i =>
            {
                var api = new CustomFieldsApi();
                var field = i["field"].ToObject<CustomFields>();
                switch ((string)i["edit"])
                {
                    case "Add": return api.AddCustomField(field);
                    case "Update": return api.UpdateCustomField(field);
                    case "Delete": return api.DeleteCustomField(field);
                    case "Give": return api.UpdateDeviceCustomField(new DeviceCustomFields { DeviceSerialNumber = "M01A000001", CustomFields = { field } });
                    case "Device": return api.GetDeviceCustomFields("M01A000001");
                    default: return api.GetCustomFields();
                }
            };
            Func<string, JObject, JObject> call = (what, field) => InWeb(edit, new JObject { { "edit", what }, { "field", field } });

            int id = (int)call("Add", new JObject { { "FieldName", "Owner" }, { "IsActive", true } })["CustomFields"]["CustomFieldId"];
            // The value is given under the name "Owner", before the rename below.
            call("Give", new JObject { { "CustomFieldId", id }, { "FieldValue", "Ops" } });
            call("Update", new JObject { { "CustomFieldId", id }, { "FieldName", "Owned by" }, { "IsActive", true } });

            JToken given = call("Device", null)["DeviceCustomFieldsList"]["CustomFields"].Single();
            // The device shows the renamed field with the value it was given before the rename.
            Assert.Equal("Owned by=Ops", given["FieldName"] + "=" + given["FieldValue"]);
            // "Cost Center" comes last, so the field added here is not listed last even though it
            // was added last.
            Assert.Equal("Cost Center", (string)call("List", null)["CustomFields"].Last()["FieldName"]);
            Assert.Equal(104, (int)call("Update", new JObject { { "CustomFieldId", 999 }, { "FieldName", "X" } })["ErrorCode"]);
            Assert.Equal(0, (int)call("Delete", new JObject { { "CustomFieldId", id } })["ErrorCode"]);
        }

        // ---- The rules the configuration builders rest on ----

        [Fact]
        public void SelectedSensorTakesTheEditsRoundedToItsDecimalsAndOthersOnlyTheIntervals()
        {
            // The LEL sensor has two 16031 fields: one with ParentId 0 and one, with value 5,
            // under ParentId 407. It also has a 16019 interval, a 18711 field, and 18714 repeated
            // as 1 and 2. O2 has 1 decimal. GAMMA has only an interval.
            JObject current = new JObject { { "DeviceConfigInfo", Config("MC0009", "GasAlertMicroClip", new JArray(
                Sensor(2, "LEL", 0, Field(16031, 3, "10"), Field(16032, 3, "20"), Field(16031, 3, "5", parent: 407), Field(16019, 1, "180"), Field(18711, 1, "0"), Field(18714, 1, "0", 1), Field(18714, 1, "0", 2)),
                Sensor(1, "O2", 1, Field(16031, 3, "19.5"), Field(16019, 1, "180"), Field(16020, 1, "30")),
                Sensor(9, "GAMMA", 0, Field(16019, 1, "180")))) } };
            var save = new JObject
            {
                { "ProductName", "GasAlertMicroClip" }, { "SerialNumber", "MC0009" }, { "SelectedGasName", "LEL" }, { "SelectedSerialNumber", "S-LEL" },
                { "LowAlarm", "12.5" }, { "HighAlarm", "13.5" }, { "CalibrationInterval", "90" }, { "BumptestInterval", "7" }, { "ApplyintervalAllSensor", "1" },
                { "SensorCrossCalibrationList", new JArray(new JObject { { "cF", 0.337 } }, new JObject { { "cF", 1.25 } }) }
            };

            // savedData is the configuration, as a JSON string, that the save built from current
            // and save.
            JObject sent = JObject.Parse((string)Set(current, save)["savedData"])["DeviceConfigInfo"] as JObject;
            JToken lel = SensorNamed(sent, "LEL");

            // In field order: 12.5 becomes 12 and 13.5 becomes 14 (half to even at 0 decimals),
            // the ParentId-407 field stays 5, the calibration interval becomes 90, 18711 becomes
            // the count of cross-calibration entries (2), and each cF times 100 fills 18714 by
            // repeat (0.337 gives 33, 1.25 gives 125).
            Assert.Equal(new[] { "12", "14", "5", "90", "2", "33", "125" }, lel.Select(f => (string)f["FieldValue"]).ToArray());
            // O2 is not selected, so its 19.5 alarm stays. ApplyintervalAllSensor still gives it
            // calibration 90 and bump 7. LEL has no 16020 field, so it gets no bump interval.
            Assert.Equal(new[] { "19.5", "90", "7" }, SensorNamed(sent, "O2").Select(f => (string)f["FieldValue"]).ToArray());
            // GAMMA keeps 180 even with ApplyintervalAllSensor set.
            Assert.Equal("180", Value(SensorNamed(sent, "GAMMA"), 16019));
        }

        [Fact]
        public void DeviceSettingsAreTypedAndReadOnlyOrUntouchedOnesHandledApart()
        {
            // The field types are given by the second argument: 0 text, 1, 2, 3, 4 and 6. 18111 is
            // type 1, 10008 is type 0, and 15007 is not edited below.
            JObject current = new JObject { { "DeviceConfigInfo", Config("MC0009", "GasAlertMicroClip", new JArray(),
                Field(15001, 0, "old"), Field(15002, 1, "15"), Field(15004, 2, "100"), Field(15005, 3, "1.0"), Field(15003, 4, "1"),
                Field(15006, 6, "0"), Field(18111, 1, "5"), Field(10008, 0, "SN"), Field(15007, 1, "3")) } };
            var save = new JObject
            {
                { "ProductName", "GasAlertMicroClip" }, { "SerialNumber", "MC0009" }, { "SettingsData", new JArray(Setting(15001, "new"), Setting(15002, "007"),
                    Setting(15004, "0042"), Setting(15005, "1.50"), Setting(15003, ""), Setting(15006, "5"), Setting(18111, "239"), Setting(10008, "X")) }
            };

            JToken sent = JObject.Parse((string)Set(current, save)["savedData"])["DeviceConfigInfo"]["DeviceProperties"];

            // Each value is typed by its field: "007" becomes 7, "0042" becomes 42, "1.50" becomes
            // 1.5, and an empty type-4 value becomes 0. 15006 and 18111 come out as listed, not as
            // sent. 10008 is left out of the sent fields (null), and the unedited 15007 keeps 3.
            Assert.Equal(new[] { "new", "7", "42", "1.5", "0", "1320990060", "0", null, "3" },
                new[] { 15001, 15002, 15004, 15005, 15003, 15006, 18111, 10008, 15007 }.Select(id => Value(sent, id)).ToArray());
        }

        [Fact]
        public void SetConfigurationSavesAsTemplateUpdatesItOrWritesAFileByOperation()
        {
            string file = TempFile("device.BWT");
            JObject current = new JObject { { "DeviceConfigInfo", Config("MC0009", "GasAlertMicroClip", new JArray(Sensor(4, "CO", 0, Field(16019, 1, "180"))), Field(15002, 1, "15")) } };
            var save = new JObject { { "ProductName", "GasAlertMicroClip" }, { "SerialNumber", "MC0009" }, { "Remarks", "Routed" }, { "SettingsData", new JArray(Setting(15002, "20")) } };

            // The first save as a template takes the name "Routed". A second save under the same
            // name gives 103.
            Assert.Equal(0, (int)Set(current, save, "SaveTemplate")["ErrorCode"]);
            Assert.Equal(103, (int)Set(current, save, "SaveTemplate")["ErrorCode"]);
            save["TemplateId"] = TemplateNamed("Routed")["TemplateId"];
            save["Remarks"] = "Routed twice";
            // UpdateTemplate needs the TemplateId and renames the template.
            Assert.Equal(0, (int)Set(current, save, "UpdateTemplate")["ErrorCode"]);
            // saveconfigtofile writes the configuration to the path argument.
            Assert.Equal(0, (int)Set(current, save, "saveconfigtofile", file)["ErrorCode"]);

            Assert.Equal("20", Value(TemplateNamed("Routed twice")["DeviceConfigInfo"]["DeviceProperties"], 15002));
            Assert.Equal("MC0009", (string)JObject.Parse(File.ReadAllText(file))["DeviceConfigInfo"]["DeviceCommonInfo"]["SerialNumber"]);
        }

        /// <summary>A dock's configuration as read, with a copy of its device under another product name.</summary>
        private JObject DockWithTwoDevices(string serial, string otherProduct)
        {
            JObject current = Read(serial);
            // DeepClone keeps the copy apart from the first entry, so renaming its product leaves
            // the first entry as it was read.
            JObject other = (JObject)current["DockStationConfigInfo"]["DeviceConfiguration"][0].DeepClone();
            other["DeviceProperties"]["DeviceCommonInfo"]["ProductName"] = otherProduct;
            ((JArray)current["DockStationConfigInfo"]["DeviceConfiguration"]).Add(other);
            return current;
        }

        [Fact]
        public void DockConfigurationEditsOnlyTheDeviceOfTheDockProductNamed()
        {
            JObject current = DockWithTwoDevices("MD0002", "BW Solo");
            var save = new JObject
            {
                { "dockProductName", "GasAlertMicroClip" }, { "SelectedGasName", "O2" }, { "LowAlarm", "18.0" }, { "HighAlarm", "23.0" }, { "EnableSensor", "1" },
                { "SettingsData", new JArray(Setting(20002, "1"), Setting(15002, "30")) }
            };

            // dockProductName chooses which dock entry takes the edits.
            Assert.Equal(0, (int)InWeb(i => new setDockConfiguration().SetDeviceConfiguration((JObject)i["current"], (JObject)i["save"]),
                new JObject { { "current", current }, { "save", save } })["ErrorCode"]);
            JObject dock = JObject.FromObject(app.AppService.Store.Configurations["MD0002"].DockStationConfigInfo);
            JObject edited = DockEntry(dock, "GasAlertMicroClip");

            Assert.Equal("1", Value(edited["DockStationProperties"], 20002));
            Assert.Equal("30", Value(edited["DeviceProperties"]["DeviceProperties"], 15002));
            // "18.0" is kept as sent, with its decimal.
            Assert.Equal("18.0", Value(SensorNamed(edited["DeviceProperties"], "O2"), 16031));
            // The BW Solo copy keeps the 15 it was read with.
            Assert.Equal("15", Value(DockEntry(dock, "BW Solo")["DeviceProperties"]["DeviceProperties"], 15002));
        }

        [Fact]
        public void IdoxSettingsOverrideTheDockFieldsAndTheSavedDevicesFollowTheEditedOne()
        {
            string file = TempFile("solo.BWT");
            JObject current = DockWithTwoDevices("MD0001", "BW Clip4");
            // The clone is taken before the two additions below, so current and saved differ only
            // in the H2S 31811 field, 0 against 1.
            JObject saved = (JObject)current.DeepClone();
            ((JArray)SensorNamed(current["DockStationConfigInfo"]["DeviceConfiguration"][0]["DeviceProperties"], "H2S")).Add(Field(31811, 4, "0"));
            ((JArray)SensorNamed(saved["DockStationConfigInfo"]["DeviceConfiguration"][0]["DeviceProperties"], "H2S")).Add(Field(31811, 4, "1"));
            // A blank 20002 leaves the dock's "1", as the assertion below shows.
            var save = new JObject { { "setdeviceconfiguration", saved }, { "SettingsData", new JArray(Setting(20001, "LOT-5"), Setting(20002, " ")) } };
            Func<JObject, JToken> set = i => new SetIntelliDocxConfig().SetDeviceConfiguration((JObject)i["current"], (JObject)i["save"], "BW Solo", "IntelliDoX", "IDOX", (string)i["file"]);

            Assert.Equal(0, (int)InWeb(set, new JObject { { "current", current }, { "save", save }, { "file", file } })["ErrorCode"]);
            JToken written = JObject.Parse(File.ReadAllText(file))["DockStationConfigInfo"]["DeviceConfiguration"];

            Assert.Equal(new[] { "BW Solo", "BW Clip4" }, written.Select(e => (string)e["DeviceProperties"]["DeviceCommonInfo"]["ProductName"]).ToArray());
            Assert.Equal(new[] { "LOT-5", "1" }, new[] { 20001, 20002 }.Select(id => Value(written[0]["DockStationProperties"], id)).ToArray());
            // The written device takes 31811 from saved (1), not from current (0).
            Assert.Equal("1", Value(SensorNamed(written[0]["DeviceProperties"], "H2S"), 31811));
            // With no file path, the same call goes to the stored MD0001 configuration instead of
            // a file.
            Assert.Equal(0, (int)InWeb(set, new JObject { { "current", current }, { "save", save }, { "file", "" } })["ErrorCode"]);
            Assert.Equal("LOT-5", Value(DockEntry(JObject.FromObject(app.AppService.Store.Configurations["MD0001"].DockStationConfigInfo), "BW Solo")["DockStationProperties"], 20001));
        }

        [Fact]
        public void AppliedTemplateKeepsItsOwnNameAndGivesTheIntervalsToEverySensor()
        {
            JObject config = Config("", "BW Clip4", new JArray(Sensor(2, "LEL", 0, Field(16031, 3, "10"), Field(16032, 3, "20")), Sensor(4, "CO", 0, Field(16019, 1, "180"))));
            AddTemplate("Applied", config);
            int id = (int)TemplateNamed("Applied")["TemplateId"];
            JToken stored = Template("GetTemplateConfiguration", "getdeviceconfigjson", new JObject { { "TemplateId", id } });
            // ApplyTemplate applies the stored template. The "Ignored" remarks do not rename it,
            // so TemplateNamed("Applied") still finds it.
            var apply = new JObject
            {
                { "ApplyTemplate", true }, { "setTemplateconfiguration", stored.ToString() }, { "TemplateId", id }, { "Remarks", "Ignored" }, { "SelectedGasName", "LEL" },
                { "LowAlarm", "11" }, { "HighAlarm", "21" }, { "CalibrationInterval", "60" }, { "ApplyintervalAllSensor", "1" }, { "SettingsData", new JArray() }
            };

            Assert.Equal(0, (int)Template("UpdateTemplateConfiguration", "SaveAsTemplateJson", apply)["ErrorCode"]);
            JToken read = TemplateNamed("Applied");

            Assert.Equal("11", Value(SensorNamed(read["DeviceConfigInfo"], "LEL"), 16031));
            // ApplyintervalAllSensor gives the 60 calibration interval to CO too, although LEL is
            // the selected sensor.
            Assert.Equal("60", Value(SensorNamed(read["DeviceConfigInfo"], "CO"), 16019));
        }
    }
}
