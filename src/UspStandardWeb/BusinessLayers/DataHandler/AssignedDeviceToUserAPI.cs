/*
 * Turns a UI assignment model into an AssignDeviceToUser request, sends it through
 * ApiPost.SendMessage with no token, and returns the CommonResponse reply as a JObject. The single
 * method copies the user name, the device identity fields and the assign flag into the request,
 * then converts the typed reply by serializing it and parsing the text back. Any exception is
 * logged through ApplicationLogger and swallowed. Callers therefore see null both when no reply
 * came back and when something threw.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using UspStandardWeb.UIModels.DataUIModel;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DataHandler
{
    public class AssignedDeviceToUserAPI
    {
        /// <summary>
        /// log4net logger keyed to the declaring type, resolved once by reflection when the static
        /// field is initialized.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);
        public JObject AssignedDeviceToUser(AssignedDeviceModel assignedDeviceModel)
        {
            try
            {
                // A null assignedDeviceModel throws on the first property read below, so the
                // method logs the exception and returns null.
                AssignDeviceToUser assignDeviceToUser = new AssignDeviceToUser();
                assignDeviceToUser.UserName = assignedDeviceModel.UserName;
                assignDeviceToUser.DeviceCommonInfo = new DeviceCommonInfo();
                assignDeviceToUser.DeviceCommonInfo.SerialNumber = assignedDeviceModel.SerialNumber;
                assignDeviceToUser.DeviceCommonInfo.ProductName = assignedDeviceModel.ProductName;
                // The UI model's ModelNumber goes into DeviceCommonInfo.ModelName. The other
                // device fields keep their names.
                assignDeviceToUser.DeviceCommonInfo.ModelName = assignedDeviceModel.ModelNumber;
                assignDeviceToUser.DeviceCommonInfo.ProductId = assignedDeviceModel.ProductId;
                assignDeviceToUser.DeviceCommonInfo.ProductType = assignedDeviceModel.ProductType;
                assignDeviceToUser.Assign = assignedDeviceModel.assign;

                CommonResponse commonResponse = ApiPost.SendMessage<AssignDeviceToUser, CommonResponse>(
                    assignDeviceToUser, null);

                if (commonResponse != null)
                {
                    // Serializing and then parsing gives a JObject with Newtonsoft's default
                    // property naming, so callers can read or change fields without the typed
                    // response class.
                    return JObject.Parse(JsonConvert.SerializeObject(commonResponse));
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
                      "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\AssignedDeviceToUserAPI.cs",
                      43,
                      "AssignDeviceToUser  Exception: " + exception.Message,
                       string.Empty
                      );

            }
            // Reached only after a caught exception, since both paths in the try block return.
            return null;
        }
    }
}
