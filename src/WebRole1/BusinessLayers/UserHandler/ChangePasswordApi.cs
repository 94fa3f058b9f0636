/*
 * Copies the user id and the old, new and confirmation passwords from a ChangePasswordModel into a
 * ChangePassword message, then sends it and expects a CommonResponse back. The response is
 * returned as a JObject. A null response or a thrown exception yields null, and the exception is
 * logged.
 */
using System;
using log4net;
using WebApplication.Utilities;
using WebRole1.UIModels.UserUIModel;
using com.honeywell.usp.message.operations.user;
using Newtonsoft.Json;
using com.honeywell.usp.message.models.user;
using com.honeywell.usp.message.models.common;
using Newtonsoft.Json.Linq;

namespace WebRole1.BusinessLayers.UserHandler
{
  public class ChangePasswordApi
  {
    private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    public JObject ChangePassword(ChangePasswordModel changepassword)
    {
      try
      {
        ChangePassword opn = new ChangePassword();
        opn.UserName = changepassword.UserId;
        opn.OldPassword = changepassword.OldPassword;
        opn.NewPassword = changepassword.NewPassword;
        // Both new password fields are passed on as given, and nothing here compares them.
        opn.NewPasswordConfirm = changepassword.NewPasswordConfirm;

        var res = ApiPost.SendMessage<ChangePassword, CommonResponse>(opn);
        if (res != null)
        {
          return JObject.Parse(JsonConvert.SerializeObject(res));
        }
      }
      catch (Exception ex)
      {
        com.honeywell.usp.common.applicationlogger.ApplicationLogger.Instance.LogEntry(com.honeywell.usp.common.applicationlogger.LogLevel.EXCEPTION, ex, 0, "", "ChangePassword", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\UserHandler\ChangePasswordApi.cs", 39, "ChangePassword Exception: " + ex.Message, "");
      }
      // Callers get the same null for a missing response and for a failure.
      return null;

    }
  }
}
