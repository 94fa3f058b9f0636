/*
 * Asks the service whether a user-defined device template exists for a product ID and a list of
 * sensor IDs given as strings, and returns the reply as a JObject. Each sensor string is converted
 * to an int before the request is posted. Blank entries become 0, and a non-numeric entry throws,
 * which the catch turns into a logged error and a null result. A null reply also gives null.
 */
using System;
using System.Net.Http;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;
using System.Reflection;
using log4net;
using Newtonsoft.Json;


using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.device.generic;

using UspStandardWeb.UIModels.GetDeviceModel;
using WebApplication.Utilities;
using System.Collections.Generic;
using com.honeywell.usp.common.applicationlogger;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class IsTemplateExistApi
    {

        private static readonly ILog logger = LogManager.GetLogger(
                                               MethodBase.GetCurrentMethod().DeclaringType);

        public JObject CheckTemplateExist(int productId, List<string> sensors)
        {
            try
            {
                IsUserDefinedDeviceTemplateExisted objTemplateExist = new IsUserDefinedDeviceTemplateExisted();
                objTemplateExist.ProductId = productId;



                // Sensor IDs keep their input order and count: ["12", "", "7"] yields SensorId 12,
                // 0, 7, while "x1" throws a FormatException and ends the call with null.
                for(int x = 0; x < sensors.Count; x++)
                {
                    int sensorid = 0;
                    if (!Convert.ToString(sensors[x]).Equals(""))
                    {
                        sensorid = Convert.ToInt32(sensors[x]);
                    }
                    objTemplateExist.SensorId.Add(sensorid);
                }

             
                // Blocking post of the existence check; the reply is typed as the template
                // response, not as a plain boolean.
                var response = ApiPost.SendMessage<IsUserDefinedDeviceTemplateExisted, GetUserDefinedDeviceTemplateResponse>(objTemplateExist);
                if (response != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(response));
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {

                // A null sensors list, an unparsable sensor ID or a posting failure all end up
                // here, are logged at ERROR, and lead to the null return.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0,
                    "",
                    "CheckTemplateExist",
                    @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\IsTemplateExistApi.cs",
                    44,
                    "CheckTemplateExist" + @" Exception: " + ex.Message);

            }
            return null;
        }

      
    }
}
