/*
 * Handles AJAX POST actions for user-defined device templates: listing, reading, saving, updating,
 * deleting and checking whether one exists. Most actions parse a "token" member that holds JSON
 * text with Token and guid. They admit the call only when Token equals the ASP.NET session ID, the
 * session stores the guid under itself, the request is AJAX, and the X-Csrf-Token header equals
 * the session's "SessionHeaderAjax" value. An admitted call passes the parsed fields to a
 * business-layer handler and returns its JObject. A rejected call returns null, and any exception
 * is logged as FATAL and answered with {"ErrorCode":999999}. SaveTemplateConfiguration and
 * IsTemplateExist replace the session key they were called with and give the client a new GUID for
 * its next call.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using UspStandardWeb.BusinessLayers;
using UspStandardWeb.BusinessLayers.DataHandler;
using com.honeywell.usp.common.applicationlogger;
using UspStandardWeb.Models;
using UspStandardWeb.BusinessLayers.DeviceHandler;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public class TemplateController : Controller
    {
        /// <summary>
        /// The logger name comes from the declaring type of the running static initializer, which
        /// is TemplateController.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns a page of template entries. The input JSON carries token, StartIndex,
        /// RequiredCount, SortBy, Order and a comma-separated ProductNameList, all of which go
        /// straight to GetUserDefinedDeviceTemplateListApi.GetTemplateList. MVC writes a returned
        /// JObject as its JSON text, and a null return gives an empty response.
        /// </summary>
        public JObject GetUserDefinceDeviceTemplateList(string GetUserDefinedDeviceTemplateLisJson)
        {
            try
            {
                JObject jsonVariables = JObject.Parse(GetUserDefinedDeviceTemplateLisJson);
                // The token may arrive as a nested object or as a JSON string. Convert.ToString
                // turns either into JSON text, which is parsed a second time to reach Token and
                // guid.
                JObject tokenObj = JObject.Parse(Convert.ToString(jsonVariables["token"]));
                string Token = Convert.ToString(tokenObj["Token"]);
                // Receive the parameter value for Guid to validate the value with Session value
                string guidValue = Convert.ToString(tokenObj["guid"]);

                // The guid is valid only if the session holds it as both key and value. An unknown
                // guid yields null here, and the comparison below then fails.
                string tempToken = (string)Session[guidValue];
                string sessionId = System.Web.HttpContext.Current.Session.SessionID;
                // If the X-Csrf-Token header is absent, GetValues returns null and FirstOrDefault
                // throws. The catch then answers with ErrorCode 999999 rather than null.
                string RequestHeader = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                // All four conditions must hold. For example, a correct Token with a stale guid
                // still returns null.
                if (Token == sessionId && guidValue == tempToken && Request.IsAjaxRequest() && SessionHeader == RequestHeader)
                {
                    // Missing numeric or boolean members convert from a null token to 0 or false.
                    // A missing StartIndex therefore means 0 and a missing Order means false.
                    int StartIndex = Convert.ToInt32(jsonVariables["StartIndex"]);
                    int RequiredCount = Convert.ToInt32(jsonVariables["RequiredCount"]);
                    int SortBy = Convert.ToInt32(jsonVariables["SortBy"]);
                    bool Order = Convert.ToBoolean(jsonVariables["Order"]);
                    string ProductNames = Convert.ToString(jsonVariables["ProductNameList"]);
                    // "A,B" becomes ["A","B"]. A missing or empty ProductNameList becomes a list
                    // holding one empty string, not an empty list.
                    List<string> ProductNameList = ProductNames.Split(',').ToList();

                    GetUserDefinedDeviceTemplateListApi handler = new GetUserDefinedDeviceTemplateListApi();
                    JObject responseJson = handler.GetTemplateList(StartIndex, RequiredCount, SortBy, Order, ProductNameList);
                    if (responseJson != null)
                    {
                        // Serializing and parsing again returns a separate copy of the handler's
                        // JObject.
                        return JObject.Parse(JsonConvert.SerializeObject(responseJson));
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                else return null;
            }
            catch (Exception ex)
            {
                string strExceptionLog = "GetUserDefinceDeviceTemplateList Exception: " + ex.Message;
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", "GetUserDefinceDeviceTemplateList", "", 0, strExceptionLog);
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Reads one template by TemplateId from the same nested token format. A null result from
        /// GetDeviceTemplate is returned unchanged, which gives an empty response rather than an
        /// error code.
        /// </summary>
        [HttpPost]
        public JObject GetTemplateConfiguration(string getdeviceconfigjson)
        {
            try
            {
                JObject jsonVariables = JObject.Parse(getdeviceconfigjson);

                JObject tokenObj = JObject.Parse(Convert.ToString(jsonVariables["token"]));
                // Receive the parameter value for Token to validate the value with Session value
                string Token = Convert.ToString(tokenObj["Token"]);

                // Receive the parameter value for Guid to validate the value with Session value
                string guidValue = Convert.ToString(tokenObj["guid"]);

                string tempToken = (string)Session[guidValue];
                string RequestHeader = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                string sessionId = System.Web.HttpContext.Current.Session.SessionID;

                if (Token == sessionId && guidValue == tempToken && Request.IsAjaxRequest() && SessionHeader == RequestHeader)
                {
                    // A missing TemplateId converts to 0.
                    int TemplateId = Convert.ToInt32(jsonVariables["TemplateId"]);


                    GetDeviceTemplateApi GetDeviceTemplateApi = new GetDeviceTemplateApi();
                    JObject jsonResponse = GetDeviceTemplateApi.GetDeviceTemplate(TemplateId);
                    return jsonResponse;
                }
                else return null;
            }
            catch (Exception ex)
            {
                string strExceptionLog = "GetTemplateConfiguration Exception: " + ex.Message;
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", "GetTemplateConfiguration", "", 0, strExceptionLog);
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }


        /// <summary>
        /// Uses a flat token string instead of the nested object. The check compares the token with
        /// the session value stored under that same key and does not involve the session ID. An
        /// admitted call returns the parsed setTemplateconfiguration with a fresh token added.
        /// </summary>
        [HttpPost]
        public JObject SaveTemplateConfiguration(string SaveAsTemplateJson)
        {
            try
            {

                JObject jsonVariables = JObject.Parse(SaveAsTemplateJson);

                string Token = Convert.ToString(jsonVariables["token"]);
                // A token that was never issued, or was already replaced, finds no session entry.
                // The equality check then fails and the method returns null.
                string tempToken = (string)Session[Token];
                string RequestHeader = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);
                if (Token == tempToken && Request.IsAjaxRequest() && SessionHeader == RequestHeader)
                {
                    string setconfigString = Convert.ToString(jsonVariables["setTemplateconfiguration"]);
                    JObject setconfiguration = new JObject();
                    // A missing setTemplateconfiguration converts to an empty string.
                    // JObject.Parse throws on it, and the catch turns that into ErrorCode 999999.
                    setconfiguration = JObject.Parse(setconfigString);
                    SaveAsTemplateApi saveAsTemplateApi = new SaveAsTemplateApi();
                    string newToken = Convert.ToString(System.Guid.NewGuid());
                    // The old key is removed before the new one is stored, so the same token
                    // cannot pass a second call. The client must send newToken next time.
                    Session.Remove(Token);
                    Session[newToken] = newToken;
                    // If the configuration already has a "Token" property, Add throws and the call
                    // ends with ErrorCode 999999.
                    setconfiguration.Add("Token", newToken);
                    return setconfiguration;

                }
                else return null;
            }
            catch (Exception ex)
            {
                string strExceptionLog = "SaveTemplateConfiguration Exception: " + ex.Message;
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", "SaveTemplateConfiguration", "", 0, strExceptionLog);
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Applies a configuration to a user-defined template. The configuration is either a
        /// template configuration or a device configuration, as chosen by ApplyTemplate. The result
        /// comes from UpdateTemplateApi.updateUserDefinedDeviceTemplate.
        /// </summary>
        [HttpPost]
        public JObject UpdateTemplateConfiguration(string SaveAsTemplateJson)
        {
            try
            {
                JObject jsonVariables = JObject.Parse(SaveAsTemplateJson);
                JObject tokenObj = JObject.Parse(Convert.ToString(jsonVariables["token"]));

                // Receive the parameter value for Token to validate the value with Session value
                string Token = Convert.ToString(tokenObj["Token"]);

                // Receive the parameter value for Guid to validate the value with Session value
                string guidValue = Convert.ToString(tokenObj["guid"]);
                string tempToken = (string)Session[guidValue];

                // Receive the active tab value
                if (jsonVariables["ActiveUrl"] != null && Convert.ToString(jsonVariables["ActiveUrl"]) != "")
                {
                    Session["CurrunttemplateActiveTab"] = Convert.ToString(jsonVariables["ActiveUrl"]);
                }
                string sessionId = System.Web.HttpContext.Current.Session.SessionID;
                bool ApplyTemplate = false;
                string RequestHeader = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                if (Token == sessionId && guidValue == tempToken && Request.IsAjaxRequest() && SessionHeader == RequestHeader)
                {
                    string setconfigurationString = "";
                    // A missing ApplyTemplate converts to false. For example,
                    // {"ApplyTemplate":true,...} reads setTemplateconfiguration, while omitting
                    // the flag reads setdeviceconfiguration.
                    ApplyTemplate = Convert.ToBoolean(jsonVariables["ApplyTemplate"]);
                    if (ApplyTemplate == true)
                    {
                        setconfigurationString = Convert.ToString(jsonVariables["setTemplateconfiguration"]);
                    }
                    else
                    {
                        setconfigurationString = Convert.ToString(jsonVariables["setdeviceconfiguration"]);
                    }
                    JObject configuration = new JObject();
                    // The selected member must hold a JSON object; an empty or missing one makes
                    // Parse throw, which leads to ErrorCode 999999.
                    configuration = JObject.Parse(setconfigurationString);
                    UpdateTemplateApi updateTemplateApi = new UpdateTemplateApi();
                    // The handler receives the parsed configuration, the whole request object and
                    // the flag. Its return value replaces the configuration sent back to the
                    // client.
                    configuration = updateTemplateApi.updateUserDefinedDeviceTemplate(configuration, jsonVariables, ApplyTemplate);
                    return configuration;
                }
                else return null;
            }
            catch (Exception ex)
            {
                string strExceptionLog = "UpdateTemplateConfiguration Exception: " + ex.Message;
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", "UpdateTemplateConfiguration", "", 0, strExceptionLog);
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Deletes a template by TemplateId through DeleteUserDefinceDeviceTemplateApi. A null
        /// handler result becomes ErrorCode 999999, so a caller that passes the checks always gets
        /// a JSON object back.
        /// </summary>
        [HttpPost]
        public JObject DeleteUserDefinceDeviceTemplate(string DeleteUserDefinedDeviceTemplateJson)
        {
            try
            {
                JObject jsonVariables = JObject.Parse(DeleteUserDefinedDeviceTemplateJson);
                JObject tokenObj = JObject.Parse(Convert.ToString(jsonVariables["token"]));
                // Receive the parameter value for Token to validate the value with Session value
                string Token = Convert.ToString(tokenObj["Token"]);
                // Receive the parameter value for Guid to validate the value with Session value
                string guidValue = Convert.ToString(tokenObj["guid"]);
                string tempToken = (string)Session[guidValue];
                string sessionId = System.Web.HttpContext.Current.Session.SessionID;
                string RequestHeader = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);


                if (Token == sessionId && guidValue == tempToken && Request.IsAjaxRequest() && SessionHeader == RequestHeader)
                {
                    int TemplateId = Convert.ToInt32(jsonVariables["TemplateId"]);
                    DeleteUserDefinceDeviceTemplateApi DeleteDevice = new DeleteUserDefinceDeviceTemplateApi();
                    JObject jsonResponse = DeleteDevice.Delete(TemplateId);
                    if (jsonResponse != null)
                    {
                        return jsonResponse;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                else return null;
            }
            catch (Exception ex)
            {
                string strExceptionLog = "DeleteUserDefinceDeviceTemplate Exception: " + ex.Message;
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", "DeleteUserDefinceDeviceTemplate", "", 0, strExceptionLog);
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Asks IsTemplateExistApi whether a template exists for ProductId and a comma-separated
        /// Sensors list. On a non-null answer, the guid received is replaced by a new one and
        /// returned inside a Token object.
        /// </summary>
        [HttpPost]
        public JObject IsTemplateExist(string checkTemplateExistJson)
        {
            try
            {

                JObject jsonVariables = JObject.Parse(checkTemplateExistJson);

                JObject tokenObj = JObject.Parse(Convert.ToString(jsonVariables["token"]));
                // Receive the parameter value for Token to validate the value with Session value
                string Token = Convert.ToString(tokenObj["Token"]);

                string guidValue = Convert.ToString(tokenObj["guid"]);

                string tempToken = (string)Session[guidValue];
                string sessionId = System.Web.HttpContext.Current.Session.SessionID;
                string RequestHeader = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string SessionHeader = Convert.ToString(Session["SessionHeaderAjax"]);

                // Admission here rests on Token matching the session ID, the AJAX check and the
                // CSRF header pair.
                if (Token == sessionId && Request.IsAjaxRequest() && SessionHeader == RequestHeader)
                {
                    int ProductId = Convert.ToInt32(jsonVariables["ProductId"]);
                    string Sensors = Convert.ToString(jsonVariables["Sensors"]);
                    // "S1,S2" becomes ["S1","S2"], and a missing Sensors value becomes one empty
                    // string.
                    List<string> SensorList = Sensors.Split(',').ToList();
                    IsTemplateExistApi handler = new IsTemplateExistApi();
                    JObject responseJson = handler.CheckTemplateExist(ProductId, SensorList);
                    if (responseJson != null)
                    {
                        JObject json = JObject.Parse(JsonConvert.SerializeObject(responseJson));
                        // guidValue is the guid that was received, and guidvalue, spelled with a
                        // lower-case v, is the newly generated one. The old session key is dropped
                        // before the new one is stored.
                        Session.Remove(guidValue);
                        JObject guidObj = new JObject();
                        string guidvalue = Convert.ToString(System.Guid.NewGuid());
                        // The Token object has the same Token and guid shape that the other
                        // actions parse from their "token" member. The client can pass it back
                        // unchanged, and it keeps the same session token.
                        guidObj.Add("Token", Token);
                        guidObj.Add("guid", guidvalue);
                        Session[guidvalue] = guidvalue;
                        // Add throws if the handler's answer already contains "Token", and the
                        // catch then returns ErrorCode 999999. In that case the session has
                        // already switched to the new guid.
                        json.Add("Token", guidObj);

                        return json;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                else return null;
            }
            catch (Exception ex)
            {
                string strExceptionLog = "IsTemplateExist Exception: " + ex.Message;
                ApplicationLogger.Instance.LogEntry(LogLevel.FATAL, ex, 0, "", "IsTemplateExist", "", 0, strExceptionLog);
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }


    }
}
