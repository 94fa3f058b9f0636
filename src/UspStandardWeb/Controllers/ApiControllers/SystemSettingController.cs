/*
 * Serves MVC actions that return JSON objects for system settings, email settings, local settings,
 * RTM configuration and license management. The first group reads a token from the posted data
 * string and checks it against the ASP.NET session ID, a guid kept in session, the X-Csrf-Token
 * header and the session's SessionHeaderAjax value before calling a settings handler.
 * GetSystemSettingsApi and SetSystemSettingsApi each store a fresh guid in session and send it
 * back for the client's next call. The RTM and license actions take model-bound objects and
 * forward them straight to RTMConfigApi. Every result is serialized with Json.NET and reparsed
 * into a JObject, and exceptions are logged and answered with an ErrorCode object.
 */
using com.honeywell.usp.common.applicationlogger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using UspStandardWeb.BusinessLayers.SystemSettingHandler;
using UspStandardWeb.Models;

namespace UspStandardWeb.Controllers.ApiControllers
{
    /// <summary>
    /// Holds no per-request fields: each action creates its own handler, so calls share state only
    /// through the ASP.NET session. These actions return a JObject rather than an ActionResult, so
    /// MVC writes the object's ToString output, its JSON text, as the response content, and a null
    /// return produces an empty response.
    /// </summary>
    public class SystemSettingController : Controller
    {
        /// <summary>
        /// log4net logger named after the declaring type. It is resolved through reflection once,
        /// when the class is first used.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [System.Web.Mvc.HttpPost]
        // POST: System
        public JObject GetSystemSettingsApi(string data)
        {
            try
            {
                // Parses twice. Convert.ToString on the outer Token gives either a raw string or,
                // for a nested object, its JSON text, so both forms parse here. A missing Token
                // gives an empty string, which makes JObject.Parse throw, and the catch block then
                // returns the error object.
                JObject TokenRes = JObject.Parse(Convert.ToString(JObject.Parse(data)["Token"]));
                string Token = Convert.ToString(TokenRes["Token"]);
                string sessiondata = Convert.ToString(TokenRes["guid"]);
                // Looks the guid up as a session key. Each guid issued below is stored with itself
                // as its value, so sessiondata == trupythoken holds only while that entry is still
                // in session. An unknown guid reads null and fails the comparison.
                string trupythoken = (string)Session[sessiondata];
                string servertoken = System.Web.HttpContext.Current.Session.SessionID;
                // GetValues returns null when the X-Csrf-Token header is absent. FirstOrDefault
                // then throws ArgumentNullException, so a request without the header ends in the
                // catch block.
                string header = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string headersession = Convert.ToString(Session["SessionHeaderAjax"]);
                // IsAjaxRequest is true when the X-Requested-With header or form value is
                // XMLHttpRequest. The header value must equal the one saved in session under
                // SessionHeaderAjax.
                if (Token == servertoken && sessiondata == trupythoken && Request.IsAjaxRequest() && headersession == header)
                {
                    var getSystemSettingsApi = new GetSystemSettingsApi();
                    var data1 = getSystemSettingsApi.GetSystemSettingsData();
                    if (data1 != null)
                    {
                        // Round-trips through JSON text so the handler's result becomes a JObject
                        // that can take extra properties. A result that serializes to an array or
                        // a scalar would make JObject.Parse throw and fall into the catch block.
                        var res = JObject.Parse(JsonConvert.SerializeObject(data1));
                        // Drops the guid just used, so the same token pair cannot pass the guid
                        // check a second time. The next call must send the guid issued below.
                        Session.Remove(sessiondata);
                        JObject session = new JObject();
                        // The reply's Token mirrors the request shape: the unchanged session ID
                        // plus a new guid stored in session under itself. An example is
                        // {"Token":{"Token":"<session id>","guid":"<new guid>"}} added beside the
                        // settings.
                        string csrfToken = Convert.ToString(Guid.NewGuid());
                        session.Add("Token", Token);
                        session.Add("guid", csrfToken);
                        Session[csrfToken] = csrfToken;
                        res.Add("Token", session);
                        return res;

                    }
                    else
                    {
                        // When the handler returns null, the reply is the fixed error object. Null
                        // is returned only when a check fails.
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                // Logs at Fatal with the exception and the action's name. It then returns the same
                // error object as the handler-null path, so a caller cannot tell the two cases
                // apart from the reply.
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "GetSystemSettingsApi", "", 0, "GetSystemSettings Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpPost]
        public JObject SetSystemSettingsApi(string data)
        {
            try
            {
                CommonClass cc = new CommonClass();
                string jsonData = cc.Decodebase64(data);
                // Decoded text that is not valid JSON makes Parse throw, and the catch block
                // answers with the error object.
                JObject TokenRes = JObject.Parse(jsonData);
                string Token = Convert.ToString(TokenRes["Token"]);
                string servertoken = System.Web.HttpContext.Current.Session.SessionID;
                string header = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string headersession = Convert.ToString(Session["SessionHeaderAjax"]);
                if (Token == servertoken && Request.IsAjaxRequest() && headersession == header)
                {
                    SetSystemSettingsApi setSystemSettingsApi = new SetSystemSettingsApi();
                    var data1 = setSystemSettingsApi.SetSystemSettingsData(TokenRes);
                    if (data1 != null)
                    {
                        var res = JObject.Parse(JsonConvert.SerializeObject(data1));
                        // Removes any session entry whose key equals the submitted token value,
                        // before a new guid is issued.
                        Session.Remove(Token);
                        string csrfToken = Convert.ToString(Guid.NewGuid());
                        Session[csrfToken] = csrfToken;
                        // Unlike GetSystemSettingsApi, the reply's Token here is the bare guid
                        // string, not a nested object, so the client must read the two replies
                        // differently.
                        res.Add("Token", csrfToken);
                        return res;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "SetSystemSettingsApi", "", 0, "SetSystemSettingsApi Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpPost]
        public JObject setEmailSettingApi(string data)
        {
            try
            {
                CommonClass cc = new CommonClass();
                // The conversions below run before the token check. A value that will not convert,
                // such as a port_no of "abc", throws FormatException and yields the error object
                // whatever the token is.
                JObject TokenRes = JObject.Parse(data);
                com.honeywell.usp.message.operations.systemsettings.EmailSettingsRequest request = new com.honeywell.usp.message.operations.systemsettings.EmailSettingsRequest();
                request.EmailSettings = new com.honeywell.usp.message.models.systemsettings.EmailSettings();
                string Token = Convert.ToString(TokenRes["Token"]);
                request.EmailSettings.EmailAccount = Convert.ToString(TokenRes["email_address"]);
                request.EmailSettings.Server = Convert.ToString(TokenRes["server_name"]);
                // A missing port_no passes null to Convert.ToInt32 and becomes 0. A string such as
                // "25" converts to 25 through JValue's IConvertible.
                request.EmailSettings.Port = Convert.ToInt32(TokenRes["port_no"]);
                // A missing flag converts to false. The strings "true" and "false" convert
                // case-insensitively.
                request.EmailSettings.IsAuthenticationEnabled = Convert.ToBoolean(TokenRes["authentication_enabler"]);
                request.EmailSettings.Username = Convert.ToString(TokenRes["username"]);
                request.EmailSettings.Password = Convert.ToString(TokenRes["password"]);
                request.EmailSettings.IsRequireSSL = Convert.ToBoolean(TokenRes["isSsl"]);
                string servertoken = System.Web.HttpContext.Current.Session.SessionID;
                string header = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string headersession = Convert.ToString(Session["SessionHeaderAjax"]);
                // Gates the send on the token matching the session ID and on the request being
                // Ajax. When this fails, control leaves the try block and reaches the final return
                // null.
                if (Token == servertoken && Request.IsAjaxRequest())
                {
                    com.honeywell.usp.message.operations.systemsettings.EmailSettingsResponse response = WebApplication.Utilities.ApiPost.SendMessage<com.honeywell.usp.message.operations.systemsettings.EmailSettingsRequest, com.honeywell.usp.message.operations.systemsettings.EmailSettingsResponse>(request);
                    if (response != null)
                    {
                        return JObject.Parse(JsonConvert.SerializeObject(response));
                    }
                    else
                    {
                        // A null response from SendMessage is passed on as null, not as the error
                        // object.
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "setEmailSettingApi", "", 0, "SetEmailSettingsApi Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
            // Reached when the token or Ajax check fails.
            return null;
        }

        [System.Web.Mvc.HttpPost]
        public JObject TestEmailSettingApi(string data)
        {
            try
            {
                CommonClass cc = new CommonClass();
                // As in setEmailSettingApi, the field conversions below can throw before the token
                // is compared, and any such throw ends in the error object.
                JObject TokenRes = JObject.Parse(data);
                com.honeywell.usp.message.operations.systemsettings.TestEmailSettingsRequest request = new com.honeywell.usp.message.operations.systemsettings.TestEmailSettingsRequest();
                request.EmailSettings = new com.honeywell.usp.message.models.systemsettings.EmailSettings();
                string Token = Convert.ToString(TokenRes["Token"]);
                request.EmailSettings.EmailAccount = Convert.ToString(TokenRes["email_address"]);
                request.EmailSettings.Server = Convert.ToString(TokenRes["server_name"]);
                request.EmailSettings.Port = Convert.ToInt32(TokenRes["port_no"]);
                request.EmailSettings.IsAuthenticationEnabled = Convert.ToBoolean(TokenRes["authentication_enabler"]);
                request.EmailSettings.Username = Convert.ToString(TokenRes["username"]);
                request.EmailSettings.Password = Convert.ToString(TokenRes["password"]);
                request.EmailSettings.IsRequireSSL = Convert.ToBoolean(TokenRes["isSsl"]);
                string servertoken = System.Web.HttpContext.Current.Session.SessionID;
                string header = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string headersession = Convert.ToString(Session["SessionHeaderAjax"]);
                // The token must equal the session ID and the request must be Ajax; otherwise the
                // method returns null from its last line.
                if (Token == servertoken && Request.IsAjaxRequest())
                {
                    com.honeywell.usp.message.operations.systemsettings.EmailSettingsResponse response = WebApplication.Utilities.ApiPost.SendMessage<com.honeywell.usp.message.operations.systemsettings.TestEmailSettingsRequest, com.honeywell.usp.message.operations.systemsettings.EmailSettingsResponse>(request);
                    if (response != null)
                    {
                        return JObject.Parse(JsonConvert.SerializeObject(response));
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "TestEmailSettingApi", "", 0, "TestEmailSettingsApi Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
            // Reached when the token or Ajax check fails.
            return null;
        }

        [System.Web.Mvc.HttpPost]
        public JObject getEmailSettingsApi(string data)
        {
            try
            {
                JObject TokenRes = JObject.Parse(Convert.ToString(JObject.Parse(data)["Token"]));
                string Token = Convert.ToString(TokenRes["Token"]);
                string sessiondata = Convert.ToString(TokenRes["guid"]);
                string trupythoken = (string)Session[sessiondata];
                string servertoken = System.Web.HttpContext.Current.Session.SessionID;
                string header = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string headersession = Convert.ToString(Session["SessionHeaderAjax"]);
                if (Token == servertoken && sessiondata == trupythoken && Request.IsAjaxRequest() && headersession == header)
                {
                    // The request is sent with no fields set.
                    com.honeywell.usp.message.operations.systemsettings.GetEmailSettings request = new com.honeywell.usp.message.operations.systemsettings.GetEmailSettings();
                    com.honeywell.usp.message.operations.systemsettings.GetEmailSettingsResponse response = WebApplication.Utilities.ApiPost.SendMessage<com.honeywell.usp.message.operations.systemsettings.GetEmailSettings, com.honeywell.usp.message.operations.systemsettings.GetEmailSettingsResponse>(request);

                    // A null response falls through to the final return null, not to the error
                    // object.
                    if (response != null)
                    {
                        return JObject.Parse(JsonConvert.SerializeObject(response));
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "getEmailSettingsApi", "", 0, "GetEmailSettings Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
            // Reached when a check fails or SendMessage returns null.
            return null;
        }

        /// <summary>
        /// Has no verb attribute, so MVC lets any HTTP method reach it. It is gated only by the
        /// Ajax flag and the X-Csrf-Token header matching SessionHeaderAjax, with no session ID or
        /// guid check.
        /// </summary>
        public JObject getLocalSystemSettingApi(string data)
        {
            try
            {
                string header = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string headersession = Convert.ToString(Session["SessionHeaderAjax"]);
                if (Request.IsAjaxRequest() && headersession == header)
                {
                    GetLocalSystemSettingApi getLocalSystemSettingApi = new GetLocalSystemSettingApi();
                    var data1 = getLocalSystemSettingApi.GetLocalSystemSettingData();
                    if (data1 != null)
                    {
                        // A null result from the handler gives the error object below. A failed
                        // check gives null.
                        return JObject.Parse(JsonConvert.SerializeObject(data1));
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "getLocalSystemSettingApi", "", 0, "getLocalSystemSettingApi Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpPost]
        public JObject SetRTMSettingsApi(com.honeywell.usp.message.models.systemsettings.RTMConfig rtmConfig)
        {
            try
            {
                RTMConfigApi rtmConfigApi = new RTMConfigApi();
                var data = rtmConfigApi.SetRTMConfig(rtmConfig);
                if (data != null)
                {
                    // A non-null result is returned as the handler produced it, after serializing
                    // and reparsing into a JObject.
                    return JObject.Parse(JsonConvert.SerializeObject(data));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "SetRTMSettingsApi", "", 0, "SetRTMSettingsApi Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpGet]
        public JObject GetRTMSettings()
        {
            try
            {
                CommonClass cc = new CommonClass();
                RTMConfigApi rtmConfigApi = new RTMConfigApi();
                var data = rtmConfigApi.GetRTMConfig();
                if (data != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(data));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "GetRTMSettings", "", 0, "GetRTMSettings Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpPost]
        public JObject ActivateDeviceLicense(com.honeywell.usp.message.models.systemsettings.ActivateDeviceLicenseInRTM activateDeviceLicense)
        {
            try
            {
                RTMConfigApi rtmConfigApi = new RTMConfigApi();
                var data = rtmConfigApi.ActivateDeviceInLicense(activateDeviceLicense);
                if (data != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(data));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "ActivateDeviceLicense", "", 0, "ActivateDeviceLicense Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpPost]
        public JObject AddLicenseKey(com.honeywell.usp.message.models.systemsettings.AddLicenseKey addLicenseKey)
        {
            try
            {
                // Null-conditional access lets a missing model and an empty key both give
                // ErrorCode 400 without throwing. The handler is never created in that case.
                if (string.IsNullOrEmpty(addLicenseKey?.LicenseKey))
                {
                    return JObject.Parse("{\"ErrorCode\":400}");
                }

                RTMConfigApi rtmConfigApi = new RTMConfigApi();
                // Only a non-empty LicenseKey gets here. Any further validation of the key is left
                // to RTMConfigApi.AddLicenseKey.
                var data = rtmConfigApi.AddLicenseKey(addLicenseKey);
                if (data != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(data));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "AddLicenseKey", "", 0, "AddLicenseKey Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpPost]
        public JObject UpdateRTMAppKey(com.honeywell.usp.message.models.systemsettings.UpdateRTMAppKey updateRTMAppKey)
        {
            try
            {
                // Same guard as AddLicenseKey, applied to AppKey. A null model or an empty AppKey
                // returns ErrorCode 400 before any handler call.
                if (string.IsNullOrEmpty(updateRTMAppKey?.AppKey))
                {
                    return JObject.Parse("{\"ErrorCode\":400}");
                }

                RTMConfigApi rtmConfigApi = new RTMConfigApi();
                var data = rtmConfigApi.UpdateRTMAppKey(updateRTMAppKey);
                if (data != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(data));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "UpdateRTMAppKey", "", 0, "UpdateRTMAppKey Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpPost]
        public JObject EnableRTMLicense(com.honeywell.usp.message.models.systemsettings.EnableRTMLicense enableRTMLicense)
        {
            try
            {
                // Same guard applied to Email. A null model or an empty address returns ErrorCode
                // 400 and nothing is forwarded.
                if (string.IsNullOrEmpty(enableRTMLicense?.Email))
                {
                    return JObject.Parse("{\"ErrorCode\":400}");
                }

                RTMConfigApi rtmConfigApi = new RTMConfigApi();
                var data = rtmConfigApi.EnableRTMLicense(enableRTMLicense);
                if (data != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(data));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "EnableRTMLicense", "", 0, "EnableRTMLicense Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpGet]
        public JObject GetRTMLicenseKeys()
        {
            try
            {
                RTMConfigApi rtmConfigApi = new RTMConfigApi();
                var data = rtmConfigApi.GetRTMLicenseKeys();
                if (data != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(data));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "GetRTMLicenseKeys", "", 0, "GetRTMLicenseKeys Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpPost]
        public JObject RefreshRTMLicenses()
        {
            try
            {
                RTMConfigApi rtmConfigApi = new RTMConfigApi();
                var data = rtmConfigApi.RefreshRTMLicenses();
                if (data != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(data));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {
                // The message text begins with GetRTMLicenseKeys while the method-name field says
                // RefreshRTMLicenses. To find these entries, filter on the method-name field.
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "RefreshRTMLicenses", "", 0, "GetRTMLicenseKeys Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpGet]
        public JObject GetLicenseDetails()
        {
            try
            {
                RTMConfigApi rtmConfigApi = new RTMConfigApi();
                var data = rtmConfigApi.GetRTMLicenseDetails();
                if (data != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(data));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {
                // As with RefreshRTMLicenses, the log message text carries the GetRTMLicenseKeys
                // prefix. The method-name field identifies this action.
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "GetLicenseDetails", "", 0, "GetRTMLicenseKeys Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpGet]
        public JObject GetLicenseEmails()
        {
            try
            {
                RTMConfigApi rtmConfigApi = new RTMConfigApi();
                var data = rtmConfigApi.GetRTMLicenseEmails();
                if (data != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(data));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "GetLicenseEmails", "", 0, "GetRTMLicenseKeys Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpPost]
        public JObject RefreshEmailList()
        {
            try
            {
                RTMConfigApi rtmConfigApi = new RTMConfigApi();
                var data = rtmConfigApi.RefreshEmailList();
                if (data != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(data));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {
                // Logs under the RefreshEmailList method name with the GetRTMLicenseKeys message
                // prefix.
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "RefreshEmailList", "", 0, "GetRTMLicenseKeys Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpPost]
        public JObject UpdateEmailAddress(com.honeywell.usp.message.operations.systemsettings.ManageEmail manageEmail)
        {
            try
            {
                RTMConfigApi rtmConfigApi = new RTMConfigApi();
                var data = rtmConfigApi.UpdateEmail(manageEmail);
                if (data != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(data));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Fatal, ex, 0, "", "UpdateEmailAddress", "", 0, "UpdateEmailAddress Exception: " + ex.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
    }
}
