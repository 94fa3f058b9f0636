/*
 * Sets a new password for a user without needing the old one. The user id and the new password
 * with its confirmation go into a ResetPassword message, and the CommonResponse comes back as a
 * JObject. A null response or a logged exception returns null.
 */
using System;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;
using WebRole1.UIModels.UserUIModel;
using com.honeywell.usp.message.operations.user;
using com.honeywell.usp.message.models.user;
using com.honeywell.usp.message.models.common;

namespace WebRole1.BusinessLayers.UserHandler
{
  public class ResetPasswordApi
  {
    private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    public JObject ResetPasswordUserApi(ResetPasswordModel data)
    {
      try
      {
        ResetPassword resetPasswordOpn = new ResetPassword();
        resetPasswordOpn.UserName = data.UserId;
        resetPasswordOpn.NewPassword = data.NewPassword;
        // Unlike ChangePasswordApi, no old password is put on this message.
        resetPasswordOpn.NewPasswordConfirm = data.NewPasswordConfirm;
        var res = ApiPost.SendMessage<ResetPassword, CommonResponse>(resetPasswordOpn);
        if (res != null)
        {
          return JObject.Parse(JsonConvert.SerializeObject(res));
        }
      }
      catch (Exception ex)
      {
        com.honeywell.usp.common.applicationlogger.ApplicationLogger.Instance.LogEntry(com.honeywell.usp.common.applicationlogger.LogLevel.EXCEPTION, ex, 0, "", "ResetPasswordUserApi", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\UserHandler\ResetPasswordApi.cs", 40, "ResetPassword Exception: " + ex.Message, "");
      }
      // Reached after a null response as well as after an exception.
      return null;
    }


  }
}
