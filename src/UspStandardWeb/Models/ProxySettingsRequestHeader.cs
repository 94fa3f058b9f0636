/*
 * Carries proxy settings from a request: option code, PAC file URL, server and port, an
 * authentication flag with username and password, and an IsValidating flag.
 */
using System.Web;

namespace UspStandardWeb.Models
{
    public class ProxySettingsRequestHeader
    {
        public string Token { get; set; }

        public int ProxyOption { get; set; }

        public string PacFileUrl { get; set; }

        public string ProxyServer { get; set; }

        public int ProxyPort { get; set; }

        public bool IsProxyAuthenticationEnabled { get; set; }

        public string ProxyUsername { get; set; }

        public string ProxyPassword { get; set; }

        public bool IsValidating { get; set; }
    }
}
