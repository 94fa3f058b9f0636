// Stand-in for the app service (see Program.cs): certificate templates (data.json
// "CertificateTemplates"), custom report templates ("CustomReportTemplates") and the report display
// setting ("ReportDisplaySetting"); the bump and calibration certificates and the custom reports,
// computed from the devices' tests and events; the download and report schedules ("Schedules"),
// which run when due, each run leaving a history entry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.database;
using Newtonsoft.Json;

namespace AppService
{
    public partial class Store
    {
        public const string BumpReport = "BumpReport";
        public const string CalReport = "CalReport";
        public const string Scheduled = "Scheduled";
        /// <summary>Docking stations (product type 2) have no tests: reports over all devices leave them out.</summary>
        public const int DockProductType = 2;
        public const int DownloadSchedule = 0;

        /// <summary>The custom report kinds, as the report hub names them.</summary>
        public static readonly string[] ReportKinds =
        {
            "Lastest Test For Active Device", "DevicesNeitherBumpedNorCalibratedAfterDate",
            "DevicesNeitherBumpedNorCalibratedWithinInterval", "NonActiveDevices", "AllDevicesEvents"
        };
        public static readonly string[] DeviceFields = { "SerialNumber", "DeviceName", "ProductName", "ModelName", "Location", "AssignedTo", "DeviceStatus", "LastBump", "LastCalibration", "LastCommunication" };
        public static readonly string[] TestFields = { "TestTime", "TestType", "Result", "Worker" };
        public static readonly string[] EventFields = { "EventTime", "EventType", "AlarmStatus", "SensorName", "PeakReading", "UnitName", "Worker" };

        public List<CertificateTemplate> CertificateTemplates { get; set; } = new List<CertificateTemplate>();
        public List<CustomReportTemplate> CustomReportTemplates { get; set; } = new List<CustomReportTemplate>();
        /// <summary>The heading and logo every report carries (none until one is created).</summary>
        public ReportDisplaySetting ReportDisplaySetting { get; set; }
        public List<ScheduleDownloadData> Schedules { get; set; } = new List<ScheduleDownloadData>();
        /// <summary>Where reports are written (a relative folder is in the working folder).</summary>
        public string ReportFolder { get; set; }

        /// <summary>The runs of download schedules.</summary>
        [JsonIgnore]
        public List<LastScheduleSummary> ScheduleRuns { get; } = new List<LastScheduleSummary>();

        /// <summary>The runs of report schedules.</summary>
        [JsonIgnore]
        public List<ReportScheduleHistory> ReportRuns { get; } = new List<ReportScheduleHistory>();

        /// <summary>When each schedule runs next, by its id (its ScheduleDateTime until it first ran).</summary>
        [JsonIgnore]
        public Dictionary<int, long> NextRuns { get; } = new Dictionary<int, long>();

        /// <summary>The HTML a finished report or certificate request made, by its id.</summary>
        [JsonIgnore]
        public Dictionary<string, string> RequestHtml { get; } = new Dictionary<string, string>();

        public static long Now
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        public static string Time(long time)
        {
            return time <= 0 ? "" : DateTimeOffset.FromUnixTimeSeconds(time).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>A report's name, else its kind.</summary>
        public static string ReportTitle(CustomReportTemplate template)
        {
            return string.IsNullOrWhiteSpace(template.ReportName) ? template.ReportType : template.ReportName;
        }

        /// <summary>A file in the report folder; the name keeps letters, digits, '-' and '_'.</summary>
        public string ReportPath(string name, string extension)
        {
            string safe = new string((name ?? "").Select(c => char.IsLetterOrDigit(c) || c == '-' ? c : '_').ToArray());
            return Path.GetFullPath(Path.Combine(ReportFolder ?? "reports", safe + "_Report_" + DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + extension));
        }

        /// <summary>The certificate test type of a report type (BumpReport 2, CalReport 1; else 0).</summary>
        public static int CertificateTestType(string reportType)
        {
            return reportType == BumpReport ? Bump : reportType == CalReport ? Calibration : 0;
        }

        /// <summary>Saves a certificate template: Id 0 adds one; a default one ends the others' default of its test type.</summary>
        public int SaveCertificateTemplate(CertificateTemplate template)
        {
            if (template == null || string.IsNullOrWhiteSpace(template.Name) || (template.TestType != Bump && template.TestType != Calibration))
            {
                return InvalidInput;
            }
            CertificateTemplate stored = CertificateTemplates.FirstOrDefault(t => t.Id == template.Id);
            if (template.Id != 0 && stored == null)
            {
                return NotFound;
            }
            if (CertificateTemplates.Any(t => t.Id != template.Id && t.TestType == template.TestType && string.Equals(t.Name, template.Name.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                return Duplicate;
            }
            template.Name = template.Name.Trim();
            if (stored == null)
            {
                template.Id = CertificateTemplates.Select(t => t.Id).DefaultIfEmpty(0).Max() + 1;
            }
            else
            {
                CertificateTemplates.Remove(stored);
            }
            if (template.IsDefault)
            {
                CertificateTemplates.Where(t => t.TestType == template.TestType).ToList().ForEach(t => t.IsDefault = false);
            }
            CertificateTemplates.Add(template);
            return 0;
        }

        /// <summary>The device's last test of a type (null: none).</summary>
        public DeviceTestResult LatestTest(string serialNumber, int testType, long from = 0, long to = long.MaxValue)
        {
            return TestResults.Where(t => string.Equals(t.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase) && (testType == 0 || t.DeviceTestType == testType)
                && t.TestTime >= from && t.TestTime <= to).OrderBy(t => t.TestTime).LastOrDefault();
        }

        /// <summary>A bump or calibration certificate of a test, laid out as the template says (sections 1 header, 2 device, 3 summary, 4 footer).</summary>
        public string Certificate(CertificateTemplate template, InventoryDevice device, DeviceTestResult test)
        {
            Func<string, string> e = WebUtility.HtmlEncode;
            var html = new StringBuilder("<html><head><style>@page { size: " + (template.Orientation == 1 ? "landscape" : "portrait") + " }</style></head><body>");
            if (template.Sections.Contains(1))
            {
                if (!string.IsNullOrEmpty(template.Logo))
                {
                    html.Append("<img src=\"" + e(template.Logo) + "\"" + (template.IsHeaderLogoFullWidth ? " style=\"width:100%\"" : "") + ">");
                }
                html.Append("<h1>" + e(ReportDisplaySetting == null || string.IsNullOrEmpty(ReportDisplaySetting.ReportHeading) ? template.Name : ReportDisplaySetting.ReportHeading) + "</h1>");
            }
            html.Append("<h2>" + (test.DeviceTestType == Bump ? "Bump Test Certificate" : "Calibration Certificate") + "</h2>");
            if (template.Sections.Contains(2))
            {
                html.Append("<table><tr><td>Serial number</td><td>" + e(device.DeviceCommonInfo.SerialNumber) + "</td></tr><tr><td>Device name</td><td>" + e(device.DeviceName)
                    + "</td></tr><tr><td>Model</td><td>" + e(device.DeviceCommonInfo.ModelName) + "</td></tr><tr><td>Location</td><td>" + e(device.Location)
                    + "</td></tr><tr><td>Assigned to</td><td>" + e(device.AssignedTo) + "</td></tr></table>");
            }
            if (template.Sections.Contains(3))
            {
                html.Append("<p>Tested " + Time(test.TestTime) + " UTC by " + e(test.Worker) + ": " + e(test.Result) + "</p><table><tr><th>Sensor</th><th>Unit</th><th>Gas</th><th>Threshold</th><th>Reading</th></tr>");
                foreach (BumpCalSensorDetail sensor in test.SensorDetails)
                {
                    html.Append("<tr><td>" + e(sensor.Name) + "</td><td>" + e(sensor.Unit) + "</td><td>" + e(sensor.Value) + "</td><td>" + e(sensor.Threshold) + "</td><td>" + e(sensor.Reading) + "</td></tr>");
                }
                html.Append("</table>");
            }
            if (template.Sections.Contains(4))
            {
                html.Append("<p>Certificate template: " + e(template.Name) + "</p>");
            }
            return html.Append("</body></html>").ToString();
        }

        /// <summary>The fields a custom report shows when its template names none.</summary>
        public static string[] DefaultFields(string kind)
        {
            switch (Array.IndexOf(ReportKinds, kind))
            {
                case 0: return new[] { "SerialNumber", "DeviceName", "ModelName", "TestType", "TestTime", "Result", "Worker" };
                case 3: return new[] { "SerialNumber", "DeviceName", "ModelName", "Location", "LastCommunication" };
                case 4: return new[] { "SerialNumber", "DeviceName", "EventTime", "EventType", "AlarmStatus", "SensorName", "PeakReading", "UnitName", "Worker" };
                default: return new[] { "SerialNumber", "DeviceName", "ModelName", "Location", "LastBump", "LastCalibration" };
            }
        }

        /// <summary>
        /// A custom report: a header row of the template's fields, then a row for each device (each
        /// event for AllDevicesEvents) of the template's devices (none: every device but docks) that
        /// the kind picks between StartDate and EndDate (0: no end). Answers 0, or 106 for an unknown
        /// kind or field, 104 for an unknown device.
        /// </summary>
        public int CustomReport(CustomReportTemplate template, out List<string[]> rows)
        {
            rows = null;
            int kind = Array.IndexOf(ReportKinds, template == null ? null : template.ReportType);
            if (kind < 0)
            {
                return InvalidInput;
            }
            List<InventoryDevice> devices = template.SerialNumbers.Count > 0
                ? template.SerialNumbers.Select(FindDevice).ToList()
                : Devices.Where(d => d.DeviceCommonInfo.ProductType != DockProductType).ToList();
            if (devices.Contains(null))
            {
                return NotFound;
            }
            string[] fields = template.Fields.Count > 0 ? template.Fields.ToArray() : DefaultFields(template.ReportType);
            string[] known = DeviceFields.Concat(kind == 0 ? TestFields : kind == 4 ? EventFields : new string[0]).ToArray();
            if (fields.Any(f => !known.Contains(f)))
            {
                return InvalidInput;
            }
            long from = template.StartDate, to = template.EndDate > 0 ? template.EndDate : long.MaxValue;
            Func<InventoryDevice, bool> tested = d => LatestTest(d.DeviceCommonInfo.SerialNumber, 0, from, to) != null;
            var found = new List<Dictionary<string, string>>();
            switch (kind)
            {
                case 0:
                    found.AddRange(devices.Where(d => !d.Archived).Select(d => Row(d, LatestTest(d.DeviceCommonInfo.SerialNumber, 0, from, to), null)));
                    break;
                case 1:
                    to = long.MaxValue;
                    found.AddRange(devices.Where(d => !d.Archived && !tested(d)).Select(d => Row(d, null, null)));
                    break;
                case 2:
                    found.AddRange(devices.Where(d => !d.Archived && !tested(d)).Select(d => Row(d, null, null)));
                    break;
                case 3:
                    found.AddRange(devices.Where(d => d.Archived || d.LastCommunication < from).Select(d => Row(d, null, null)));
                    break;
                default:
                    found.AddRange(DeviceEvents.Where(ev => ev.EventTime >= from && ev.EventTime <= to).OrderBy(ev => ev.EventTime)
                        .Select(ev => new { Event = ev, Device = devices.FirstOrDefault(d => string.Equals(d.DeviceCommonInfo.SerialNumber, ev.SerialNumber, StringComparison.OrdinalIgnoreCase)) })
                        .Where(x => x.Device != null).Select(x => Row(x.Device, null, x.Event)));
                    break;
            }
            rows = new List<string[]> { fields };
            rows.AddRange(found.Select(r => fields.Select(f => r.ContainsKey(f) ? r[f] : "").ToArray()));
            return 0;
        }

        private static Dictionary<string, string> Row(InventoryDevice device, DeviceTestResult test, DeviceEvent deviceEvent)
        {
            DeviceCommonInfo info = device.DeviceCommonInfo;
            var row = new Dictionary<string, string>
            {
                { "SerialNumber", info.SerialNumber }, { "DeviceName", device.DeviceName }, { "ProductName", info.ProductName }, { "ModelName", info.ModelName },
                { "Location", device.Location }, { "AssignedTo", device.AssignedTo }, { "DeviceStatus", device.DeviceStatus },
                { "LastBump", Time(device.LastBump) }, { "LastCalibration", Time(device.LastCalibration) }, { "LastCommunication", Time(device.LastCommunication) }
            };
            if (test != null)
            {
                row["TestTime"] = Time(test.TestTime);
                row["TestType"] = test.DeviceTestType == Bump ? "BUMPTEST" : "CALIBRATION";
                row["Result"] = test.Result;
                row["Worker"] = test.Worker;
            }
            if (deviceEvent != null)
            {
                row["EventTime"] = Time(deviceEvent.EventTime);
                row["EventType"] = deviceEvent.DeviceHistoryEventType.ToString();
                row["AlarmStatus"] = deviceEvent.AlarmStatus.ToString();
                row["SensorName"] = deviceEvent.SensorName;
                row["PeakReading"] = deviceEvent.PeakReading;
                row["UnitName"] = deviceEvent.UnitName;
                row["Worker"] = deviceEvent.Worker;
            }
            return row;
        }

        /// <summary>Rows as an HTML report under the display setting's heading.</summary>
        public string ReportHtml(string title, List<string[]> rows)
        {
            Func<string, string> e = WebUtility.HtmlEncode;
            var html = new StringBuilder("<html><body>");
            if (ReportDisplaySetting != null && !string.IsNullOrEmpty(ReportDisplaySetting.ReportHeading))
            {
                html.Append("<h1>" + e(ReportDisplaySetting.ReportHeading) + "</h1>");
            }
            html.Append("<h2>" + e(title) + "</h2><table>");
            foreach (string[] row in rows)
            {
                html.Append("<tr>" + string.Concat(row.Select(c => "<td>" + e(c ?? "") + "</td>")) + "</tr>");
            }
            return html.Append("</table></body></html>").ToString();
        }

        /// <summary>
        /// Checks a schedule and stores it (ScheduleId 0 adds one, else it replaces that one and runs
        /// from its new start). Download schedules name known devices; report schedules a report
        /// name and a template of their report type, once per name and template.
        /// </summary>
        public int SaveSchedule(ScheduleDownloadData schedule)
        {
            if (schedule.ScheduleDateTime <= 0 || (schedule.Occurence == 5 && schedule.OccurInDays <= 0) || (schedule.Occurence == 6 && schedule.OccurInHours <= 0))
            {
                return InvalidInput;
            }
            if (schedule.ScheduleId != 0 && !Schedules.Any(s => s.ScheduleId == schedule.ScheduleId))
            {
                return NotFound;
            }
            if (schedule.ScheduleType == DownloadSchedule)
            {
                if (schedule.DeviceCommonInfo.Count == 0)
                {
                    return InvalidInput;
                }
                if (schedule.DeviceCommonInfo.Any(d => FindDevice(d.SerialNumber) == null))
                {
                    return NotFound;
                }
            }
            else
            {
                ReportScheduleDetails details = JsonConvert.DeserializeObject<ReportScheduleDetails>(schedule.ReportScheduleInfo ?? "null");
                if (details == null || string.IsNullOrWhiteSpace(details.ReportName))
                {
                    return InvalidInput;
                }
                if (ReportTemplateName(details) == null)
                {
                    return NotFound;
                }
                if (Schedules.Any(s => s.ScheduleId != schedule.ScheduleId && s.ScheduleType != DownloadSchedule && SameReport(s, details)))
                {
                    return Duplicate;
                }
            }
            Schedules.RemoveAll(s => s.ScheduleId == schedule.ScheduleId);
            if (schedule.ScheduleId == 0)
            {
                schedule.ScheduleId = Schedules.Select(s => s.ScheduleId).DefaultIfEmpty(0).Max() + 1;
            }
            schedule.Status = Scheduled;
            NextRuns.Remove(schedule.ScheduleId);
            Schedules.Add(schedule);
            return 0;
        }

        private static bool SameReport(ScheduleDownloadData schedule, ReportScheduleDetails details)
        {
            ReportScheduleDetails other = JsonConvert.DeserializeObject<ReportScheduleDetails>(schedule.ReportScheduleInfo ?? "null");
            return other != null && other.ReportName == details.ReportName && other.ReportTemplateId == details.ReportTemplateId;
        }

        /// <summary>The name of a report schedule's template (null: there is none).</summary>
        private string ReportTemplateName(ReportScheduleDetails details)
        {
            if (CertificateTestType(details.ReportType) != 0)
            {
                CertificateTemplate certificate = CertificateTemplates.FirstOrDefault(t => t.Id == details.ReportTemplateId && t.TestType == CertificateTestType(details.ReportType));
                return certificate == null ? null : certificate.Name;
            }
            CustomReportTemplate custom = CustomReportTemplates.FirstOrDefault(t => t.ReportId == details.ReportTemplateId && t.ReportType == details.ReportType);
            return custom == null ? null : custom.ReportName;
        }

        /// <summary>
        /// Runs each schedule that is due (once, however many runs it missed) and sets its next run by
        /// its occurrence: 2 daily, 3 weekly, 4 monthly, 5 every OccurInDays days, 6 every OccurInHours
        /// hours; any other runs once and is then Completed.
        /// </summary>
        public void RunDueSchedules()
        {
            long now = Now;
            foreach (ScheduleDownloadData schedule in Schedules.Where(s => s.Status == null || s.Status == Scheduled))
            {
                long next;
                if (!NextRuns.TryGetValue(schedule.ScheduleId, out next))
                {
                    next = schedule.ScheduleDateTime;
                }
                if (next > now)
                {
                    continue;
                }
                if (schedule.ScheduleType == DownloadSchedule)
                {
                    RunDownloadSchedule(schedule, now);
                }
                else
                {
                    RunReportSchedule(schedule, now);
                }
                DateTimeOffset at = DateTimeOffset.FromUnixTimeSeconds(next);
                while (at.ToUnixTimeSeconds() <= now)
                {
                    switch (schedule.Occurence)
                    {
                        case 2: at = at.AddDays(1); break;
                        case 3: at = at.AddDays(7); break;
                        case 4: at = at.AddMonths(1); break;
                        case 5: at = at.AddDays(schedule.OccurInDays); break;
                        case 6: at = at.AddHours(schedule.OccurInHours); break;
                        default: at = DateTimeOffset.MaxValue; break;
                    }
                }
                schedule.Status = at == DateTimeOffset.MaxValue ? Completed : Scheduled;
                NextRuns[schedule.ScheduleId] = at == DateTimeOffset.MaxValue ? long.MaxValue : at.ToUnixTimeSeconds();
            }
        }

        /// <summary>Downloads the datalog of each of the schedule's devices that is connected; the others fail.</summary>
        private void RunDownloadSchedule(ScheduleDownloadData schedule, long now)
        {
            var summary = new LastScheduleSummary { ScheduleId = schedule.ScheduleId, ScheduleOccurred = now };
            foreach (DeviceCommonInfo info in schedule.DeviceCommonInfo)
            {
                InventoryDevice device = FindDevice(info.SerialNumber);
                bool done = device != null && device.ConnectivityStatus == ConnectedStatus;
                if (done)
                {
                    DownloadDatalog(device, Guid.NewGuid().ToString());
                }
                string dock = device == null ? "" : device.DockSerialNumber ?? "";
                DockSummary docked = summary.Docks.FirstOrDefault(d => d.SerialNumber == dock);
                if (docked == null)
                {
                    docked = new DockSummary { SerialNumber = dock };
                    summary.Docks.Add(docked);
                }
                docked.Total++;
                summary.Total++;
                if (done)
                {
                    docked.Succeeded++;
                    summary.Succeeded++;
                }
                else
                {
                    docked.Failed++;
                    summary.Failed++;
                }
            }
            schedule.LastScheduleSummary = summary;
            ScheduleRuns.Add(summary);
        }

        /// <summary>Writes the schedule's report: its custom report as CSV, or the certificates of the last tests of its type as HTML.</summary>
        private void RunReportSchedule(ScheduleDownloadData schedule, long now)
        {
            ReportScheduleDetails details = JsonConvert.DeserializeObject<ReportScheduleDetails>(schedule.ReportScheduleInfo);
            var run = new ReportScheduleHistory { ScheduleId = schedule.ScheduleId, ReportName = details.ReportName, ReportType = details.ReportType, RunTime = now };
            int testType = CertificateTestType(details.ReportType);
            CertificateTemplate certificate = CertificateTemplates.FirstOrDefault(t => t.Id == details.ReportTemplateId && t.TestType == testType);
            CustomReportTemplate custom = CustomReportTemplates.FirstOrDefault(t => t.ReportId == details.ReportTemplateId && t.ReportType == details.ReportType);
            List<string[]> rows;
            if (testType != 0 && certificate != null)
            {
                var html = Devices.Where(d => !d.Archived).Select(d => new { Device = d, Test = LatestTest(d.DeviceCommonInfo.SerialNumber, testType) }).Where(x => x.Test != null)
                    .Select(x => Certificate(certificate, x.Device, x.Test));
                string path = ReportPath(details.ReportName, ".html");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, string.Concat(html));
                run.FilePath = path;
            }
            else if (testType == 0 && custom != null)
            {
                run.ErrorCode = CustomReport(custom, out rows);
                run.FilePath = run.ErrorCode == 0 ? WriteRows(ReportPath(details.ReportName, ".csv"), rows) : null;
            }
            else
            {
                run.ErrorCode = NotFound;
            }
            ReportRuns.Add(run);
        }
    }
}
