/*
 * Wraps the RTM configuration and licensing operations, each public method sending one request
 * message through ApiPost.SendMessage and converting the typed reply to a JObject via Json.NET.
 * The methods share no state, so they can be called in any order; each is a single request and
 * response exchange. Every method returns null both for a null reply and when the call throws, but
 * only SetRTMConfig, GetRTMConfig and the two ActivateDeviceInLicense overloads log the exception
 * first; the rest discard it silently.
 */
using System;
using System.Web;
using com.honeywell.usp.common;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.systemsettings;
using com.honeywell.usp.message.operations.systemsettings;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;
using LogLevel = com.honeywell.usp.common.applicationlogger.LogLevel;

namespace UspStandardWeb.BusinessLayers.SystemSettingHandler
{
    public class RTMConfigApi
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Wraps the given RTMConfig in an UpdateRTMConfig message as is; the reply is a
        /// CommonResponse, so the returned JObject carries its fields rather than the stored
        /// configuration.
        /// </summary>
        public JObject SetRTMConfig(RTMConfig rtmConfig)
        {
            try
            {
                var response = ApiPost.SendMessage<UpdateRTMConfig, CommonResponse>(new UpdateRTMConfig()
                {
                    RTMConfig = rtmConfig
                });
                // Serializing and then parsing gives a JObject whose property names follow how
                // Json.NET serializes the response type.
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.WARN, ex, 0, "", System.Reflection.MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\SystemSettingHandler\\RTMConfigApi.cs", 37, "AbortDownloadRequest  Exception: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Sends an empty GetRTMConfig request and returns the GetRTMConfigResponse as JSON, or
        /// null.
        /// </summary>
        public JObject GetRTMConfig()
        {
            try
            {
                var response = ApiPost.SendMessage<GetRTMConfig, GetRTMConfigResponse>(new GetRTMConfig());
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.WARN, ex, 0, "", System.Reflection.MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\SystemSettingHandler\\RTMConfigApi.cs", 60, "AbortDownloadRequest  Exception: " + ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Parameterless overload: sends a fresh ActivateDeviceLicenseInRTM with default property
        /// values, whereas the overload below forwards a message built by the caller.
        /// </summary>
        public JObject ActivateDeviceInLicense()
        {
            try
            {
                var response = ApiPost.SendMessage<ActivateDeviceLicenseInRTM, CommonResponse>(new ActivateDeviceLicenseInRTM());
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.WARN, ex, 0, "", System.Reflection.MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\SystemSettingHandler\\RTMConfigApi.cs", 84, "ActivateDeviceInLicense  Exception: " + ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Forwards the caller's message unchanged; nothing here checks its fields or a null
        /// argument before sending.
        /// </summary>
        public JObject ActivateDeviceInLicense(ActivateDeviceLicenseInRTM activateDeviceLicenseInRTM)
        {
            try
            {
                var response = ApiPost.SendMessage<ActivateDeviceLicenseInRTM, CommonResponse>(activateDeviceLicenseInRTM);
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.WARN, ex, 0, "", System.Reflection.MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\SystemSettingHandler\\RTMConfigApi.cs", 106, "ActivateDeviceInLicense  Exception: " + ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Forwards the AddLicenseKey message unchanged and expects a CommonResponse; on an
        /// exception the catch returns null without logging, so the failure leaves no trace here.
        /// </summary>
        public JObject AddLicenseKey(AddLicenseKey addLicenseKey)
        {
            try
            {
                var response = ApiPost.SendMessage<AddLicenseKey, CommonResponse>(addLicenseKey);
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Same pattern for an UpdateRTMAppKey message: send, convert the CommonResponse, and
        /// return null on a null reply or any exception.
        /// </summary>
        public JObject UpdateRTMAppKey(UpdateRTMAppKey rtmAppKey)
        {
            try
            {
                var response = ApiPost.SendMessage<UpdateRTMAppKey, CommonResponse>(rtmAppKey);
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Sends the caller's EnableRTMLicense message and returns the CommonResponse as JSON; an
        /// exception or null reply gives null.
        /// </summary>
        public JObject EnableRTMLicense(EnableRTMLicense enableRTMLicense)
        {
            try
            {
                var response = ApiPost.SendMessage<EnableRTMLicense, CommonResponse>(enableRTMLicense);
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Requests the license keys with an empty GetRTMLicenseKeys message; the JObject mirrors
        /// GetRTMLicenseKeysResponse as Json.NET serializes it.
        /// </summary>
        public JObject GetRTMLicenseKeys()
        {
            try
            {
                var response = ApiPost.SendMessage<GetRTMLicenseKeys, GetRTMLicenseKeysResponse>(new GetRTMLicenseKeys());
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Reads license details through a GetLicenseDetails request; the method name and the
        /// message name differ, so search by message type when tracing this call.
        /// </summary>
        public JObject GetRTMLicenseDetails()
        {
            try
            {
                var response = ApiPost.SendMessage<GetLicenseDetails, GetLicenseDetailsResponse>(new GetLicenseDetails());
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Sends an empty RefreshRTMLicense request; only the CommonResponse outcome comes back,
        /// not the licenses themselves.
        /// </summary>
        public JObject RefreshRTMLicenses()
        {
            try
            {
                var response = ApiPost.SendMessage<RefreshRTMLicense, CommonResponse>(new RefreshRTMLicense());
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Forwards the caller's ManageEmail message unchanged and returns its CommonResponse as
        /// JSON, or null.
        /// </summary>
        public JObject UpdateEmail(ManageEmail manageEmail)
        {
            try
            {
                var response = ApiPost.SendMessage<ManageEmail, CommonResponse>(manageEmail);
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Fetches the license email list with an empty GetLicenseEmails request and returns the
        /// GetLicenseEmailsResponse as JSON.
        /// </summary>
        public JObject GetRTMLicenseEmails()
        {
            try
            {
                var response = ApiPost.SendMessage<GetLicenseEmails, GetLicenseEmailsResponse>(new GetLicenseEmails());
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Sends an empty RefreshEmails request; like the license refresh call, it returns just the
        /// CommonResponse, and null on any failure.
        /// </summary>
        public JObject RefreshEmailList()
        {
            try
            {
                var response = ApiPost.SendMessage<RefreshEmails, CommonResponse>(new RefreshEmails());
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }
    }
}
