// Stand-in for the app service (see Program.cs): data migration (from files and from the IQ data
// folder), the migration reminder, start-up details, log upload and devices' network parameters.
// Migrations and log uploads are queued; each status read works off one more item.
using System;
using System.IO;
using System.Linq;
using System.Net;
using com.honeywell.usp.message.device.operations;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.devicemanagement;

namespace AppService
{
    public partial class AppServiceHost
    {
        private static readonly string[] LogUploadStages = { "Collect", "Compress", "Upload" };

        private void RegisterMaintenanceHandlers()
        {
            On<DataMigration, DataMigrationResponse>((request, token) =>
            {
                if (!Store.IsSignedIn(token))
                {
                    return new DataMigrationResponse { ErrorCode = Store.InvalidSession };
                }
                if (request.MigrationItems.Count == 0 || request.MigrationItems.Any(i => string.IsNullOrWhiteSpace(i.MigrationFilePath)))
                {
                    return new DataMigrationResponse { ErrorCode = Store.InvalidSetting };
                }
                return StartMigration(request.MigrationItems.Select(i => i.MigrationFilePath));
            });

            On<GetDeviceMigrationStatus, GetDeviceMigrationStatusResponse>((request, token) =>
            {
                QueuedJob job = Store.Migrations.LastOrDefault();
                if (job == null)
                {
                    return new GetDeviceMigrationStatusResponse { ErrorCode = Store.NotFound, IsFinished = true };
                }
                StepMigration(job);
                var response = new GetDeviceMigrationStatusResponse
                {
                    RequestId = job.RequestId,
                    Status = job.Status,
                    Progress = job.Progress,
                    IsFinished = job.IsFinished
                };
                response.MigratedItems.AddRange(job.Succeeded);
                response.FailedItems.AddRange(job.Failed);
                return response;
            });

            On<UpdateMigrationData, UpdateMigrationDataResponse>((request, token) =>
            {
                if (!Store.IsSignedIn(token))
                {
                    return new UpdateMigrationDataResponse { ErrorCode = Store.InvalidSession };
                }
                Store.MigrationReminder = request.IsMigrationRequired;
                return new UpdateMigrationDataResponse();
            });

            On<IqMigrationConfig, GetIqMigrationConfigResponse>((request, token) =>
            {
                if (!Store.IsSignedIn(token))
                {
                    return new GetIqMigrationConfigResponse { ErrorCode = Store.InvalidSession };
                }
                if (string.IsNullOrWhiteSpace(request.DataFolder))
                {
                    return new GetIqMigrationConfigResponse { ErrorCode = Store.InvalidSetting };
                }
                Store.IqMigrationConfig = request;
                return new GetIqMigrationConfigResponse { IqMigrationConfig = request };
            });

            On<GetIqMigrationConfig, GetIqMigrationConfigResponse>((request, token) =>
                new GetIqMigrationConfigResponse { IqMigrationConfig = Store.IqMigrationConfig ?? new IqMigrationConfig() });

            // Migrates the files of the IQ data folder last written between From and To (Unix ms).
            On<StartIqMigrationByTime, CommonResponse>((request, token) =>
            {
                if (!Store.IsSignedIn(token))
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                if (request.From > request.To)
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSetting, ErrorMessage = "From is after To" };
                }
                if (Store.IqMigrationConfig == null || !Directory.Exists(Store.IqMigrationConfig.DataFolder))
                {
                    return new CommonResponse { ErrorCode = Store.NotFound, ErrorMessage = "No IQ data folder" };
                }
                var files = Directory.GetFiles(Store.IqMigrationConfig.DataFolder).Where(f =>
                {
                    long written = new DateTimeOffset(File.GetLastWriteTimeUtc(f)).ToUnixTimeMilliseconds();
                    return written >= request.From && written <= request.To;
                }).OrderBy(f => f, StringComparer.Ordinal);
                DataMigrationResponse started = StartMigration(files);
                return new CommonResponse { ErrorCode = started.ErrorCode };
            });

            On<GetStartUpDetails, GetStartUpDetailsResponse>((request, token) => new GetStartUpDetailsResponse
            {
                IsAppServiceReady = true,
                SystemVersion = Store.SystemSettings.SystemDetails.SystemVersion,
                IsMigrationReminderRequired = Store.MigrationReminder != 0
            });

            On<UploadLog, UploadLogResponse>((request, token) =>
            {
                if (!Store.IsSignedIn(token))
                {
                    return new UploadLogResponse { ErrorCode = Store.InvalidSession, IsFinished = true };
                }
                var job = new QueuedJob { Items = LogUploadStages.ToList() };
                Store.LogUploads[job.RequestId] = job;
                return new UploadLogResponse { RequestId = job.RequestId, Progress = job.Progress, IsFinished = job.IsFinished };
            });

            On<GetUploadLogStatus, UploadLogResponse>((request, token) =>
            {
                QueuedJob job;
                if (request.RequestId == null || !Store.LogUploads.TryGetValue(request.RequestId, out job))
                {
                    return new UploadLogResponse { ErrorCode = Store.NotFound, RequestId = request.RequestId, IsFinished = true };
                }
                job.Step(stage => true);
                return new UploadLogResponse { RequestId = job.RequestId, Progress = job.Progress, IsFinished = job.IsFinished };
            });
        }

        /// <summary>The network parameters command (SendCommandToDevice with SET_IP_MODE_TYPE).</summary>
        private SendCommandToDeviceResponse SetNetworkParams(DeviceCommandDetails details, string token)
        {
            if (!Store.IsSignedIn(token))
            {
                return new SendCommandToDeviceResponse { ErrorCode = Store.InvalidSession };
            }
            DeviceCommonInfo info = details.DeviceCommonInfo;
            IPAddress address;
            bool isStatic = info.DeviceIPModeType == (int)DeviceIPModeType.STATIC;
            if (string.IsNullOrWhiteSpace(info.SerialNumber) || (isStatic
                && !new[] { info.DeviceIPAddress, info.DeviceSubnetMask, info.DeviceGateway }.All(a => IPAddress.TryParse(a ?? "", out address))))
            {
                return new SendCommandToDeviceResponse { ErrorCode = Store.InvalidSetting };
            }
            Store.NetworkParams[info.SerialNumber] = info;
            return new SendCommandToDeviceResponse();
        }

        /// <summary>Migrates the next file: reads it through; a file that is missing or unreadable fails.</summary>
        private static void StepMigration(QueuedJob job)
        {
            job.Step(path =>
            {
                try
                {
                    File.ReadAllBytes(path);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }

        /// <summary>Queues a migration of the given files, unless one is still running.</summary>
        private DataMigrationResponse StartMigration(System.Collections.Generic.IEnumerable<string> files)
        {
            QueuedJob running = Store.Migrations.LastOrDefault();
            if (running != null && !running.IsFinished)
            {
                return new DataMigrationResponse { ErrorCode = Store.Duplicate, RequestId = running.RequestId };
            }
            var job = new QueuedJob { Items = files.ToList(), MessageGUID = MessageGuid };
            Store.Migrations.Add(job);
            return new DataMigrationResponse { RequestId = job.RequestId };
        }
    }
}
