/*
 * Sends an ActivateUser request built from the UI model's userName and activateStatus. It returns
 * the common response converted to a JObject, or null when no response comes back or when an
 * exception is caught and logged at Critical level.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.user;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using UserUIModel = UspStandardWeb.UIModels.UserUIModel;
using WebApplication.Utilities;
namespace UspStandardWeb.BusinessLayers.UserHandler
{
    public class DeactivateUserApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public JObject DeactivateUser(UserUIModel.ActivateUserModel deactivateData)
        {
            try
            {
                // activateStatus is copied as is into Activate, so this call deactivates only when
                // the caller passes the value that means inactive. The method does not force that
                // value itself.
                var response = ApiPost.SendMessage<ActivateUser, com.honeywell.usp.message.models.common.CommonResponse>(new ActivateUser
                {
                    UserName = deactivateData.userName,
                    Activate = deactivateData.activateStatus
                });
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Critical, ex, 0, "", nameof(DeactivateUser),
         "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\UserHandler\\DeactivateUserApi.cs"
              , 37,"DeactivateUser Exception: " + ex.Message);
            }
            return null;
        }
    }
}
