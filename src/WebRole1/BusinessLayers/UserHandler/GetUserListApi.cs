/*
 * Builds a paged, sorted and filtered GetUserList query from a UserDetailModel and returns the
 * GetUserListResponse as a JObject. It returns null on a null response or after a logged
 * exception. Paging and ordering values are copied straight across. The UI's text filters for
 * status and role are mapped to numeric codes, and the device filter is mapped to a boolean. Name
 * and user name filters are copied item by item.
 */
using System;
using Newtonsoft.Json.Linq;
using log4net;
using WebApplication.Utilities;
using WebRole1.UIModels.CommonUIModel;
using com.honeywell.usp.message.operations.user;
using Newtonsoft.Json;
using WebRole1.UIModels.UserUIModel;

namespace WebRole1.BusinessLayers.UserHandler
{
  public class GetUserListApi
  {
    private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    public JObject GetUserList(UserDetailModel user)
    {
      try
      {
        com.honeywell.usp.message.operations.user.GetUserList passingdata = new com.honeywell.usp.message.operations.user.GetUserList();
        passingdata.BasicQueryCondition = new com.honeywell.usp.message.models.common.BasicQueryCondition();
        passingdata.BasicQueryCondition.StartIndex = user.StartIndex;
        passingdata.BasicQueryCondition.IsRequireTotalCount = user.IsRequireTotalCount;
        passingdata.BasicQueryCondition.RequiredCount = user.RequiredCount;
        passingdata.UserListOrderBy = new com.honeywell.usp.message.models.user.UserListOrderBy();
        passingdata.UserListOrderBy.UserListOrderByOption = user.orderByOption;
        passingdata.UserListOrderBy.IsAsc = user.orderByFormat;

        // Status labels map by exact, case-sensitive match: "Active Users" to 0, "Locked Users" to
        // 1, and any other text to 2. For example, ["Active Users", "x"] gives [0, 2].
        for (int i = 0; i < user.status.Count; i++)
        {
          if (user.status[i].Equals("Active Users"))
          {
            passingdata.UserStatus.Add(0);
          }
          else if (user.status[i].Equals("Locked Users"))
          {
            passingdata.UserStatus.Add(1);
          }
          else
          {
            passingdata.UserStatus.Add(2);
          }
        }

        // DeviceAssigned is set only when exactly one choice is given: ["Yes"] sets true and any
        // other single value sets false. An empty list or ["Yes", "No"] leaves the property at its
        // initial value.
        if (user.deviceAssigned.Count == 1)
        {
          if (user.deviceAssigned[0] == "Yes")
          {
            passingdata.DeviceAssigned = true;
          }
          else
          {
            passingdata.DeviceAssigned = false;
          }
        }


        // Role labels map "Administrator" to 1, "Advanced User" to 2, "Standard User" to 3 and
        // anything else to 4.
        for (int i = 0; i < user.userRole.Count; i++)
        {
          if (user.userRole[i].Equals("Administrator"))
          {
            passingdata.UserRoleId.Add(1);
          }
          else if (user.userRole[i].Equals("Advanced User"))
          {
            passingdata.UserRoleId.Add(2);
          }
          else if (user.userRole[i].Equals("Standard User"))
          {
            passingdata.UserRoleId.Add(3);
          }
          else
          {
            passingdata.UserRoleId.Add(4);
          }
        }


        // A null filter list on the model throws in these loops, and the method then returns null.
        for (int i = 0; i < user.name.Count; i++)
        {
          passingdata.FirstName.Add(user.name[i]);

        }

        for (int i = 0; i < user.username.Count; i++)
        {
          passingdata.UserName.Add(user.username[i]);

        }

        var res = ApiPost.SendMessage<GetUserList, com.honeywell.usp.message.operations.user.GetUserListResponse>(passingdata);
        if (res != null)
        {
          return JObject.Parse(JsonConvert.SerializeObject(res));
        }
      }
      catch (Exception ex)
      {
        com.honeywell.usp.common.applicationlogger.ApplicationLogger.Instance.LogEntry(com.honeywell.usp.common.applicationlogger.LogLevel.EXCEPTION, ex, 0, "", "GetUserList", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\UserHandler\GetUserListApi.cs", 100, "GetUserList Exception: " + ex.Message, "");
      }
      return null;
    }
  }
}
