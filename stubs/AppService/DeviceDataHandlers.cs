// Stand-in for the app service (see Program.cs): device data and the requests around device
// commands: the processed result of a request and its cancelling, registering new devices, bump and
// calibration sensor details, datalog, event and test result downloads (from devices and from a
// folder), device log exports, firmware, and the reads of datalogs, events, sessions and test results.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;
using com.honeywell.usp.message.operations.deviceupload;

namespace AppService
{
    public partial class AppServiceHost
    {
        private void RegisterDeviceDataHandlers()
        {
            // A request's status and result, after the connected devices have run theirs.
            On<GetRequestProcessedResult, GetRequestProcessedResultResponse>((request, token) =>
            {
                if (SessionUser(token) == null)
                {
                    return new GetRequestProcessedResultResponse { ErrorCode = Store.InvalidSession, Finished = true };
                }
                // A migration is kept as a request under the envelope that started it; reading its
                // result is a read of its status.
                QueuedJob migration = Store.Migrations.LastOrDefault(m => m.MessageGUID == request.MessageGUID);
                if (migration != null)
                {
                    StepMigration(migration);
                    return new GetRequestProcessedResultResponse { Finished = migration.IsFinished, Progress = migration.Progress, Status = migration.Status };
                }
                Store.RunQueuedRequests();
                RequestInfo info = Store.Requests.LastOrDefault(r => r.MessageGUID == request.MessageGUID);
                if (info == null)
                {
                    return new GetRequestProcessedResultResponse { ErrorCode = Store.NotFound, Finished = true };
                }
                string file, html;
                Store.RequestFiles.TryGetValue(info.MessageGUID, out file);
                Store.RequestHtml.TryGetValue(info.MessageGUID, out html);
                return new GetRequestProcessedResultResponse
                {
                    ErrorCode = info.Status == Store.Cancelled ? Store.RequestCancelled : info.Status == Store.Failed ? Store.RequestFailed : 0,
                    Finished = info.Status != Store.Queued,
                    Progress = info.Status == Store.Queued ? 0 : 100,
                    Status = info.Status,
                    Result = info.Result,
                    FilePath = file,
                    HtmlContent = html
                };
            });

            On<CancelRequest, CommonResponse>((request, token) =>
            {
                if (SessionUser(token) == null)
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                RequestInfo info = Store.Requests.LastOrDefault(r => r.MessageGUID == request.MessageGUID);
                if (info == null)
                {
                    return new CommonResponse { ErrorCode = Store.NotFound };
                }
                if (info.Status != Store.Queued)
                {
                    return new CommonResponse { ErrorCode = Store.RequestFinished, ErrorMessage = info.Status };
                }
                info.Status = Store.Cancelled;
                info.Result = info.CommandType + " cancelled";
                return new CommonResponse();
            });

            On<GetNonregisteredDevices, GetNonregisteredDevicesResponse>((request, token) =>
            {
                var response = new GetNonregisteredDevicesResponse { ErrorCode = SessionUser(token) == null ? Store.InvalidSession : 0, AutomaticallyRegister = Store.AutomaticallyRegister };
                if (response.ErrorCode == 0)
                {
                    response.DeviceCommonInfo.AddRange(Store.NonregisteredDevices.Select(d => d.DeviceCommonInfo));
                }
                return response;
            });

            // Registers the devices named (all or none): they join the inventory as newly added.
            On<RegisterDevices, CommonResponse>((request, token) =>
            {
                string user = SessionUser(token);
                if (user == null)
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                if (request.DeviceCommonInfo.Count == 0)
                {
                    return new CommonResponse { ErrorCode = Store.InvalidInput };
                }
                foreach (DeviceCommonInfo info in request.DeviceCommonInfo)
                {
                    if (!Store.NonregisteredDevices.Any(d => string.Equals(d.DeviceCommonInfo.SerialNumber, info.SerialNumber, StringComparison.OrdinalIgnoreCase)))
                    {
                        return new CommonResponse { ErrorCode = Store.FindDevice(info.SerialNumber) != null ? Store.Duplicate : Store.NotFound, ErrorMessage = info.SerialNumber };
                    }
                }
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                foreach (DeviceCommonInfo info in request.DeviceCommonInfo)
                {
                    InventoryDevice device = Store.NonregisteredDevices.First(d => string.Equals(d.DeviceCommonInfo.SerialNumber, info.SerialNumber, StringComparison.OrdinalIgnoreCase));
                    Store.NonregisteredDevices.Remove(device);
                    device.NewlyAdded = true;
                    device.FirstCommunication = device.LastCommunication = now;
                    Store.Devices.Add(device);
                    RequestInfo done = Store.QueueRequest(Guid.NewGuid().ToString(), typeof(RegisterDevices).Name, "REGISTER", device.DeviceCommonInfo, user);
                    done.Status = Store.Completed;
                    done.Result = "REGISTER done on " + device.DeviceCommonInfo.SerialNumber;
                }
                Store.AutomaticallyRegister = request.AutomaticallyRegister;
                return new CommonResponse();
            });

            // The device's sensors, with the gas and threshold of its last bump or calibration.
            On<BumpCalSensorDetailsRequest, BumpCalSensorDetailsResponse>((request, token) =>
            {
                if (SessionUser(token) == null)
                {
                    return new BumpCalSensorDetailsResponse { ErrorCode = Store.InvalidSession };
                }
                InventoryDevice device = Store.FindDevice(request.DeviceCommonInfo == null ? null : request.DeviceCommonInfo.SerialNumber);
                if (device == null)
                {
                    return new BumpCalSensorDetailsResponse { ErrorCode = Store.NotFound };
                }
                var last = Store.TestResults.Where(t => t.SerialNumber == device.DeviceCommonInfo.SerialNumber).OrderBy(t => t.TestTime).SelectMany(t => t.SensorDetails).ToList();
                var response = new BumpCalSensorDetailsResponse();
                response.SensorDetails.AddRange(device.Sensors.Select((name, i) =>
                {
                    BumpCalSensorDetail known = last.LastOrDefault(s => s.Name == name);
                    return new BumpCalSensorDetail { ID = i + 1, Name = name, Unit = known == null ? null : known.Unit, Value = known == null ? null : known.Value, Threshold = known == null ? null : known.Threshold };
                }));
                return response;
            });

            On<DownloadData, DownloadDataResponse>((request, token) =>
            {
                string user = SessionUser(token);
                if (user == null)
                {
                    return new DownloadDataResponse { ErrorCode = Store.InvalidSession };
                }
                InventoryDevice device = Store.FindDevice(request.DeviceCommonInfo == null ? null : request.DeviceCommonInfo.SerialNumber);
                if (device == null)
                {
                    return new DownloadDataResponse { ErrorCode = Store.NotFound };
                }
                QueueDatalogDownload(MessageGuid, device, user);
                return new DownloadDataResponse();
            });

            // One datalog download a device (those named, or all that the filter passes), each its own
            // request; the answer lists them as the web app keeps them: name|serial|id|product id|Datalog|type|model.
            On<BatchDownloadData, BatchDataDownloadResponse>((request, token) =>
            {
                string user = SessionUser(token);
                if (user == null)
                {
                    return new BatchDataDownloadResponse { ErrorCode = Store.InvalidSession };
                }
                List<InventoryDevice> devices = request.isDownloadForAll
                    ? Store.FilterDevices(request.FilterRequest ?? new GetInventoryDeviceList())
                    : request.DownloadData.Select(d => Store.FindDevice(d.DeviceCommonInfo == null ? null : d.DeviceCommonInfo.SerialNumber)).Where(d => d != null).Distinct().ToList();
                devices = devices.Where(d => d.Sensors.Count > 0).ToList();
                if (devices.Count == 0)
                {
                    return new BatchDataDownloadResponse { ErrorCode = Store.NothingToDownload };
                }
                var entries = devices.Select(d =>
                {
                    string id = QueueDatalogDownload(Guid.NewGuid().ToString(), d, user);
                    DeviceCommonInfo info = d.DeviceCommonInfo;
                    return string.Join("|", d.DeviceName, info.SerialNumber, id, info.ProductId, "Datalog", info.ProductType, info.ModelName);
                });
                return new BatchDataDownloadResponse { DevicesInProgress = string.Join(",", entries.ToList()) };
            });

            // Reads the datalog files of a folder (a USB drive): a request that runs on the next read.
            On<DownloadDataFromDirectory, DownloadDataFromDirectoryResponse>((request, token) =>
            {
                string user = SessionUser(token);
                if (user == null)
                {
                    return new DownloadDataFromDirectoryResponse { ErrorCode = Store.InvalidSession };
                }
                string folder = request.directoryLocation;
                if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
                {
                    return new DownloadDataFromDirectoryResponse { ErrorCode = Store.NotFound };
                }
                Store.QueueRequest(MessageGuid, typeof(DownloadDataFromDirectory).Name, "USB_DOWNLOAD", new DeviceCommonInfo(), user);
                Store.Work[MessageGuid] = () => Store.ImportDatalogs(folder);
                return new DownloadDataFromDirectoryResponse();
            });

            // Exports the device logs named (device, day, kind), or the rows of the device log grid
            // that the applied filter passes, into one file in the folder asked.
            On<ExportDeviceLogRequest, ExportDeviceLogResponse>((request, token) =>
            {
                string user = SessionUser(token);
                if (user == null)
                {
                    return new ExportDeviceLogResponse { ErrorCode = Store.InvalidSession };
                }
                List<DeviceLog> logs = request.UploadDeviceDataRequest != null
                    ? Store.DeviceLogs(request.UploadDeviceDataRequest)
                    : request.Filter.Select(f => new DeviceLog { SerialNumber = f.DeviceSerialNumber, LogDate = f.LogDate, LogType = f.ExportDeviceLogFor }).ToList();
                if (string.IsNullOrWhiteSpace(request.FolderLocation) || logs.Count == 0 || logs.Any(l => !Store.LogKinds.Contains(l.LogType)))
                {
                    return new ExportDeviceLogResponse { ErrorCode = Store.InvalidInput };
                }
                if (logs.Any(l => Store.FindDevice(l.SerialNumber) == null))
                {
                    return new ExportDeviceLogResponse { ErrorCode = Store.NotFound };
                }
                string id = MessageGuid;
                string path = Path.Combine(request.FolderLocation, (request.LogType ?? "DeviceLog") + "_" + id + (request.ExportType == "HTML" ? ".html" : ".csv"));
                Store.QueueRequest(id, typeof(ExportDeviceLogRequest).Name, "EXPORT_" + (request.ExportType ?? "CSV"), null, user);
                Store.Work[id] = () =>
                {
                    Store.RequestFiles[id] = Store.WriteRows(path, logs.SelectMany((l, i) => Store.LogRows(l.LogType, l.SerialNumber, l.LogDate, l.LogDate + 86399).Skip(i > 0 && logs[i - 1].LogType == l.LogType ? 1 : 0)));
                    return logs.Count + " device logs exported to " + path;
                };
                string kind = logs[0].LogType == "DATALOG" ? "DataLogExport" : logs[0].LogType == "EVENTLOG" ? "EventLogExport" : "TestResultsExport";
                return new ExportDeviceLogResponse
                {
                    ErrorCode = Store.ExportStarted,
                    RequestInProgress = string.Join("|", request.LogType, logs.Count, id, 0, kind, 0, "")
                };
            });

            // A download of test results (the types asked; none or Base is all) or events from the
            // first device named: a request that writes their file in the download folder.
            On<DownloadDeviceTestResult, DownloadDeviceTestResultResponse>((request, token) =>
                new DownloadDeviceTestResultResponse { ErrorCode = QueueLogDownload(request.DeviceCommonInfo, token, request.DeviceTestType.Count == 1 && request.DeviceTestType[0] == Store.Bump ? "BUMPTEST" : request.DeviceTestType.Count == 1 && request.DeviceTestType[0] == Store.Calibration ? "CALIBRATION" : "TESTRESULT") });

            On<DownloadDeviceEvent, DownloadDeviceDatalogResponse>((request, token) =>
                new DownloadDeviceDatalogResponse { ErrorCode = QueueLogDownload(request.DeviceCommonInfo, token, "EVENTLOG") });

            // Upgrades a device with a firmware file of its product: the file must be there.
            On<UpgradeFirmware, UpgradeFirmwareResponse>((request, token) =>
            {
                string user = SessionUser(token);
                if (user == null)
                {
                    return new UpgradeFirmwareResponse { ErrorCode = Store.InvalidSession };
                }
                FirmwareInfo firmware = request.FirmwareInfo;
                InventoryDevice device = Store.FindDevice(firmware == null || firmware.DeviceCommonInfo == null ? null : firmware.DeviceCommonInfo.SerialNumber);
                if (device == null)
                {
                    return new UpgradeFirmwareResponse { ErrorCode = Store.NotFound };
                }
                string file = firmware.FirmwareItems.Select(i => i.FirmwareFilePath).FirstOrDefault();
                if (file == null || !File.Exists(file))
                {
                    return new UpgradeFirmwareResponse { ErrorCode = file == null ? Store.InvalidInput : Store.NotFound };
                }
                FirmwareRelease release = Store.Firmware.FirstOrDefault(f => f.FileName == Path.GetFileName(file) && f.ProductName == device.DeviceCommonInfo.ProductName);
                if (release == null)
                {
                    return new UpgradeFirmwareResponse { ErrorCode = Store.InvalidInput };
                }
                Store.QueueRequest(MessageGuid, typeof(UpgradeFirmware).Name, "FIRMWARE_UPGRADE", device.DeviceCommonInfo, user);
                Store.Work[MessageGuid] = () =>
                {
                    device.DeviceCommonInfo.FirmwareVersion = release.FirmwareVersion;
                    return "FIRMWARE_UPGRADE done on " + device.DeviceCommonInfo.SerialNumber + ": " + release.FirmwareVersion.FormattedVersion;
                };
                return new UpgradeFirmwareResponse();
            });

            On<GetLatestFirmware, GetLatestFirmwareResponse>((request, token) =>
            {
                string product = request.DeviceCommonInfo == null ? null : request.DeviceCommonInfo.ProductName;
                FirmwareRelease latest = Store.Firmware.Where(f => f.ProductName == product)
                    .OrderBy(f => f.FirmwareVersion.Major).ThenBy(f => f.FirmwareVersion.Minor).ThenBy(f => f.FirmwareVersion.Revision).LastOrDefault();
                return latest == null
                    ? new GetLatestFirmwareResponse { ErrorCode = Store.NotFound }
                    : new GetLatestFirmwareResponse { FirmwareVersion = latest.FirmwareVersion, FirmwareFilePath = latest.FileName };
            });

            On<GetDeviceDatalog, GetDeviceDatalogResponse>((request, token) =>
            {
                List<string> devices = Store.NamedDevices(request.SerialNumber);
                if (SessionUser(token) == null || devices == null)
                {
                    return new GetDeviceDatalogResponse { ErrorCode = devices == null ? Store.NotFound : Store.InvalidSession };
                }
                var logs = Store.Datalogs.Where(l => devices.Contains(l.SerialNumber) && Store.InWindow(request.QueryCondition, l.LogTime)).OrderBy(l => l.LogTime).ToList();
                var response = new GetDeviceDatalogResponse { TotalCount = Store.Total(logs.Count, request.QueryCondition) };
                response.DeviceDatalog.AddRange(Store.Page(logs, request.QueryCondition));
                return response;
            });

            On<GetDeviceEvents, GetDeviceEventsResponse>((request, token) =>
            {
                List<string> devices = Store.NamedDevices(request.SerialNumber);
                if (SessionUser(token) == null || devices == null)
                {
                    return new GetDeviceEventsResponse { ErrorCode = devices == null ? Store.NotFound : Store.InvalidSession };
                }
                var events = Store.FilterEvents(devices, request.QueryCondition, new List<int>(), new List<int>(), new List<string>()).ToList();
                var response = new GetDeviceEventsResponse { TotalCount = Store.Total(events.Count, request.QueryCondition) };
                response.DeviceEvent.AddRange(Store.Page(events, request.QueryCondition));
                return response;
            });

            // The test results of one type (1 calibration, 2 bump; 0 both), newest first.
            On<GetDeviceTestResult, GetDeviceTestResultResponse>((request, token) =>
            {
                List<string> devices = Store.NamedDevices(request.SerialNumber);
                if (SessionUser(token) == null || devices == null)
                {
                    return new GetDeviceTestResultResponse { ErrorCode = devices == null ? Store.NotFound : Store.InvalidSession };
                }
                var tests = Store.TestResults.Where(t => devices.Contains(t.SerialNumber) && (request.DeviceTestType == 0 || t.DeviceTestType == request.DeviceTestType)
                    && Store.InWindow(request.QueryCondition, t.TestTime)).OrderByDescending(t => t.TestTime).ToList();
                var response = new GetDeviceTestResultResponse { TotalCount = Store.Total(tests.Count, request.QueryCondition) };
                response.DeviceTestResult.AddRange(Store.Page(tests, request.QueryCondition));
                return response;
            });

            // The sessions that overlap the window (and, when EventTime is given, hold that time).
            On<GetSessionLogs, GetSessionLogsResponse>((request, token) =>
            {
                List<string> devices = Store.NamedDevices(request.SerialNumber);
                if (SessionUser(token) == null || devices == null)
                {
                    return new GetSessionLogsResponse { ErrorCode = devices == null ? Store.NotFound : Store.InvalidSession };
                }
                BasicQueryCondition query = request.QueryCondition ?? new BasicQueryCondition();
                var sessions = Store.DeviceSessions.Where(s => devices.Contains(s.SerialNumber)
                    && (query.StopTime <= 0 || (s.StopTime >= query.StartTime && s.StartTime <= query.StopTime))
                    && (query.EventTime <= 0 || (query.EventTime >= s.StartTime && query.EventTime <= s.StopTime))).OrderBy(s => s.StartTime).ToList();
                var response = new GetSessionLogsResponse { TotalCount = Store.Total(sessions.Count, query) };
                response.DeviceSession.AddRange(Store.Page(sessions, query));
                return response;
            });

            // The event types, alarm states and workers that the device's events in the window have.
            On<GetValidFiltersOfEvents, GetValidFiltersOfEventsResponse>((request, token) =>
            {
                List<string> devices = Store.NamedDevices(request.SerialNumber);
                if (SessionUser(token) == null || devices == null)
                {
                    return new GetValidFiltersOfEventsResponse { ErrorCode = devices == null ? Store.NotFound : Store.InvalidSession };
                }
                var events = Store.FilterEvents(devices, request.QueryCondition, new List<int>(), new List<int>(), new List<string>()).ToList();
                var response = new GetValidFiltersOfEventsResponse();
                response.DeviceHistoryEventType.AddRange(events.Select(e => e.DeviceHistoryEventType).Distinct().OrderBy(t => t));
                response.AlarmStatus.AddRange(events.Select(e => e.AlarmStatus).Distinct().OrderBy(a => a));
                response.Worker.AddRange(events.Select(e => e.Worker).Where(w => w != null).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(w => w));
                return response;
            });

            // The days (UTC, Unix seconds of their start) on which the events asked for happened.
            On<GetSummaryOfEvents, GetSummaryOfEventsResponse>((request, token) =>
            {
                List<string> devices = Store.NamedDevices(request.SerialNumber);
                if (SessionUser(token) == null || devices == null)
                {
                    return new GetSummaryOfEventsResponse { ErrorCode = devices == null ? Store.NotFound : Store.InvalidSession };
                }
                var days = Store.FilterEvents(devices, request.QueryCondition, request.DeviceHistoryEventType, request.AlarmStatus, request.Worker)
                    .GroupBy(e => e.EventTime / 86400 * 86400)
                    .Select(g => new SummaryOfEvents { DateTime = g.Key, EventCount = g.Count(), SessionCount = g.Select(e => e.SessionId).Distinct().Count() }).ToList();
                var response = new GetSummaryOfEventsResponse { TotalCount = Store.Total(days.Count, request.QueryCondition), ReportDisplaySetting = Store.ReportDisplaySetting };
                response.SummaryOfEvents.AddRange(Store.Page(days, request.QueryCondition));
                return response;
            });

            // The sessions in which the events asked for happened, each with those events. The report
            // hub asks for them without an access token (a hub has no session): that is answered.
            On<GetSessionsOfEvents, GetSessionsOfEventsResponse>((request, token) =>
            {
                List<string> devices = Store.NamedDevices(request.SerialNumber);
                if ((token != null && SessionUser(token) == null) || devices == null)
                {
                    return new GetSessionsOfEventsResponse { ErrorCode = devices == null ? Store.NotFound : Store.InvalidSession };
                }
                var sessions = Store.FilterEvents(devices, request.QueryCondition, request.DeviceHistoryEventType, request.AlarmStatus, request.Worker)
                    .GroupBy(e => e.SerialNumber + "|" + e.SessionId).Select(g =>
                    {
                        DeviceSession session = Store.DeviceSessions.FirstOrDefault(s => s.SessionId == g.First().SessionId && s.SerialNumber == g.First().SerialNumber);
                        var found = new SessionOfEvents
                        {
                            SessionId = g.First().SessionId,
                            StartTime = session == null ? g.First().EventTime : session.StartTime,
                            StopTime = session == null ? g.Last().EventTime : session.StopTime,
                            Worker = session == null ? g.First().Worker : session.Worker
                        };
                        found.DeviceEvent.AddRange(g);
                        return found;
                    }).ToList();
                var response = new GetSessionsOfEventsResponse { TotalCount = Store.Total(sessions.Count, request.QueryCondition) };
                response.SessionsOfEvents.AddRange(Store.Page(sessions, request.QueryCondition));
                return response;
            });

            On<GetDatabaseUsedStatus, GetDatabaseUsedStatusResponse>((request, token) =>
            {
                long used = Store.Datalogs.Count + Store.DeviceEvents.Count + Store.DeviceSessions.Count + Store.TestResults.Count;
                return new GetDatabaseUsedStatusResponse
                {
                    UsedRecords = used,
                    Capacity = Store.DatabaseCapacity,
                    UsedPercentage = Store.DatabaseCapacity > 0 ? (int)(used * 100 / Store.DatabaseCapacity) : 100
                };
            });

            // The device log grid: a page of its rows, with their count.
            On<UploadDeviceDataRequest, UploadDeviceDataResponse>((request, token) =>
            {
                if (SessionUser(token) == null)
                {
                    return new UploadDeviceDataResponse { ErrorCode = Store.InvalidSession };
                }
                List<DeviceLog> logs = Store.DeviceLogs(request);
                var response = new UploadDeviceDataResponse { TotalCount = logs.Count };
                response.DeviceLog.AddRange(logs.Skip(Math.Max(0, request.StartIndex)).Take(request.pageSize > 0 ? request.pageSize : int.MaxValue));
                return response;
            });

            // A device's datalog records in the window, each with its readings by sensor.
            On<GetDataLog, List<GetDataLogResponse>>((request, token) =>
            {
                List<string> devices = SessionUser(token) == null ? null : Store.NamedDevices(request.SerialNumber);
                var logs = new List<GetDataLogResponse>();
                if (devices != null)
                {
                    logs.AddRange(Store.Datalogs.Where(l => devices.Contains(l.SerialNumber) && Store.InWindow(request.QueryCondition, l.LogTime)).OrderBy(l => l.LogTime).Select(l =>
                    {
                        var log = new GetDataLogResponse { LogTime = l.LogTime };
                        log.DataLogSummary.AddRange(l.DataLogSummary);
                        return log;
                    }));
                }
                return logs;
            });

            // A bulk export of the datalogs of the devices named (none: all) into a folder; each
            // status read exports one more device.
            On<InitBulkDatalogExport, CommonResponse>((request, token) =>
            {
                List<string> devices = Store.NamedDevices(string.Join(",", request.SerialNumber));
                if (SessionUser(token) == null)
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                if (string.IsNullOrWhiteSpace(request.FolderLocation) || devices == null)
                {
                    return new CommonResponse { ErrorCode = devices == null ? Store.NotFound : Store.InvalidInput };
                }
                if (Store.BulkExport != null && !Store.BulkExport.IsFinished)
                {
                    return new CommonResponse { ErrorCode = Store.Duplicate };
                }
                Store.BulkExport = new QueuedJob { Items = devices.Where(s => Store.Datalogs.Any(l => l.SerialNumber == s)).ToList() };
                Store.BulkExportFolder = request.FolderLocation;
                return new CommonResponse();
            });

            On<GetBulkDatalogExportStatus, GetBulkDatalogExportStatusResponse>((request, token) =>
            {
                QueuedJob job = Store.BulkExport;
                if (job == null)
                {
                    return new GetBulkDatalogExportStatusResponse { ErrorCode = Store.NotFound, IsFinished = true };
                }
                Func<string, string> file = serial => Path.Combine(Store.BulkExportFolder, serial + "_datalog.csv");
                job.Step(serial =>
                {
                    try
                    {
                        Store.WriteRows(file(serial), Store.LogRows("DATALOG", serial, 0, long.MaxValue));
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                });
                var response = new GetBulkDatalogExportStatusResponse { IsFinished = job.IsFinished, Progress = job.Progress };
                response.ExportedFiles.AddRange(job.Succeeded.Select(file));
                response.FailedItems.AddRange(job.Failed);
                return response;
            });
        }

        /// <summary>Queues a datalog download from a device; when it runs it writes the file. Answers the request's id.</summary>
        private string QueueDatalogDownload(string id, InventoryDevice device, string user)
        {
            Store.QueueRequest(id, typeof(DownloadData).Name, "DATALOG_DOWNLOAD", device.DeviceCommonInfo, user);
            Store.Work[id] = () => "DATALOG_DOWNLOAD done on " + device.DeviceCommonInfo.SerialNumber + ": " + Store.DownloadDatalog(device, id);
            return id;
        }

        /// <summary>Queues a download of one kind of log from the first device named; answers the error code.</summary>
        private int QueueLogDownload(List<DeviceCommonInfo> named, string token, string kind)
        {
            string user = SessionUser(token);
            if (user == null)
            {
                return Store.InvalidSession;
            }
            if (named.Count == 0)
            {
                return Store.InvalidInput;
            }
            InventoryDevice device = Store.FindDevice(named[0].SerialNumber);
            if (device == null)
            {
                return Store.NotFound;
            }
            string id = MessageGuid;
            Store.QueueRequest(id, kind == "EVENTLOG" ? "DownloadDeviceEvent" : "DownloadDeviceTestResult", kind + "_DOWNLOAD", device.DeviceCommonInfo, user);
            Store.Work[id] = () =>
            {
                string serial = device.DeviceCommonInfo.SerialNumber;
                string path = Store.WriteRows(Store.DownloadPath(serial + "_" + id + ".csv"), Store.LogRows(kind, serial, 0, long.MaxValue));
                Store.RequestFiles[id] = path;
                return kind + "_DOWNLOAD done on " + serial + ": " + path;
            };
            return 0;
        }
    }
}
