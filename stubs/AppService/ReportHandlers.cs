// Stand-in for the app service (see Program.cs): certificate templates and certificates, custom report
// templates, fields and reports (HTML through a queued request, CSV written at once), the report
// display setting, the latest-test report, and download and report schedules with their history.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.database;
using Newtonsoft.Json;

namespace AppService
{
    public partial class AppServiceHost
    {
        private void RegisterReportHandlers()
        {
            On<SaveCertificateTemplate, CommonResponse>((request, token) =>
                new CommonResponse { ErrorCode = SessionUser(token) == null ? Store.InvalidSession : Store.SaveCertificateTemplate(request.CertificateTemplate) });

            On<GetCertificateTemplateRequest, GetCertificateTemplateResponse>((request, token) =>
            {
                CertificateTemplate template = Store.CertificateTemplates.FirstOrDefault(t => t.Id == request.Id);
                return new GetCertificateTemplateResponse
                {
                    ErrorCode = SessionUser(token) == null ? Store.InvalidSession : template == null ? Store.NotFound : 0,
                    CertificateTemplate = SessionUser(token) == null ? null : template
                };
            });

            On<DeleteCertificateTemplateRequest, CommonResponse>((request, token) =>
                new CommonResponse
                {
                    ErrorCode = SessionUser(token) == null ? Store.InvalidSession : Store.CertificateTemplates.RemoveAll(t => t.Id == request.Id) == 0 ? Store.NotFound : 0
                });

            On<GetTestCertificateTemplateListByType, GetTestCertificateTemplateList>((request, token) =>
            {
                int testType = Store.CertificateTestType(request.ReportType);
                var response = new GetTestCertificateTemplateList { ErrorCode = SessionUser(token) == null ? Store.InvalidSession : testType == 0 ? Store.InvalidInput : 0 };
                if (response.ErrorCode == 0)
                {
                    response.CustomReportTemplate.AddRange(Store.CertificateTemplates.Where(t => t.TestType == testType).OrderByDescending(t => t.IsDefault).ThenBy(t => t.Id));
                }
                return response;
            });

            // A certificate of the device's last test of the template's type: a request that makes its
            // HTML (and writes it in the download folder) on the next read of it.
            On<InvokeGenerateCertificateRequest, ExportDeviceLogResponse>((request, token) =>
            {
                string user = SessionUser(token);
                if (user == null)
                {
                    return new ExportDeviceLogResponse { ErrorCode = Store.InvalidSession };
                }
                CertificateTemplate template = Store.CertificateTemplates.FirstOrDefault(t => t.Id == request.Id);
                InventoryDevice device = Store.FindDevice(request.DeviceSerialNumber);
                DeviceTestResult test = template == null || device == null ? null : Store.LatestTest(device.DeviceCommonInfo.SerialNumber, template.TestType);
                if (test == null)
                {
                    return new ExportDeviceLogResponse { ErrorCode = Store.NotFound };
                }
                string id = MessageGuid;
                DeviceCommonInfo info = device.DeviceCommonInfo;
                Store.QueueRequest(id, typeof(InvokeGenerateCertificateRequest).Name, "CERTIFICATE", null, user);
                Store.Work[id] = () =>
                {
                    string html = Store.Certificate(template, device, test);
                    string path = Store.DownloadPath(info.SerialNumber + (template.TestType == Store.Bump ? "_BumpTestCertificate_" : "_CalibrationCertificate_") + id + ".html");
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, html);
                    Store.RequestFiles[id] = path;
                    Store.RequestHtml[id] = html;
                    return "Certificate of the test of " + Store.Time(test.TestTime) + " on " + info.SerialNumber;
                };
                return new ExportDeviceLogResponse
                {
                    ErrorCode = Store.ExportStarted,
                    RequestInProgress = string.Join("|", device.DeviceName, info.SerialNumber, id, info.ProductId, "CertificateExport", info.ProductType, info.ModelName)
                };
            });

            // Writes the certificate (the content given, else one made from the template and the
            // device's last test of the type) into the folder asked, as <serial>_<BumpTest|Calibration>Certificate.html.
            On<ExportBumpCalRequest, CommonResponse>((request, token) =>
            {
                if (SessionUser(token) == null)
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                InventoryDevice device = Store.FindDevice(request.DeviceSerialNumber);
                if (string.IsNullOrWhiteSpace(request.FolderLocation) || (request.testType != Store.Bump && request.testType != Store.Calibration))
                {
                    return new CommonResponse { ErrorCode = Store.InvalidInput };
                }
                string content = request.Content;
                if (string.IsNullOrWhiteSpace(content))
                {
                    CertificateTemplate template = Store.CertificateTemplates.FirstOrDefault(t => t.Id == request.TemplateId);
                    DeviceTestResult test = template == null || device == null ? null : Store.LatestTest(device.DeviceCommonInfo.SerialNumber, request.testType);
                    content = test == null ? null : Store.Certificate(template, device, test);
                }
                if (device == null || content == null)
                {
                    return new CommonResponse { ErrorCode = Store.NotFound };
                }
                Directory.CreateDirectory(request.FolderLocation);
                string path = Path.Combine(request.FolderLocation, device.DeviceCommonInfo.SerialNumber + (request.testType == Store.Bump ? "_BumpTest" : "_Calibration") + "Certificate.html");
                File.WriteAllText(path, content);
                return new CommonResponse();
            });

            On<GetCustomReportTemplatList, GetCustomReportTemplatList>((request, token) =>
                CustomReportTemplates(token, t => true));

            On<GetCustomReportTemplateByType, GetCustomReportTemplatList>((request, token) =>
                CustomReportTemplates(token, t => t.ReportType == request.ReportType));

            On<GetCustomReportTemplateByNameReportType, CustomReportTemplate>((request, token) =>
            {
                CustomReportTemplate template = Store.CustomReportTemplates.FirstOrDefault(t => t.ReportType == request.ReportType && string.Equals(t.ReportName, request.TemplateName, StringComparison.OrdinalIgnoreCase));
                return SessionUser(token) == null ? new CustomReportTemplate { ErrorCode = Store.InvalidSession } : template ?? new CustomReportTemplate { ErrorCode = Store.NotFound };
            });

            On<GetAllAvailableFields, GetAllAvailableFields>((request, token) =>
            {
                var response = new GetAllAvailableFields { ErrorCode = SessionUser(token) == null ? Store.InvalidSession : 0 };
                if (response.ErrorCode == 0)
                {
                    response.Fields.AddRange(Store.DeviceFields.Concat(Store.TestFields).Concat(Store.EventFields).Distinct());
                }
                return response;
            });

            // Keeps the template (when it has a name) under its name and type, and starts the report: a
            // request whose result carries the report's HTML; the answer is the entry the web app keeps
            // for it (name||id|0|ReportGeneration|0||report type).
            On<GenerateCustomReport, GenerateCustomReportResponse>((request, token) =>
            {
                string user = SessionUser(token);
                CustomReportTemplate template = request.CustomReportTemplate;
                List<string[]> rows = null;
                int error = user == null ? Store.InvalidSession : Store.CustomReport(template, out rows);
                if (error != 0)
                {
                    return new GenerateCustomReportResponse { ErrorCode = error };
                }
                if (!string.IsNullOrWhiteSpace(template.ReportName))
                {
                    CustomReportTemplate stored = Store.CustomReportTemplates.FirstOrDefault(t => t.ReportType == template.ReportType && string.Equals(t.ReportName, template.ReportName, StringComparison.OrdinalIgnoreCase));
                    template.ReportId = stored != null ? stored.ReportId : Store.CustomReportTemplates.Select(t => t.ReportId).DefaultIfEmpty(0).Max() + 1;
                    Store.CustomReportTemplates.Remove(stored);
                    Store.CustomReportTemplates.Add(template);
                }
                string id = MessageGuid, title = Store.ReportTitle(template);
                Store.QueueRequest(id, typeof(GenerateCustomReport).Name, "REPORT", null, user);
                Store.Work[id] = () =>
                {
                    string html = Store.ReportHtml(title, rows);
                    Store.RequestFiles[id] = Store.ReportPath(title, ".html");
                    Directory.CreateDirectory(Path.GetDirectoryName(Store.RequestFiles[id]));
                    File.WriteAllText(Store.RequestFiles[id], html);
                    Store.RequestHtml[id] = html;
                    return (rows.Count - 1) + " rows";
                };
                return new GenerateCustomReportResponse
                {
                    ErrorCode = Store.ExportStarted,
                    Data = string.Join("|", template.ReportName, "", id, 0, "ReportGeneration", 0, "", template.ReportType)
                };
            });

            // Writes the report that Data (a template as JSON) asks for as CSV in the report folder.
            // The report hub asks without an access token (a hub has no session): that is answered.
            On<GenerateCsvReport, GenerateCsvReportResponse>((request, token) =>
            {
                if (token != null && SessionUser(token) == null)
                {
                    return new GenerateCsvReportResponse { ErrorCode = Store.InvalidSession };
                }
                CustomReportTemplate template;
                try
                {
                    template = JsonConvert.DeserializeObject<CustomReportTemplate>(request.Data ?? "");
                }
                catch (JsonException)
                {
                    template = null;
                }
                if (template == null || !string.Equals(request.ExportFileType, "csv", StringComparison.OrdinalIgnoreCase))
                {
                    return new GenerateCsvReportResponse { ErrorCode = Store.InvalidInput };
                }
                template.ReportType = request.ReportType ?? template.ReportType;
                List<string[]> rows;
                int error = Store.CustomReport(template, out rows);
                return error != 0 ? new GenerateCsvReportResponse { ErrorCode = error }
                    : new GenerateCsvReportResponse { Path = Store.WriteRows(Store.ReportPath(Store.ReportTitle(template), ".csv"), rows) };
            });

            // One display setting (heading, logo) for every report: created once, then updated or removed.
            On<GetReportDisplaySetting, GetReportDisplaySetting>((request, token) =>
            {
                var response = new GetReportDisplaySetting { ErrorCode = SessionUser(token) == null ? Store.InvalidSession : 0 };
                response.CustomReportTemplate.Add(new CustomReportTemplate { ReportDisplaySetting = response.ErrorCode == 0 ? Store.ReportDisplaySetting : null });
                return response;
            });

            On<CreateReportDisplaySetting, CreateReportDisplaySetting>((request, token) =>
            {
                int error = DisplaySettingError(token, request.CustomReportTemplate, Store.ReportDisplaySetting != null ? Store.Duplicate : 0);
                if (error == 0)
                {
                    Store.ReportDisplaySetting = request.CustomReportTemplate.ReportDisplaySetting;
                }
                return new CreateReportDisplaySetting { ErrorCode = error, CustomReportTemplate = error == 0 ? request.CustomReportTemplate : null };
            });

            On<UpdateReportDisplaySetting, UpdateReportDisplaySetting>((request, token) =>
            {
                int error = DisplaySettingError(token, request.CustomReportTemplate, Store.ReportDisplaySetting == null ? Store.NotFound : 0);
                if (error == 0)
                {
                    Store.ReportDisplaySetting = request.CustomReportTemplate.ReportDisplaySetting;
                }
                return new UpdateReportDisplaySetting { ErrorCode = error, CustomReportTemplate = error == 0 ? request.CustomReportTemplate : null };
            });

            // Removes the heading and the logo the request names (both: the setting is gone).
            On<RemoveReportDisplaySetting, RemoveReportDisplaySetting>((request, token) =>
            {
                int error = DisplaySettingError(token, request.CustomReportTemplate, Store.ReportDisplaySetting == null ? Store.NotFound : 0);
                if (error != 0)
                {
                    return new RemoveReportDisplaySetting { ErrorCode = error };
                }
                ReportDisplaySetting remove = request.CustomReportTemplate.ReportDisplaySetting, kept = Store.ReportDisplaySetting;
                if (!string.IsNullOrEmpty(remove.ReportHeading)) kept.ReportHeading = null;
                if (!string.IsNullOrEmpty(remove.ReportHeaderLogo)) kept.ReportHeaderLogo = null;
                Store.ReportDisplaySetting = kept.ReportHeading == null && kept.ReportHeaderLogo == null ? null : kept;
                return new RemoveReportDisplaySetting { CustomReportTemplate = new CustomReportTemplate { ReportDisplaySetting = Store.ReportDisplaySetting } };
            });

            // The last test (of the type asked; none: any) of each active device (of the product type
            // asked) between the dates, or within the last TestInterval days.
            On<LastestTestReportRequest, LastestTestReportResponse>((request, token) =>
            {
                var response = new LastestTestReportResponse
                {
                    ErrorCode = SessionUser(token) == null ? Store.InvalidSession : 0,
                    ReportRequest = request,
                    ReportType = request.ReportType,
                    ReportDisplaySetting = new ReportDisplaySetting
                    {
                        ReportTitle = request.ReportType,
                        ReportHeading = Store.ReportDisplaySetting == null ? null : Store.ReportDisplaySetting.ReportHeading,
                        ReportHeaderLogo = Store.ReportDisplaySetting == null ? null : Store.ReportDisplaySetting.ReportHeaderLogo
                    }
                };
                string type = (request.TestType ?? "").ToUpperInvariant();
                int testType = type == "2" || type.StartsWith("BUMP") ? Store.Bump : type == "1" || type.StartsWith("CAL") ? Store.Calibration : 0;
                long to = request.EndDate > 0 ? request.EndDate : long.MaxValue;
                long from = request.TestInterval > 0 ? Math.Max(request.StartDate, (request.EndDate > 0 ? request.EndDate : Store.Now) - request.TestInterval * 86400L) : request.StartDate;
                if (response.ErrorCode == 0)
                {
                    response.ReportData.AddRange(Store.Devices.Where(d => !d.Archived && d.DeviceCommonInfo.ProductType != Store.DockProductType
                            && (string.IsNullOrEmpty(request.DeviceType) || request.DeviceType == d.DeviceCommonInfo.ProductType.ToString()))
                        .Select(d => Store.LatestTest(d.DeviceCommonInfo.SerialNumber, testType, from, to)).Where(t => t != null));
                }
                return response;
            });

            On<ScheduleDownloadData, ScheduleDownloadDataResponse>((request, token) =>
            {
                int error = SessionUser(token) == null ? Store.InvalidSession : Store.SaveSchedule(request);
                return new ScheduleDownloadDataResponse { ErrorCode = error, ScheduleId = error == 0 ? request.ScheduleId : 0 };
            });

            // The schedules of a type, after those that are due have run.
            On<GetScheduleDownloadData, GetScheduleDownloadData>((request, token) =>
            {
                var response = new GetScheduleDownloadData { ScheduleType = request.ScheduleType, ErrorCode = SessionUser(token) == null ? Store.InvalidSession : 0 };
                if (response.ErrorCode == 0)
                {
                    Store.RunDueSchedules();
                    response.ScheduleDownloadDataList.AddRange(Store.Schedules.Where(s => s.ScheduleType == request.ScheduleType).OrderBy(s => s.ScheduleId));
                }
                return response;
            });

            On<StopScheduleDownload, StopScheduleDownload>((request, token) =>
            {
                ScheduleDownloadData schedule = Store.Schedules.FirstOrDefault(s => s.ScheduleId == request.ScheduleId);
                int error = SessionUser(token) == null ? Store.InvalidSession : schedule == null ? Store.NotFound : 0;
                if (error == 0)
                {
                    schedule.Status = Store.Cancelled;
                }
                return new StopScheduleDownload { ScheduleId = request.ScheduleId, ErrorCode = error };
            });

            // Deletes all the schedules named, or none when one is unknown; their history stays.
            On<DeleteSchedules, CommonResponse>((request, token) =>
            {
                int error = SessionUser(token) == null ? Store.InvalidSession : request.ScheduleIds.Count == 0 ? Store.InvalidInput
                    : request.ScheduleIds.Any(id => !Store.Schedules.Any(s => s.ScheduleId == id)) ? Store.NotFound : 0;
                if (error == 0)
                {
                    Store.Schedules.RemoveAll(s => request.ScheduleIds.Contains(s.ScheduleId));
                }
                return new CommonResponse { ErrorCode = error };
            });

            // The runs of download schedules between the times (0: no end), after those due have run.
            On<DownloadDataReportRequest, DownloadDataReportResponse>((request, token) =>
            {
                var response = new DownloadDataReportResponse { ErrorCode = SessionUser(token) == null ? Store.InvalidSession : 0 };
                if (response.ErrorCode == 0)
                {
                    Store.RunDueSchedules();
                    response.ScheduleSummary.AddRange(Store.ScheduleRuns.Where(r => r.ScheduleOccurred >= request.StartTime && (request.EndTime <= 0 || r.ScheduleOccurred <= request.EndTime)));
                }
                return response;
            });

            On<ReportScheduleHistoryRequest, ReportScheduleHistoryResponse>((request, token) =>
            {
                var response = new ReportScheduleHistoryResponse { ErrorCode = SessionUser(token) == null ? Store.InvalidSession : 0 };
                if (response.ErrorCode == 0)
                {
                    Store.RunDueSchedules();
                    response.ReportScheduleHistory.AddRange(Store.ReportRuns.Where(r => r.RunTime >= request.StartTime && (request.EndTime <= 0 || r.RunTime <= request.EndTime)));
                }
                return response;
            });
        }

        private GetCustomReportTemplatList CustomReportTemplates(string token, Func<CustomReportTemplate, bool> filter)
        {
            var response = new GetCustomReportTemplatList { ErrorCode = SessionUser(token) == null ? Store.InvalidSession : 0 };
            if (response.ErrorCode == 0)
            {
                response.CustomReportTemplate.AddRange(Store.CustomReportTemplates.Where(filter).OrderBy(t => t.ReportId));
            }
            return response;
        }

        private int DisplaySettingError(string token, CustomReportTemplate template, int stateError)
        {
            return SessionUser(token) == null ? Store.InvalidSession : template == null || template.ReportDisplaySetting == null ? Store.InvalidInput : stateError;
        }
    }
}
