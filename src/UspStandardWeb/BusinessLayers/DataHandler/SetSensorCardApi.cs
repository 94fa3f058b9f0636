/*
 * Sends two sensor-display strings in a single SetDeviceSensorDisplay request and returns the
 * response as a JObject. A null response or a logged exception yields null.
 */
using System;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using WebApplication.Utilities;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.models.common;
using log4net;
using com.honeywell.usp.common.applicationlogger;

namespace UspStandardWeb.BusinessLayers.DataHandler
{
    public class SetSensorCardApi
    {
        /// <summary>
        /// Both strings are forwarded unchanged. Their contents are not parsed or checked here, and
        /// null values are passed through as null.
        /// </summary>
        public JObject Set_SensorCards(String soloSensors, String UltraSensors)
        {
            try
            {
                SetDeviceSensorDisplay SetDeviceSensorDisplayObj = new SetDeviceSensorDisplay();
                SetDeviceSensorDisplayObj.SoloSensorsToDisplay = soloSensors;
                SetDeviceSensorDisplayObj.UltraSensorsToDisplay = UltraSensors;

                var rsp = ApiPost.SendMessage<SetDeviceSensorDisplay, CommonResponse>(SetDeviceSensorDisplayObj);

                if (rsp != null)
                {

                    // The JObject is built by serializing the response to JSON text and parsing it
                    // back.
                    var JsonobjStr = JsonConvert.SerializeObject(rsp);
                    JObject objJson = JObject.Parse(JsonobjStr);
                    return objJson;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "Set_SensorCards", "", 39, "SetSensorCardApi Exception: " + ex.Message, "");
            }
            return null;
        }
        private static readonly log4net.ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

}
