/*
 * Exposes two POST actions that write and read proxy server settings and answer with a JObject.
 * Each action checks the request token first, then creates a ProxyServerSettingsApi with a fresh
 * session Guid and turns the result into JSON by serializing it and parsing the string back.
 * Exceptions are logged and replaced by a fixed error-code object, so the caller gets JSON instead
 * of an exception.
 */
using System;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using com.honeywell.usp.message.operations.database;
using UspStandardWeb.BusinessLayers.SystemSettingHandler;
using UspStandardWeb.Helpers;
using UspStandardWeb.Models;
using com.honeywell.usp.common.applicationlogger;
using System.Reflection;

namespace UspStandardWeb.Controllers.ApiControllers
{
    /// <summary>
    /// Controller for Proxy settings
    /// </summary>
    public class ProxySettingsController : Controller
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// API to set proxy settings
        /// </summary>
        [HttpPost]
        public JObject SetProxySettings(ProxySettingsRequestHeader proxySettingsRequestHeader)
        {
            string serialized;
            try
            {
                // An empty or whitespace token short-circuits before Helper.IsValidRequest runs;
                // the rejection JSON has only ErrorCode and no Success field.
                if (string.IsNullOrWhiteSpace(proxySettingsRequestHeader.Token) || !Helper.IsValidRequest(proxySettingsRequestHeader.Token))
                {
                    serialized = JsonConvert.SerializeObject(new { ErrorCode = com.honeywell.usp.message.models.errorcode.ErrorCodeTable.INVALID_INPUT });
                    return JObject.Parse(serialized);
                }

                ProxyServerSettingsApi proxyServerSettingsApi = new ProxyServerSettingsApi();
                // A new Guid per request gives each call its own session id for the settings API.
                Guid sessionId = Guid.NewGuid();
                SaveProxyServerResponse result = proxyServerSettingsApi.SetProxySettings(proxySettingsRequestHeader, sessionId);
                // On success the whole response object is returned; otherwise only Success false
                // and the result's ErrorCode are kept.
                if (result != null && result.Success)
                {
                    serialized = JsonConvert.SerializeObject(result);
                    return JObject.Parse(serialized);
                }
                else
                {
                    serialized = JsonConvert.SerializeObject(new { Success = false, ErrorCode = result.ErrorCode });
                    return JObject.Parse(serialized);
                }
            }
            catch (Exception ex)
            {

                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, "SetProxySettings: " + ex.Message);
            }
            // Reached only after an exception is caught, because every path inside the try
            // returns; the error code here is 106.
            return JObject.Parse(JsonConvert.SerializeObject(new { Success = false, ErrorCode = 106 }));
        }
        /// <summary>
        /// API to get proxy settings
        /// </summary>
        [HttpPost]
        public JObject GetProxySettings(string token)
        {
            string serialized;
            try
            {
                if (string.IsNullOrWhiteSpace(token) || !Helper.IsValidRequest(token))
                {
                    serialized = JsonConvert.SerializeObject(new { ErrorCode = com.honeywell.usp.message.models.errorcode.ErrorCodeTable.INVALID_INPUT });
                    return JObject.Parse(serialized);
                }

                ProxyServerSettingsApi proxyServerSettingsApi = new ProxyServerSettingsApi();
                Guid sessionId = Guid.NewGuid();
                // The settings are serialized as returned, with no success check or reshaping.
                ProxySettingsRequestHeader result = proxyServerSettingsApi.GetProxySettings(sessionId);
                serialized = JsonConvert.SerializeObject(result);
                return JObject.Parse(serialized);
            }
            catch (Exception ex)
            {

                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, "GetProxySettings: " + ex.Message);
            }
            // Reached only after an exception; this action reports 999999 rather than the 106 used
            // by SetProxySettings.
            return JObject.Parse("{\"ErrorCode\":999999}");
        }


    }
}
