// Stand-in for the app service (see Program.cs): system settings, e-mail, proxy and RTM settings,
// licence and registration messages. The licence server it stands for refuses every licence and
// registration request, so nothing is ever granted.
using System;
using System.Globalization;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.systemsettings;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.systemsettings;

namespace AppService
{
    public partial class AppServiceHost
    {
        private void RegisterSystemHandlers()
        {
            On<GetSystemSettings, GetSystemSettingsResponse>((request, token) =>
                new GetSystemSettingsResponse { SystemSettings = Store.SystemSettings });

            On<SetSystemSettings, CommonResponse>((request, token) =>
            {
                if (!Store.IsSignedIn(token))
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                SystemSettings given = request.SystemSettings ?? new SystemSettings();
                string error = CheckSystemSettings(given);
                if (error != null)
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSetting, ErrorMessage = error };
                }
                // The system details are the machine's own: a write changes only the settings it names.
                Store.SystemSettings.Language = given.Language ?? Store.SystemSettings.Language;
                Store.SystemSettings.DateFormat = given.DateFormat ?? Store.SystemSettings.DateFormat;
                Store.SystemSettings.TimeZone = given.TimeZone ?? Store.SystemSettings.TimeZone;
                return new CommonResponse();
            });

            On<GetLocalSystemSetting, GetLocalSystemSettingResponse>((request, token) => new GetLocalSystemSettingResponse
            {
                Language = Store.SystemSettings.Language,
                DateFormat = Store.SystemSettings.DateFormat,
                TimeZone = Store.SystemSettings.TimeZone
            });

            On<EmailSettingsRequest, EmailSettingsResponse>((request, token) =>
            {
                if (!Store.IsSignedIn(token))
                {
                    return new EmailSettingsResponse { ErrorCode = Store.InvalidSession };
                }
                string error = CheckEmailSettings(request.EmailSettings);
                if (error != null)
                {
                    return new EmailSettingsResponse { ErrorCode = Store.InvalidSetting, ErrorMessage = error };
                }
                Store.EmailSettings = request.EmailSettings;
                return new EmailSettingsResponse();
            });

            On<TestEmailSettingsRequest, EmailSettingsResponse>((request, token) =>
            {
                string error = CheckEmailSettings(request.EmailSettings);
                if (error != null)
                {
                    return new EmailSettingsResponse { ErrorCode = Store.InvalidSetting, ErrorMessage = error };
                }
                return SendTestMail(request.EmailSettings);
            });

            On<GetEmailSettings, GetEmailSettingsResponse>((request, token) =>
                new GetEmailSettingsResponse { EmailSettings = Store.EmailSettings ?? new EmailSettings() });

            On<SaveProxyServer, SaveProxyServerResponse>((request, token) =>
            {
                if (!Store.IsSignedIn(token))
                {
                    return new SaveProxyServerResponse { ErrorCode = Store.InvalidSession };
                }
                ProxyServerConfiguration proxy = request.ProxyServerConfiguration ?? new ProxyServerConfiguration();
                int errorCode = CheckProxy(proxy, request.IsValidating);
                if (errorCode == 0 && !request.IsValidating)
                {
                    Store.ProxyServer = proxy;
                }
                return new SaveProxyServerResponse { Success = errorCode == 0, ErrorCode = errorCode };
            });

            On<GetProxyServer, ProxyServerConfiguration>((request, token) => Store.ProxyServer ?? new ProxyServerConfiguration());

            On<UpdateRTMConfig, CommonResponse>((request, token) =>
            {
                if (!Store.IsSignedIn(token))
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSession };
                }
                Uri server;
                if (request.RTMConfig == null || !Uri.TryCreate(request.RTMConfig.ServerUrl, UriKind.Absolute, out server)
                    || (server.Scheme != Uri.UriSchemeHttp && server.Scheme != Uri.UriSchemeHttps))
                {
                    return new CommonResponse { ErrorCode = Store.InvalidSetting, ErrorMessage = "ServerUrl must be an http or https address" };
                }
                Store.RTMConfig = request.RTMConfig;
                return new CommonResponse();
            });

            On<GetRTMConfig, GetRTMConfigResponse>((request, token) =>
                new GetRTMConfigResponse { RTMConfig = Store.RTMConfig ?? new RTMConfig() });

            // The licence server refuses every licence and registration request: nothing is granted.
            Refuse<AddLicenseKey>();
            Refuse<ActivateDeviceLicenseInRTM>();
            Refuse<EnableRTMLicense>();
            Refuse<UpdateRTMAppKey>();
            Refuse<RefreshRTMLicense>();
            Refuse<RefreshEmails>();
            Refuse<ManageEmail>();
            Refuse<RegisterSoftware>();
            Refuse<UpgradeSoftware>();

            On<GetRTMLicenseKeys, GetRTMLicenseKeysResponse>((request, token) => new GetRTMLicenseKeysResponse());
            On<GetLicenseDetails, GetLicenseDetailsResponse>((request, token) => new GetLicenseDetailsResponse { IsLicensed = false, LicensedDeviceCount = 0 });
            On<GetLicenseEmails, GetLicenseEmailsResponse>((request, token) => new GetLicenseEmailsResponse());

            On<GetSoftwareRegistration, GetSoftwareRegistrationResponse>((request, token) => new GetSoftwareRegistrationResponse
            {
                IsRegistered = false,
                IsMigrationReminderRequired = Store.MigrationReminder != 0
            });
        }

        private void Refuse<TRequest>()
        {
            On<TRequest, CommonResponse>((request, token) =>
                new CommonResponse { ErrorCode = Store.LicenceRefused, ErrorMessage = "Refused by the licence server" });
        }

        /// <summary>Null when every setting given is one this machine knows; else what is wrong.</summary>
        private static string CheckSystemSettings(SystemSettings settings)
        {
            try
            {
                if (settings.Language != null && CultureInfo.GetCultureInfo(settings.Language).Name.Length == 0)
                {
                    return "Language names no culture";
                }
                if (settings.DateFormat != null && (settings.DateFormat.Trim().Length == 0 || DateTime.Now.ToString(settings.DateFormat) == settings.DateFormat))
                {
                    return "DateFormat shows no date";
                }
                if (settings.TimeZone != null)
                {
                    TimeZoneInfo.FindSystemTimeZoneById(settings.TimeZone);
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return null;
        }

        private static string CheckEmailSettings(EmailSettings settings)
        {
            if (settings == null || string.IsNullOrWhiteSpace(settings.Server))
            {
                return "Server is required";
            }
            if (settings.Port < 1 || settings.Port > 65535)
            {
                return "Port must be 1 to 65535";
            }
            try
            {
                new MailAddress(settings.EmailAccount ?? "");
            }
            catch (FormatException)
            {
                return "EmailAccount is not an e-mail address";
            }
            return null;
        }

        /// <summary>Sends a test e-mail to the account itself through the given server and tells what happened.</summary>
        private static EmailSettingsResponse SendTestMail(EmailSettings settings)
        {
            try
            {
                using (var client = new SmtpClient(settings.Server, settings.Port) { EnableSsl = settings.IsRequireSSL, Timeout = 5000 })
                {
                    if (settings.IsAuthenticationEnabled)
                    {
                        client.Credentials = new NetworkCredential(settings.Username, settings.Password);
                    }
                    client.Send(settings.EmailAccount, settings.EmailAccount, "Test e-mail", "The e-mail settings work.");
                }
                return new EmailSettingsResponse();
            }
            catch (Exception ex)
            {
                string message = ex.InnerException == null ? ex.Message : ex.Message + " " + ex.InnerException.Message;
                return new EmailSettingsResponse { ErrorCode = Store.NotReachable, ErrorMessage = message };
            }
        }

        /// <summary>0 when the proxy settings hold (and, when validating, the proxy answers); else the error code.</summary>
        private static int CheckProxy(ProxyServerConfiguration proxy, bool validating)
        {
            switch (proxy.ProxyOptionSpecified)
            {
                case ProxyServerConfiguration.ProxyOption.ProxyNamePort:
                    if (string.IsNullOrWhiteSpace(proxy.ProxyServer) || proxy.ProxyPort < 1 || proxy.ProxyPort > 65535
                        || (proxy.IsProxyAuthenticationEnabled && string.IsNullOrEmpty(proxy.ProxyUsername)))
                    {
                        return Store.InvalidSetting;
                    }
                    if (validating)
                    {
                        try
                        {
                            using (var client = new TcpClient())
                            {
                                if (!client.ConnectAsync(proxy.ProxyServer, proxy.ProxyPort).Wait(3000))
                                {
                                    return Store.NotReachable;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            return Store.NotReachable;
                        }
                    }
                    return 0;
                case ProxyServerConfiguration.ProxyOption.ProxyPacFile:
                    Uri pac;
                    return Uri.TryCreate(proxy.PacFileUrl, UriKind.Absolute, out pac) ? 0 : Store.InvalidSetting;
                default:
                    return 0;
            }
        }
    }
}
