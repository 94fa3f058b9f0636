/*
 * Sends a DeleteUser message that names the user by a CommonModel's UserId, and returns the
 * CommonResponse as a JObject. Null comes back when the response is null or when an exception is
 * thrown, which is logged at EXCEPTION level.
 */
using System;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;
using WebRole1.UIModels.CommonUIModel;
using com.honeywell.usp.message.operations.user;
using WebRole1.UIModels.UserUIModel;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.user;

namespace WebRole1.BusinessLayers.UserHandler
{
  public class DeleteUserApi
  {

    private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    public JObject DeleteUser(CommonModel data)
    {
      try
      {
        DeleteUser deleteUserOpn = new DeleteUser();
        // Only the user name is sent, since CommonModel carries nothing else.
        deleteUserOpn.UserName = data.UserId;
        var res = ApiPost.SendMessage<DeleteUser, CommonResponse>(deleteUserOpn);
        if (res != null)
        {
          // The serialize-and-parse round trip turns the typed response into a JObject.
          return JObject.Parse(JsonConvert.SerializeObject(res));
        }
      }
      catch (Exception ex)
      {
        com.honeywell.usp.common.applicationlogger.ApplicationLogger.Instance.LogEntry(com.honeywell.usp.common.applicationlogger.LogLevel.EXCEPTION, ex, 0, "", "DeleteUser", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\UserHandler\DeleteUserApi.cs", 37, "DeleteUser Exception: " + ex.Message, "");
      }
      return null;

    }
  }
}
