/*
 * Fetches roles by sending a GetAllRoles message with no fields set, and returns the
 * GetAllRolesResponse as a JObject.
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
    public class GetRolesApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public JObject getAllRolesList()
        {
            try
            {
                var response = ApiPost.SendMessage<GetAllRoles, GetAllRolesResponse>(new GetAllRoles
                {
                });
                // Round-tripping the reply through JsonConvert gives callers a JSON tree rather
                // than the typed response. A null reply and a caught, logged exception both come
                // back as null.
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Critical, ex, 0, "", nameof(getAllRolesList),
         "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\UserHandler\\GetRolesApi.cs"
              , 32,"GetRoles Exception: " + ex.Message);
            }
            return null;
        }
    }
}
