/*
 * Offers two independent lookups that follow the same pattern: all serial numbers and all device
 * names. Each method sends a request with no fields set through ApiPost.SendMessage with no token,
 * and converts a non-null typed reply to a JObject by serializing and parsing it. Exceptions are
 * logged with the method name and message through ApplicationLogger and swallowed. The two methods
 * reach null by different paths: the serial number lookup returns null inside the try block, while
 * the device name lookup falls through to its final return.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DataHandler
{
    public class GetSerialNumberListAPI
    {
        #region Serial Number Get API //

        /// <summary>
        /// log4net logger keyed to the declaring type, resolved once by reflection when the static
        /// field is initialized.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        public JObject GetSerialNumberList()
        {
            try
            {
                // The request is sent without setting any of its fields.
                GetAllSerialNumber getAllSerialNumber = new GetAllSerialNumber();
                GetAllSerialNumberResponse getAllSerialNumberResponse = ApiPost.SendMessage<GetAllSerialNumber, GetAllSerialNumberResponse>(
                    getAllSerialNumber, null);
                if (getAllSerialNumberResponse != null)
                {
                    // Serializing and then parsing turns the typed reply into a JSON tree for the
                    // caller.
                    return JObject.Parse(JsonConvert.SerializeObject(getAllSerialNumberResponse));
                }

                return null;
            }
            catch (Exception exception)
            {
                ApplicationLogger.Instance.LogEntry(
                      LogLevel.Error,
                      exception
                      ,
                      0,
                      string.Empty,
                      MethodBase.GetCurrentMethod().Name,
                      "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\GetSerialNumberListAPI.cs",
                      32,
                      "GetSerialNumberList Exception: " + exception.Message,
                       string.Empty
                      );

            }
            // Reached only after a caught exception, because both paths in the try block return.
            return null;

        }
        #endregion //Serial Number Get API//

        #region Device Name Get API //
        public JObject GetDeviceNameList()
        {
            try
            {
                // The request is sent without setting any of its fields.
                GetDeviceNames getDeviceNames = new GetDeviceNames();
                GetDeviceNamesResponse getDeviceNamesResponse = ApiPost.SendMessage<GetDeviceNames, GetDeviceNamesResponse>(
                    getDeviceNames, null);

                if (getDeviceNamesResponse != null)
                {
                    // Serializing and then parsing turns the typed reply into a JSON tree for the
                    // caller.
                    return JObject.Parse(JsonConvert.SerializeObject(getDeviceNamesResponse));
                }
            }
            catch (Exception exception)
            {
                ApplicationLogger.Instance.LogEntry(
                      LogLevel.Error,
                      exception
                      ,
                      0,
                      string.Empty,
                      MethodBase.GetCurrentMethod().Name,
                       "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\GetSerialNumberListAPI.cs",
                      53,
                      "GetDeviceNameList Exception: " + exception.Message,
                       string.Empty
                      );

            }
            // Reached both when the reply is null and after a caught exception.
            return null;
        }
        #endregion //Device Name Get API//
    }
}
