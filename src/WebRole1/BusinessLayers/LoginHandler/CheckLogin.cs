/*
 * Sends a user id and password as a Login message and returns the LoginResponse as a JObject. It
 * returns null when there is no reply or when an exception is caught and logged.
 */
using System;
using System.Reflection;

using log4net;

using com.honeywell.usp.message.operations.user;
using WebRole1.Helpers;
using WebRole1.UIModels.LoginUIModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace WebRole1.BusinessLayers.LoginHandler
{
    public class CheckLogin
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      

        //This function used to get user login and return user information details  
        public JObject login(logindetail LoginDetails)
        {
            try
            {
                // The UI's UserId is sent as the message's UserName.
                var data = new Login
                {
                    UserName = LoginDetails.UserId,
                    Password = LoginDetails.Password
                };
                // Called without a guid, unlike the device handlers.
                var result = ApiPost.SendMessage<Login, LoginResponse>(data);
           
                if (result != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(result));
                }
            }
            catch (Exception exception)
            {
                // Only the exception and its message are logged; the request data is not.
                logger.LoggEntry(exception, "CheckLogin  Exception: " + exception.Message);
            }
            return null;
        }
    }
}
