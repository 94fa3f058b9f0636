// Stand-in for the maker's message library (see Messages.cs): members the web code uses.
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace com.honeywell.usp.message.operations.database
{
    using com.honeywell.usp.message.device.operations;
    using com.honeywell.usp.message.models.common;
    using com.honeywell.usp.message.models.device.generic;
    using com.honeywell.usp.message.models.systemsettings;
    using com.honeywell.usp.message.models.user;
    using com.honeywell.usp.message.operations.devicemanagement;
    using com.honeywell.usp.message.operations.systemsettings;
    using com.honeywell.usp.message.operations.user;
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class BatchDataDownloadResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DownloadData
    {
        public DeviceCommonInfo DeviceCommonInfo { get; set; }
        public string RequestFor { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DownloadDataFromDirectory
    {
        public string directoryLocation { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DownloadDataFromDirectoryResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DownloadDataResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ExportDeviceLogRequest
    {
        public string ExportType { get; set; }
        public List<ExportDeviceLogFilter> Filter { get; set; } = new List<ExportDeviceLogFilter>();
        public string FolderLocation { get; set; }
        public string LogType { get; set; }
        public UploadDeviceDataRequest UploadDeviceDataRequest { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ExportDeviceLogResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetInventoryDeviceList
    {
        public bool Archived { get; set; }
        public List<string> AssignedTo { get; set; } = new List<string>();
        public int ConnectivityStatus { get; set; }
        public List<int> DeviceCategory { get; set; } = new List<int>();
        public List<string> DeviceStatus { get; set; } = new List<string>();
        public FilterByTime FirstCommunicationDate { get; set; }
        public bool IsRequireProductNameWithCount { get; set; }
        public FilterByTime LastCommunicationDate { get; set; }
        public List<string> Location { get; set; } = new List<string>();
        public bool NewlyAdded { get; set; }
        public OrderBy OrderBy { get; set; }
        public List<string> ProductName { get; set; } = new List<string>();
        public BasicQueryCondition QueryCondition { get; set; }
        public bool Refresh { get; set; }
        public List<string> SerialNumber { get; set; } = new List<string>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetNonregisteredDevices
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetNonregisteredDevicesResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class RegisterDevices
    {
        public bool AutomaticallyRegister { get; set; }
        public List<DeviceCommonInfo> DeviceCommonInfo { get; set; } = new List<DeviceCommonInfo>();
    }

}

namespace com.honeywell.usp.message.operations.devicemanagement
{
    using com.honeywell.usp.message.device.operations;
    using com.honeywell.usp.message.models.common;
    using com.honeywell.usp.message.models.device.generic;
    using com.honeywell.usp.message.models.systemsettings;
    using com.honeywell.usp.message.models.user;
    using com.honeywell.usp.message.operations.database;
    using com.honeywell.usp.message.operations.systemsettings;
    using com.honeywell.usp.message.operations.user;
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class BatchDownloadData
    {
        public List<DownloadData> DownloadData { get; set; } = new List<DownloadData>();
        public GetInventoryDeviceList FilterRequest { get; set; }
        public bool isDownloadForAll { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class BumpCalSensorDetailsRequest
    {
        public DeviceCommonInfo DeviceCommonInfo { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class BumpCalSensorDetailsResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class CancelRequest
    {
        public string MessageGUID { get; set; }
        public string Operation { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetRequestProcessedResult
    {
        public string MessageGUID { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetRequestProcessedResultResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SendCommandToDevice
    {
        public DeviceCommandDetails DeviceCommandDetails { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SendCommandToDeviceResponse
    {
    }

}
