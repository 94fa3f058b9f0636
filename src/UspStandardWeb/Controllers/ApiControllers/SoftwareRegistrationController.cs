/*
 * MVC controller exposing three POST endpoints that pass software registration work to
 * business-layer classes. The register and get endpoints read a nested Token object and run four
 * checks: its Token must equal the session ID, its guid must be a session key storing that same
 * guid, the request must be Ajax, and the X-Csrf-Token header must equal the session's
 * SessionHeaderAjax value. On success they remove the used guid, store a fresh one and return it
 * with the result, so each guid is accepted once. The upgrade endpoint calls its business method
 * without these checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using com.honeywell.usp.common.applicationlogger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using UspStandardWeb.BusinessLayers.ProductRegistration;
using UspStandardWeb.BusinessLayers.Registration;
using UspStandardWeb.Models;
using System.Reflection;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public class SoftwareRegistrationController : Controller
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [HttpPost]
        public JObject RegisterSoftwareApi(string data)
        {
            try
            {
                CommonClass commonclass = new CommonClass();
                // The payload arrives base64-encoded, unlike the get endpoint, which parses data
                // directly; Token is read as a string and parsed again to reach its Token and guid
                // fields.
                JObject requestObject = JObject.Parse(commonclass.Decodebase64(data));
                var Token = JObject.Parse(Convert.ToString(requestObject["Token"]));
                string req_token = Convert.ToString(Token["Token"]);
                string req_guid = Convert.ToString(Token["guid"]);
                // Yields null unless an earlier response issued this guid and stored it as its own
                // session key, which makes the guid comparison fail.
                string session_guid = (string)Session[req_guid];
                string session_value = System.Web.HttpContext.Current.Session.SessionID;
                // A missing header gives null from GetValues, so FirstOrDefault throws; the catch
                // then logs and returns null.
                string ses_token = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string ses_cktoken = Convert.ToString(Session["SessionHeaderAjax"]);

                // When any check fails nothing is logged and the method falls through to the final
                // return null.
                if ((req_token == session_value) && (req_guid == session_guid) && Request.IsAjaxRequest() && (ses_cktoken == ses_token))
                {
                    RegisterSoftwareApi objRegisterSoftware = new RegisterSoftwareApi();

                    JObject outputobj = objRegisterSoftware.RegisterSoftwareData(requestObject);

                    if (outputobj != null)
                    {
                        // Serializing and reparsing yields a separate JObject, so adding Token
                        // does not modify the object the business layer returned.
                        JObject registerobj = JObject.Parse(JsonConvert.SerializeObject(outputobj));
                        // Removing the old guid before issuing a new one means a replayed request
                        // with the same guid fails the session lookup.
                        Session.Remove(req_guid);
                        JObject token_obj = new JObject();
                        var guid_new = Convert.ToString(Guid.NewGuid());
                        token_obj.Add("Token", req_token);
                        token_obj.Add("guid", guid_new);
                        // The new guid is stored as its own value, matching the comparison against
                        // Session[req_guid] on the next call.
                        Session[guid_new] = guid_new;
                        registerobj.Add("Token", token_obj);
                        return registerobj;
                    }

                    // A null result from the business layer becomes error code 999999 rather than
                    // null.
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception ex)
            {

                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, "GetSoftwareRegistration Exception: " + ex.Message);
                // Exceptions here return null, whereas the get endpoint returns error code 999999.
                return null;
            }
            return null;
        }

        [HttpPost]
        public JObject GetSoftwareRegistrationApi(string data)
        {
            try
            {
                JObject requestObject = JObject.Parse(data);
                var Token = JObject.Parse(Convert.ToString(requestObject["Token"]));
                string req_token = Convert.ToString(Token["Token"]);
                string req_guid = Convert.ToString(Token["guid"]);
                string session_guid = (string)Session[req_guid];
                string session_value = System.Web.HttpContext.Current.Session.SessionID;
                string ses_token = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string ses_cktoken = Convert.ToString(Session["SessionHeaderAjax"]);

                if ((req_token == session_value) && (req_guid == session_guid) && Request.IsAjaxRequest() && (ses_cktoken == ses_token))
                {

                    GetSoftwareRegistrationApi objSoftwareRegistration = new GetSoftwareRegistrationApi();

                    JObject outputobj = objSoftwareRegistration.GetSoftwareRegistrationData();
                    if (outputobj != null)
                    {
                        JObject registerobj = JObject.Parse(JsonConvert.SerializeObject(outputobj));
                        // Only the first successful call in a session keeps
                        // IsMigrationReminderRequired as returned; every later call in the same
                        // session forces it to false.
                        if (Session["MigrationRequired"] == null)
                        {
                            Session["MigrationRequired"] = true;
                        }
                        else
                        {
                            registerobj["IsMigrationReminderRequired"] = false;
                        }
                        Session.Remove(req_guid);
                        JObject token_obj = new JObject();
                        var guid_new = Convert.ToString(Guid.NewGuid());
                        token_obj.Add("Token", req_token);
                        token_obj.Add("guid", guid_new);
                        Session[guid_new] = guid_new;
                        registerobj.Add("Token", token_obj);
                        return registerobj;
                    }

                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
                // Failed checks return null; only exceptions and null business results return the
                // 999999 error code.
                return null;
            }
            catch (Exception ex)
            {

                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, "GetSoftwareRegistration Exception: " + ex.Message);
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [HttpPost]
        public JObject UpgradeSoftwareApi(string data)
        {
            JObject outputobj = new JObject();

            try
            {
                GetSoftwareRegistrationApi objSoftwareRegistration = new GetSoftwareRegistrationApi();

                // A null result skips the early return and reaches the final return null, while an
                // exception returns error code 999999.
                outputobj = objSoftwareRegistration.UpgradeSoftwareVersion();

                if (outputobj != null)
                {
                    return outputobj;
                }
            }
            catch (Exception ex)
            {

                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, "UpgradeSoftwareApi Exception: " + ex.Message);
                return JObject.Parse("{\"ErrorCode\":999999}");
            }

            return null;
        }

    }
}
