/*
 * Sends an UnlockUser message whose UserName is the model's UserId, and returns the
 * UnlockUserResponse as a JObject.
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
    public class unlockUserApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public JObject UnlockUser(CommonUIModel.CommonModel data)
        {
            try
            {
                var response = ApiPost.SendMessage<UnlockUser, UnlockUserResponse>(new UnlockUser
                {
                    UserName = data.UserId
                });
                // Serializing and reparsing turns the typed reply into a JSON tree for the caller.
                // A null reply, a null data argument, or any other exception (which is logged at
                // Critical level) all end in a null result.
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Critical, ex, 0, "", nameof(UnlockUser),
         "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\UserHandler\\unlockUserApi.cs"
              , 35,"UnlockUser Exception: " + ex.Message);
            }
            return null;
        }
    }
}
