// Stand-in for the maker's message library (see Messages.cs): members the web code uses.
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace com.honeywell.usp.message.device.operations
{
    using com.honeywell.usp.message.models.common;
    using com.honeywell.usp.message.models.database;
    using com.honeywell.usp.message.models.device.generic;
    using com.honeywell.usp.message.models.errorcode;
    using com.honeywell.usp.message.models.user;
    using com.honeywell.usp.message.operations.database;
    using com.honeywell.usp.message.operations.devicemanagement;
    using com.honeywell.usp.message.operations.user;
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class DataMigrationResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceMigrationStatus
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetDeviceMigrationStatusResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetIqMigrationConfig
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetIqMigrationConfigResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetStartUpDetails
    {
        public bool KeepMeSignIn { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetStartUpDetailsResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetUploadLogStatus
    {
        public string RequestId { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class IqMigrationConfig
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class StartIqMigrationByTime
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateMigrationData
    {
        public int IsMigrationRequired { get; set; }
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UpdateMigrationDataResponse
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UploadLog
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class UploadLogResponse
    {
    }

}
