/*
 * Sends a GetSecurityQuestions message with no fields set, so it carries no user name, and hands
 * back the GetSecurityQuestionsResponse as a JObject.
 */
using System;
using System.Reflection;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.user;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.UserHandler
{
    public class GetSecurityQuestionsListApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public JObject GetSecurityQuestionsList()
        {
            try
            {
                var response = ApiPost.SendMessage<GetSecurityQuestions, GetSecurityQuestionsResponse>(new GetSecurityQuestions
                {
                });
                // The typed reply is serialized with Json.NET and parsed into a JObject. If the
                // reply is null, or if an exception is caught and logged at Critical level, the
                // method returns null instead.
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Critical, ex, 0, "", nameof(GetSecurityQuestionsList),
         "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\UserHandler\\GetSecurityQuestionsListApi.cs"
              , 32,"GetSecurityQuestionsList Exception: " + ex.Message);
            }

            return null;
        }
    }
}
