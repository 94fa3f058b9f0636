// Stand-in for the maker's message library (see Messages.cs): members the web code uses.
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace com.honeywell.usp.message.operations.database
{
    using com.honeywell.usp.message.device.operations;
    using com.honeywell.usp.message.models.common;
    using com.honeywell.usp.message.models.device.generic;
    using com.honeywell.usp.message.models.errorcode;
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
    public partial class GetProxyServer
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class RegisterDevices
    {
        public bool AutomaticallyRegister { get; set; }
        public List<DeviceCommonInfo> DeviceCommonInfo { get; set; } = new List<DeviceCommonInfo>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SaveProxyServer
    {
        public bool IsValidating { get; set; }
        public ProxyServerConfiguration ProxyServerConfiguration { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SaveProxyServerResponse
    {
        public int ErrorCode { get; set; }
        public bool Success { get; set; }
    }

}

namespace com.honeywell.usp.message.operations.devicemanagement
{
    using com.honeywell.usp.message.device.operations;
    using com.honeywell.usp.message.models.common;
    using com.honeywell.usp.message.models.device.generic;
    using com.honeywell.usp.message.models.errorcode;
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
        public int ErrorCode { get; set; }
    }

}

namespace com.honeywell.usp.message.operations.systemsettings
{
    using com.honeywell.usp.message.device.operations;
    using com.honeywell.usp.message.models.common;
    using com.honeywell.usp.message.models.device.generic;
    using com.honeywell.usp.message.models.errorcode;
    using com.honeywell.usp.message.models.systemsettings;
    using com.honeywell.usp.message.models.user;
    using com.honeywell.usp.message.operations.database;
    using com.honeywell.usp.message.operations.devicemanagement;
    using com.honeywell.usp.message.operations.user;
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class EmailSettingsRequest
    {
        public EmailSettings EmailSettings { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class EmailSettingsResponse
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetEmailSettings
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetEmailSettingsResponse
    {
        public EmailSettings EmailSettings { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetLicenseDetails
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetLicenseDetailsResponse
    {
        public int ErrorCode { get; set; }
        public bool IsLicensed { get; set; }
        public int LicensedDeviceCount { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetLicenseEmails
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetLicenseEmailsResponse
    {
        public List<string> Emails { get; set; } = new List<string>();
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetLocalSystemSetting
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetLocalSystemSettingResponse
    {
        public string DateFormat { get; set; }
        public int ErrorCode { get; set; }
        public string Language { get; set; }
        public string TimeZone { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetRTMConfig
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetRTMConfigResponse
    {
        public int ErrorCode { get; set; }
        public RTMConfig RTMConfig { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetRTMLicenseKeys
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetRTMLicenseKeysResponse
    {
        public int ErrorCode { get; set; }
        public List<string> LicenseKeys { get; set; } = new List<string>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetSoftwareRegistration
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetSoftwareRegistrationResponse
    {
        public int ErrorCode { get; set; }
        public bool IsMigrationReminderRequired { get; set; }
        public bool IsRegistered { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ManageEmail
    {
        public string Email { get; set; }
        public bool IsRemove { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class RefreshEmails
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class RefreshRTMLicense
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class RegisterSoftware
    {
        public string Email { get; set; }
        public string RegistrationKey { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SetSystemSettings
    {
        public SystemSettings SystemSettings { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class TestEmailSettingsRequest
    {
        public EmailSettings EmailSettings { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateRTMConfig
    {
        public RTMConfig RTMConfig { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpgradeSoftware
    {
    }

}
