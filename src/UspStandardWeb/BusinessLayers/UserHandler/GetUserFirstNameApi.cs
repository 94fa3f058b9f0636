/*
 * Sends an empty GetAllUserName message and returns the GetAllUserNameResponse as a JObject.
 * Despite the method name, the request names no user.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.user;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.UserHandler
{
    public class GetUserFirstNameApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public JObject GetUserFirstName()
        {
            try
            {
                var response = ApiPost.SendMessage<GetAllUserName, GetAllUserNameResponse>(new GetAllUserName
                {
                });
                // The reply is turned into JSON text and reparsed as a JObject. A null reply, or
                // any exception caught and logged at Critical level, gives a null result.
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Critical, ex, 0, "", nameof(GetUserFirstName),
         "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\UserHandler\\GetUserFirstNameApi.cs"
              , 32,"GetUserFirstName Exception: " + ex.Message);
            }
            return null;
        }
    }
}
