/*
 * Turns an AddUserModel from the UI into an AddUser operation message and sends it with
 * ApiPost.SendMessage. Account fields are copied onto a User and contact fields onto its
 * UserProfile. A non-null AddUserResponse is returned as a JObject. A null response or any
 * exception gives null, and the exception is logged first.
 */
using System;
using Newtonsoft.Json.Linq;
using WebRole1.UIModels.UserUIModel;
using WebApplication.Utilities;
using log4net;
using Newtonsoft.Json;

namespace WebRole1.BusinessLayers.UserHandler
{
  public class AddUserApi
  {
    private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    public JObject AddUser(AddUserModel data)
    {
      try
      {
        var addUserOpn = new com.honeywell.usp.message.operations.user.AddUser();

        var userobj = new com.honeywell.usp.message.models.user.User();
        userobj.UserProfile = new com.honeywell.usp.message.models.user.UserProfile();

        userobj.UserName = data.UserId;
        userobj.Email = data.Email;
        userobj.Supervisor = data.Supervisor;

        userobj.UserProfile.FirstName = data.FirstName;
        userobj.UserProfile.MiddleName = data.MiddleName;
        userobj.UserProfile.LastName = data.LastName;
        userobj.UserProfile.Phone = data.Phone;
        userobj.UserProfile.Picture = data.Picture;
        // The UI's address1 and address2 land on Address and Address1, so the profile's numbering
        // is one lower than the model's.
        userobj.UserProfile.Address = data.address1;
        userobj.UserProfile.Address1 = data.address2;
        userobj.UserProfile.City = data.city;
        userobj.UserProfile.State = data.state;
        userobj.UserProfile.Zip = data.zipcode;
        userobj.UserProfile.Country = data.country;

        // Each integer role id becomes its own Role entry. A null Role list throws here, and the
        // method returns null through the catch.
        foreach (int roleId in data.Role)
        {
          var newRole = new com.honeywell.usp.message.models.user.Role();
          newRole.RoleId = roleId;
          userobj.Role.Add(newRole);
        }

        addUserOpn.User = userobj;
        com.honeywell.usp.message.operations.user.AddUserResponse res = ApiPost.SendMessage<com.honeywell.usp.message.operations.user.AddUser, com.honeywell.usp.message.operations.user.AddUserResponse>(addUserOpn);
        if (res != null)
        {
          // Serializing the typed response and parsing it again yields a JObject with the
          // response's property names.
          return JObject.Parse(JsonConvert.SerializeObject(res));
        }
      }
      catch (Exception ex)
      {
        com.honeywell.usp.common.applicationlogger.ApplicationLogger.Instance.LogEntry(com.honeywell.usp.common.applicationlogger.LogLevel.EXCEPTION, ex, 0, "", "AddUser", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\UserHandler\AddUserApi.cs", 61, "AddUser Exception: " + ex.Message, "");
      }
      // Reached after a null response as well as after a logged exception.
      return null;

    }
  }
}
