/*
 * Wraps each custom-field operation in a message object and sends it through ApiPost.SendMessage;
 * this covers the global field list and the values held against one device. The typed reply
 * becomes a JObject by serializing it and parsing it again. Every method follows the same shape:
 * build the request, send it, return null when the reply is null, and log any exception before
 * returning null. No state is shared between calls, so the methods can be called in any order.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class CustomFieldsApi
    {
        private static readonly log4net.ILog logger =
        log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns null for a null reply and also for an empty list; only a non-empty list produces
        /// a JObject.
        /// </summary>
        public JObject GetCustomFields()
        {
            try
            {
                var customFields = new GetCustomFields();
                // The reply is typed as a plain list of CustomFields, unlike the other methods
                // here, whose reply type matches the request type.
                var response = ApiPost.SendMessage<GetCustomFields, List<CustomFields>>(customFields);
                if (response != null)
                {
                    var customFieldsResponse = new GetCustomFieldsResponse();
                    if (response.Count > 0)
                    {
                        // Entries with the larger IsActive value come first (for a boolean, true
                        // before false). LINQ ordering is stable, so entries with equal IsActive
                        // keep the order they arrived in. Example: [B inactive, A active, C
                        // active] becomes [A, C, B].
                        response = response.OrderByDescending(x => x.IsActive).ToList();
                        customFieldsResponse.CustomFields.AddRange(response);
                        // Serializing and re-parsing turns the typed response into a JObject whose
                        // property names follow the response class's serialized names.
                        return JObject.Parse(JsonConvert.SerializeObject(customFieldsResponse));
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetCustomFields", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\CustomFieldsApi.cs", 38, string.Format("GetCustomFields Exception: {0}", ex.Message), String.Empty);
            }
            return null;
        }

        public JObject GetDeviceCustomFields(string deviceSerialNumber)
        {
            try
            {
                // Only the serial number is filled in. The reply is the same message type, and all
                // of it is returned, not just the field list.
                var deviceCustomFields = new GetDeviceCustomFields()
                {
                    DeviceCustomFieldsList = new DeviceCustomFields()
                    {
                        DeviceSerialNumber = deviceSerialNumber
                    }
                };
                var response = ApiPost.SendMessage<GetDeviceCustomFields, GetDeviceCustomFields>(deviceCustomFields);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetDeviceCustomFields", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\CustomFieldsApi.cs", 63, string.Format("GetCustomFields Exception: {0}", ex.Message), String.Empty);
            }
            return null;
        }

        public JObject AddCustomField(CustomFields customField)
        {
            try
            {
                // ErrorCode starts at 0 on the request. The reply is typed as the same
                // AddCustomFields message, so whatever ErrorCode and CustomFields it carries reach
                // the caller inside the JObject.
                var addCustomField = new AddCustomFields()
                {
                    CustomFields = customField,
                    ErrorCode = 0
                };
                var response = ApiPost.SendMessage<AddCustomFields, AddCustomFields>(addCustomField);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "AddCustomField", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\CustomFieldsApi.cs", 89, string.Format("AddCustomField Exception: {0}", ex.Message), String.Empty);
            }
            return null;
        }

        public JObject UpdateCustomField(CustomFields customField)
        {
            try
            {
                var updateCustomFieldsRequest = new UpdateCustomFields()
                {
                    CustomFields = customField,
                    ErrorCode = 0
                };
                var response = ApiPost.SendMessage<UpdateCustomFields, UpdateCustomFields>(updateCustomFieldsRequest);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
                // Returning here on a null reply gives the same null as falling through after the
                // catch.
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "UpdateCustomField", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\CustomFieldsApi.cs", 114, string.Format("AddCustomField Exception: {0}", ex.Message), String.Empty);
            }
            return null;
        }

        public JObject DeleteCustomField(CustomFields customField)
        {
            try
            {
                // Same pattern as add and update: the whole CustomFields object is sent, and the
                // DeleteCustomFields reply is returned as JSON.
                var deleteCustomField = new DeleteCustomFields()
                {
                    CustomFields = customField,
                    ErrorCode = 0
                };
                var response = ApiPost.SendMessage<DeleteCustomFields, DeleteCustomFields>(deleteCustomField);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "DeleteCustomField", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\CustomFieldsApi.cs", 139, string.Format("AddCustomField Exception: {0}", ex.Message), String.Empty);
            }
            return null;
        }

        public JObject UpdateDeviceCustomField(DeviceCustomFields deviceCustomField)
        {
            try
            {
                // The device's field values travel as one DeviceCustomFields object in
                // DeviceCustomFieldsList, with ErrorCode 0 on the request.
                var updateDeviceCustomFieldsRequest = new UpdateDeviceCustomFields()
                {
                    DeviceCustomFieldsList = deviceCustomField,
                    ErrorCode = 0
                };
                var response = ApiPost.SendMessage<UpdateDeviceCustomFields, UpdateDeviceCustomFields>(updateDeviceCustomFieldsRequest);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "UpdateDeviceCustomField", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\CustomFieldsApi.cs", 164, string.Format("UpdateDeviceCustomField Exception: {0}", ex.Message), String.Empty);
            }
            return null;
        }
    }
}
