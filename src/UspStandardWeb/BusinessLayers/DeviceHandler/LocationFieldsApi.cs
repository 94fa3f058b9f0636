/*
 * Mirrors the custom-field wrapper for location fields: each method builds a location-field
 * message and sends it through ApiPost.SendMessage. The typed reply becomes a JObject by
 * serializing it and parsing it again. The methods cover the global list of location fields (read,
 * add, update, delete) and the values stored for one device (read, update). A null reply or a
 * logged exception gives null. No state is kept between calls, so they can come in any order.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using WebApplication.Utilities;
using System.Collections.Generic;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class LocationFieldsApi
    {
        private static readonly log4net.ILog logger =
         log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public JObject GetLocationFields()
        {
            try
            {
                var locationFields = new GetLocationFields();
                // The reply is typed as a plain list of LocationFields and repackaged into
                // GetLocationFieldsResponse before conversion.
                var response = ApiPost.SendMessage<GetLocationFields, List<LocationFields>>(locationFields);
                if (response != null)
                {
                    var locationFieldsResponse = new GetLocationFieldsResponse();
                    // A List's Count is never negative, so this test always passes. An empty list
                    // still produces a JObject with an empty LocationFields list, while a null
                    // reply gives null.
                    if (response.Count >= 0)
                    {
                        // Stable descending sort on IsActive: entries with the larger value come
                        // first (for a boolean, true before false), and equal entries keep their
                        // arrival order. Example: [X inactive, Y active] becomes [Y, X].
                        response = response.OrderByDescending(x => x.IsActive).ToList();
                        locationFieldsResponse.LocationFields.AddRange(response);
                        return JObject.Parse(JsonConvert.SerializeObject(locationFieldsResponse));
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetLocationFields", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\LocationFieldsApi.cs", 38, string.Format("Get Location Fields Exception: {0}", ex.Message), String.Empty);
            }
            return null;
        }

        public JObject AddLocationField(LocationFields locationField)
        {
            try
            {
                // ErrorCode is set to 0 on the outgoing request. The reply has the same
                // AddLocationFields type, so its own ErrorCode and LocationFields reach the caller
                // in the JObject.
                var addLocationField = new AddLocationFields()
                {
                    LocationFields = locationField,
                    ErrorCode = 0
                };
                var response = ApiPost.SendMessage<AddLocationFields, AddLocationFields>(addLocationField);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at ERROR level with the method name and message before
                // null is returned.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "AddLocationField", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\LocationFieldsApi.cs", 63, string.Format("Add Location Fields Exception: {0}", ex.Message), string.Empty);
            }
            return null;
        }

        public JObject UpdateLocationField(LocationFields locationField)
        {
            try
            {
                // Same shape as add; the whole LocationFields object is sent for the update.
                var updateLocationFieldsRequest = new UpdateLocationFields()
                {
                    LocationFields = locationField,
                    ErrorCode = 0
                };
                var response = ApiPost.SendMessage<UpdateLocationFields, UpdateLocationFields>(updateLocationFieldsRequest);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
                // A null reply returns here, with the same result as falling through after the
                // catch.
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "UpdateLocationField", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\LocationFieldsApi.cs", 88, string.Format("AddLocationField Exception: {0}", ex.Message), String.Empty);
            }
            return null;
        }

        public JObject DeleteLocationField(LocationFields locationField)
        {
            try
            {
                // Delete sends the full LocationFields object, not only an identifier, and returns
                // the DeleteLocationFields reply as JSON.
                var deleteLocationField = new DeleteLocationFields()
                {
                    LocationFields = locationField,
                    ErrorCode = 0
                };
                var response = ApiPost.SendMessage<DeleteLocationFields, DeleteLocationFields>(deleteLocationField);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "DeleteLocationField", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\LocationFieldsApi.cs", 113, string.Format("Add Location Field Exception: {0}", ex.Message), String.Empty);
            }
            return null;
        }

        public JObject GetDeviceLocationFields(string deviceSerialNumber)
        {
            try
            {
                // Only DeviceSerialNumber is filled in; the whole GetDeviceLocationFields reply is
                // returned, not just its list.
                var deviceLocationFields = new GetDeviceLocationFields()
                {
                    DeviceLocationFieldsList = new DeviceLocationFields()
                    {
                        DeviceSerialNumber = deviceSerialNumber
                    }
                };
                var response = ApiPost.SendMessage<GetDeviceLocationFields, GetDeviceLocationFields>(deviceLocationFields);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "GetDeviceLocationFields", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\LocationFieldsApi.cs", 139, string.Format("GetLocationFields Exception: {0}", ex.Message), String.Empty);
            }
            return null;
        }

        public JObject UpdateDeviceLocationField(DeviceLocationFields deviceLocationField)
        {
            try
            {
                // The device's location values go in DeviceLocationFieldsList as one
                // DeviceLocationFields object, with ErrorCode 0 on the request.
                var updateDeviceLocationFieldsRequest = new UpdateDeviceLocationFields()
                {
                    DeviceLocationFieldsList = deviceLocationField,
                    ErrorCode = 0
                };
                var response = ApiPost.SendMessage<UpdateDeviceLocationFields, UpdateDeviceLocationFields>(updateDeviceLocationFieldsRequest);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
                return null;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "UpdateDeviceLocationField", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DeviceHandler\\LocationFieldsApi.cs", 165, string.Format("UpdateDeviceLocationField Exception: {0}", ex.Message), String.Empty);
            }
            return null;
        }
    }
}
