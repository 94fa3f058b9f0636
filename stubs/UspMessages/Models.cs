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

namespace com.honeywell.usp.message.models.common
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class BasicQueryCondition
    {
        public long EventTime { get; set; }
        public bool IsRequireTotalCount { get; set; }
        public int RequiredCount { get; set; }
        public int StartIndex { get; set; }
        public long StartTime { get; set; }
        public long StopTime { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class CertificateTemplate
    {
        public int Id { get; set; }
        public bool IsDefault { get; set; }
        public bool IsHeaderLogoFullWidth { get; set; }
        public string Logo { get; set; }
        public string Name { get; set; }
        public int Orientation { get; set; }
        public List<int> Sections { get; set; } = new List<int>();
        public int TestType { get; set; }
    }

    public enum CommonProductType
    {
        NETSILVER, PRS
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DataMigration
    {
        public List<MigrationItem> MigrationItems { get; set; } = new List<MigrationItem>();
        public int ProductType { get; set; }
    }

    public enum DeviceIPModeType
    {
        DHCP, STATIC
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DockSummary
    {
        public int Failed { get; set; }
        public string SerialNumber { get; set; }
        public int Succeeded { get; set; }
        public int Total { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class LastScheduleSummary
    {
        public List<DockSummary> Docks { get; set; } = new List<DockSummary>();
        public int Failed { get; set; }
        public int ScheduleId { get; set; }
        public long ScheduleOccurred { get; set; }
        public int Succeeded { get; set; }
        public int Total { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class MigrationItem
    {
        public string Language { get; set; }
        public string MigrationFilePath { get; set; }
    }

    public enum ProductType
    {
        BIO, BW, IDockDevice, RAE, TelnetDevice, ToughbookDevice, Ultra, UnKnown
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ReportScheduleDetails
    {
        public string ReportName { get; set; }
        public int ReportTemplateId { get; set; }
        public string ReportType { get; set; }
        public int ScheduleType { get; set; }
    }

}

namespace com.honeywell.usp.message.models.database
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceHierarchy
    {
        public List<DeviceCommonInfo> Devices { get; set; } = new List<DeviceCommonInfo>();
        public DeviceCommonInfo DockCommonInfo { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DisplayColumn
    {
        public string ColumnName { get; set; }
        public bool ColumnStatus { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DisplayColumnList
    {
        public List<DisplayColumn> DisplayColumn { get; set; } = new List<DisplayColumn>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class FilterByTime
    {
        public long From { get; set; }
        public long To { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class InventoryDevice
    {
        public bool Archived { get; set; }
        public string AssignedTo { get; set; }
        public int ConnectivityStatus { get; set; }
        public DeviceCommonInfo DeviceCommonInfo { get; set; }
        public string DeviceName { get; set; }
        public string DeviceStatus { get; set; }
        public string DockSerialNumber { get; set; }
        public long FirstCommunication { get; set; }
        public long LastBump { get; set; }
        public long LastCalibration { get; set; }
        public long LastCommunication { get; set; }
        public long LastDownload { get; set; }
        public string Location { get; set; }
        public bool NewlyAdded { get; set; }
        public List<string> Sensors { get; set; } = new List<string>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class OrderBy
    {
        public bool IsAsc { get; set; }
        public string OrderByOption { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ProductNameWithCount
    {
        public int Count { get; set; }
        public string ProductName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UserDefinedDeviceTemplate
    {
        public DeviceConfigInfo DeviceConfigInfo { get; set; }
        public string ProductName { get; set; }
        public string Remarks { get; set; }
        public string SupportedSensorName { get; set; }
        public int TemplateId { get; set; }
        public string UserName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UserDefinedDeviceTemplateOrderBy
    {
        public bool IsAsc { get; set; }
        public UserDefinedDeviceTemplateOrderByOption OrderByOption { get; set; }
    }

    public enum UserDefinedDeviceTemplateOrderByOption
    {
        ProductName, Remarks, SupportedSensorName, TemplateId, UserName
    }

}

namespace com.honeywell.usp.message.models.device.generic
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class BumpCalSensorDetail
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Reading { get; set; }
        public string Threshold { get; set; }
        public string Unit { get; set; }
        public string Value { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DataLogSummary
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceCommandDetails
    {
        public DeviceCommandType DeviceCommandType { get; set; }
        public DeviceCommonInfo DeviceCommonInfo { get; set; }
        public int Language { get; set; }
        public List<BumpCalSensorDetail> SensorDetails { get; set; } = new List<BumpCalSensorDetail>();
        public long SetDeviceTime { get; set; }
        public string SetDeviceTimeZone { get; set; }
        public string UpdatedPCBSerialNumber { get; set; }
    }

    public enum DeviceCommandType
    {
        EXIT_SHIPPING_MODE, OUTOFBOX_MODE, SET_IP_MODE_TYPE, STARTBUMP, STARTCAL, SYNC_DATE_TIME, SerialNumber_UsernamePasswordReset, UPDATE_PCB_SERIAL_NUMBER
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceCommonInfo
    {
        public int DeviceCategory { get; set; }
        public string DeviceGateway { get; set; }
        public string DeviceIPAddress { get; set; }
        public int DeviceIPModeType { get; set; }
        public string DeviceMacAddress { get; set; }
        public string DeviceSubnetMask { get; set; }
        public string DeviceType { get; set; }
        public FirmwareVersion FirmwareVersion { get; set; }
        public string ModelName { get; set; }
        public long ProductId { get; set; }
        public string ProductName { get; set; }
        public int ProductType { get; set; }
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceConfigInfo
    {
        public DeviceCommonInfo DeviceCommonInfo { get; set; }
        public List<SimpleField> DeviceProperties { get; set; } = new List<SimpleField>();
        public List<SensorConfigInfo> SensorConfigArray { get; set; } = new List<SensorConfigInfo>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceDatalog
    {
        public List<DataLogSummary> DataLogSummary { get; set; } = new List<DataLogSummary>();
        public long LogTime { get; set; }
        public string SerialNumber { get; set; }
        public string SessionId { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceEvent
    {
        public int AlarmStatus { get; set; }
        public int DeviceHistoryEventType { get; set; }
        public long Duration { get; set; }
        public long EventTime { get; set; }
        public string PeakReading { get; set; }
        public string SensorName { get; set; }
        public string SerialNumber { get; set; }
        public string SessionId { get; set; }
        public string UnitName { get; set; }
        public string Worker { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceLog
    {
        public string DeviceName { get; set; }
        public long LogDate { get; set; }
        public string LogType { get; set; }
        public string ProductName { get; set; }
        public int RecordCount { get; set; }
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceSession
    {
        public List<SensorSummary> SensorSummary { get; set; } = new List<SensorSummary>();
        public string SerialNumber { get; set; }
        public string SessionId { get; set; }
        public long StartTime { get; set; }
        public long StopTime { get; set; }
        public string Worker { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DeviceTestResult
    {
        public int DeviceTestType { get; set; }
        public string Result { get; set; }
        public List<BumpCalSensorDetail> SensorDetails { get; set; } = new List<BumpCalSensorDetail>();
        public string SerialNumber { get; set; }
        public long TestTime { get; set; }
        public string Worker { get; set; }
    }

    public enum DeviceTestType
    {
        Base = 0, CalibrationHistory = 1
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DockModules
    {
        public int Module { get; set; }
        public string ProductName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DockStationConfigInfo
    {
        public DeviceCommonInfo DeviceCommonInfo { get; set; }
        public List<GeneralDockStationConfiguration> DeviceConfiguration { get; set; } = new List<GeneralDockStationConfiguration>();
        public List<DockModules> Modules { get; set; } = new List<DockModules>();
    }

    public enum EventType
    {
        CUSTOM_OVERRANGE, EXTRA_HIGH_ALARM, EXTRA_LOW_ALARM, HIGH_ALARM, LOW_ALARM, MAN_DOWN_ALARM, MULTI_ALARM, NO_ALARM, PEAK_EXPOSURE, R1_OVERLIMIT_OVERRRANGE, SENSOR_ALARM, SENSOR_NEGATIVE_ALARM, STEL_ALARM, STEL_HIGH_ALARM, STEL_LOW_ALARM, TWA_ALARM, ZERO
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ExportDeviceLogFilter
    {
        public string DeviceSerialNumber { get; set; }
        public string ExportDeviceLogFor { get; set; }
        public long LogDate { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class Filter
    {
        public string FilterName { get; set; }
        public List<string> FilterValues { get; set; } = new List<string>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class FilterRequest
    {
        public List<Filter> Filter { get; set; } = new List<Filter>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class FirmwareInfo
    {
        public DeviceCommonInfo DeviceCommonInfo { get; set; }
        public List<FirmwareItem> FirmwareItems { get; set; } = new List<FirmwareItem>();
        public bool ForceUpgrade { get; set; }
        public bool SaveConfigurationData { get; set; }
        public bool SpecifiedDevice { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class FirmwareItem
    {
        public string FirmwareFilePath { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class FirmwareVersion
    {
        public string FormattedVersion { get; set; }
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Revision { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GeneralDockStationConfiguration
    {
        public DeviceConfigInfo DeviceProperties { get; set; }
        public List<SimpleField> DockStationProperties { get; set; } = new List<SimpleField>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class NReco
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SensorCommonInfo
    {
        public int DecimalPoint { get; set; }
        public int SensorId { get; set; }
        public string SensorName { get; set; }
        public string SerialNumber { get; set; }
        public int UnitId { get; set; }
        public string UnitName { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SensorConfigInfo
    {
        public SensorCommonInfo SensorCommonInfo { get; set; }
        public List<SimpleField> SensorProperties { get; set; } = new List<SimpleField>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SensorSummary
    {
        public string AlarmStatus { get; set; }
        public string AverageReading { get; set; }
        public string MaximumReading { get; set; }
        public string MinimumReading { get; set; }
        public string STELReading { get; set; }
        public SensorCommonInfo SensorCommonInfo { get; set; }
        public string TWAReading { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SessionOfEvents
    {
        public List<DeviceEvent> DeviceEvent { get; set; } = new List<DeviceEvent>();
        public string SessionId { get; set; }
        public long StartTime { get; set; }
        public long StopTime { get; set; }
        public string Worker { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SummaryOfEvents
    {
        public long DateTime { get; set; }
        public int EventCount { get; set; }
        public int SessionCount { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UploadDeviceDataRequest
    {
        public FilterRequest FilterRequest { get; set; }
        public bool IsSelectAll { get; set; }
        public string LogType { get; set; }
        public string SortBy { get; set; }
        public string Sortvalue { get; set; }
        public int StartIndex { get; set; }
        public int pageSize { get; set; }
    }

}

namespace com.honeywell.usp.message.models.errorcode
{
    public enum ErrorCodeTable
    {
        ACCOUNT_INACTIVE = 108, ACCOUNT_LOCKED = 107, DUPLICATE = 103, EmptyRequest = 10000, Failure = 10002, INVALID_INPUT = 400, INVALID_INPUTDATA = 106, INVALID_SESSION = 105, InvalidParameter = 10001, NOT_FOUND = 104, PASSWORD_MISMATCH = 109, SUCCESS = 0, UNAUTHORISED_OPERATION = 111, UNKNOWN_USER = 101, WRONG_ANSWERS = 110, WRONG_PASSWORD = 102, errorLogin = 10003, errorTechnical = 10004
    }

}

namespace com.honeywell.usp.message.models.systemsettings
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ActivateDeviceLicenseInRTM
    {
        public string SerialNumber { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class AddLicenseKey
    {
        public string LicenseKey { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class EmailSettings
    {
        public string EmailAccount { get; set; }
        public bool IsAuthenticationEnabled { get; set; }
        public bool IsRequireSSL { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public string Server { get; set; }
        public string Username { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class EnableRTMLicense
    {
        public string Email { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class RTMConfig
    {
        public string ServerUrl { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateRTMAppKey
    {
        public string AppKey { get; set; }
    }

}

namespace com.honeywell.usp.message.models.user
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SecurityQuestion
    {
        public string Answer { get; set; }
        public int Id { get; set; }
        public string Question { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SecurityQuestions
    {
        public List<SecurityQuestion> SecurityQuestion { get; set; } = new List<SecurityQuestion>();
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UserListOrderBy
    {
        public bool IsAsc { get; set; }
        public UserListOrderByOption UserListOrderByOption { get; set; }
    }

    public enum UserListOrderByOption
    {
        Email = 3, FirstName = 1, LastName = 2, Status = 4, UserName = 0
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class Worker
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public List<string> SerialNumber { get; set; } = new List<string>();
        public string UserName { get; set; }
    }

}
