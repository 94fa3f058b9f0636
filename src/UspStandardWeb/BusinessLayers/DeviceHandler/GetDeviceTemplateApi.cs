/*
 * Fetches one user-defined device template by its integer ID through ApiPost and returns the reply
 * serialized into a JSON object. DeleteUserDefinceDeviceTemplateApi uses a request from the same
 * database namespace with the same TemplateId field. Exceptions are logged and swallowed, so null
 * covers both failure and no reply.
 */
using System;
using System.Reflection;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class GetDeviceTemplateApi
    {
        /// <summary>
        /// Logger instance created
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// This method will GetDeviceTemplate
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public JObject GetDeviceTemplate(int templateId)
        {
            try
            {
                GetUserDefinedDeviceTemplate objUserDefinedDeviceTemplate = new GetUserDefinedDeviceTemplate();
                // The ID is passed on unchecked, so zero or negative values go to the service as
                // they are.
                objUserDefinedDeviceTemplate.TemplateId = templateId;

                GetUserDefinedDeviceTemplateResponse objGetUserDefinedDeviceTemplateResponse = ApiPost.SendMessage<GetUserDefinedDeviceTemplate, GetUserDefinedDeviceTemplateResponse>(objUserDefinedDeviceTemplate);

                // On a null reply, control falls through to the final null return.
                if (objGetUserDefinedDeviceTemplateResponse != null)
                    return JObject.Parse(JsonConvert.SerializeObject(objGetUserDefinedDeviceTemplateResponse));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "GetDeviceTemplate", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\GetDeviceTemplateApi.cs", 33, "GetDeviceTemplate Exception: " + ex.Message, "", Array.Empty<object>());
            }
            return null;
        }
    }

}
