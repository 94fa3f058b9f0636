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

namespace com.honeywell.usp.message.device.operations
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DataMigrationResponse
    {
        public int ErrorCode { get; set; }
        public string RequestId { get; set; }
    }

    public enum ErrorCodeTable
    {
        INVALID_SESSION = 105
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceMigrationStatus
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceMigrationStatusResponse
    {
        public int ErrorCode { get; set; }
        public List<string> FailedItems { get; set; } = new List<string>();
        public bool IsFinished { get; set; }
        public List<string> MigratedItems { get; set; } = new List<string>();
        public int Progress { get; set; }
        public string RequestId { get; set; }
        public string Status { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetIqMigrationConfig
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetIqMigrationConfigResponse
    {
        public int ErrorCode { get; set; }
        public IqMigrationConfig IqMigrationConfig { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetStartUpDetails
    {
        public bool KeepMeSignIn { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetStartUpDetailsResponse
    {
        public int ErrorCode { get; set; }
        public bool IsAppServiceReady { get; set; }
        public bool IsMigrationReminderRequired { get; set; }
        public string SystemVersion { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUploadLogStatus
    {
        public string RequestId { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class IqMigrationConfig
    {
        public string DataFolder { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class StartIqMigrationByTime
    {
        public long From { get; set; }
        public long To { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateMigrationData
    {
        public int IsMigrationRequired { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateMigrationDataResponse
    {
        public int ErrorCode { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UploadLog
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UploadLogResponse
    {
        public int ErrorCode { get; set; }
        public bool IsFinished { get; set; }
        public int Progress { get; set; }
        public string RequestId { get; set; }
    }

}
