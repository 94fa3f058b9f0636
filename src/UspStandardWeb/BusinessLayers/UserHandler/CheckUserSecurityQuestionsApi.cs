/*
 * Builds a security-question check request for one user from three parallel lists and sends it
 * through ApiPost.SendMessage, returning the reply as a JObject. The lists are matched by index,
 * so entry i of questions, answers and questionsId together form one SecurityQuestion. Any
 * exception is logged at Critical level and swallowed, so callers get null both for a failure and
 * for an empty reply.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.user;
using com.honeywell.usp.message.operations.user;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.UserHandler
{
    public class CheckUserSecurityQuestionsApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public JObject checkUserSecurityQuestionsApi(List<string> questions, List<string> answers,string userid, List<int> questionsId)
        {

            try
            {
                CheckUserSecurityQuestions checkArgs = new CheckUserSecurityQuestions();
                checkArgs.UserName = userid;
                checkArgs.SecurityQuestions = new SecurityQuestions();
                // questions.Count sets how many entries are built, so answers and questionsId must
                // hold at least as many items. A shorter list makes the indexer throw
                // ArgumentOutOfRangeException, which lands in the catch and yields null, and
                // nothing is sent.
                for (int i = 0; i < questions.Count; i++)
                {
                    SecurityQuestion quest = new SecurityQuestion();
                    quest.Question = questions[i];
                    quest.Answer = answers[i];
                    quest.Id = questionsId[i];
                    checkArgs.SecurityQuestions.SecurityQuestion.Add(quest);
                }
                var response = ApiPost.SendMessage<CheckUserSecurityQuestions, CheckUserSecurityQuestionsResponse>(checkArgs);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Critical, ex, 0, "", nameof(checkUserSecurityQuestionsApi),
         "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\UserHandler\\CheckUserSecurityQuestionsApi.cs"
              , 44,"CheckUserSecurityQuestions Exception: " + ex.Message);
            }

            return null;
        }
    }
}
