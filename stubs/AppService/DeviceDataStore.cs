// Stand-in for the app service (see Program.cs): the devices' records (datalogs, events, sessions,
// bump and calibration results, from data.json), the devices waiting to be registered, device
// passwords, the firmware it offers, and what a device command or a download does when it runs:
// the device's state changes, and downloads and exports write their files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AppService
{
    public partial class Store
    {
        /// <summary>A batch download with no device it can download (the web app checks for 50).</summary>
        public const int NothingToDownload = 50;
        /// <summary>An export was started (the web app checks for 100).</summary>
        public const int ExportStarted = 100;
        public const int RequestCancelled = 123;
        /// <summary>A request that has already run cannot be cancelled.</summary>
        public const int RequestFinished = 124;
        public const string Cancelled = "Cancelled";
        public const string Failed = "Failed";
        public const int Calibration = 1;
        public const int Bump = 2;
        /// <summary>The kinds of device log (the web app's ExportDeviceLogFor names).</summary>
        public static readonly string[] LogKinds = { "BUMPTEST", "CALIBRATION", "DATALOG", "EVENTLOG" };
        private const long Day = 86400;

        public List<InventoryDevice> NonregisteredDevices { get; set; } = new List<InventoryDevice>();
        public bool AutomaticallyRegister { get; set; }
        /// <summary>Devices' web app passwords, by serial number.</summary>
        public Dictionary<string, string> DevicePasswords { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<FirmwareRelease> Firmware { get; set; } = new List<FirmwareRelease>();
        /// <summary>Where downloads from devices are written.</summary>
        public string DownloadFolder { get; set; }
        /// <summary>How many records the database holds.</summary>
        public long DatabaseCapacity { get; set; }
        public List<DeviceDatalog> Datalogs { get; set; } = new List<DeviceDatalog>();
        public List<DeviceEvent> DeviceEvents { get; set; } = new List<DeviceEvent>();
        public List<DeviceSession> DeviceSessions { get; set; } = new List<DeviceSession>();
        public List<DeviceTestResult> TestResults { get; set; } = new List<DeviceTestResult>();

        /// <summary>What a queued request does when it runs, by its id; it answers the request's result.</summary>
        [JsonIgnore]
        public Dictionary<string, Func<string>> Work { get; } = new Dictionary<string, Func<string>>();

        /// <summary>The file a finished request wrote, by its id.</summary>
        [JsonIgnore]
        public Dictionary<string, string> RequestFiles { get; } = new Dictionary<string, string>();

        [JsonIgnore]
        public QueuedJob BulkExport { get; set; }
        [JsonIgnore]
        public string BulkExportFolder { get; set; }

        /// <summary>The devices named by a comma list of serial numbers (null: every device); null when one is unknown.</summary>
        public List<string> NamedDevices(string serialNumbers)
        {
            if (string.IsNullOrWhiteSpace(serialNumbers))
            {
                return Devices.Select(d => d.DeviceCommonInfo.SerialNumber).ToList();
            }
            List<InventoryDevice> found = serialNumbers.Split(',').Select(s => FindDevice(s.Trim())).ToList();
            return found.Contains(null) ? null : found.Select(d => d.DeviceCommonInfo.SerialNumber).ToList();
        }

        /// <summary>Whether a time lies in the query's window (no window when StopTime is 0).</summary>
        public static bool InWindow(BasicQueryCondition query, long time)
        {
            return query == null || query.StopTime <= 0 || (time >= query.StartTime && time <= query.StopTime);
        }

        /// <summary>The events of the devices in the window that pass the event type, alarm state and worker filters.</summary>
        public IEnumerable<DeviceEvent> FilterEvents(List<string> serials, BasicQueryCondition query, List<int> eventTypes, List<int> alarmStates, List<string> workers)
        {
            return DeviceEvents.Where(e => serials.Contains(e.SerialNumber, StringComparer.OrdinalIgnoreCase) && InWindow(query, e.EventTime)
                && (eventTypes.Count == 0 || eventTypes.Contains(e.DeviceHistoryEventType))
                && (alarmStates.Count == 0 || alarmStates.Contains(e.AlarmStatus))
                && (workers.Count == 0 || workers.Contains(e.Worker, StringComparer.OrdinalIgnoreCase)))
                .OrderBy(e => e.EventTime);
        }

        /// <summary>One page of a list, as the query asks.</summary>
        public static List<T> Page<T>(IEnumerable<T> items, BasicQueryCondition query)
        {
            IEnumerable<T> page = items.Skip(query == null ? 0 : Math.Max(0, query.StartIndex));
            return (query != null && query.RequiredCount > 0 ? page.Take(query.RequiredCount) : page).ToList();
        }

        public static int Total(int count, BasicQueryCondition query)
        {
            return query != null && query.IsRequireTotalCount ? count : 0;
        }

        /// <summary>The header and rows of one kind of log of a device between two times.</summary>
        public List<string[]> LogRows(string kind, string serialNumber, long from, long to)
        {
            Func<string, bool> device = s => string.Equals(s, serialNumber, StringComparison.OrdinalIgnoreCase);
            var rows = new List<string[]>();
            switch (kind)
            {
                case "DATALOG":
                    rows.Add(new[] { "SerialNumber", "LogTime", "Sensor", "Value" });
                    rows.AddRange(Datalogs.Where(l => device(l.SerialNumber) && l.LogTime >= from && l.LogTime <= to).OrderBy(l => l.LogTime)
                        .SelectMany(l => l.DataLogSummary.Select(s => new[] { l.SerialNumber, l.LogTime.ToString(), s.Key, s.Value })));
                    break;
                case "EVENTLOG":
                    rows.Add(new[] { "SerialNumber", "EventTime", "EventType", "AlarmStatus", "Sensor", "PeakReading", "Unit", "Worker" });
                    rows.AddRange(DeviceEvents.Where(e => device(e.SerialNumber) && e.EventTime >= from && e.EventTime <= to).OrderBy(e => e.EventTime)
                        .Select(e => new[] { e.SerialNumber, e.EventTime.ToString(), e.DeviceHistoryEventType.ToString(), e.AlarmStatus.ToString(), e.SensorName, e.PeakReading, e.UnitName, e.Worker }));
                    break;
                default:
                    int type = kind == "BUMPTEST" ? Bump : Calibration;
                    rows.Add(new[] { "SerialNumber", "TestTime", "Test", "Result", "Sensor", "Gas", "Reading", "Unit", "Worker" });
                    rows.AddRange(TestResults.Where(t => device(t.SerialNumber) && (kind == "TESTRESULT" || t.DeviceTestType == type) && t.TestTime >= from && t.TestTime <= to)
                        .OrderBy(t => t.TestTime).SelectMany(t => t.SensorDetails.Select(s => new[]
                        {
                            t.SerialNumber, t.TestTime.ToString(), t.DeviceTestType == Bump ? "BUMPTEST" : "CALIBRATION", t.Result, s.Name, s.Value, s.Reading, s.Unit, t.Worker
                        })));
                    break;
            }
            return rows;
        }

        /// <summary>The device log grid: one row per device, day and kind of log, filtered, sorted and counted.</summary>
        public List<DeviceLog> DeviceLogs(UploadDeviceDataRequest request)
        {
            string logType = (request.LogType ?? "").ToUpperInvariant();
            var logs = new List<DeviceLog>();
            foreach (InventoryDevice device in Devices)
            {
                string serial = device.DeviceCommonInfo.SerialNumber;
                foreach (string kind in LogKinds.Where(k => !LogKinds.Contains(logType) || k == logType))
                {
                    var times = new List<long>();
                    if (kind == "DATALOG")
                    {
                        times.AddRange(Datalogs.Where(l => l.SerialNumber == serial).Select(l => l.LogTime));
                    }
                    else if (kind == "EVENTLOG")
                    {
                        times.AddRange(DeviceEvents.Where(e => e.SerialNumber == serial).Select(e => e.EventTime));
                    }
                    else
                    {
                        times.AddRange(TestResults.Where(t => t.SerialNumber == serial && t.DeviceTestType == (kind == "BUMPTEST" ? Bump : Calibration)).Select(t => t.TestTime));
                    }
                    logs.AddRange(times.GroupBy(t => t / Day * Day).Select(g => new DeviceLog
                    {
                        SerialNumber = serial,
                        DeviceName = device.DeviceName,
                        ProductName = device.DeviceCommonInfo.ProductName,
                        LogType = kind,
                        LogDate = g.Key,
                        RecordCount = g.Count()
                    }));
                }
            }
            IEnumerable<DeviceLog> rows = logs;
            foreach (Filter filter in request.FilterRequest == null ? new List<Filter>() : request.FilterRequest.Filter)
            {
                List<string> values = filter.FilterValues.Where(v => !string.IsNullOrWhiteSpace(v)).ToList();
                switch (filter.FilterName)
                {
                    case "SerialNumber":
                        rows = rows.Where(r => values.Count == 0 || values.Contains(r.SerialNumber, StringComparer.OrdinalIgnoreCase));
                        break;
                    case "DeviceName":
                        rows = rows.Where(r => values.Count == 0 || values.Contains(r.DeviceName, StringComparer.OrdinalIgnoreCase));
                        break;
                    case "ProductName":
                        rows = rows.Where(r => values.Count == 0 || values.Contains(r.ProductName, StringComparer.OrdinalIgnoreCase));
                        break;
                    case "LogDate":
                        if (values.Count == 2)
                        {
                            rows = rows.Where(r => r.LogDate >= Convert.ToInt64(values[0]) && r.LogDate <= Convert.ToInt64(values[1]));
                        }
                        break;
                    case "InventoryListFilter":
                        if (values.Count == 1)
                        {
                            // The inventory grid's filter: its comma lists name the devices.
                            JObject inventory = JObject.Parse(values[0]);
                            var list = new GetInventoryDeviceList();
                            Action<List<string>, string> add = (target, name) => target.AddRange(Convert.ToString(inventory[name]).Split(',').Where(v => v != ""));
                            add(list.SerialNumber, "SerialNumber");
                            add(list.ProductName, "ProductName");
                            add(list.AssignedTo, "AssignedTo");
                            add(list.Location, "Location");
                            List<string> devices = FilterDevices(list).Select(d => d.DeviceCommonInfo.SerialNumber).ToList();
                            rows = rows.Where(r => devices.Contains(r.SerialNumber));
                        }
                        break;
                }
            }
            Func<DeviceLog, object> key;
            switch ((request.SortBy ?? "").ToLowerInvariant())
            {
                case "serialnumber": key = r => r.SerialNumber; break;
                case "devicename": key = r => r.DeviceName ?? ""; break;
                case "productname": key = r => r.ProductName; break;
                case "logtype": key = r => r.LogType; break;
                case "recordcount": key = r => r.RecordCount; break;
                default: key = r => r.LogDate; break;
            }
            bool descending = string.Equals(request.Sortvalue, "desc", StringComparison.OrdinalIgnoreCase);
            return (descending ? rows.OrderByDescending(key) : rows.OrderBy(key)).ThenBy(r => r.SerialNumber).ThenBy(r => r.LogType).ToList();
        }

        /// <summary>Writes rows as CSV, or as an HTML table when the path ends in .html; answers the path.</summary>
        public static string WriteRows(string path, IEnumerable<string[]> rows)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var text = new StringBuilder();
            bool html = path.EndsWith(".html", StringComparison.OrdinalIgnoreCase);
            if (html)
            {
                text.AppendLine("<table>");
            }
            foreach (string[] row in rows)
            {
                text.AppendLine(html
                    ? "<tr>" + string.Concat(row.Select(c => "<td>" + System.Net.WebUtility.HtmlEncode(c ?? "") + "</td>")) + "</tr>"
                    : string.Join(",", row.Select(c => c ?? "")));
            }
            if (html)
            {
                text.AppendLine("</table>");
            }
            File.WriteAllText(path, text.ToString());
            return path;
        }

        /// <summary>A file in the download folder (a relative folder is in the working folder).</summary>
        public string DownloadPath(string name)
        {
            return Path.GetFullPath(Path.Combine(DownloadFolder ?? "downloads", name));
        }

        /// <summary>Downloads a device's datalog into the download folder: marks the download and answers the file.</summary>
        public string DownloadDatalog(InventoryDevice device, string requestId)
        {
            string path = WriteRows(DownloadPath(device.DeviceCommonInfo.SerialNumber + "_" + requestId + ".csv"),
                LogRows("DATALOG", device.DeviceCommonInfo.SerialNumber, 0, long.MaxValue));
            device.LastDownload = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            RequestFiles[requestId] = path;
            return path;
        }

        /// <summary>Reads the datalog files (CSV, as a download writes them) of a folder into the devices' datalogs.</summary>
        public string ImportDatalogs(string folder)
        {
            int records = 0;
            string[] files = Directory.GetFiles(folder, "*.csv");
            foreach (string file in files)
            {
                var rows = File.ReadAllLines(file).Skip(1).Select(l => l.Split(',')).Where(r => r.Length == 4 && FindDevice(r[0]) != null);
                foreach (var group in rows.GroupBy(r => new { SerialNumber = FindDevice(r[0]).DeviceCommonInfo.SerialNumber, LogTime = Convert.ToInt64(r[1]) }))
                {
                    if (Datalogs.Any(l => l.SerialNumber == group.Key.SerialNumber && l.LogTime == group.Key.LogTime))
                    {
                        continue;
                    }
                    var log = new DeviceDatalog { SerialNumber = group.Key.SerialNumber, LogTime = group.Key.LogTime };
                    log.DataLogSummary.AddRange(group.Select(r => new DataLogSummary { Key = r[2], Value = r[3] }));
                    Datalogs.Add(log);
                    records++;
                }
            }
            return records + " datalog records read from " + files.Length + " files in " + folder;
        }

        /// <summary>What a device command does to the device when it runs; answers the request's result.</summary>
        public string RunCommand(DeviceCommandDetails details, InventoryDevice device)
        {
            string serial = device.DeviceCommonInfo.SerialNumber;
            string done = details.DeviceCommandType + " done on " + serial;
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            switch (details.DeviceCommandType)
            {
                case DeviceCommandType.UPDATE_PCB_SERIAL_NUMBER:
                    string updated = details.UpdatedPCBSerialNumber.Trim();
                    // The device's records follow it to its new serial number.
                    Datalogs.Where(l => l.SerialNumber == serial).ToList().ForEach(l => l.SerialNumber = updated);
                    DeviceEvents.Where(e => e.SerialNumber == serial).ToList().ForEach(e => e.SerialNumber = updated);
                    DeviceSessions.Where(s => s.SerialNumber == serial).ToList().ForEach(s => s.SerialNumber = updated);
                    TestResults.Where(t => t.SerialNumber == serial).ToList().ForEach(t => t.SerialNumber = updated);
                    device.DeviceCommonInfo.SerialNumber = updated;
                    return done + ": serial number now " + updated;
                case DeviceCommandType.SerialNumber_UsernamePasswordReset:
                    DevicePasswords[serial] = serial;
                    return done + ": user name and password reset to the serial number";
                case DeviceCommandType.STARTBUMP:
                case DeviceCommandType.STARTCAL:
                    // The device reads the gas it is given, so every sensor passes.
                    bool bump = details.DeviceCommandType == DeviceCommandType.STARTBUMP;
                    var test = new DeviceTestResult { SerialNumber = serial, DeviceTestType = bump ? Bump : Calibration, TestTime = now, Result = "Pass", Worker = device.AssignedTo };
                    test.SensorDetails.AddRange(details.SensorDetails.Select(s => new BumpCalSensorDetail { ID = s.ID, Name = s.Name, Unit = s.Unit, Value = s.Value, Threshold = s.Threshold, Reading = s.Value }));
                    TestResults.Add(test);
                    if (bump)
                    {
                        device.LastBump = now;
                    }
                    else
                    {
                        device.LastCalibration = now;
                    }
                    return done + ": " + test.Result;
                default:
                    return done;
            }
        }
    }

    /// <summary>A firmware file the service offers for a product.</summary>
    public class FirmwareRelease
    {
        public string ProductName { get; set; }
        public string FileName { get; set; }
        public FirmwareVersion FirmwareVersion { get; set; }
    }
}
