/*
 * Requests the roles of one user by putting the model's UserId into a GetRolesForUser message. The
 * reply is read as the same GetAllRolesResponse type that GetRolesApi uses for the full role list,
 * and is returned as a JObject.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.user;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using WebApplication.Utilities;
using CommonUIModel = WebRole1.UIModels.CommonUIModel;

namespace UspStandardWeb.BusinessLayers.UserHandler
{
    public class GetRolesByUserIdApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public JObject getrolesByUserId(CommonUIModel.CommonModel data)
        {
            try
            {
                // A null data argument throws NullReferenceException inside the try. It is then
                // logged and the method returns null, the same result as an empty reply.
                var response = ApiPost.SendMessage<GetRolesForUser, GetAllRolesResponse>(new GetRolesForUser
                {
                    UserName = data.UserId
                });
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Critical, ex, 0, "", nameof(getrolesByUserId),
         "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\UserHandler\\GetRolesByUserIdApi.cs"
              , 37,"GetRolesByUserId Exception: " + ex.Message);
            }
            return null;
        }
    }
}
