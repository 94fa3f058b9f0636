/*
 * Saves a user's security questions and answers. Three parallel lists are zipped by index into
 * SecurityQuestion entries inside a SetUserSecurityQuestions message, which goes out through
 * ApiPost.SendMessage. The CommonResponse reply is returned as a JObject, and null stands for both
 * an empty reply and a caught, logged exception.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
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
    public class SaveUserSecurityQuestions
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public JObject SaveSecurityQuestionApi(List<string> questions, List<string> answers, string userid, List<int> questionsId)
        {
            try
            {
                SetUserSecurityQuestions setSecurityQuestionArgs = new SetUserSecurityQuestions();
                setSecurityQuestionArgs.UserName = userid;
                setSecurityQuestionArgs.SecurityQuestions = new SecurityQuestions();
                // questions.Count sets the number of entries. For example, with two questions,
                // answers and questionsId must each have at least two items. A shorter list throws
                // ArgumentOutOfRangeException on the second pass, the catch logs it and the
                // request is never sent.
                for (int i = 0; i < questions.Count; i++)
                {
                    SecurityQuestion questionsArray = new SecurityQuestion();
                    questionsArray.Question = questions[i];
                    questionsArray.Answer = answers[i];
                    questionsArray.Id = questionsId[i];
                    setSecurityQuestionArgs.SecurityQuestions.SecurityQuestion.Add(questionsArray);
                }
                var response = ApiPost.SendMessage<SetUserSecurityQuestions, CommonResponse>(setSecurityQuestionArgs);
                if (response != null)
                return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Critical, ex, 0, "", nameof(SaveSecurityQuestionApi),
         "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\UserHandler\\SaveUserSecurityQuestions.cs"
              , 44,"SaveUserSecurityQuestions Exception: " + ex.Message);
            }
            return null;
        }
    }
}
