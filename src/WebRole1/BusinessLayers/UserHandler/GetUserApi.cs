/*
 * Fetches one user's record by sending a GetUser message with the UserId from a CommonModel. The
 * response is returned as a JObject in which User.UserProfile.Picture holds text rather than
 * bytes. Failures and null responses return null.
 */
using System;
using Newtonsoft.Json.Linq;
using log4net;
using WebApplication.Utilities;
using WebRole1.UIModels.CommonUIModel;
using com.honeywell.usp.message.operations.user;
using Newtonsoft.Json;
using System.Text;

namespace WebRole1.BusinessLayers.UserHandler
{
  public class GetUserApi
  {
    private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    public JObject GetUser(CommonModel data)
    {
      try
      {
        GetUser getUserOpn = new GetUser();
        getUserOpn.UserName = data.UserId;
        Console.WriteLine("Before send to service: ");
        Console.WriteLine(JsonConvert.SerializeObject(getUserOpn));
        Console.WriteLine("");
        var res = ApiPost.SendMessage<GetUser, com.honeywell.usp.message.operations.user.GetUserResponse>(getUserOpn);
        if (res != null)
        {
          // Json.NET writes a byte array as a base64 string, so the picture bytes are decoded as
          // UTF-8 here instead and that text replaces the serialized value. A null picture becomes
          // a null token. A response without User or UserProfile throws here and ends in the
          // catch.
          string base64 = res.User.UserProfile.Picture != null ? Encoding.UTF8.GetString(res.User.UserProfile.Picture) : null;
          JObject result = JObject.Parse(JsonConvert.SerializeObject(res));
          result["User"]["UserProfile"]["Picture"] = base64;
          return result;
        }
      }
      catch (Exception ex)
      {
        com.honeywell.usp.common.applicationlogger.ApplicationLogger.Instance.LogEntry(com.honeywell.usp.common.applicationlogger.LogLevel.EXCEPTION, ex, 0, "", "GetUser", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\UserHandler\GetUserApi.cs", 45, "GetUser Exception: " + ex.Message, "");
      }
      return null;
    }
  }
}
