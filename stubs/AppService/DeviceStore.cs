// Stand-in for the app service (see Program.cs): the devices it keeps (data.json "Devices"), the
// device statuses and sensor-card settings, the users' saved grid columns, and the queue of
// requests (device commands) with their status and result.
using System;
using System.Collections.Generic;
using System.Linq;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;
using Newtonsoft.Json;

namespace AppService
{
    public partial class Store
    {
        public const int ConnectedStatus = 1;
        public const int DisconnectedStatus = 2;
        public const string Queued = "Queued";
        public const string Completed = "Completed";

        public List<InventoryDevice> Devices { get; set; } = new List<InventoryDevice>();
        public List<DeviceStatusInfo> DeviceStatuses { get; set; } = new List<DeviceStatusInfo>();
        public SetDeviceSensorDisplay SensorDisplay { get; set; } = new SetDeviceSensorDisplay();

        /// <summary>Saved grid columns, by user name and page name.</summary>
        [JsonIgnore]
        public Dictionary<string, DisplayColumnList> UserColumns { get; } = new Dictionary<string, DisplayColumnList>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Queued requests in the order they came; MessageGUID is the id of each.</summary>
        [JsonIgnore]
        public List<RequestInfo> Requests { get; } = new List<RequestInfo>();

        public InventoryDevice FindDevice(string serialNumber)
        {
            return Devices.FirstOrDefault(d => string.Equals(d.DeviceCommonInfo.SerialNumber, serialNumber, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Queues a request for a device; it stays Queued until the device is connected.</summary>
        public RequestInfo QueueRequest(string messageGuid, string messageClass, string commandType, DeviceCommonInfo device, string userName)
        {
            var request = new RequestInfo
            {
                MessageGUID = messageGuid,
                MessageClass = messageClass,
                CommandType = commandType,
                DeviceCommonInfo = device,
                UserName = userName,
                Status = Queued,
                RequestTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            };
            Requests.Add(request);
            return request;
        }

        /// <summary>
        /// A connected device runs its queued requests before the next read of them; a request for no
        /// device (an export, a read from a folder) runs then too. A request's Work does what it says.
        /// </summary>
        public void RunQueuedRequests()
        {
            foreach (RequestInfo request in Requests.Where(r => r.Status == Queued))
            {
                string serialNumber = request.DeviceCommonInfo == null ? null : request.DeviceCommonInfo.SerialNumber;
                InventoryDevice device = FindDevice(serialNumber);
                if (string.IsNullOrEmpty(serialNumber) || (device != null && device.ConnectivityStatus == ConnectedStatus))
                {
                    Func<string> work;
                    try
                    {
                        request.Result = Work.TryGetValue(request.MessageGUID, out work) ? work() : request.CommandType + " done on " + serialNumber;
                        request.Status = Completed;
                    }
                    catch (Exception ex)
                    {
                        request.Result = ex.Message;
                        request.Status = Failed;
                    }
                }
            }
        }

        /// <summary>The devices that pass the inventory filters, in the order asked (before paging).</summary>
        public List<InventoryDevice> FilterDevices(GetInventoryDeviceList request)
        {
            IEnumerable<InventoryDevice> devices = Devices.Where(d => d.Archived == request.Archived);
            if (request.NewlyAdded)
            {
                devices = devices.Where(d => d.NewlyAdded);
            }
            if (request.ConnectivityStatus == ConnectedStatus || request.ConnectivityStatus == DisconnectedStatus)
            {
                devices = devices.Where(d => d.ConnectivityStatus == request.ConnectivityStatus);
            }
            if (request.SerialNumber.Count > 0)
            {
                devices = devices.Where(d => In(request.SerialNumber, d.DeviceCommonInfo.SerialNumber) || In(request.SerialNumber, d.DeviceName));
            }
            if (request.AssignedTo.Count > 0)
            {
                devices = devices.Where(d => In(request.AssignedTo, d.AssignedTo));
            }
            if (request.ProductName.Count > 0)
            {
                devices = devices.Where(d => In(request.ProductName, d.DeviceCommonInfo.ProductName));
            }
            if (request.Location.Count > 0)
            {
                devices = devices.Where(d => In(request.Location, d.Location));
            }
            if (request.DeviceStatus.Count > 0)
            {
                devices = devices.Where(d => In(request.DeviceStatus, d.DeviceStatus));
            }
            if (request.DeviceCategory.Count > 0)
            {
                devices = devices.Where(d => request.DeviceCategory.Contains(d.DeviceCommonInfo.DeviceCategory));
            }
            devices = devices.Where(d => Within(request.LastCommunicationDate, d.LastCommunication)
                && Within(request.FirstCommunicationDate, d.FirstCommunication)
                && Within(request.LastDownload, d.LastDownload)
                && Within(request.LastBump, d.LastBump)
                && Within(request.LastCalibration, d.LastCalibration));

            Func<InventoryDevice, object> key = SortKey(request.OrderBy == null ? null : request.OrderBy.OrderByOption);
            bool ascending = request.OrderBy == null || request.OrderBy.IsAsc;
            return (ascending ? devices.OrderBy(key) : devices.OrderByDescending(key)).ToList();
        }

        private static Func<InventoryDevice, object> SortKey(string orderBy)
        {
            switch ((orderBy ?? "").ToLowerInvariant())
            {
                case "devicename": return d => d.DeviceName ?? "";
                case "productname": return d => d.DeviceCommonInfo.ProductName ?? "";
                case "assignedto": return d => d.AssignedTo ?? "";
                case "location": return d => d.Location ?? "";
                case "devicestatus": return d => d.DeviceStatus ?? "";
                case "lastbump": return d => d.LastBump;
                case "lastcalibration": return d => d.LastCalibration;
                case "lastcommunication": return d => d.LastCommunication;
                case "firstcommunication": return d => d.FirstCommunication;
                case "lastdownload": return d => d.LastDownload;
                default: return d => d.DeviceCommonInfo.SerialNumber;
            }
        }

        private static bool In(List<string> values, string value)
        {
            return value != null && values.Any(v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase));
        }

        private static bool Within(FilterByTime range, long value)
        {
            return range == null || (value >= range.From && value <= range.To);
        }
    }
}
