/*
 * Exposes user-administration actions that an Ajax front end posts JSON strings to; each returns a
 * JObject built from a business-layer handler's result. Most actions repeat one handshake. The
 * body carries a token object holding the ASP.NET session id and a one-time guid that must already
 * be a Session key. The X-Csrf-Token header must equal Session["SessionHeaderAjax"], and the
 * request must be Ajax. On success many actions delete the used guid, store a fresh one and return
 * it under "Token", which the client sends next. A failed handshake returns null, and an exception
 * is logged and returned as ErrorCode 999999.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using WebRole1.BusinessLayers.UserHandler;
using WebRole1.UIModels.CommonUIModel;
using WebRole1.UIModels.UserUIModel;
using UspStandardWeb.BusinessLayers.Utility;
using WebRole1.BusinessLayers;
using UspStandardWeb.Models;
using UspStandardWeb.Utilities;
using com.honeywell.usp.message.models.errorcode;
using UspStandardWeb.Helpers;
using com.honeywell.usp.message.models.user;
using com.honeywell.usp.common.applicationlogger;
using UspStandardWeb.Filters;

namespace UspStandardWeb.Controllers.ApiControllers
{
    /// <summary>
    /// MVC binds each action's string argument by parameter name (getuserlistjson, data,
    /// changeUserPasswordJson and so on), so the client must post a field with exactly that name;
    /// otherwise the argument is null and JObject.Parse throws into the catch block. Besides the
    /// per-call guid keys, the actions share these Session entries: User, AccessToken,
    /// forgotPasswordUserId, newUserid, changepassword and ChangingPassword. They also read
    /// SessionHeaderAjax, which nothing in this class writes.
    /// </summary>
    public class UserController : Controller
    {
        /// <summary>
        /// log4net logger named after the declaring type and resolved once for the class; the
        /// actions below write their errors through ApplicationLogger.Instance.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns one page of users filtered by comma-separated lists. The JSON supplies start,
        /// RequiredCount, five filter strings, orderByOption, orderByFormat and token. After the
        /// handshake passes, GetUserListApi produces the data and a rotated guid is appended under
        /// Token.
        /// </summary>
        [HttpPost]
        public JObject GetUserList(String getuserlistjson)
        {
            try
            {
                // getuserlistjson is parsed as plain JSON, unlike AddUser and the password
                // actions, which first pass their argument through Decodebase64.
                JObject parsedObject = JObject.Parse(getuserlistjson);
                // Convert.ToInt32 receives null for a missing key and yields 0, so an absent start
                // or RequiredCount becomes 0 rather than failing.
                int start = Convert.ToInt32(parsedObject["start"]);
                int NumberofRecordsPerPage = Convert.ToInt32(parsedObject["RequiredCount"]);
                string status = Convert.ToString(parsedObject["status"]);
                string deviceAssigned = Convert.ToString(parsedObject["deviceAssigned"]);
                string userRole = Convert.ToString(parsedObject["userRole"]);
                string name = Convert.ToString(parsedObject["name"]);
                string username = Convert.ToString(parsedObject["username"]);
                // orderByOption is required: indexing a missing key gives null, and calling
                // ToObject on null throws, which ends in the catch block with ErrorCode 999999.
                UserListOrderByOption orderByOption = parsedObject["orderByOption"].ToObject<UserListOrderByOption>();
                // The explicit Boolean cast also throws when orderByFormat is missing, so both
                // ordering fields must always be sent.
                Boolean orderByFormat = (Boolean)parsedObject["orderByFormat"];
                List<string> statusList = new List<string>();
                List<string> deviceAssignedList = new List<string>();
                List<string> groupsList = new List<string>();
                List<string> nameList = new List<string>();
                List<string> usernameList = new List<string>();
                // Each filter is split only when non-empty, and a missing key converts to "",
                // which leaves its list empty. For example, "x,y" gives ["x","y"], but "x,,y"
                // gives three entries including an empty one. Split keeps empty parts and nothing
                // is trimmed, so "x, y" yields " y" with its leading space.
                if (status != "")
                {
                    statusList = status.Split(',').ToList();
                }
                if (deviceAssigned != "")
                {
                    deviceAssignedList = deviceAssigned.Split(',').ToList();
                }
                if (userRole != "")
                {
                    groupsList = userRole.Split(',').ToList();
                }
                if (name != "")
                {
                    nameList = name.Split(',').ToList();
                }
                if (username != "")
                {
                    usernameList = username.Split(',').ToList();
                }
                // The request model is filled field by field; the userRole filter goes into the
                // model's userRole list, which the local variable calls groupsList.
                UserDetailModel listRequest = new UserDetailModel();
                listRequest.StartIndex = start;
                // IsRequireTotalCount is fixed to true, so every page request asks the handler for
                // the total count as well as the page.
                listRequest.IsRequireTotalCount = true;
                listRequest.RequiredCount = NumberofRecordsPerPage;
                listRequest.status = statusList;
                listRequest.deviceAssigned = deviceAssignedList;
                listRequest.userRole = groupsList;
                listRequest.name = nameList;
                listRequest.username = usernameList;
                listRequest.orderByOption = orderByOption;
                listRequest.orderByFormat = orderByFormat;
                // The handshake inputs are read here. When the X-Csrf-Token header is absent,
                // NameValueCollection.GetValues returns null and FirstOrDefault throws, so the
                // call ends with 999999 rather than null.
                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                // token may arrive either as a nested object or as a string holding JSON.
                // Convert.ToString gives the JSON text of an object and the raw text of a string
                // value, and both reparse here. A missing token converts to "", which makes
                // JObject.Parse throw.
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                // A guid is stored with itself as its value and stays readable only until it is
                // consumed. An unknown or already-used guid reads back as null, so the requestGuid
                // == guid test below fails.
                string guid = (string)Session[requestGuid];


                // All four must hold: the echoed session id, a guid that is still a live Session
                // key, an Ajax request as MVC's IsAjaxRequest judges it, and a header matching the
                // session's stored value. Any mismatch skips the handler entirely.
                if (requestSessionToken == serverSessionToken && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    // A new handler instance is created for every request; nothing is cached on
                    // the controller.
                    WebRole1.BusinessLayers.UserHandler.GetUserListApi userHandler = new WebRole1.BusinessLayers.UserHandler.GetUserListApi();
                    JObject userData = userHandler.GetUserList(listRequest);
                    if (userData != null)
                    {
                        // Serialising and reparsing yields a separate JObject, so adding Token
                        // leaves the handler's object unchanged. JObject.Add throws if the
                        // handler's result already has a Token property, and that surfaces as
                        // 999999.
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        // Rotation: the used guid is removed before a new one is stored, so each
                        // guid authorises one successful call. The new guid is both the Session
                        // key and its value, matching the lookup at the next call; the client must
                        // take ReturnData.Token.guid for its next request.
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);

                        return ReturnData;
                    }
                    else
                    {
                        // A null handler result returns the error object without rotating, so the
                        // guid that was sent stays valid for a retry.
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                // Reached only when the handshake fails. The caller then gets null rather than an
                // error object and must handle the two cases separately.
                return null;
            }
            catch (Exception e)
            {
                // Each action's catch block logs its method name and the exception message,
                // without the stack trace, then returns ErrorCode 999999. Parse failures, missing
                // headers and handler exceptions all end here.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "GetUserList", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 122, "GetUserList Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }

        /// <summary>
        /// Creates a user from a decoded payload. All parsing and model building happen before the
        /// handshake, so malformed input reaches the catch block and returns 999999 even when the
        /// tokens would have been rejected.
        /// </summary>
        [HttpPost]
        public JObject AddUser(String data)
        {
            try
            {

                CommonClass commonObj = new CommonClass();

                // data is passed through CommonClass.Decodebase64, and the text it returns is
                // parsed as JSON. The token object is then read from inside that decoded JSON.
                JObject parsedObject = JObject.Parse(commonObj.Decodebase64(data));

                // Omitted string fields become "" through Convert.ToString, not null, so the
                // handler receives empty strings for any missing name, contact or address field.
                AddUserModel user = new AddUserModel();
                user.UserId = Convert.ToString(parsedObject["UserId"]);
                user.Email = Convert.ToString(parsedObject["Email"]);
                user.FirstName = Convert.ToString(parsedObject["FirstName"]);
                user.MiddleName = Convert.ToString(parsedObject["MiddleName"]);
                user.LastName = Convert.ToString(parsedObject["LastName"]);
                user.Phone = Convert.ToString(parsedObject["Phone"]);
                user.address1 = Convert.ToString(parsedObject["address1"]);
                user.address2 = Convert.ToString(parsedObject["address2"]);
                user.city = Convert.ToString(parsedObject["city"]);
                user.state = Convert.ToString(parsedObject["state"]);
                user.zipcode = Convert.ToString(parsedObject["zipcode"]);
                user.country = Convert.ToString(parsedObject["country"]);

                // supervisor and Picture are set only when the key exists; otherwise the model
                // keeps its default. A key present with a JSON null value still enters the branch,
                // because the indexer returns a null-typed token rather than C# null.
                if (parsedObject["supervisor"] != null)
                {
                    user.Supervisor = Convert.ToString(parsedObject["supervisor"]);
                }
                if (parsedObject["Picture"] != null)
                {
                    // Picture is stored as the UTF-8 bytes of the text exactly as sent, with no
                    // decoding of the string here. A textual image encoding therefore reaches the
                    // handler as the bytes of its characters.
                    user.Picture = Encoding.UTF8.GetBytes(Convert.ToString(parsedObject["Picture"]));
                }
                // Role must be comma-separated integers: "2,5" becomes [2,5]. A missing or empty
                // Role converts to "" and int.Parse throws, as it does for any non-numeric or
                // blank part such as "2,,5".
                user.Role = Convert.ToString(parsedObject["Role"]).Split(',').Select(int.Parse).ToList(); ;

                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                // Same four-part handshake as GetUserList; AddUserApi runs only when it passes.
                if (requestSessionToken == serverSessionToken && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    WebRole1.BusinessLayers.UserHandler.AddUserApi userHandler = new WebRole1.BusinessLayers.UserHandler.AddUserApi();
                    JObject userData = userHandler.AddUser(user);
                    if (userData != null)
                    {
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        // Rotation as in GetUserList: the old guid is removed, and a fresh guid is
                        // stored and returned under Token.
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "AddUser", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 202, "AddUser Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Changes a password through ChangePasswordApi from a decoded payload. This action has no
        /// CustomAntiForgery attribute and never rotates the guid. Success returns a copy of the
        /// handler result without Token, so the submitted guid stays in Session and can be reused.
        /// </summary>
        [HttpPost]
        public JObject OuterChangePassword(string changeUserPasswordJson)
        {
            try
            {
                CommonClass commonObj = new CommonClass();

                JObject parsedObject = JObject.Parse(commonObj.Decodebase64(changeUserPasswordJson));

                // The token is read before the model is built; both come from the same decoded
                // JSON.
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;


                ChangePasswordModel user = new ChangePasswordModel();
                user.UserId = Convert.ToString(parsedObject["UserId"]);
                // OldPassword is taken from the tempPswd key, so the client must send the current
                // password under that name.
                user.OldPassword = Convert.ToString(parsedObject["tempPswd"]);
                user.NewPassword = Convert.ToString(parsedObject["NewPassword"]);
                user.NewPasswordConfirm = Convert.ToString(parsedObject["NewPasswordConfirm"]);

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);

                // Handshake as in GetUserList. A null handler result has no else branch, so both a
                // failed check and a null result fall through to the final return null.
                if (requestSessionToken == serverSessionToken && requestGuid == guid && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    WebRole1.BusinessLayers.UserHandler.ChangePasswordApi userHandler = new WebRole1.BusinessLayers.UserHandler.ChangePasswordApi();
                    JObject userData = userHandler.ChangePassword(user);

                    if (userData != null)
                    {
                        // ErrorCode is converted to ErrorCodeTable before the branch, so a
                        // response without ErrorCode throws here and returns 999999. On a non-zero
                        // code, the string form of that converted value is written into ErrorMsg
                        // on the handler's own object, which is returned as is.
                        var errorCodeMsg = userData["ErrorCode"].ToObject<ErrorCodeTable>();
                        // The comparison uses the string form, so both the number 0 and the text
                        // "0" take the success branch.
                        if (Convert.ToString(userData["ErrorCode"]).Equals("0"))
                        {
                            return JObject.Parse(JsonConvert.SerializeObject(userData));
                        }
                        else
                        {
                            userData["ErrorMsg"] = Convert.ToString(errorCodeMsg);
                            return userData;
                        }

                    }
                }
                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "OuterChangePassword", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 262, "ChangePassword Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Deletes the user named by UserId through DeleteUserApi. A request to delete the user
        /// stored in Session["User"] is refused with ErrorCode 144 before the handshake is checked
        /// at all.
        /// </summary>
        [HttpPost]
        public JObject DeleteUser(string data)
        {
            try
            {

                // data is plain JSON here, with no Decodebase64 step.
                JObject parsedObject = JObject.Parse(data);
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];
                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;


                // Only UserId is passed on; CommonModel carries nothing else from the request.
                CommonModel commonModel = new CommonModel();
                commonModel.UserId = Convert.ToString(parsedObject["UserId"]);

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);

                // The comparison is case-insensitive because both sides are lowered. UserId is
                // never null, since a missing key becomes "". When Session["User"] is unset, its
                // side is null, the test is false, and the request goes on to the handshake.
                // Example: UserId "Operator1" with Session["User"] "operator1" returns 144.
                if (commonModel.UserId?.ToLower() == Session["User"]?.ToString()?.ToLower())
                {
                    return new JObject { ["ErrorCode"] = 144 };
                }
                // Same four-part handshake as GetUserList; the delete runs only when it passes.
                if (requestSessionToken == serverSessionToken && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    WebRole1.BusinessLayers.UserHandler.DeleteUserApi userHandler = new WebRole1.BusinessLayers.UserHandler.DeleteUserApi();
                    JObject userData = userHandler.DeleteUser(commonModel);

                    if (userData != null)
                    {
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);

                        return ReturnData;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "DeleteUser", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 324, "DeleteUser Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Unlocks the account named by UserId through unlockUserApi after the standard handshake,
        /// then rotates the guid. It has no self check against Session["User"], unlike DeleteUser
        /// and DeactivateUser.
        /// </summary>
        [HttpPost]
        public JObject UnlockUser(string data)
        {
            try
            {

                JObject parsedObject = JObject.Parse(data);

                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];


                // The handler receives a CommonModel holding only UserId.
                CommonModel commonModel = new CommonModel();
                commonModel.UserId = Convert.ToString(parsedObject["UserId"]);

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);

                // Handshake as in GetUserList; a failure returns null and leaves the guid in
                // place.
                if (requestSessionToken == serverSessionToken && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    UspStandardWeb.BusinessLayers.UserHandler.unlockUserApi userHandler = new UspStandardWeb.BusinessLayers.UserHandler.unlockUserApi();
                    JObject userData = userHandler.UnlockUser(commonModel);
                    if (userData != null)
                    {
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;

                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "UnlockUser", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 379, "UnlockUser Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Changes a user's activation state through DeactivateUserApi. It refuses with 144 when
        /// the target is the session's own user, and rotates the guid on success.
        /// </summary>
        [HttpPost]
        public JObject DeactivateUser(string deactivateData)
        {
            try
            {
                JObject parsedObject = JObject.Parse(deactivateData);
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];
                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;


                // The user id is read from UserId but stored in the model's userName field.
                UspStandardWeb.UIModels.UserUIModel.ActivateUserModel activateUserModel = new UspStandardWeb.UIModels.UserUIModel.ActivateUserModel();
                activateUserModel.userName = Convert.ToString(parsedObject["UserId"]);
                // The flag comes from DeactivateStatus and is copied unchanged into
                // activateStatus. The cast throws when the key is missing, giving 999999 before
                // the self check runs.
                activateUserModel.activateStatus = (Boolean)(parsedObject["DeactivateStatus"]);

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);

                // Same case-insensitive self check as DeleteUser, also evaluated before the
                // handshake.
                if (activateUserModel.userName?.ToLower() == Session["User"]?.ToString()?.ToLower())
                {
                    return new JObject { ["ErrorCode"] = 144 };
                }

                // Handshake as in GetUserList; only a passing request reaches the handler.
                if (requestSessionToken == serverSessionToken && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    UspStandardWeb.BusinessLayers.UserHandler.DeactivateUserApi userHandler = new UspStandardWeb.BusinessLayers.UserHandler.DeactivateUserApi();
                    JObject userData = userHandler.DeactivateUser(activateUserModel);
                    if (userData != null)
                    {
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);

                        return ReturnData;

                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "DeactivateUser", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 442, "DeactivateUser Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Fetches one user's record via GetUserApi. It tolerates an absent token key, leaves the
        /// X-Csrf-Token value out of its condition, never rotates the guid, and may record the user
        /// in Session["User"].
        /// </summary>
        [HttpPost]
        public JObject GetUser(string data)
        {
            try
            {
                string requestSessionToken = "";
                string guid = "";
                string requestGuid = "";
                JObject parsedObject = JObject.Parse(data);
                // Without a token, all three token strings stay "". The empty requestSessionToken
                // cannot equal the ASP.NET session id, so the check fails and the method returns
                // null rather than throwing as the other actions do.
                if (parsedObject["token"] == null)
                {
                    guid = "";
                }
                else
                {
                    JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                    requestSessionToken = Convert.ToString(requestToken["Token"]);
                    requestGuid = Convert.ToString(requestToken["guid"]);
                    guid = (string)Session[requestGuid];
                }

                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;


                // The model is built regardless of the handshake, but it is used only when the
                // check passes.
                CommonModel user = new CommonModel();
                user.UserId = Convert.ToString(parsedObject["UserId"]);

                Request.Headers.GetValues("X-Csrf-Token");

                // Only the session id, the guid and the Ajax flag are compared; no header value
                // takes part.
                if (requestSessionToken == serverSessionToken && requestGuid == guid && Request.IsAjaxRequest())
                {
                    // When Continue is true, the requested UserId becomes Session["User"], the
                    // value DeleteUser and DeactivateUser compare against. It is written after the
                    // handshake but before the handler call, so it stays set even if GetUserApi
                    // returns null.
                    if (Convert.ToBoolean(parsedObject["Continue"]))
                    {
                        Session["User"] = Convert.ToString(parsedObject["UserId"]);
                    }
                    WebRole1.BusinessLayers.UserHandler.GetUserApi userHandler = new WebRole1.BusinessLayers.UserHandler.GetUserApi();
                    JObject userData = userHandler.GetUser(user);
                    // The result is returned without Token and the guid remains in Session, so the
                    // same guid can authorise further calls.
                    if (userData != null)
                    {
                        return JObject.Parse(JsonConvert.SerializeObject(userData));
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "GetUser", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 508, "GetUser Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Same lookup as GetUser, but the token key is required and the full handshake including
        /// the header check applies. Session["User"] is set from UserId when Continue is true
        /// before the token is parsed or checked. It is therefore written even for requests that
        /// then return null or 999999.
        /// </summary>
        [HttpPost]
        public JObject OuterGetUser(string data)
        {
            try
            {

                JObject parsedObject = JObject.Parse(data); if (Convert.ToBoolean(parsedObject["Continue"]))
                {
                    Session["User"] = Convert.ToString(parsedObject["UserId"]);
                }

                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;


                CommonModel user = new CommonModel();
                user.UserId = Convert.ToString(parsedObject["UserId"]);

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);

                // Handshake as in GetUserList; as in GetUser, success returns the data without
                // rotating the guid.
                if (requestSessionToken == serverSessionToken && requestGuid == guid && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    WebRole1.BusinessLayers.UserHandler.GetUserApi userHandler = new WebRole1.BusinessLayers.UserHandler.GetUserApi();
                    JObject userData = userHandler.GetUser(user);
                    if (userData != null)
                    {
                        return JObject.Parse(JsonConvert.SerializeObject(userData));
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "OuterGetUser", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 560, "GetUser Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Checks a user id through IsUserExistedApi. The token is read from the capitalised Token
        /// key, as in ResetPasswordUser, CheckSecurityQuestions and several Outer actions; sending
        /// it as token converts to "" and throws.
        /// </summary>
        [HttpPost]
        public JObject IsUserExisted(String data)
        {
            try
            {

                JObject parsedObject = JObject.Parse(data);
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["Token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                // Only UserId is passed to the handler; the other fields of the request are used
                // for the handshake alone.
                CommonModel user = new CommonModel();
                user.UserId = Convert.ToString(parsedObject["UserId"]);

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                string serverSessionToken =  System.Web.HttpContext.Current.Session.SessionID;


                if (requestSessionToken == serverSessionToken && requestGuid == guid && requestGuid == guid && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    IsUserExistedApi userBL = new IsUserExistedApi();
                    JObject userData = userBL.IsUserExisted(user);
                    if (userData != null)
                    {
                        // ErrorCode must parse as an integer; a missing code converts to "" and
                        // Int32.Parse throws. With code 100, the id is stored twice, under
                        // forgotPasswordUserId and newUserid.
                        if (Int32.Parse(Convert.ToString(userData["ErrorCode"])) == 100)
                        {
                            Session["forgotPasswordUserId"] = Convert.ToString(parsedObject["UserId"]);
                            Session["newUserid"] = Convert.ToString(parsedObject["UserId"]);

                        }
                        // Session["AccessToken"] is replaced on every non-null result, whatever
                        // the ErrorCode. When the handler returns no AccessToken, the session
                        // value becomes "".
                        Session.Remove("AccessToken");
                        Session["AccessToken"] = Convert.ToString(userData["AccessToken"]);
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;

            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "IsUserExisted", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 624, "IsUserExisted Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }

        /// <summary>
        /// Returns a user's roles from GetRolesByUserIdApi after the handshake, and rotates the
        /// guid. An ErrorCode of 100 also stores the id in Session["forgotPasswordUserId"]; unlike
        /// IsUserExisted, it leaves newUserid and AccessToken untouched.
        /// </summary>
        [HttpPost]
        public JObject GetRoleByUserId(String data)
        {
            try
            {

                JObject parsedObject = JObject.Parse(data);

                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                // The handler receives only the UserId from the request.
                CommonModel user = new CommonModel();
                user.UserId = Convert.ToString(parsedObject["UserId"]);

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;


                if (requestSessionToken == serverSessionToken && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    UspStandardWeb.BusinessLayers.UserHandler.GetRolesByUserIdApi userBL = new UspStandardWeb.BusinessLayers.UserHandler.GetRolesByUserIdApi();
                    JObject userData = userBL.getrolesByUserId(user);
                    if (userData != null)
                    {
                        // As in IsUserExisted, a missing or non-numeric ErrorCode makes
                        // Int32.Parse throw, and the caller gets 999999 instead of the roles.
                        if (Int32.Parse(Convert.ToString(userData["ErrorCode"])) == 100)
                        {
                            Session["forgotPasswordUserId"] = Convert.ToString(parsedObject["UserId"]);
                        }
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "GetRoleByUserId", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 681, "GetRoleByUserId Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }

        /// <summary>
        /// Same flow and same handler as GetRoleByUserId, except that the token object is read from
        /// the capitalised Token key.
        /// </summary>
        [HttpPost]
        public JObject OuterGetRoleByUserId(String data)
        {
            try
            {

                JObject parsedObject = JObject.Parse(data);

                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["Token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                CommonModel user = new CommonModel();
                user.UserId = Convert.ToString(parsedObject["UserId"]);

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                string serverSessionToken =  System.Web.HttpContext.Current.Session.SessionID;

                if (requestSessionToken == serverSessionToken && requestGuid == guid && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    UspStandardWeb.BusinessLayers.UserHandler.GetRolesByUserIdApi userBL = new UspStandardWeb.BusinessLayers.UserHandler.GetRolesByUserIdApi();
                    JObject userData = userBL.getrolesByUserId(user);
                    if (userData != null)
                    {
                        // Code 100 sets only forgotPasswordUserId, exactly as in GetRoleByUserId.
                        if (Int32.Parse(Convert.ToString(userData["ErrorCode"])) == 100)
                        {
                            Session["forgotPasswordUserId"] = Convert.ToString(parsedObject["UserId"]);
                        }
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "OuterGetRoleByUserId", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 739, "GetRoleByUserId Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }

        /// <summary>
        /// Sets a new password for UserId through ResetPasswordApi from a decoded payload, with the
        /// token under Token. It sends no old password and inspects no ErrorCode: any non-null
        /// handler result is returned with a rotated guid.
        /// </summary>
        [HttpPost]
        public JObject ResetPasswordUser(string data)
        {
            try
            {
                CommonClass commonObj = new CommonClass();
                JObject parsedObject = JObject.Parse(commonObj.Decodebase64(data));
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["Token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                // Only UserId, NewPassword and NewPasswordConfirm are copied; no comparison of the
                // two new values happens in this action.
                ResetPasswordModel reset = new ResetPasswordModel();
                reset.UserId = Convert.ToString(parsedObject["UserId"]);
                reset.NewPassword = Convert.ToString(parsedObject["NewPassword"]);
                reset.NewPasswordConfirm = Convert.ToString(parsedObject["NewPasswordConfirm"]);
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;
                
                // Handshake as in GetUserList; the reset runs only when it passes.
                if (requestSessionToken == serverSessionToken && requestGuid == guid && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {

                    WebRole1.BusinessLayers.UserHandler.ResetPasswordApi userHandler = new WebRole1.BusinessLayers.UserHandler.ResetPasswordApi();
                    JObject userData = userHandler.ResetPasswordUserApi(reset);

                    if (userData != null)
                    {
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "ResetPasswordUser", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 798, "ResetPasswordUser Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Same decoding, token key, model and ResetPasswordApi call as ResetPasswordUser; only the
        /// names in its catch log entry differ.
        /// </summary>
        [HttpPost]
        public JObject OuterResetPasswordUser(string data)
        {
            try
            {
                CommonClass commonObj = new CommonClass();
                JObject parsedObject = JObject.Parse(commonObj.Decodebase64(data));
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["Token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];
                ResetPasswordModel reset = new ResetPasswordModel();
                reset.UserId = Convert.ToString(parsedObject["UserId"]);
                reset.NewPassword = Convert.ToString(parsedObject["NewPassword"]);
                reset.NewPasswordConfirm = Convert.ToString(parsedObject["NewPasswordConfirm"]);

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                string serverSessionToken =  System.Web.HttpContext.Current.Session.SessionID;

                // Handshake as in GetUserList; a failure returns null without touching Session.
                if (requestSessionToken == serverSessionToken && requestGuid == guid && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {

                    WebRole1.BusinessLayers.UserHandler.ResetPasswordApi userHandler = new WebRole1.BusinessLayers.UserHandler.ResetPasswordApi();
                    JObject userData = userHandler.ResetPasswordUserApi(reset);

                    if (userData != null)
                    {
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);

                        return ReturnData;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "OuterResetPasswordUser", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 856, "ResetPasswordUser Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Updates a user's full record through UpdateUserApi.UpdateUser. The body runs no
        /// session-id, guid, Ajax or header comparison, returns no Token, and leaves Session
        /// untouched. The CustomAntiForgery attribute is the check declared on this action.
        /// </summary>
        [CustomAntiForgery]
        [HttpPost]
        public JObject UpdateUser(string data)
        {
            try
            {
                CommonClass commonObj = new CommonClass();
                // The payload is decoded and parsed just as in AddUser, but no token is read from
                // it.
                JObject parsedObject = JObject.Parse(commonObj.Decodebase64(data));

                UpdateUserModel user = new UpdateUserModel();
                user.UserId = Convert.ToString(parsedObject["UserId"]);
                user.Email = Convert.ToString(parsedObject["Email"]);
                // defaultrole is optional: when it is absent or "", DefaultRole stays unset.
                // Otherwise it is parsed like Role, so "3" becomes [3] and "3,x" throws.
                if (parsedObject["defaultrole"] != null && !Convert.ToString(parsedObject["defaultrole"]).Equals(""))
                {
                    user.DefaultRole = Convert.ToString(parsedObject["defaultrole"]).Split(',').Select(int.Parse).ToList();
                }
                // Role has no guard, so an update without a numeric Role list ends in the catch
                // block with 999999.
                user.Role = Convert.ToString(parsedObject["Role"]).Split(',').Select(int.Parse).ToList();
                user.FirstName = Convert.ToString(parsedObject["FirstName"]);
                user.MiddleName = Convert.ToString(parsedObject["MiddleName"]);
                user.LastName = Convert.ToString(parsedObject["LastName"]);
                user.Phone = Convert.ToString(parsedObject["Phone"]);
                user.address1 = Convert.ToString(parsedObject["address1"]);
                user.address2 = Convert.ToString(parsedObject["address2"]);
                user.city = Convert.ToString(parsedObject["city"]);
                user.country = Convert.ToString(parsedObject["country"]);
                user.zipcode = Convert.ToString(parsedObject["zipcode"]);
                user.state = Convert.ToString(parsedObject["state"]);

                // supervisor and Picture follow the same present-key rule and UTF-8 byte
                // conversion as in AddUser.
                if (parsedObject["supervisor"] != null)
                {
                    user.Supervisor = Convert.ToString(parsedObject["supervisor"]);
                }
                if (parsedObject["Picture"] != null)
                {
                    user.Picture = Encoding.UTF8.GetBytes(Convert.ToString(parsedObject["Picture"]));
                }
                WebRole1.BusinessLayers.UserHandler.UpdateUserApi userHandler = new WebRole1.BusinessLayers.UserHandler.UpdateUserApi();
                JObject userData = userHandler.UpdateUser(user);
                if (userData != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(userData));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "UpdateUser", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 917, "UpdateUser Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Builds the same model as UpdateUser, minus the supervisor field, and sends it to
        /// UpdateUserApi.UpdateBasicUserProfile. Role is still parsed without a guard, so a basic
        /// profile update must also carry a numeric Role list.
        /// </summary>
        [CustomAntiForgery]
        [HttpPost]
        public JObject UpdateBasicUserProfile(string data)
        {
            try
            {
                CommonClass commonObj = new CommonClass();
                JObject parsedObject = JObject.Parse(commonObj.Decodebase64(data));

                UpdateUserModel user = new UpdateUserModel();
                user.UserId = Convert.ToString(parsedObject["UserId"]);
                user.Email = Convert.ToString(parsedObject["Email"]);
                if (parsedObject["defaultrole"] != null && !Convert.ToString(parsedObject["defaultrole"]).Equals(""))
                {
                    user.DefaultRole = Convert.ToString(parsedObject["defaultrole"]).Split(',').Select(int.Parse).ToList();
                }
                user.Role = Convert.ToString(parsedObject["Role"]).Split(',').Select(int.Parse).ToList();
                user.FirstName = Convert.ToString(parsedObject["FirstName"]);
                user.MiddleName = Convert.ToString(parsedObject["MiddleName"]);
                user.LastName = Convert.ToString(parsedObject["LastName"]);
                user.Phone = Convert.ToString(parsedObject["Phone"]);
                user.address1 = Convert.ToString(parsedObject["address1"]);
                user.address2 = Convert.ToString(parsedObject["address2"]);
                user.city = Convert.ToString(parsedObject["city"]);
                user.country = Convert.ToString(parsedObject["country"]);
                user.zipcode = Convert.ToString(parsedObject["zipcode"]);
                user.state = Convert.ToString(parsedObject["state"]);

                // Picture, when present, is converted to UTF-8 bytes of its text as in AddUser.
                if (parsedObject["Picture"] != null)
                {
                    user.Picture = Encoding.UTF8.GetBytes(Convert.ToString(parsedObject["Picture"]));
                }
                WebRole1.BusinessLayers.UserHandler.UpdateUserApi userHandler = new WebRole1.BusinessLayers.UserHandler.UpdateUserApi();
                JObject userData = userHandler.UpdateBasicUserProfile(user);
                if (userData != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(userData));
                }
                else
                {
                    return JObject.Parse("{\"ErrorCode\":999999}");
                }
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "UpdateBasicUserProfile", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 971, "UpdateUser Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Stores a user's security questions and answers through SaveUserSecurityQuestions. It
        /// combines the CustomAntiForgery attribute with the full handshake and rotates the guid on
        /// success.
        /// </summary>
        [CustomAntiForgery]
        [HttpPost]
        public JObject SaveUserSecurityQuestionsApi(String securityQuestionAnswerJson)
        {
            try
            {
                CommonClass commonObj = new CommonClass();
                JObject parsedObject = JObject.Parse(commonObj.Decodebase64(securityQuestionAnswerJson));

                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                // Three parallel lists are built so that index i in question, answer and
                // questionId always comes from the same questionAnswer element.
                List<string> question = new List<string>();
                List<string> answer = new List<string>();
                List<int> questionId = new List<int>();

                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                if (requestSessionToken == serverSessionToken && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {

                    // The user id key is lowercase userid here, not UserId as in most other
                    // actions.
                    String _userId = Convert.ToString(parsedObject["userid"]);
                    // questionAnswer must be an array; a missing key gives null and Count throws.
                    // Example: [{"question":"Q1","answer":"A1","questionsId":4}] yields ["Q1"],
                    // ["A1"] and [4]. A missing questionsId becomes 0 through Convert.ToInt32, and
                    // an empty array sends three empty lists.
                    int length = parsedObject["questionAnswer"].Count();
                    for (int i = 0; i < length; i++)
                    {
                        question.Add(Convert.ToString(parsedObject["questionAnswer"][i]["question"]));
                        answer.Add(Convert.ToString(parsedObject["questionAnswer"][i]["answer"]));
                        questionId.Add(Convert.ToInt32(parsedObject["questionAnswer"][i]["questionsId"]));
                    }

                    UspStandardWeb.BusinessLayers.UserHandler.SaveUserSecurityQuestions reset = new UspStandardWeb.BusinessLayers.UserHandler.SaveUserSecurityQuestions();
                    JObject userData = reset.SaveSecurityQuestionApi(question, answer, _userId, questionId);
                    if (userData != null)
                    {
                        // The response is declared UTF-8 before the JObject is written, which
                        // matters for question and answer text outside ASCII.
                        Response.Charset = "UTF-8";
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "SaveUserSecurityQuestionsApi", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1039, "SaveUserSecurityQuestionsApi Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Changes a password through ChangePasswordApi, under the CustomAntiForgery attribute and
        /// the full handshake. Only ErrorCode 0 rotates the guid. Any other code returns the
        /// handler's object with ErrorMsg added and leaves the submitted guid valid for a retry.
        /// </summary>
        [CustomAntiForgery]
        [HttpPost]
        public JObject ChangePassword(string changeUserPasswordJson)
        {
            try
            {
                CommonClass commonObj = new CommonClass();
                JObject parsedObject = JObject.Parse(commonObj.Decodebase64(changeUserPasswordJson));
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;


                ChangePasswordModel user = new ChangePasswordModel();
                user.UserId = Convert.ToString(parsedObject["UserId"]);
                // As in OuterChangePassword, the current password comes from the tempPswd key.
                user.OldPassword = Convert.ToString(parsedObject["tempPswd"]);

                user.NewPassword = Convert.ToString(parsedObject["NewPassword"]);
                user.NewPasswordConfirm = Convert.ToString(parsedObject["NewPasswordConfirm"]);

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                if (requestSessionToken == serverSessionToken && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    WebRole1.BusinessLayers.UserHandler.ChangePasswordApi userHandler = new WebRole1.BusinessLayers.UserHandler.ChangePasswordApi();
                    JObject userData = userHandler.ChangePassword(user);
                    if (userData != null)
                    {
                        // A missing ErrorCode throws here. A non-zero code is converted through
                        // ErrorCodeTable and written into ErrorMsg, just as in
                        // OuterChangePassword.
                        var errorCodeMsg = userData["ErrorCode"].ToObject<ErrorCodeTable>();
                        // Both the number 0 and the text "0" count as success, because the string
                        // forms are compared.
                        if (Convert.ToString(userData["ErrorCode"]).Equals("0"))
                        {
                            JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                            Session.Remove(requestGuid);
                            JObject token = new JObject();
                            var generatedGuid = Convert.ToString(Guid.NewGuid());
                            token.Add("Token", requestSessionToken);
                            token.Add("guid", generatedGuid);
                            Session[generatedGuid] = generatedGuid;
                            ReturnData.Add("Token", token);
                            return ReturnData;
                        }
                        else
                        {
                            userData["ErrorMsg"] = Convert.ToString(errorCodeMsg);
                            return userData;
                        }
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "ChangePassword", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1107, "ChangePassword Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Lists every role from GetRolesApi after the handshake. Only the token is read from the
        /// request, and the result is returned without rotation, so the guid stays reusable.
        /// </summary>
        [HttpPost]
        public JObject GetAllRolesApi(String getAllRolesJson)
        {
            try
            {
                JObject parsedObject = JObject.Parse(getAllRolesJson);
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;
                if (requestSessionToken == serverSessionToken && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    // getAllRolesList takes no arguments; the result does not depend on anything
                    // in the request.
                    UspStandardWeb.BusinessLayers.UserHandler.GetRolesApi userBL = new UspStandardWeb.BusinessLayers.UserHandler.GetRolesApi();
                    JObject userData = userBL.getAllRolesList();
                    if (userData != null)
                    {
                        return JObject.Parse(JsonConvert.SerializeObject(userData));
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "GetAllRolesApi", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1152, "GetAllRolesApi Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Same as GetAllRolesApi, except that the token is read from the capitalised Token key.
        /// </summary>
        [HttpPost]
        public JObject OuterGetAllRolesApi(String getAllRolesJson)
        {
            try
            {
                JObject parsedObject = JObject.Parse(getAllRolesJson);
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["Token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                string serverSessionToken =  System.Web.HttpContext.Current.Session.SessionID;
                if (requestSessionToken == serverSessionToken && requestGuid == guid && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    UspStandardWeb.BusinessLayers.UserHandler.GetRolesApi userBL = new UspStandardWeb.BusinessLayers.UserHandler.GetRolesApi();
                    JObject userData = userBL.getAllRolesList();
                    if (userData != null)
                    {
                        return JObject.Parse(JsonConvert.SerializeObject(userData));
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "OuterGetAllRolesApi", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1197, "GetAllRolesApi Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Returns the list of selectable security questions from GetSecurityQuestionsListApi after
        /// the handshake, and rotates the guid on success. Nothing but the token is read from the
        /// request.
        /// </summary>
        [HttpPost]
        public JObject GetSecurityQuestionsApi(String getSecurityQuestionsJson)
        {

            try
            {
                JObject parsedObject = JObject.Parse(getSecurityQuestionsJson);
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];
                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                if (requestSessionToken == serverSessionToken && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    // The handler is called without arguments, so every caller that passes the
                    // handshake gets the same list.
                    UspStandardWeb.BusinessLayers.UserHandler.GetSecurityQuestionsListApi userBL = new UspStandardWeb.BusinessLayers.UserHandler.GetSecurityQuestionsListApi();
                    JObject userData = userBL.GetSecurityQuestionsList();
                    if (userData != null)
                    {
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);

                        return ReturnData;

                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "GetSecurityQuestionsApi", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1250, "GetSecurityQuestionsApi Exception: " + e.Message, "");

                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }

        /// <summary>
        /// Same flow and handler as GetSecurityQuestionsApi, with the token read from the
        /// capitalised Token key.
        /// </summary>
        [HttpPost]
        public JObject OuterGetSecurityQuestionsApi(String getSecurityQuestionsJson)
        {
            try
            {
                JObject parsedObject = JObject.Parse(getSecurityQuestionsJson);
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["Token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];
                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                if (requestSessionToken == serverSessionToken && requestGuid == guid && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    UspStandardWeb.BusinessLayers.UserHandler.GetSecurityQuestionsListApi userBL = new UspStandardWeb.BusinessLayers.UserHandler.GetSecurityQuestionsListApi();
                    JObject userData = userBL.GetSecurityQuestionsList();
                    if (userData != null)
                    {
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);

                        return ReturnData;

                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "OuterGetSecurityQuestionsApi", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1303, "GetSecurityQuestionsApi Exception: " + e.Message, "");

                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }

        /// <summary>
        /// Returns a first name from GetUserFirstNameApi, which receives no arguments from this
        /// action. Only the Ajax flag and the X-Csrf-Token header are checked; no token or guid is
        /// read and nothing is rotated.
        /// </summary>
        [HttpPost]
        public JObject GetUserFirstName()
        {

            try
            {
                // A missing header makes GetValues return null and FirstOrDefault throw, so that
                // case returns 999999 rather than null.
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                if (Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    UspStandardWeb.BusinessLayers.UserHandler.GetUserFirstNameApi userBL = new UspStandardWeb.BusinessLayers.UserHandler.GetUserFirstNameApi();
                    JObject userData = userBL.GetUserFirstName();
                    if (userData != null)
                    {
                        return JObject.Parse(JsonConvert.SerializeObject(userData));

                    }
                    else
                    {
                        // A null handler result returns null, not 999999, so callers see the same
                        // null as for a failed header check.
                        return null;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "GetUserFirstName", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1338, "GetUserFirstName Exception: " + e.Message, "");

                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }

        /// <summary>
        /// Same flow as SaveUserSecurityQuestionsApi, including the lowercase token and userid
        /// keys, the parallel lists and the UTF-8 charset, but without the CustomAntiForgery
        /// attribute.
        /// </summary>
        [HttpPost]
        public JObject OuterSaveUserSecurityQuestionsApi(String securityQuestionAnswerJson)
        {
            try
            {
                CommonClass commonObj = new CommonClass();
                JObject parsedObject = JObject.Parse(commonObj.Decodebase64(securityQuestionAnswerJson));

                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                List<string> question = new List<string>();
                List<string> answer = new List<string>();
                List<int> questionId = new List<int>();

                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                if (requestSessionToken == serverSessionToken && requestGuid == guid && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {

                    String _userId = Convert.ToString(parsedObject["userid"]);
                    // Each questionAnswer element is copied into the three parallel lists by
                    // index, exactly as in SaveUserSecurityQuestionsApi.
                    int length = parsedObject["questionAnswer"].Count();
                    for (int i = 0; i < length; i++)
                    {
                        question.Add(Convert.ToString(parsedObject["questionAnswer"][i]["question"]));
                        answer.Add(Convert.ToString(parsedObject["questionAnswer"][i]["answer"]));
                        questionId.Add(Convert.ToInt32(parsedObject["questionAnswer"][i]["questionsId"]));
                    }

                    UspStandardWeb.BusinessLayers.UserHandler.SaveUserSecurityQuestions reset = new UspStandardWeb.BusinessLayers.UserHandler.SaveUserSecurityQuestions();
                    JObject userData = reset.SaveSecurityQuestionApi(question, answer, _userId, questionId);
                    if (userData != null)
                    {

                        Response.Charset = "UTF-8";
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "OuterSaveUserSecurityQuestionsApi", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1404, "SaveUserSecurityQuestionsApi Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Returns the questions a given user has set, via
        /// GetUserSecurityQuestionsApi.GetUserDefinedSecurityQuestions. UserId is read only after
        /// the handshake passes, and the response is marked UTF-8 and carries a rotated guid.
        /// </summary>
        [HttpPost]
        public JObject GetUserSecirutyQuestion(String getUserSecurityQuestionJson)
        {
            try
            {
                JObject parsedObject = JObject.Parse(getUserSecurityQuestionJson);
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                if (requestSessionToken == serverSessionToken && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    String _userId = Convert.ToString(parsedObject["UserId"]);
                    CommonModel user = new CommonModel();
                    user.UserId = _userId;

                    // The handler receives a CommonModel holding only UserId, which is "" when the
                    // key is missing.
                    UspStandardWeb.BusinessLayers.UserHandler.GetUserSecurityQuestionsApi userBL = new UspStandardWeb.BusinessLayers.UserHandler.GetUserSecurityQuestionsApi();

                    JObject userData = userBL.GetUserDefinedSecurityQuestions(user);
                    if (userData != null)
                    {
                        Response.Charset = "UTF-8";
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;

                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "GetUserSecirutyQuestion", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1461, "GetUserSecirutyQuestion Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Same as GetUserSecirutyQuestion, with the token read from the capitalised Token key.
        /// </summary>
        [HttpPost]
        public JObject OuterGetUserSecirutyQuestion(String getUserSecurityQuestionJson)
        {
            try
            {
                JObject parsedObject = JObject.Parse(getUserSecurityQuestionJson);
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["Token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                if (requestSessionToken == serverSessionToken && requestGuid == guid && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {
                    String _userId = Convert.ToString(parsedObject["UserId"]);
                    CommonModel user = new CommonModel();
                    user.UserId = _userId;

                    UspStandardWeb.BusinessLayers.UserHandler.GetUserSecurityQuestionsApi userBL = new UspStandardWeb.BusinessLayers.UserHandler.GetUserSecurityQuestionsApi();

                    JObject userData = userBL.GetUserDefinedSecurityQuestions(user);
                    if (userData != null)
                    {
                        Response.Charset = "UTF-8";
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;

                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "OuterGetUserSecirutyQuestion", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1517, "GetUserSecirutyQuestion Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
        /// <summary>
        /// Reads a user's folder paths through UserFolderPathsApi. MVC binds the request fields
        /// into GetUserFolderPathsHeader instead of a JSON string. Validation goes through
        /// Helper.IsValidRequest on the header's Token rather than the session guid handshake, and
        /// nothing in Session changes.
        /// </summary>
        [HttpPost]
        public JObject GetUserFolderPaths(GetUserFolderPathsHeader getUserFolderPathsHeader)
        {
            try
            {
                // Checks run in this order: a blank Token returns null, an empty UserId returns an
                // INVALID_INPUTDATA error, and only then is the token validated, so a request
                // missing both gets null. Token uses IsNullOrWhiteSpace but UserId uses
                // IsNullOrEmpty, so an all-space UserId passes.
                if (String.IsNullOrWhiteSpace(getUserFolderPathsHeader.Token))
                {
                    return null;
                }
                else if (String.IsNullOrEmpty(getUserFolderPathsHeader.UserId))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new MissingInputParameter<ErrorCodeTable>(ErrorCodeTable.INVALID_INPUTDATA)));
                }
                else if (!Helper.IsValidRequest(getUserFolderPathsHeader.Token))
                {
                    // A token rejected by Helper.IsValidRequest produces an UNAUTHORISED_OPERATION
                    // error object, serialised and reparsed into a JObject.
                    return JObject.Parse(JsonConvert.SerializeObject(new Unauthorized<ErrorCodeTable>(ErrorCodeTable.UNAUTHORISED_OPERATION)));
                }
                UspStandardWeb.BusinessLayers.UserHandler.UserFolderPathsApi userFolderPathsApi = new UspStandardWeb.BusinessLayers.UserHandler.UserFolderPathsApi();

                // A new OperationId is generated for every call and handed to the handler with the
                // request.
                Guid OperationId = Guid.NewGuid();
                JObject responseData = userFolderPathsApi.GetUserFolderPaths(getUserFolderPathsHeader, OperationId);
                if (responseData != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(responseData));
                }
                else
                {
                    // A null handler result is passed on as null, not as 999999.
                    return null;
                }
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "GetUserFolderPaths", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1561, "GetUserFolderPaths Exception: " + e.Message, "");

                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
        /// <summary>
        /// Write counterpart of GetUserFolderPaths: the same three guards in the same order, then
        /// UserFolderPathsApi.SetUserFolderPaths with a fresh OperationId.
        /// </summary>
        [HttpPost]
        public JObject SaveUserFolderPaths(SaveUserFolderPathsHeader setUserFolderPaths)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(setUserFolderPaths.Token))
                {
                    return null;
                }
                else if (String.IsNullOrEmpty(setUserFolderPaths.UserId))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new MissingInputParameter<ErrorCodeTable>(ErrorCodeTable.INVALID_INPUTDATA)));
                }
                else if (!Helper.IsValidRequest(setUserFolderPaths.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new Unauthorized<ErrorCodeTable>(ErrorCodeTable.UNAUTHORISED_OPERATION)));
                }
                UspStandardWeb.BusinessLayers.UserHandler.UserFolderPathsApi userFolderPathsApi = new UspStandardWeb.BusinessLayers.UserHandler.UserFolderPathsApi();

                Guid OperationId = Guid.NewGuid();
                JObject responseData = userFolderPathsApi.SetUserFolderPaths(setUserFolderPaths, OperationId);
                if (responseData != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(responseData));
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "SaveUserFolderPaths", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1603, "GetUserFolderPaths Exception: " + e.Message, "");

                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        /// <summary>
        /// Verifies a user's answers through CheckUserSecurityQuestionsApi. It has no verb
        /// attribute, so MVC lets any HTTP method reach it. The payload is decoded, the token is
        /// read from Token, and the question data is collected as in SaveUserSecurityQuestionsApi.
        /// </summary>
        public JObject CheckSecurityQuestions(String _CheckSecurityQuestionsJson)
        {

            try
            {
                CommonClass commonObj = new CommonClass();
                JObject parsedObject = JObject.Parse(commonObj.Decodebase64(_CheckSecurityQuestionsJson));

                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["Token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];

                List<string> question = new List<string>();
                List<string> answer = new List<string>();
                List<int> questionId = new List<int>();
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);

                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;

                if (requestSessionToken == serverSessionToken && requestGuid == guid && requestGuid == guid && Request.IsAjaxRequest() && _SessionHeaderAjax == clientToken)
                {

                    // The lowercase userid key and the questionAnswer array have the same shape as
                    // the save actions expect.
                    String _userId = Convert.ToString(parsedObject["userid"]);
                    int length = parsedObject["questionAnswer"].Count();
                    for (int i = 0; i < length; i++)
                    {
                        question.Add(Convert.ToString(parsedObject["questionAnswer"][i]["question"]));
                        answer.Add(Convert.ToString(parsedObject["questionAnswer"][i]["answer"]));
                        questionId.Add(Convert.ToInt32(parsedObject["questionAnswer"][i]["questionsId"]));
                    }

                    UspStandardWeb.BusinessLayers.UserHandler.CheckUserSecurityQuestionsApi reset = new UspStandardWeb.BusinessLayers.UserHandler.CheckUserSecurityQuestionsApi();
                    JObject userData = reset.checkUserSecurityQuestionsApi(question, answer, _userId, questionId);
                    if (userData != null)
                    {

                        // Both change-password markers are set for any non-null result, even when
                        // ErrorCode is not 0. Only a 0 code replaces Session["AccessToken"] with
                        // the returned value.
                        Session["changepassword"] = "changepassword";
                        Session["ChangingPassword"] = "ChangingPassword";
                        if (Convert.ToString(userData["ErrorCode"]).Equals("0"))
                        {
                            Session.Remove("AccessToken");
                            Session["AccessToken"] = Convert.ToString(userData["AccessToken"]);
                        }

                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);

                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
            
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "CheckSecurityQuestions", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1676, "CheckSecurityQuestions Exception: " + e.Message, "");

                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }

        /// <summary>
        /// Runs IsUserExistedApi for the fixed id "administrator" without reading the request or
        /// checking any token, stores the returned AccessToken in Session, and issues a new guid.
        /// It is the only action here that hands out a guid without requiring one. Its Token object
        /// holds only guid, with no session id, and no earlier guid is removed.
        /// </summary>
        public JObject GetApplicationLocale()
        {
            try
            { 
                

                    // The user id comes from the literal, not from the request, so the result is
                    // the same for every caller.
                    CommonModel user = new CommonModel();
                    user.UserId = "administrator";
                    IsUserExistedApi userBL = new IsUserExistedApi();
                    JObject userData = userBL.IsUserExisted(user);
                    if (userData != null)
                    {
                        Session.Remove("AccessToken");
                        Session["AccessToken"] = Convert.ToString(userData["AccessToken"]);
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "GetApplicationLocale", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1712, "GetApplicationLocale Exception: " + e.Message, "");

                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }

        /// <summary>
        /// Calls UpdateUserApi.UpdateActivationCode for the given UserName. Only the session id and
        /// guid are compared; the Ajax flag and the header value are not part of the condition. A
        /// missing X-Csrf-Token header still throws when it is read, giving 999999.
        /// </summary>
        [HttpPost]
        public JObject UpdateActivationCode(string userInfoRequest)
        {
            try
            {
                JObject parsedObject = JObject.Parse(userInfoRequest);
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)Session[requestGuid];
                string serverSessionToken = System.Web.HttpContext.Current.Session.SessionID;

                string userName = Convert.ToString(parsedObject["UserName"]);

                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);

                if (requestSessionToken == serverSessionToken && requestGuid == guid)
                {
                    // A blank UserName is rejected after the token check with 999999, and the guid
                    // is not rotated.
                    if (string.IsNullOrWhiteSpace(userName))
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                    WebRole1.BusinessLayers.UserHandler.UpdateUserApi userHandler = new WebRole1.BusinessLayers.UserHandler.UpdateUserApi();
                    JObject userData = userHandler.UpdateActivationCode(userName);
                    if (userData != null)
                    {
                        JObject ReturnData = JObject.Parse(JsonConvert.SerializeObject(userData));
                        Session.Remove(requestGuid);
                        JObject token = new JObject();
                        var generatedGuid = Convert.ToString(Guid.NewGuid());
                        token.Add("Token", requestSessionToken);
                        token.Add("guid", generatedGuid);
                        Session[generatedGuid] = generatedGuid;
                        ReturnData.Add("Token", token);
                        return ReturnData;
                    }
                    else
                    {
                        return JObject.Parse("{\"ErrorCode\":999999}");
                    }
                }
                return null;
                
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "UpdateActivationCode", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\UserController.cs", 1771, "UpdateActivationCode Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
        /// <summary>
        /// Streams the Excel import template for the application's locale as an attachment. The
        /// locale comes from Application["UserLocale"]: with "de" the file is
        /// ~/DataDump/UserImportTemplate_de.xlsx, and a null locale gives UserImportTemplate_.xlsx
        /// because string.Format writes null as empty.
        /// </summary>
        [HttpGet]
        public void DownloadUserImportTemplate()
        {
            try
            {
                HttpResponse response = System.Web.HttpContext.Current.Response;
                string lang = (string)System.Web.HttpContext.Current.Application["UserLocale"];
                // Headers are added before ClearContent, which clears only buffered body output,
                // so the content type and attachment name survive.
                response.AddHeader("Content-Type", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
                string filePath = string.Format("UserImportTemplate_{0}.xlsx", lang);
                response.AddHeader("Content-Disposition", string.Format("attachment; filename={0}", filePath));
                var file = new System.IO.FileInfo(System.Web.HttpContext.Current.Server.MapPath(string.Format("~/DataDump/{0}", filePath)));
                // Caching is disabled and any buffered body is cleared before the file bytes are
                // written, so the response body is only the template.
                Response.Cache.SetCacheability(HttpCacheability.NoCache);
                Response.ClearContent();
                Response.WriteFile(file.FullName);
            }
            catch (Exception)
            {
                // Any failure, including a missing file, is rethrown as a plain Exception with the
                // message File not found., and the original exception is not attached to it.
                throw new Exception("File not found.");
            }

        }
        /// <summary>
        /// Starts a bulk user import from an Excel file path through ImportUserHandler.ImportUser,
        /// then translates the returned code into a message. The path is an ordinary request value
        /// with a built-in default, and the action is reached by GET.
        /// </summary>
        [HttpGet]
        public JObject ImportUsers(string filePath = "C:\\Users\\sampleuser\\Downloads\\UserImportTemplate.xlsx")
        {
            JObject result = new JObject();
            try
            {
                string clientToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                // Ajax and header checks as elsewhere, plus an explicit refusal when the session
                // holds no SessionHeaderAjax value; there is no token or guid check. A missing
                // header makes FirstOrDefault throw, which here ends in the catch below with an
                // empty result.
                if (string.IsNullOrEmpty(_SessionHeaderAjax) || !Request.IsAjaxRequest() || _SessionHeaderAjax != clientToken)
                {
                    return null;
                }
                UspStandardWeb.BusinessLayers.UserHandler.ImportUserHandler obj = new UspStandardWeb.BusinessLayers.UserHandler.ImportUserHandler();
                // The handler receives the path exactly as given; no existence or access check
                // happens in this action.
                com.honeywell.usp.message.models.common.CommonResponse response = obj.ImportUser(@filePath);
                if (response == null)
                {
                    // A null handler response is reported as ErrorCode "503" as a string, while
                    // every other branch stores a number.
                    result.Add("ErrorCode", "503");
                    result.Add("ErrorMessage", LanguageHelper.GetValue("UserUploadFailed"));
                }
                else
                {
                    // Code mapping: 100 import in progress, 504 sheet named userimport missing,
                    // 501 column names mismatch, 502 no data or row limit. Further codes: 90 file
                    // in use, 91 file not found, 92 no access, 1 upload failed. Any other code,
                    // including 0, becomes 0 with an empty message. Codes 504 and 501 use fixed
                    // English text; the rest use LanguageHelper.
                    if (response.ErrorCode == 100)
                    {
                        result.Add("ErrorCode", response.ErrorCode);
                        result.Add("ErrorMessage", LanguageHelper.GetValue("UserImportInProgress"));
                    }
                    else if (response.ErrorCode == 504)
                    {
                        result.Add("ErrorCode", response.ErrorCode);
                        result.Add("ErrorMessage", "Sheet named 'userimport' not found");
                    }
                    else if (response.ErrorCode == 501)
                    {
                        result.Add("ErrorCode", response.ErrorCode);
                        result.Add("ErrorMessage", "Column Names are not matching");
                    }
                    else if (response.ErrorCode == 502)
                    {
                        result.Add("ErrorCode", response.ErrorCode);
                        result.Add("ErrorMessage", LanguageHelper.GetValue("noDataAvailable") + " OR " +LanguageHelper.GetValue("UserUploadRowLimit"));
                    }
                    else if (response.ErrorCode == 90)
                    {
                        result.Add("ErrorCode", response.ErrorCode);
                        result.Add("ErrorMessage", LanguageHelper.GetValue("UserImportFileBeingUsed"));
                    }
                    else if (response.ErrorCode == 91)
                    {
                        result.Add("ErrorCode", response.ErrorCode);
                        result.Add("ErrorMessage", LanguageHelper.GetValue("UserImportFileNotFound"));
                    }
                    else if (response.ErrorCode == 92)
                    {
                        result.Add("ErrorCode", response.ErrorCode);
                        // The localised no-access text may contain {0}, which is replaced with the
                        // filePath value from the request.
                        result.Add("ErrorMessage", LanguageHelper.GetValue("UserImportFileNoAccess").Replace("{0}", filePath));
                    }
                    else if (response.ErrorCode == 1)
                    {
                        result.Add("ErrorCode", response.ErrorCode);
                        result.Add("ErrorMessage", LanguageHelper.GetValue("UserUploadFailed"));
                    }
                    else
                    {
                        result.Add("ErrorCode", 0);
                        result.Add("ErrorMessage", "");
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are appended, with message and stack trace, to a local text file
                // rather than ApplicationLogger. The method still returns result, empty or partly
                // filled depending on where the failure happened.
                System.IO.File.AppendAllText(@"C:\ProgramData\Honeywell\SafetySuite\DeviceConfigurator\log\userimport.txt", " \n BulkUserImport Webapp Exception Message - " + e.Message + " \n Stack Trace - " + e.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Reports progress of the import started by ImportUsers. The outer ErrorCode is always 0,
        /// and the handler's ErrorCode is passed through as UserImportProgressStatus: a handler
        /// code of 100 yields {"ErrorCode":0,"UserImportProgressStatus":100}. No Ajax, header or
        /// token check runs.
        /// </summary>
        [HttpGet]
        public JObject ImportUserStatus()
        {
            JObject result = new JObject();
            try
            {
                UspStandardWeb.BusinessLayers.UserHandler.ImportUserHandler obj = new UspStandardWeb.BusinessLayers.UserHandler.ImportUserHandler();
                com.honeywell.usp.message.models.common.CommonResponse response = obj.ImportUsertatus();
                result.Add("ErrorCode", 0);
                result.Add("UserImportProgressStatus", response.ErrorCode);

            }
            catch (Exception)
            {
                // Any exception, including a null handler response, yields status 0, so callers
                // cannot tell a failure from a handler that returned 0.
                result.Add("ErrorCode", 0);
                result.Add("UserImportProgressStatus", 0);
            }
            return result;

        }
    }
}
