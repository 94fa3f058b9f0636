// Stand-in for the maker's message library (see Messages.cs): members the web code uses.
using System;
using System.Collections.Generic;
using ProtoBuf;
using com.honeywell.usp.message.device.operations;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.models.errorcode;
using com.honeywell.usp.message.models.systemsettings;
using com.honeywell.usp.message.models.user;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;
using com.honeywell.usp.message.operations.deviceupload;
using com.honeywell.usp.message.operations.systemsettings;
using com.honeywell.usp.message.operations.user;

namespace com.honeywell.usp.message.operations.database
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class AddCustomFields
    {
        public CustomFields CustomFields { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class AddLocationFields
    {
        public int ErrorCode { get; set; }
        public LocationFields LocationFields { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class AddUserDefinedDeviceTemplate
    {
        public UserDefinedDeviceTemplate UserDefinedDeviceTemplate { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class AssignDeviceToUser
    {
        public bool Assign { get; set; }
        public DeviceCommonInfo DeviceCommonInfo { get; set; }
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class BatchDataDownloadResponse
    {
        public string DevicesInProgress { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class CreateReportDisplaySetting
    {
        public CustomReportTemplate CustomReportTemplate { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class CustomFields
    {
        public int CustomFieldId { get; set; }
        public string FieldName { get; set; }
        public string FieldValue { get; set; }
        public bool IsActive { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class CustomReportTemplate
    {
        public long EndDate { get; set; }
        public int ErrorCode { get; set; }
        public List<string> Fields { get; set; } = new List<string>();
        public ReportDisplaySetting ReportDisplaySetting { get; set; }
        public int ReportId { get; set; }
        public string ReportName { get; set; }
        public string ReportType { get; set; }
        public List<string> SerialNumbers { get; set; } = new List<string>();
        public long StartDate { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeleteCertificateTemplateRequest
    {
        public int Id { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeleteCustomFields
    {
        public CustomFields CustomFields { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeleteLocationFields
    {
        public int ErrorCode { get; set; }
        public LocationFields LocationFields { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeleteSchedules
    {
        public List<int> ScheduleIds { get; set; } = new List<int>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeleteUserDefinedDeviceTemplate
    {
        public int TemplateId { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceBatchOperationRequest
    {
        public List<DeviceSerialNumberInfo> DeviceSerialNumberInfo { get; set; } = new List<DeviceSerialNumberInfo>();
        public DeviceStatusInfo DeviceStatusInfo { get; set; }
        public GetInventoryDeviceList FilterRequest { get; set; }
        public bool IsSetForAll { get; set; }
        public LocationFields LocationFields { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceBatchOperationResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceCustomFields
    {
        public List<CustomFields> CustomFields { get; set; } = new List<CustomFields>();
        public string DeviceSerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceLocationFields
    {
        public string DeviceSerialNumber { get; set; }
        public List<LocationFields> LocationFields { get; set; } = new List<LocationFields>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceSerialNumberInfo
    {
        public int ProductType { get; set; }
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceStatusInfo
    {
        public int DeviceCount { get; set; }
        public int DeviceStatusId { get; set; }
        public string DeviceStatusName { get; set; }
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
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DownloadDataReportRequest
    {
        public long EndTime { get; set; }
        public long StartTime { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DownloadDataReportResponse
    {
        public int ErrorCode { get; set; }
        public List<LastScheduleSummary> ScheduleSummary { get; set; } = new List<LastScheduleSummary>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DownloadDataResponse
    {
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ExportBumpCalRequest
    {
        public string Content { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string FolderLocation { get; set; }
        public int TemplateId { get; set; }
        public int testType { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ExportDeviceInfo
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
        public int ErrorCode { get; set; }
        public string RequestInProgress { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class FolderPreferences
    {
        public string BulkUserExport { get; set; }
        public string BulkUserImport { get; set; }
        public string DataLogExport { get; set; }
        public string DownloadGAMicro5 { get; set; }
        public string ExportCertificate { get; set; }
        public string ExportDatalog { get; set; }
        public string ExportEventLog { get; set; }
        public string ExportReport { get; set; }
        public string ExportResults { get; set; }
        public string LoadDock { get; set; }
        public string LoadIdox { get; set; }
        public string Migration { get; set; }
        public string ReportTemplateUpload { get; set; }
        public string SaveFileDock { get; set; }
        public string SaveFileIdox { get; set; }
        public string SaveReportSchedule { get; set; }
        public string UpdateFirmware { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GenerateCsvReport
    {
        public string Data { get; set; }
        public string ExportFileType { get; set; }
        public string ReportType { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GenerateCsvReportResponse
    {
        public int ErrorCode { get; set; }
        public string Path { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GenerateCustomReport
    {
        public CustomReportTemplate CustomReportTemplate { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GenerateCustomReportResponse
    {
        public string Data { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetAllAvailableFields
    {
        public int ErrorCode { get; set; }
        public List<string> Fields { get; set; } = new List<string>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetAllDeviceStatusResponse
    {
        public List<DeviceStatusInfo> DeviceStatusInfo { get; set; } = new List<DeviceStatusInfo>();
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetAllSerialNumber
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetAllSerialNumberResponse
    {
        public int ErrorCode { get; set; }
        public List<string> SerialNumber { get; set; } = new List<string>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetAutoDockDeviceList
    {
        public bool Archived { get; set; }
        public List<string> AssignedTo { get; set; } = new List<string>();
        public int ConnectivityStatus { get; set; }
        public List<string> DeleteIPSubnetAddress { get; set; } = new List<string>();
        public List<int> DeviceCategory { get; set; } = new List<int>();
        public List<string> DeviceStatus { get; set; } = new List<string>();
        public FilterByTime FirstCommunicationDate { get; set; }
        public bool IsRequireProductNameWithCount { get; set; }
        public FilterByTime LastBump { get; set; }
        public FilterByTime LastCalibration { get; set; }
        public FilterByTime LastCommunicationDate { get; set; }
        public FilterByTime LastDownload { get; set; }
        public List<string> Location { get; set; } = new List<string>();
        public bool NewlyAdded { get; set; }
        public OrderBy OrderBy { get; set; }
        public List<string> ProductName { get; set; } = new List<string>();
        public int ProductType { get; set; }
        public BasicQueryCondition QueryCondition { get; set; }
        public bool Refresh { get; set; }
        public List<string> ScanIPAddressPortList { get; set; } = new List<string>();
        public List<string> ScanIPSubnetAddress { get; set; } = new List<string>();
        public List<string> SerialNumber { get; set; } = new List<string>();
        public bool SystemSettingIPSubnetAddressScan { get; set; }
        public bool SystemSettingRefresh { get; set; }
        public bool ViewDetectedDocksStatus { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetAutoDockDeviceListResponse
    {
        public int ErrorCode { get; set; }
        public List<InventoryDevice> InventoryDevice { get; set; } = new List<InventoryDevice>();
        public List<ProductNameWithCount> ProductNameWithCount { get; set; } = new List<ProductNameWithCount>();
        public int TotalCount { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetBulkDatalogExportStatus
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetBulkDatalogExportStatusResponse
    {
        public int ErrorCode { get; set; }
        public List<string> ExportedFiles { get; set; } = new List<string>();
        public List<string> FailedItems { get; set; } = new List<string>();
        public bool IsFinished { get; set; }
        public int Progress { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetCertificateTemplateRequest
    {
        public int Id { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetCertificateTemplateResponse
    {
        public CertificateTemplate CertificateTemplate { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetCustomFields
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetCustomFieldsResponse
    {
        public List<CustomFields> CustomFields { get; set; } = new List<CustomFields>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetCustomReportTemplatList
    {
        public List<CustomReportTemplate> CustomReportTemplate { get; set; } = new List<CustomReportTemplate>();
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetCustomReportTemplateByNameReportType
    {
        public string ReportType { get; set; }
        public string TemplateName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetCustomReportTemplateByType
    {
        public string ReportType { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDatabaseUsedStatus
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDatabaseUsedStatusResponse
    {
        public long Capacity { get; set; }
        public int ErrorCode { get; set; }
        public int UsedPercentage { get; set; }
        public long UsedRecords { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceCustomFields
    {
        public DeviceCustomFields DeviceCustomFieldsList { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceDatalog
    {
        public int ProductType { get; set; }
        public BasicQueryCondition QueryCondition { get; set; }
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceDatalogResponse
    {
        public List<DeviceDatalog> DeviceDatalog { get; set; } = new List<DeviceDatalog>();
        public int ErrorCode { get; set; }
        public int TotalCount { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceEvents
    {
        public int ProductType { get; set; }
        public BasicQueryCondition QueryCondition { get; set; }
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceEventsResponse
    {
        public List<DeviceEvent> DeviceEvent { get; set; } = new List<DeviceEvent>();
        public int ErrorCode { get; set; }
        public int TotalCount { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceHierarchy
    {
        public int ProductType { get; set; }
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceHierarchyResponse
    {
        public List<DeviceHierarchy> DeviceHierarchy { get; set; } = new List<DeviceHierarchy>();
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceLocationFields
    {
        public DeviceLocationFields DeviceLocationFieldsList { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceNames
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceNamesResponse
    {
        public List<string> DeviceNames { get; set; } = new List<string>();
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceSensorDisplay
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceSensorDisplayResponse
    {
        public int ErrorCode { get; set; }
        public string SoloSensorsToDisplay { get; set; }
        public string UltraSensorsToDisplay { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceStatus
    {
        public bool GetAll { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceTestResult
    {
        public int DeviceTestType { get; set; }
        public int ProductType { get; set; }
        public BasicQueryCondition QueryCondition { get; set; }
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceTestResultResponse
    {
        public List<DeviceTestResult> DeviceTestResult { get; set; } = new List<DeviceTestResult>();
        public int ErrorCode { get; set; }
        public int TotalCount { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetInventoryDeviceList
    {
        public bool Archived { get; set; }
        public List<string> AssignedTo { get; set; } = new List<string>();
        public int ConnectivityStatus { get; set; }
        public List<string> DeleteIPSubnetAddressList { get; set; } = new List<string>();
        public List<int> DeviceCategory { get; set; } = new List<int>();
        public List<string> DeviceStatus { get; set; } = new List<string>();
        public FilterByTime FirstCommunicationDate { get; set; }
        public bool IsRequireProductNameWithCount { get; set; }
        public FilterByTime LastBump { get; set; }
        public FilterByTime LastCalibration { get; set; }
        public FilterByTime LastCommunicationDate { get; set; }
        public FilterByTime LastDownload { get; set; }
        public List<string> Location { get; set; } = new List<string>();
        public bool NewlyAdded { get; set; }
        public OrderBy OrderBy { get; set; }
        public List<string> ProductName { get; set; } = new List<string>();
        public int ProductType { get; set; }
        public BasicQueryCondition QueryCondition { get; set; }
        public bool Refresh { get; set; }
        public List<string> ScanIPAddressPortList { get; set; } = new List<string>();
        public List<string> ScanIPSubnetAddressList { get; set; } = new List<string>();
        public List<string> SerialNumber { get; set; } = new List<string>();
        public bool SystemSettingIPSubnetAddressScan { get; set; }
        public bool SystemSettingRefresh { get; set; }
        public bool ViewDetectedDocksStatus { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetInventoryDeviceListResponse
    {
        public int ErrorCode { get; set; }
        public List<InventoryDevice> InventoryDevice { get; set; } = new List<InventoryDevice>();
        public List<ProductNameWithCount> ProductNameWithCount { get; set; } = new List<ProductNameWithCount>();
        public int TotalCount { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetLocationFields
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetLocationFieldsResponse
    {
        public List<LocationFields> LocationFields { get; set; } = new List<LocationFields>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetNonregisteredDevices
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetNonregisteredDevicesResponse
    {
        public bool AutomaticallyRegister { get; set; }
        public List<DeviceCommonInfo> DeviceCommonInfo { get; set; } = new List<DeviceCommonInfo>();
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetProxyServer
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetReportDisplaySetting
    {
        public List<CustomReportTemplate> CustomReportTemplate { get; set; } = new List<CustomReportTemplate>();
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetScheduleDownloadData
    {
        public int ErrorCode { get; set; }
        public List<ScheduleDownloadData> ScheduleDownloadDataList { get; set; } = new List<ScheduleDownloadData>();
        public int ScheduleType { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetSessionLogs
    {
        public int ProductType { get; set; }
        public BasicQueryCondition QueryCondition { get; set; }
        public string SerialNumber { get; set; }
        public int TimeZone { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetSessionLogsResponse
    {
        public List<DeviceSession> DeviceSession { get; set; } = new List<DeviceSession>();
        public int ErrorCode { get; set; }
        public int TotalCount { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetSessionsOfEvents
    {
        public List<int> AlarmStatus { get; set; } = new List<int>();
        public List<int> DeviceHistoryEventType { get; set; } = new List<int>();
        public int ProductType { get; set; }
        public BasicQueryCondition QueryCondition { get; set; }
        public string SerialNumber { get; set; }
        public int TimeZone { get; set; }
        public List<string> Worker { get; set; } = new List<string>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetSessionsOfEventsResponse
    {
        public int ErrorCode { get; set; }
        public List<SessionOfEvents> SessionsOfEvents { get; set; } = new List<SessionOfEvents>();
        public int TotalCount { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetSummaryOfEvents
    {
        public List<int> AlarmStatus { get; set; } = new List<int>();
        public List<int> DeviceHistoryEventType { get; set; } = new List<int>();
        public int ProductType { get; set; }
        public BasicQueryCondition QueryCondition { get; set; }
        public string SerialNumber { get; set; }
        public int TimeZone { get; set; }
        public List<string> Worker { get; set; } = new List<string>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetSummaryOfEventsResponse
    {
        public int ErrorCode { get; set; }
        public ReportDisplaySetting ReportDisplaySetting { get; set; }
        public List<SummaryOfEvents> SummaryOfEvents { get; set; } = new List<SummaryOfEvents>();
        public int TotalCount { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetTestCertificateTemplateList
    {
        public List<CertificateTemplate> CustomReportTemplate { get; set; } = new List<CertificateTemplate>();
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetTestCertificateTemplateListByType
    {
        public string ReportType { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserDefinedDeviceTemplate
    {
        public int TemplateId { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserDefinedDeviceTemplateList
    {
        public UserDefinedDeviceTemplateOrderBy OrderBy { get; set; }
        public List<string> ProductName { get; set; } = new List<string>();
        public BasicQueryCondition QueryCondition { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserDefinedDeviceTemplateListResponse
    {
        public int ErrorCode { get; set; }
        public int TotalCount { get; set; }
        public List<UserDefinedDeviceTemplate> UserDefinedDeviceTemplate { get; set; } = new List<UserDefinedDeviceTemplate>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserDefinedDeviceTemplateResponse
    {
        public int ErrorCode { get; set; }
        public UserDefinedDeviceTemplate UserDefinedDeviceTemplate { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserDisplayColumn
    {
        public string PageName { get; set; }
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserDisplayColumnResponse
    {
        public DisplayColumnList DisplayColumnList { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserFolderPreferences
    {
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserFolderPreferencesResponse
    {
        public int ErrorCode { get; set; }
        public FolderPreferences FolderPaths { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetValidFiltersOfEvents
    {
        public int ProductType { get; set; }
        public BasicQueryCondition QueryCondition { get; set; }
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetValidFiltersOfEventsResponse
    {
        public List<int> AlarmStatus { get; set; } = new List<int>();
        public List<int> DeviceHistoryEventType { get; set; } = new List<int>();
        public int ErrorCode { get; set; }
        public List<string> Worker { get; set; } = new List<string>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class IdoxPasscodeDetails
    {
        public int DeviceStatus { get; set; }
        public string Passcode { get; set; }
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class InitBulkDatalogExport
    {
        public string FolderLocation { get; set; }
        public List<string> SerialNumber { get; set; } = new List<string>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class InvokeGenerateCertificateRequest
    {
        public string DeviceSerialNumber { get; set; }
        public int Id { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class IsUserDefinedDeviceTemplateExisted
    {
        public int ProductId { get; set; }
        public List<int> SensorId { get; set; } = new List<int>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class LastestTestReportRequest
    {
        public string DeviceType { get; set; }
        public long EndDate { get; set; }
        public string ReportType { get; set; }
        public long StartDate { get; set; }
        public int TestInterval { get; set; }
        public string TestType { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class LastestTestReportResponse
    {
        public int ErrorCode { get; set; }
        public List<DeviceTestResult> ReportData { get; set; } = new List<DeviceTestResult>();
        public ReportDisplaySetting ReportDisplaySetting { get; set; }
        public LastestTestReportRequest ReportRequest { get; set; }
        public string ReportType { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class LocationFields
    {
        public bool IsActive { get; set; }
        public int LocationFieldId { get; set; }
        public string LocationName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class RegisterDevices
    {
        public bool AutomaticallyRegister { get; set; }
        public List<DeviceCommonInfo> DeviceCommonInfo { get; set; } = new List<DeviceCommonInfo>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class RemoveReportDisplaySetting
    {
        public CustomReportTemplate CustomReportTemplate { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ReportDisplaySetting
    {
        public string ReportHeaderLogo { get; set; }
        public string ReportHeading { get; set; }
        public string ReportTitle { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ReportScheduleHistory
    {
        public int ErrorCode { get; set; }
        public string FilePath { get; set; }
        public string ReportName { get; set; }
        public string ReportType { get; set; }
        public long RunTime { get; set; }
        public int ScheduleId { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ReportScheduleHistoryRequest
    {
        public long EndTime { get; set; }
        public long StartTime { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ReportScheduleHistoryResponse
    {
        public int ErrorCode { get; set; }
        public List<ReportScheduleHistory> ReportScheduleHistory { get; set; } = new List<ReportScheduleHistory>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SaveCertificateTemplate
    {
        public CertificateTemplate CertificateTemplate { get; set; }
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

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ScheduleDownloadData
    {
        public List<DeviceCommonInfo> DeviceCommonInfo { get; set; } = new List<DeviceCommonInfo>();
        public LastScheduleSummary LastScheduleSummary { get; set; }
        public int OccurInDays { get; set; }
        public int OccurInHours { get; set; }
        public int Occurence { get; set; }
        public string ReportScheduleInfo { get; set; }
        public long ScheduleDateTime { get; set; }
        public int ScheduleId { get; set; }
        public int ScheduleType { get; set; }
        public string Status { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ScheduleDownloadDataResponse
    {
        public int ErrorCode { get; set; }
        public int ScheduleId { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SetDeviceArchived
    {
        public bool Archived { get; set; }
        public DeviceCommonInfo DeviceCommonInfo { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SetDeviceSensorDisplay
    {
        public string SoloSensorsToDisplay { get; set; }
        public string UltraSensorsToDisplay { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SetUserDisplayColumn
    {
        public DisplayColumnList DisplayColumnList { get; set; }
        public string PageName { get; set; }
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SetUserFolderPreferences
    {
        public FolderPreferences FolderPaths { get; set; }
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SetUserFolderPreferencesResponse
    {
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class StopScheduleDownload
    {
        public int ErrorCode { get; set; }
        public int ScheduleId { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateCustomFields
    {
        public CustomFields CustomFields { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateDeviceCustomFields
    {
        public DeviceCustomFields DeviceCustomFieldsList { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateDeviceLocationFields
    {
        public DeviceLocationFields DeviceLocationFieldsList { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateLocationFields
    {
        public int ErrorCode { get; set; }
        public LocationFields LocationFields { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateReportDisplaySetting
    {
        public CustomReportTemplate CustomReportTemplate { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateUserDefinedDeviceTemplate
    {
        public UserDefinedDeviceTemplate UserDefinedDeviceTemplate { get; set; }
    }

}

namespace com.honeywell.usp.message.operations.devicemanagement
{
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
        public int ErrorCode { get; set; }
        public List<BumpCalSensorDetail> SensorDetails { get; set; } = new List<BumpCalSensorDetail>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class CancelRequest
    {
        public string MessageGUID { get; set; }
        public string Operation { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class CopyDockConfigurationToFile
    {
        public string configFilePath { get; set; }
        public string tempFileLocation { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DownloadDeviceDatalogResponse
    {
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DownloadDeviceEvent
    {
        public List<DeviceCommonInfo> DeviceCommonInfo { get; set; } = new List<DeviceCommonInfo>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DownloadDeviceTestResult
    {
        public List<DeviceCommonInfo> DeviceCommonInfo { get; set; } = new List<DeviceCommonInfo>();
        public List<int> DeviceTestType { get; set; } = new List<int>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DownloadDeviceTestResultResponse
    {
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ExecuteEzConfig
    {
        public string ConfigFilePath { get; set; }
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceConfiguration
    {
        public int DeviceCategory { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string ProductName { get; set; }
        public int ProductType { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceConfigurationFromFile
    {
        public string ConfigFileFullPath { get; set; }
        public int DeviceCategory { get; set; }
        public string DeviceType { get; set; }
        public string ProductName { get; set; }
        public int ProductType { get; set; }
        public string TempFilePath { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceConfigurationFromFilePath
    {
        public string ProductName { get; set; }
        public int ProductType { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceConfigurationFromFilePathResponse
    {
        public string ConfigFilePath { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceConfigurationFromFileResponse
    {
        public DeviceConfigInfo DeviceConfigInfo { get; set; }
        public DockStationConfigInfo DockStationConfigInfo { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceConfigurationResponse
    {
        public DeviceConfigInfo DeviceConfigInfo { get; set; }
        public DockStationConfigInfo DockStationConfigInfo { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceDefaultConfiguration
    {
        public string DeviceSerialNumber { get; set; }
        public string ProductName { get; set; }
        public int ProductType { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetLatestFirmware
    {
        public DeviceCommonInfo DeviceCommonInfo { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetLatestFirmwareResponse
    {
        public int ErrorCode { get; set; }
        public string FirmwareFilePath { get; set; }
        public FirmwareVersion FirmwareVersion { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetRequestList
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetRequestListResponse
    {
        public int ErrorCode { get; set; }
        public List<RequestInfo> Request { get; set; } = new List<RequestInfo>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetRequestProcessedResult
    {
        public string MessageGUID { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetRequestProcessedResultResponse
    {
        public int ErrorCode { get; set; }
        public string FilePath { get; set; }
        public bool Finished { get; set; }
        public string HtmlContent { get; set; }
        public int Progress { get; set; }
        public string Result { get; set; }
        public string Status { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ReadEzConfig
    {
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ReadEzConfigResponse
    {
        public string ConfigFilePath { get; set; }
        public string Configuration { get; set; }
        public int ErrorCode { get; set; }
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class RequestInfo
    {
        public string CommandType { get; set; }
        public DeviceCommonInfo DeviceCommonInfo { get; set; }
        public string MessageClass { get; set; }
        public string MessageGUID { get; set; }
        public long RequestTime { get; set; }
        public string Result { get; set; }
        public string Status { get; set; }
        public string UserName { get; set; }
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

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SetDeviceConfiguration
    {
        public DeviceConfigInfo DeviceConfigInfo { get; set; }
        public DockStationConfigInfo DockStationConfigInfo { get; set; }
        public string Operation { get; set; }
        public string ProductName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SetDeviceConfigurationResponse
    {
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SetDeviceConfigurationToFile
    {
        public string ConfigFileFullPath { get; set; }
        public int DeviceCategory { get; set; }
        public DeviceConfigInfo DeviceConfigInfo { get; set; }
        public string DeviceType { get; set; }
        public DeviceCommonInfo DockDeviceCommonInfo { get; set; }
        public DockStationConfigInfo DockStationConfigInfo { get; set; }
        public string ProductName { get; set; }
        public bool isSaveToDock { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SetDeviceConfigurationToFileResponse
    {
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpgradeFirmware
    {
        public FirmwareInfo FirmwareInfo { get; set; }
        public bool bIsApplicationFW { get; set; }
        public bool bIsWirelessFW { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpgradeFirmwareResponse
    {
        public int ErrorCode { get; set; }
    }

}

namespace com.honeywell.usp.message.operations.deviceupload
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDataLog
    {
        public BasicQueryCondition QueryCondition { get; set; }
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDataLogResponse
    {
        public List<DataLogSummary> DataLogSummary { get; set; } = new List<DataLogSummary>();
        public long LogTime { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UploadDeviceDataResponse
    {
        public List<DeviceLog> DeviceLog { get; set; } = new List<DeviceLog>();
        public int ErrorCode { get; set; }
        public int TotalCount { get; set; }
    }

}

namespace com.honeywell.usp.message.operations.systemsettings
{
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

namespace com.honeywell.usp.message.operations.user
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ActivateUser
    {
        public bool Activate { get; set; }
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class AddUser
    {
        public User User { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class AddUserResponse
    {
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class AddUserToRoles
    {
        public List<int> RoleIds { get; set; } = new List<int>();
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ChangePassword
    {
        public string NewPassword { get; set; }
        public string NewPasswordConfirm { get; set; }
        public string OldPassword { get; set; }
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class CheckUserSecurityQuestions
    {
        public SecurityQuestions SecurityQuestions { get; set; }
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class CheckUserSecurityQuestionsResponse
    {
        public string AccessToken { get; set; }
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeleteUser
    {
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ExtendSession
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetAllRoles
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetAllRolesResponse
    {
        public int ErrorCode { get; set; }
        public List<Role> Roles { get; set; } = new List<Role>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetAllUserName
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetAllUserNameResponse
    {
        public int ErrorCode { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetAllWorker
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetAllWorkerResponse
    {
        public int ErrorCode { get; set; }
        public List<Worker> Workers { get; set; } = new List<Worker>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetRolesForUser
    {
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetSecurityQuestions
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetSecurityQuestionsResponse
    {
        public int ErrorCode { get; set; }
        public SecurityQuestions SecurityQuestions { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserList
    {
        public BasicQueryCondition BasicQueryCondition { get; set; }
        public bool? DeviceAssigned { get; set; }
        public List<string> FirstName { get; set; } = new List<string>();
        public UserListOrderBy UserListOrderBy { get; set; }
        public List<string> UserName { get; set; } = new List<string>();
        public List<int> UserRoleId { get; set; } = new List<int>();
        public List<int> UserStatus { get; set; } = new List<int>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserListResponse
    {
        public int ErrorCode { get; set; }
        public int TotalCount { get; set; }
        public List<User> Users { get; set; } = new List<User>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserSecurityQuestions
    {
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUserSecurityQuestionsResponse
    {
        public int ErrorCode { get; set; }
        public SecurityQuestions SecurityQuestions { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ImportUserStatus
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ImportUsersFromCsv
    {
        public string FilePath { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class RemoveUserFromRoles
    {
        public List<int> RoleIds { get; set; } = new List<int>();
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ResetPassword
    {
        public string NewPassword { get; set; }
        public string NewPasswordConfirm { get; set; }
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SetUserSecurityQuestions
    {
        public SecurityQuestions SecurityQuestions { get; set; }
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UnlockUser
    {
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UnlockUserResponse
    {
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateActivationCode
    {
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateBasicUserProfile
    {
        public User User { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateUser
    {
        public User User { get; set; }
    }

}
