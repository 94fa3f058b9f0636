/*
 * Checks a user name by sending IsUserExisted and returns the response as a JObject. It also
 * stores the reply's locale and resource strings for the rest of the web application. The locale
 * goes into application-wide state and the resource key/value JSON into the current session. A
 * text line with the locale is also written to a local file and to the debug log.
 */
using System;
using Newtonsoft.Json.Linq;
using log4net;
using WebApplication.Utilities;
using WebRole1.UIModels.CommonUIModel;
using com.honeywell.usp.message.operations.user;
using Newtonsoft.Json;
using System.Web;
using System.Collections.Generic;

namespace WebRole1.BusinessLayers.UserHandler
{
  public class IsUserExistedApi
  {
    private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    public JObject IsUserExisted(CommonModel data)
    {
      try
      {
        IsUserExisted getUserOpn = new IsUserExisted();
        getUserOpn.UserName = data.UserId;
        var res = ApiPost.SendMessage<IsUserExisted, IsUserExistedResponse>(getUserOpn);

        com.honeywell.usp.common.applicationlogger.ApplicationLogger.Instance.LogEntry(
          com.honeywell.usp.common.applicationlogger.LogLevel.DEBUG, null, 0, "", "IsUserExisted", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\UserHandler\IsUserExistedApi.cs", 32, "SystemLocaleMVC: " + res.SystemLocale, "");


        // Application state is shared by all sessions, so the locale from the latest call is the
        // one every session sees.
        HttpContext.Current.Application["UserLocale"] = res.SystemLocale;

        //Convert Json String into dictionary

        Dictionary<string, string> CurrentResourceKeyValue = JsonConvert.DeserializeObject<Dictionary<string, string>>(res.ResourceKeyValues);
        // Session key CurrentResource holds the dictionary parsed from ResourceKeyValues. Without
        // a current HttpContext and session this throws, and null is returned.
        HttpContext.Current.Session.Add("CurrentResource", CurrentResourceKeyValue);

        System.IO.File.WriteAllText(@"C:\ProgramData\HONEYWELL\SafetySuite\DeviceConfigurator\SystemLocaleMVC.txt", @"SystemLocaleMVC: " + res.SystemLocale);

        if (res != null)
        {
          return JObject.Parse(JsonConvert.SerializeObject(res));
        }

      }
      catch (Exception ex)
      {
        com.honeywell.usp.common.applicationlogger.ApplicationLogger.Instance.LogEntry(com.honeywell.usp.common.applicationlogger.LogLevel.EXCEPTION, ex, 0, "", "IsUserExisted", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\UserHandler\IsUserExistedApi.cs", 50, "IsUserExisted Exception: " + ex.Message, "");
      }
      return null;
    }
  }
}
