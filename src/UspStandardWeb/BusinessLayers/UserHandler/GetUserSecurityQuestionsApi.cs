/*
 * Reads the security questions stored for one user. The model's UserId goes into a
 * GetUserSecurityQuestions message, and the GetUserSecurityQuestionsResponse comes back as a
 * JObject.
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
    public class GetUserSecurityQuestionsApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public JObject GetUserDefinedSecurityQuestions(CommonUIModel.CommonModel user)
        {
            try
            {
                // A null user throws inside the try. Like a failed send, it is logged at Critical
                // level and turns into a null result, so callers cannot tell an error from an
                // empty reply.
                var response = ApiPost.SendMessage<GetUserSecurityQuestions, GetUserSecurityQuestionsResponse>(new GetUserSecurityQuestions { UserName = user.UserId });
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Critical, ex, 0, "", nameof(GetUserDefinedSecurityQuestions),
         "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\UserHandler\\GetUserSecurityQuestionsApi.cs"
              , 34,"GetUserSecurityQuestions Exception: " + ex.Message);
            }
            return null;
        }
    }
}
