// Stand-in for the app service (see Program.cs): device inventory messages (lists with filters,
// order and paging; archive; assignment; names, serial numbers and workers; grid columns; sensor
// cards; device statuses) and the request queue (device commands and the request list).
using System;
using System.Collections.Generic;
using System.Linq;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.models.user;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;
using com.honeywell.usp.message.operations.user;

namespace AppService
{
    public partial class AppServiceHost
    {
        private void RegisterDeviceHandlers()
        {
            On<GetInventoryDeviceList, GetInventoryDeviceListResponse>((request, token) =>
            {
                if (SessionUser(token) == null)
                {
                    return new GetInventoryDeviceListResponse { ErrorCode = Store.InvalidSession };
                }
                var response = new GetInventoryDeviceListResponse();
                List<InventoryDevice> devices = Store.FilterDevices(request);
                response.TotalCount = request.QueryCondition != null && request.QueryCondition.IsRequireTotalCount ? devices.Count : 0;
                response.InventoryDevice.AddRange(Page(devices, request.QueryCondition));
                if (request.IsRequireProductNameWithCount)
                {
                    response.ProductNameWithCount.AddRange(CountByProductName(devices));
                }
                return response;
            });

            On<GetAutoDockDeviceList, GetAutoDockDeviceListResponse>((request, token) =>
            {
                if (SessionUser(token) == null)
                {
                    return new GetAutoDockDeviceListResponse { ErrorCode = Store.InvalidSession };
                }
                var filter = new GetInventoryDeviceList
                {
                    Archived = request.Archived,
                    NewlyAdded = request.NewlyAdded,
                    ConnectivityStatus = request.ConnectivityStatus,
                    LastCommunicationDate = request.LastCommunicationDate,
                    FirstCommunicationDate = request.FirstCommunicationDate,
                    LastDownload = request.LastDownload,
                    LastBump = request.LastBump,
                    LastCalibration = request.LastCalibration,
                    OrderBy = request.OrderBy
                };
                filter.SerialNumber.AddRange(request.SerialNumber);
                filter.AssignedTo.AddRange(request.AssignedTo);
                filter.ProductName.AddRange(request.ProductName);
                filter.Location.AddRange(request.Location);
                filter.DeviceStatus.AddRange(request.DeviceStatus);
                filter.DeviceCategory.AddRange(request.DeviceCategory);
                // Only the docks of the product type asked for.
                List<InventoryDevice> docks = Store.FilterDevices(filter).Where(d => d.DeviceCommonInfo.ProductType == request.ProductType).ToList();
                var response = new GetAutoDockDeviceListResponse();
                response.TotalCount = request.QueryCondition != null && request.QueryCondition.IsRequireTotalCount ? docks.Count : 0;
                response.InventoryDevice.AddRange(Page(docks, request.QueryCondition));
                if (request.IsRequireProductNameWithCount)
                {
                    response.ProductNameWithCount.AddRange(CountByProductName(docks));
                }
                return response;
            });

            On<SetDeviceArchived, CommonResponse>((request, token) =>
            {
                if (SessionUser(token) == null)
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                InventoryDevice device = Store.FindDevice(request.DeviceCommonInfo == null ? null : request.DeviceCommonInfo.SerialNumber);
                if (device == null)
                {
                    return new CommonResponse { ErrorCode = Store.NotFound };
                }
                device.Archived = request.Archived;
                return new CommonResponse();
            });

            On<AssignDeviceToUser, CommonResponse>((request, token) =>
            {
                if (SessionUser(token) == null)
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                InventoryDevice device = Store.FindDevice(request.DeviceCommonInfo == null ? null : request.DeviceCommonInfo.SerialNumber);
                if (device == null)
                {
                    return new CommonResponse { ErrorCode = Store.NotFound };
                }
                StoredUser user = Store.FindUser(request.UserName);
                if (request.Assign && user == null)
                {
                    return new CommonResponse { ErrorCode = Store.UnknownUser };
                }
                if (request.Assign)
                {
                    device.AssignedTo = user.User.UserName;
                }
                else if (string.IsNullOrEmpty(request.UserName) || string.Equals(device.AssignedTo, request.UserName, StringComparison.OrdinalIgnoreCase))
                {
                    device.AssignedTo = null;
                }
                return new CommonResponse();
            });

            On<GetAllSerialNumber, GetAllSerialNumberResponse>((request, token) =>
            {
                var response = new GetAllSerialNumberResponse { ErrorCode = SessionUser(token) == null ? Store.InvalidSession : 0 };
                if (response.ErrorCode == 0)
                {
                    response.SerialNumber.AddRange(Store.Devices.Select(d => d.DeviceCommonInfo.SerialNumber).OrderBy(s => s, StringComparer.OrdinalIgnoreCase));
                }
                return response;
            });

            On<GetDeviceNames, GetDeviceNamesResponse>((request, token) =>
            {
                var response = new GetDeviceNamesResponse { ErrorCode = SessionUser(token) == null ? Store.InvalidSession : 0 };
                if (response.ErrorCode == 0)
                {
                    response.DeviceNames.AddRange(Store.Devices.Select(d => d.DeviceName).Where(n => !string.IsNullOrEmpty(n))
                        .Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(n => n, StringComparer.OrdinalIgnoreCase));
                }
                return response;
            });

            // The workers a device can be assigned to (the users, and anyone a device is assigned
            // to), each with the serial numbers of the devices assigned to them.
            On<GetAllWorker, GetAllWorkerResponse>((request, token) =>
            {
                var response = new GetAllWorkerResponse { ErrorCode = SessionUser(token) == null ? Store.InvalidSession : 0 };
                if (response.ErrorCode == 0)
                {
                    IEnumerable<string> names = Store.Users.Select(u => u.User.UserName).Concat(Store.Devices.Select(d => d.AssignedTo))
                        .Where(n => !string.IsNullOrEmpty(n)).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(n => n, StringComparer.OrdinalIgnoreCase);
                    foreach (string name in names)
                    {
                        StoredUser user = Store.FindUser(name);
                        var worker = new Worker
                        {
                            UserName = name,
                            FirstName = user == null || user.User.UserProfile == null ? null : user.User.UserProfile.FirstName,
                            LastName = user == null || user.User.UserProfile == null ? null : user.User.UserProfile.LastName
                        };
                        worker.SerialNumber.AddRange(Store.Devices.Where(d => string.Equals(d.AssignedTo, name, StringComparison.OrdinalIgnoreCase))
                            .Select(d => d.DeviceCommonInfo.SerialNumber).OrderBy(n => n, StringComparer.OrdinalIgnoreCase));
                        response.Workers.Add(worker);
                    }
                }
                return response;
            });

            On<GetUserDisplayColumn, GetUserDisplayColumnResponse>((request, token) =>
            {
                if (SessionUser(token) == null)
                {
                    return new GetUserDisplayColumnResponse { ErrorCode = Store.InvalidSession };
                }
                if (Store.FindUser(request.UserName) == null)
                {
                    return new GetUserDisplayColumnResponse { ErrorCode = Store.UnknownUser };
                }
                DisplayColumnList columns;
                Store.UserColumns.TryGetValue(request.UserName + "|" + request.PageName, out columns);
                return new GetUserDisplayColumnResponse { DisplayColumnList = columns ?? new DisplayColumnList() };
            });

            On<SetUserDisplayColumn, CommonResponse>((request, token) =>
            {
                if (SessionUser(token) == null)
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                if (Store.FindUser(request.UserName) == null)
                {
                    return new CommonResponse { ErrorCode = Store.UnknownUser };
                }
                Store.UserColumns[request.UserName + "|" + request.PageName] = request.DisplayColumnList ?? new DisplayColumnList();
                return new CommonResponse();
            });

            On<GetDeviceSensorDisplay, GetDeviceSensorDisplayResponse>((request, token) =>
                SessionUser(token) == null
                    ? new GetDeviceSensorDisplayResponse { ErrorCode = Store.InvalidSession }
                    : new GetDeviceSensorDisplayResponse
                    {
                        SoloSensorsToDisplay = Store.SensorDisplay.SoloSensorsToDisplay,
                        UltraSensorsToDisplay = Store.SensorDisplay.UltraSensorsToDisplay
                    });

            On<SetDeviceSensorDisplay, CommonResponse>((request, token) =>
            {
                if (SessionUser(token) == null)
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                Store.SensorDisplay = request;
                return new CommonResponse();
            });

            // The device statuses, each with the number of active (not archived) devices in it.
            On<GetDeviceStatus, GetAllDeviceStatusResponse>((request, token) =>
            {
                var response = new GetAllDeviceStatusResponse { ErrorCode = SessionUser(token) == null ? Store.InvalidSession : 0 };
                if (response.ErrorCode == 0)
                {
                    response.DeviceStatusInfo.AddRange(Store.DeviceStatuses.Select(s => new DeviceStatusInfo
                    {
                        DeviceStatusId = s.DeviceStatusId,
                        DeviceStatusName = s.DeviceStatusName,
                        DeviceCount = Store.Devices.Count(d => !d.Archived && string.Equals(d.DeviceStatus, s.DeviceStatusName, StringComparison.OrdinalIgnoreCase))
                    }));
                }
                return response;
            });

            On<SendCommandToDevice, SendCommandToDeviceResponse>((request, token) =>
            {
                string user = SessionUser(token);
                if (user == null)
                {
                    return new SendCommandToDeviceResponse { ErrorCode = Store.InvalidSession };
                }
                var details = request.DeviceCommandDetails;
                if (details != null && details.DeviceCommandType == DeviceCommandType.SET_IP_MODE_TYPE)
                {
                    return SetNetworkParams(details, token);
                }
                InventoryDevice device = details == null || details.DeviceCommonInfo == null ? null : Store.FindDevice(details.DeviceCommonInfo.SerialNumber);
                if (device == null)
                {
                    return new SendCommandToDeviceResponse { ErrorCode = Store.NotFound };
                }
                // A new PCB serial number must be given and be no other device's; a test needs its sensors.
                bool pcb = details.DeviceCommandType == DeviceCommandType.UPDATE_PCB_SERIAL_NUMBER;
                if ((pcb && string.IsNullOrWhiteSpace(details.UpdatedPCBSerialNumber))
                    || ((details.DeviceCommandType == DeviceCommandType.STARTBUMP || details.DeviceCommandType == DeviceCommandType.STARTCAL) && details.SensorDetails.Count == 0))
                {
                    return new SendCommandToDeviceResponse { ErrorCode = Store.InvalidInput };
                }
                if (pcb && Store.FindDevice(details.UpdatedPCBSerialNumber.Trim()) != null)
                {
                    return new SendCommandToDeviceResponse { ErrorCode = Store.Duplicate };
                }
                Store.QueueRequest(MessageGuid, typeof(SendCommandToDevice).Name, details.DeviceCommandType.ToString(), device.DeviceCommonInfo, user);
                Store.Work[MessageGuid] = () => Store.RunCommand(details, device);
                return new SendCommandToDeviceResponse();
            });

            // The signed-in user's requests, after the connected devices have run theirs.
            On<GetRequestList, GetRequestListResponse>((request, token) =>
            {
                string user = SessionUser(token);
                var response = new GetRequestListResponse { ErrorCode = user == null ? Store.InvalidSession : 0 };
                if (user != null)
                {
                    Store.RunQueuedRequests();
                    response.Request.AddRange(Store.Requests.Where(r => string.Equals(r.UserName, user, StringComparison.OrdinalIgnoreCase)));
                }
                return response;
            });
        }

        /// <summary>The user signed in with this access token, or null.</summary>
        private string SessionUser(string token)
        {
            string user;
            return token != null && Store.Sessions.TryGetValue(token, out user) ? user : null;
        }

        private static IEnumerable<InventoryDevice> Page(List<InventoryDevice> devices, BasicQueryCondition query)
        {
            if (query == null)
            {
                return devices;
            }
            IEnumerable<InventoryDevice> page = devices.Skip(Math.Max(0, query.StartIndex));
            return query.RequiredCount > 0 ? page.Take(query.RequiredCount) : page;
        }

        private static IEnumerable<ProductNameWithCount> CountByProductName(List<InventoryDevice> devices)
        {
            return devices.GroupBy(d => d.DeviceCommonInfo.ProductName).OrderBy(g => g.Key)
                .Select(g => new ProductNameWithCount { ProductName = g.Key, Count = g.Count() });
        }
    }
}
