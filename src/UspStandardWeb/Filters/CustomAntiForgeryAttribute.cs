using System;
using System.Linq;
using System.Web.Mvc;
using com.honeywell.usp.common.applicationlogger;
using Newtonsoft.Json.Linq;
using UspStandardWeb.Models;

namespace UspStandardWeb.Filters
{
    /// <summary>
    /// Makes, before the action runs, the token check that the other AJAX actions make inline: the
    /// action's base64 JSON argument carries token {Token, guid}; Token must be the session id,
    /// guid a guid the session holds, the request an AJAX one and X-Csrf-Token the session's
    /// SessionHeaderAjax. A failed check answers as theirs do: an empty answer. The guid is not
    /// rotated, so an action that rotates it still finds it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class CustomAntiForgeryAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            try
            {
                var request = filterContext.HttpContext.Request;
                var session = filterContext.HttpContext.Session;
                string data = filterContext.ActionParameters.Values.OfType<string>().FirstOrDefault();
                JObject parsedObject = JObject.Parse(new CommonClass().Decodebase64(data));
                JObject requestToken = JObject.Parse(Convert.ToString(parsedObject["token"]));
                string requestSessionToken = Convert.ToString(requestToken["Token"]);
                string requestGuid = Convert.ToString(requestToken["guid"]);
                string guid = (string)session[requestGuid];
                string clientToken = request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                string _SessionHeaderAjax = Convert.ToString(session["SessionHeaderAjax"]);
                if (!(requestSessionToken == session.SessionID && requestGuid == guid && request.IsAjaxRequest() && _SessionHeaderAjax == clientToken))
                {
                    filterContext.Result = new EmptyResult();
                }
            }
            catch (Exception e)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0, "", "CustomAntiForgery", "", 0, "CustomAntiForgery Exception: " + e.Message, "");
                filterContext.Result = new ContentResult { Content = JObject.Parse("{\"ErrorCode\":999999}").ToString() };
            }
        }
    }
}
