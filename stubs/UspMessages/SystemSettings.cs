// Stand-in for the maker's system settings messages and models (see Messages.cs).
using ProtoBuf;

namespace com.honeywell.usp.message.models.systemsettings
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SystemDetails
    {
        public string ComputerName { get; set; }
        public string BuildDate { get; set; }
        public string IpAddress { get; set; }
        public string MacAddress { get; set; }
        public string SystemVersion { get; set; }
        public bool BuildDateSpecified { get; set; } = true;
        public bool ComputerNameSpecified { get; set; } = true;
        public bool IpAddressSpecified { get; set; } = true;
        public bool MacAddressSpecified { get; set; } = true;
        public bool SystemVersionSpecified { get; set; } = true;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class SystemSettings
    {
        public SystemDetails SystemDetails { get; set; }
        public string Language { get; set; }
        public string DateFormat { get; set; }
        public string TimeZone { get; set; }
    }
}

namespace com.honeywell.usp.message.operations.systemsettings
{
    using com.honeywell.usp.message.models.systemsettings;

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetSystemSettings
    {
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class GetSystemSettingsResponse
    {
        public int ErrorCode { get; set; }
        public SystemSettings SystemSettings { get; set; }
    }
}

namespace com.honeywell.usp.message.operations.database
{
    /// <summary>The proxy the service goes out through; also the answer to GetProxyServer.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public partial class ProxyServerConfiguration
    {
        public enum ProxyOption
        {
            ProxyNone, ProxyNamePort, ProxyPacFile
        }

        public ProxyOption ProxyOptionSpecified { get; set; }
        public string PacFileUrl { get; set; }
        public string ProxyServer { get; set; }
        public int ProxyPort { get; set; }
        public bool IsProxyAuthenticationEnabled { get; set; }
        public string ProxyUsername { get; set; }
        public string ProxyPassword { get; set; }
    }
}
