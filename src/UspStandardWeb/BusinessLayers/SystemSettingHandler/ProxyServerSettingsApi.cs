/*
 * Maps proxy server settings between the web model ProxySettingsRequestHeader and the
 * ProxyServerConfiguration message, sending them through ApiPost.SendMessage to save or read them.
 * On save the integer option is turned into the enum by GetProxyOption; on read the enum is cast
 * back to an int, so a value saved as one of the three known options reads back unchanged. Both
 * public methods log a warning and return null when the call throws.
 */
using System;
using System.Reflection;
using System.Web;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using log4net;
using UspStandardWeb.Models;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.SystemSettingHandler
{
    public class ProxyServerSettingsApi
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Copies every field of the header, including the password, into a SaveProxyServer
        /// message; IsValidating sits on the outer message rather than inside the configuration. A
        /// null header throws on the first property read and ends in null through the catch.
        /// </summary>
        public SaveProxyServerResponse SetProxySettings(ProxySettingsRequestHeader proxySettingsRequestHeader, Guid guid)
        {
            try
            {
                return ApiPost.SendMessage<SaveProxyServer, SaveProxyServerResponse>(new SaveProxyServer()
                {
                    ProxyServerConfiguration = new ProxyServerConfiguration()
                    {
                        ProxyOptionSpecified = GetProxyOption(proxySettingsRequestHeader.ProxyOption),
                        PacFileUrl = proxySettingsRequestHeader.PacFileUrl,
                        ProxyServer = proxySettingsRequestHeader.ProxyServer,
                        ProxyPort = proxySettingsRequestHeader.ProxyPort,
                        IsProxyAuthenticationEnabled = proxySettingsRequestHeader.IsProxyAuthenticationEnabled,
                        ProxyUsername = proxySettingsRequestHeader.ProxyUsername,
                        ProxyPassword = proxySettingsRequestHeader.ProxyPassword
                    },
                    IsValidating = proxySettingsRequestHeader.IsValidating
                });
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.WARN, ex, 0, "", System.Reflection.MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\SystemSettingHandler\\ProxyServerSettingsApi.cs", 44, "SetProxySettings  Exception: " + ex.Message);
            }
            return null;
        }
        public ProxySettingsRequestHeader GetProxySettings(Guid guid)
        {
            try
            {
                // The guid is passed to SendMessage along with the empty request.
                var response = ApiPost.SendMessage<GetProxyServer, ProxyServerConfiguration>(new GetProxyServer(), guid);
                // A null response skips the mapping and yields null, the same result as a caught
                // exception.
                if (response != null)
                    return new ProxySettingsRequestHeader()
                    {
                        ProxyOption = (int)response.ProxyOptionSpecified,
                        PacFileUrl = response.PacFileUrl,
                        ProxyServer = response.ProxyServer,
                        ProxyPort = response.ProxyPort,
                        IsProxyAuthenticationEnabled = response.IsProxyAuthenticationEnabled,
                        ProxyUsername = response.ProxyUsername,
                        ProxyPassword = response.ProxyPassword
                    };
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.WARN, ex, 0, "", MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\SystemSettingHandler\\ProxyServerSettingsApi.cs", 72, "GetProxySettings  Exception: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Turns a raw option number into the enum by matching it against the integer values of the
        /// three members; any number that matches none of them falls back to ProxyNone, so an
        /// out-of-range option is saved as no proxy rather than rejected.
        /// </summary>
        private ProxyServerConfiguration.ProxyOption GetProxyOption(int proxyOption)
        {
            switch (proxyOption)
            {
                case (int)ProxyServerConfiguration.ProxyOption.ProxyNone:
                    return ProxyServerConfiguration.ProxyOption.ProxyNone;
                case (int)ProxyServerConfiguration.ProxyOption.ProxyNamePort:
                    return ProxyServerConfiguration.ProxyOption.ProxyNamePort;
                case (int)ProxyServerConfiguration.ProxyOption.ProxyPacFile:
                    return ProxyServerConfiguration.ProxyOption.ProxyPacFile;
            }
            return ProxyServerConfiguration.ProxyOption.ProxyNone;
        }

    }
}
