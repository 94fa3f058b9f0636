/*
 * Deletes a user-defined device template. It sends a delete request keyed by template ID through
 * ApiPost and returns the service's common response as a JSON object. Any exception is logged at
 * error level and swallowed, so callers get null both when the call fails and when no response
 * comes back.
 */
using System;

using System.Reflection;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    /// <summary>
    /// Holds no state beyond a static logger; each Delete call builds and sends its own request
    /// object.
    /// </summary>
    public class DeleteUserDefinceDeviceTemplateApi
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This method will Delete user defined device template
        /// </summary>
        /// <param name="TemplateId"></param>
        /// <returns></returns>
        public JObject Delete(int TemplateId)
        {
            try
            {
                com.honeywell.usp.message.operations.database.DeleteUserDefinedDeviceTemplate objDeleteUserDefinedDeviceTemplate = new com.honeywell.usp.message.operations.database.DeleteUserDefinedDeviceTemplate();
                objDeleteUserDefinedDeviceTemplate.TemplateId = TemplateId;
                CommonResponse objResponse =
                    ApiPost.SendMessage<DeleteUserDefinedDeviceTemplate, CommonResponse>(objDeleteUserDefinedDeviceTemplate);

                // Serializing and then parsing turns the typed response into a JObject whose
                // properties mirror the response's JSON form.
                if (objResponse != null)
                    return JObject.Parse(JsonConvert.SerializeObject(objResponse));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "Delete", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\DeleteUserDefinceDeviceTemplateApi.cs", 37, "DeleteUserDefineDeviceTemplate Exception: " + ex.Message, "", Array.Empty<object>());
            }
            // Reached when the reply is null or after a logged exception.
            return null;
        }
    }
}
