/*
 * Sends a GetDeviceSensorDisplay request through ApiPost.SendMessage with no token and returns the
 * typed reply converted to a JObject. It returns null when the reply is null, or when an exception
 * was caught and logged through ApplicationLogger.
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
    public class GetSensorCardApi
    {
        #region Get SensorCard API //

        /// <summary>
        /// log4net logger keyed to the declaring type, resolved once by reflection when the static
        /// field is initialized.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        public JObject Get_SensorCards()
        {
            try
            {
                // The request is sent with no fields set.
                GetDeviceSensorDisplay getSensorCards = new GetDeviceSensorDisplay();
                GetDeviceSensorDisplayResponse getSensorCardResponse = ApiPost.SendMessage<GetDeviceSensorDisplay, GetDeviceSensorDisplayResponse>(
                    getSensorCards, null);

                if (getSensorCardResponse != null)
                {
                    // Serializing and then parsing turns the typed reply into a JSON tree for the
                    // caller.
                    return JObject.Parse(JsonConvert.SerializeObject(getSensorCardResponse));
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
                      "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\GetSensorCardApi.cs",
                      34,
                      "Get_SensorCards Exception: " + exception.Message,
                       string.Empty
                      );

            }
            // Reached only after a caught exception, because both paths in the try block return.
            return null;

        }
        #endregion //Get SensorCard API//
    }
}
