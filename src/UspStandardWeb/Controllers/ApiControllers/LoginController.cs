/*
 * Handles the login-related AJAX posts: sign-in, sending mail, reading a stored time for a user,
 * locking a user and checking how long a lock has lasted. Each handler takes a single JSON string
 * argument. DoLogin, timeCheck, LockUsers and CheckLock do their work only when all of these hold:
 * the request is AJAX, the JSON's "token" object carries a Token equal to the current session ID,
 * and it carries a guid that session stores under the guid itself. DoLogin also matches a CSRF
 * header. It then calls the login and user back ends and fills the session keys that later pages
 * read. timeCheck and CheckLock read static dictionaries on SendEmail and LockUser and return a
 * fresh guid for the client's next call. Failures are logged and become null or an ErrorCode
 * 999999 object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using log4net;
using log4net.Config;
using System.Web;
using UspStandardWeb.Models;
using UspStandardWeb.BusinessLayers;
using UspStandardWeb.BusinessLayers.LoginHandler;
using com.honeywell.usp.common.applicationlogger;
using WebRole1.BusinessLayers;
using WebRole1.UIModels;
using LoginUIModel = WebRole1.UIModels.LoginUIModel;
using UspStandardWeb.UIModels;
using WebRole1.BusinessLayers.UserHandler;
using UspStandardWeb.Controllers.ApiControllers;
using UspStandardWeb.BusinessLayers.Utility;
using NReco.PdfGenerator;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public class LoginController : Controller
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [System.Web.Mvc.HttpPost]
        public JObject DoLogin(string getlogindatajson)
        {
            // Created before the try block so the finally block can dispose it on every exit path,
            // including the early returns.
            UtilityController utilityController = new UtilityController();
            try
            {
                CommonClass CommonObject = new CommonClass();
                // The argument is base64 text that decodes to JSON, so it is decoded before
                // parsing. Input that is not valid base64 or JSON throws and ends in the catch
                // block with ErrorCode 999999.
                JObject loginJSONObject = JObject.Parse(CommonObject.Decodebase64(getlogindatajson));
                // If UserId or Password is missing, nothing else runs and the method returns null,
                // not an error code.
                if (loginJSONObject["UserId"] != null && loginJSONObject["Password"] != null)
                {
                    // The "token" property holds a JSON string, so it is parsed a second time to
                    // reach its Token and guid fields.
                    JObject getSessionObj = JObject.Parse(System.Convert.ToString(loginJSONObject["token"]));
                    String accessToken = System.Convert.ToString(getSessionObj["Token"]);
                    String guID = System.Convert.ToString(getSessionObj["guid"]);
                    // An earlier call stores each issued guid as a session key whose value is the
                    // guid itself, as timeCheck and CheckLock do. A match therefore means this
                    // session issued the guid.
                    string Sessionguid = (string)Session[guID];
                    // The session ID is read before regenerateId runs, so the Token comparison
                    // below uses the ID the client already holds.
                    string sessionidHttp = System.Web.HttpContext.Current.Session.SessionID;
                    //Session Hijacking
                    utilityController.regenerateId();
                    var request = Request;
                    var tokenHed = request.Headers;
                    // GetValues returns null when the header is absent, and FirstOrDefault then
                    // throws. A missing X-Csrf-Token header therefore ends in the catch block with
                    // ErrorCode 999999.
                    string csrfHeaderRequest = tokenHed.GetValues("X-Csrf-Token").FirstOrDefault();
                    string csrfHeaderSession = System.Convert.ToString(Session["SessionHeaderAjax"]);
                    // All four checks must pass. Otherwise the method falls through and returns
                    // null with no error code.
                    if (accessToken == sessionidHttp && guID == Sessionguid && Request.IsAjaxRequest() && csrfHeaderSession == csrfHeaderRequest)
                    {
                        LoginUIModel.logindetail logindetail = new LoginUIModel.logindetail();
                        logindetail.UserId = System.Convert.ToString(loginJSONObject["UserId"]);
                        logindetail.Password = System.Convert.ToString(loginJSONObject["Password"]);
                        if (loginJSONObject["KeepMeSignedInFlag"] != null)
                        {
                            // KeepMeSignIn is set on the SafetySuiteHelper type, not in the
                            // session. A missing flag resets it to false.
                            SafetySuiteHelper.KeepMeSignIn = System.Convert.ToBoolean(loginJSONObject["KeepMeSignedInFlag"]);
                        }
                        else
                        {
                            SafetySuiteHelper.KeepMeSignIn = false;
                        }
                        WebRole1.BusinessLayers.LoginHandler.CheckLogin checkLogin = new WebRole1.BusinessLayers.LoginHandler.CheckLogin();
                        // The login back end returns a JObject. ErrorCode "0" is success, "113"
                        // starts the change-password flow, and any other code is returned
                        // unchanged with no session changes.
                        JObject response = checkLogin.login(logindetail);
                        if (response != null)
                        {
                            if (System.Convert.ToString(response["ErrorCode"]) == "0")
                            {
                                Session.Remove("AccessToken");
                                // The back end's access token replaces any token already in the
                                // session, so later API calls use the new login.
                                Session["AccessToken"] = System.Convert.ToString(response["AccessToken"]);

                                WebRole1.BusinessLayers.UserHandler.GetUserApi UserApi = new WebRole1.BusinessLayers.UserHandler.GetUserApi();
                                WebRole1.UIModels.CommonUIModel.CommonModel ApiCommon = new WebRole1.UIModels.CommonUIModel.CommonModel();
                                ApiCommon.UserId = logindetail.UserId;
                                // Roles are fetched separately from login. If the fetched object
                                // has no User or Role entry, the indexing below throws and ends in
                                // the catch block.
                                JObject getuser = UserApi.GetUser(ApiCommon);

                                string userrole = "";
                                List<string> anu = new List<string>();
                                if (getuser != null)
                                {
                                    for (int i = 0; i < getuser["User"]["Role"].Count(); i++)
                                    {
                                        anu.Add(System.Convert.ToString(getuser["User"]["Role"][i]["RoleId"]));
                                    }
                                }

                                // RoleIds are joined with underscores. For example, roles 2 and 4
                                // give "2_4", and a single role 4 gives "4".
                                userrole = string.Join("_", anu);

                                // Only the exact, case-sensitive user ID "administrator" has its
                                // role string forced to "1", whatever roles were fetched.
                                if (logindetail.UserId.Equals("administrator"))
                                {
                                    userrole = "1";
                                }


                                // JObject.Add throws if the back end already returned a UserRoleId
                                // property, which would end in the catch block.
                                response.Add("UserRoleId", userrole);
                                // The role is stored for every successful login. A user whose only
                                // role is 4 skips both branches below: the response still returns,
                                // but neither the User key nor the change-password keys are set.
                                Session["UserRoleId"] = userrole;
                                //Check not internal only having role
                                if (!(userrole == "4" && anu.Count == 1))
                                {
                                    //Check Account Locked and Account Inactive
                                    if (!(System.Convert.ToBoolean(response["ActivationCode"])) && !(System.Convert.ToString(response["UserStatus"]).Equals("2")) && System.Convert.ToInt32(response["AvailableDays"]) >= 0)
                                    {
                                        // Reached only when ActivationCode is false, UserStatus is
                                        // not "2" and AvailableDays is zero or more. Only this
                                        // path marks the session as signed in through the User
                                        // key.
                                        Session["User"] = System.Convert.ToString(loginJSONObject["UserId"]);
                                        try
                                        {
                                            // A value from 0 to 10 days is rewritten to 90 in the
                                            // returned response. For example, 7 becomes 90, while
                                            // 11 stays 11. A conversion failure is logged, and the
                                            // response is still returned.
                                            int runtimeAvailableDays = System.Convert.ToInt32(response["AvailableDays"]);
                                            if (runtimeAvailableDays >= 0 && runtimeAvailableDays <= 10)
                                            {
                                                response["AvailableDays"] = 90;
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, "DoLogin Exception: while setting available days");
                                        }
                                    }
                                    else
                                    {
                                        // A pending activation, UserStatus "2" or negative
                                        // AvailableDays all lead here. The user ID and the entered
                                        // password are kept in the session for the change-password
                                        // pages, and the User key is not set.
                                        Session["forgotPasswordUserId"] = System.Convert.ToString(loginJSONObject["UserId"]);
                                        Session["newUserid"] = System.Convert.ToString(loginJSONObject["UserId"]);
                                        Session["tempPswd"] = System.Convert.ToString(loginJSONObject["Password"]);
                                        Session["changepassword"] = "changepassword";
                                        Session["ChangingPassword"] = "ChangingPassword";
                                    }
                                }
                                return response;
                            }
                            else if (System.Convert.ToString(response["ErrorCode"]) == "113")
                            {
                                // Code 113 fills the same change-password keys as an inactive
                                // account. Unlike that path, it also stores the returned access
                                // token.
                                Session["forgotPasswordUserId"] = System.Convert.ToString(loginJSONObject["UserId"]);
                                Session["newUserid"] = System.Convert.ToString(loginJSONObject["UserId"]);
                                Session["tempPswd"] = System.Convert.ToString(loginJSONObject["Password"]);
                                Session["changepassword"] = "changepassword";
                                Session["ChangingPassword"] = "ChangingPassword";
                                Session.Remove("AccessToken");
                                Session["AccessToken"] = System.Convert.ToString(response["AccessToken"]);
                                return response;
                            }
                            return response;
                        }
                        else
                        {
                            ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, "DoLogin Exception: null ");
                            // A null reply from the login back end is reported to the client as
                            // the generic error code.
                            return JObject.Parse("{\"ErrorCode\":999999}");
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any exception in the steps above, including parse, conversion and header
                // failures, is logged at CRITICAL level and returned as ErrorCode 999999.
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, "DoLogin Exception: " + ex.Message);
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
            finally
            {
                utilityController.Dispose();
            }
        }

        public JObject pdfgenerator(string sendmailjson)
        {
            var pdfmaker = new HtmlToPdfConverter();
            pdfmaker.PageFooterHtml = "<div>Page: <span class='page'></span></div>";
            var pdfBytes = pdfmaker.GeneratePdf("Test");
            return null;

        }
        [System.Web.Mvc.HttpPost]
        public JObject SendMail(string sendmailjson)
        {
            try
            {
                // Expects JSON with Email and UserId fields. Unlike the other handlers, no session
                // token or AJAX check is made before mail is sent.
                JObject fj = JObject.Parse(sendmailjson);
                SendEmail logindetail = new SendEmail();
                logindetail.Email = System.Convert.ToString((fj["Email"]));
                logindetail.User_Id = System.Convert.ToString((fj["UserId"]));
                SendMailApi login = new SendMailApi();
                string result = login.sendmail(logindetail);
                // The string returned by sendmail must be JSON. Otherwise parsing throws and the
                // client gets ErrorCode 999999.
                JObject res = JObject.Parse(result);
                if (result != null)
                {
                    return res;
                }
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, "SendMail Exception: " + ex.Message);
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        [System.Web.Mvc.HttpPost]
        public string timeCheck(string timeCheckjson)
        {
            try
            {
                string timeCheckString = "";
                JObject fj = JObject.Parse(timeCheckjson);
                JObject getSessionObj = JObject.Parse(System.Convert.ToString(fj["token"]));
                String acctoken = System.Convert.ToString(getSessionObj["Token"]);
                String guID = System.Convert.ToString(getSessionObj["guid"]);
                // Same token and guid check as DoLogin, but without the CSRF header comparison or
                // ID regeneration.
                string Sessionguid = (string)Session[guID];

                string secondaccessToken = System.Web.HttpContext.Current.Session.SessionID;
                string userid = System.Convert.ToString(fj["UserId"]);

                if (acctoken == secondaccessToken && guID == Sessionguid && Request.IsAjaxRequest())//for Session Hijacking)
                {
                    SendEmail logindetail = new SendEmail();

                    // Looks up the UserId with an exact, case-sensitive key match in the static
                    // SendEmail.TimeCheck dictionary. With no match, the string stays empty but is
                    // still returned with a token.
                    foreach (var dic in SendEmail.TimeCheck)

                    {
                        if (dic.Key == userid)

                        {
                            timeCheckString = dic.Value;
                        }
                    }
                    if (timeCheckString != null)
                    {

                        // A new guid is stored in the session as both key and value, so the client
                        // can send it as the guid of its next call. The old guid is left in the
                        // session here, unlike in CheckLock.
                        String Guid = System.Convert.ToString(System.Guid.NewGuid());
                        Session[Guid] = Guid;
                        // The reply is the stored value followed by "Token:" and the guid. The
                        // client must split on "Token:" to separate the two.
                        timeCheckString = timeCheckString + "Token:" + Guid;
                        return timeCheckString;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                // Errors are logged, and the client receives null.
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, "timeCheck Exception: " + ex.Message);
            }
            return null;
        }

        [System.Web.Mvc.HttpPost]
        public string LockUsers(string lockuserjson)
        {
            try
            {
                JObject fj = JObject.Parse(lockuserjson);
                JObject getSessionObj = JObject.Parse(System.Convert.ToString(fj["token"]));
                String acctoken = System.Convert.ToString(getSessionObj["Token"]);
                String guID = System.Convert.ToString(getSessionObj["guid"]);
                string Sessionguid = (string)Session[guID];

                string secondaccessToken = System.Web.HttpContext.Current.Session.SessionID;
                // Any failed check returns null before lockuser is called, so no user is locked.
                if (acctoken != secondaccessToken || guID != Sessionguid || !Request.IsAjaxRequest())//for Session Hijacking
                {
                    return null;
                }
                LockUser logindetail = new LockUser();
                logindetail.User_Id = System.Convert.ToString((fj["UserId"]));
                LockUserApi login = new LockUserApi();
                // The back end's string result is passed to the client unchanged.
                string result = login.lockuser(logindetail);

                if (result != null)
                {
                    return result;

                }
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, "LockUsers Exception: " + ex.Message);
            }
            return null;
        }

        [System.Web.Mvc.HttpPost]
        public string CheckLock(string checklockjson)
        {
            // Declared outside the try blocks so the inner catch can still return the minutes
            // computed so far.
            DateTime returnTimeLock = default(DateTime);
            double returnTime = 0;
            try
            {
                JObject fj = JObject.Parse(checklockjson);
                JObject getSessionObj = JObject.Parse(System.Convert.ToString(fj["token"]));
                String acctoken = System.Convert.ToString(getSessionObj["Token"]);
                String guID = System.Convert.ToString(getSessionObj["guid"]);
                string Sessionguid = (string)Session[guID];

                string secondaccessToken = System.Web.HttpContext.Current.Session.SessionID;
                if (acctoken == secondaccessToken && guID == Sessionguid && Request.IsAjaxRequest())//for Session Hijacking
                {
                    LockUser logindetail = new LockUser();
                    string checktrim = System.Convert.ToString((fj["UserId"]));
                    // The user ID is lowercased before lookup, so it matches only CheckTime keys
                    // stored in lower case.
                    checktrim = checktrim.ToLower();
                    try
                    {
                        //This will give the time the user was locked while he logged in
                        foreach (var dic in LockUser.CheckTime)
                        {
                            if (dic.Key == checktrim)
                            {
                                // If several entries match, the last one wins. If none match, the
                                // time stays at DateTime.MinValue.
                                returnTimeLock = dic.Value;
                            }
                        }
                        DateTime Now = DateTime.Now;
                        // Elapsed minutes since the stored lock time. With no stored entry, the
                        // start is DateTime.MinValue, so the result is very large and passes the
                        // 15-minute test.
                        returnTime = Convert.ToDouble((Now.Subtract(returnTimeLock).TotalMinutes));
                        if (returnTime > 15)//if it has crossed 15 minutes unlock the user and remove the stored time from memory
                        {
                            // The removed pair must match both the key and the stored time. For
                            // example, a lock stored at 10:00 and checked at 10:20 gives 20
                            // minutes, so the entry is removed and the reply starts with "20".
                            LockUser.CheckTime.Remove(new KeyValuePair<string, DateTime>(checktrim, returnTimeLock));
                        }
                        string result = System.Convert.ToString(returnTime);

                        if (result != null)
                        {
                            String Guid = System.Convert.ToString(System.Guid.NewGuid());
                            // The guid used for this call is removed and a new one issued, so each
                            // guid works for only one CheckLock call.
                            Session.Remove(guID);
                            Session[Guid] = Guid;
                            result = result + "Token:" + Guid;
                            return result;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    catch (Exception)
                    {
                        // A failure during the lookup returns only the minutes so far, with no new
                        // token, and the failure is not logged.
                        return System.Convert.ToString(returnTime);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.CRITICAL, ex, "CheckLock Exception: " + ex.Message);
            }
            return null;
        }
    }
}
