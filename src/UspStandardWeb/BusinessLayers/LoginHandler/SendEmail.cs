using System;
using System.Collections.Generic;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.operations.user;
using Newtonsoft.Json;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.LoginHandler
{
    public class SendEmail
    {
        /// <summary>
        /// When the last password mail was sent to each user id.
        /// </summary>
        public static Dictionary<string, string> TimeCheck = new Dictionary<string, string>();

        public string Email { get; set; }
        public string User_Id { get; set; }
    }

    public class SendMailApi
    {
        /// <summary>
        /// Asks the service to mail the user a password reset and returns its answer as JSON.
        /// </summary>
        public string sendmail(SendEmail sendEmail)
        {
            CommonResponse response = ApiPost.SendMessage<SendPasswordResetMail, CommonResponse>(
                new SendPasswordResetMail { UserName = sendEmail.User_Id, Email = sendEmail.Email });
            if (response == null)
            {
                return null;
            }
            if (response.ErrorCode == 0)
            {
                lock (SendEmail.TimeCheck)
                {
                    SendEmail.TimeCheck[sendEmail.User_Id] = Convert.ToString(DateTime.Now);
                }
            }
            return JsonConvert.SerializeObject(response);
        }
    }
}
