/*
 * Sends a request that sets a device's Archived flag, identifying the device by serial number,
 * product and model details, and returns the response as a JObject. A null response, or any
 * exception (which is logged), gives null instead.
 */
using System;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.models.common;
using WebApplication.Utilities;
using log4net;
using com.honeywell.usp.common.applicationlogger;

namespace UspStandardWeb.BusinessLayers.DataHandler
{
    public class SetArchiveApi
    {

        /// <summary>
        /// archive is copied as is into Archived, and the remaining parameters fill the device
        /// description.
        /// </summary>
        public JObject SetArchive(bool archive, String serial_no, long product_id, String product_name, String model_name, int devicecategory, int producttype)
        {
            try
            {
                SetDeviceArchived SetDeviceArchived_Obj = new SetDeviceArchived();
                SetDeviceArchived_Obj.Archived = archive;
                // The device is described by a new DeviceCommonInfo filled field by field from the
                // parameters. None of them is checked for null or range here.
                SetDeviceArchived_Obj.DeviceCommonInfo = new DeviceCommonInfo();
                SetDeviceArchived_Obj.DeviceCommonInfo.SerialNumber = serial_no;
                SetDeviceArchived_Obj.DeviceCommonInfo.ProductId = product_id;
                SetDeviceArchived_Obj.DeviceCommonInfo.ProductName = product_name;
                SetDeviceArchived_Obj.DeviceCommonInfo.ModelName = model_name;
                SetDeviceArchived_Obj.DeviceCommonInfo.DeviceCategory = devicecategory;
                SetDeviceArchived_Obj.DeviceCommonInfo.ProductType = producttype;

                var rsp = ApiPost.SendMessage<SetDeviceArchived, CommonResponse>(SetDeviceArchived_Obj);


                if (rsp != null)
                {

                    // Serializing the CommonResponse to a string and parsing it back produces a
                    // JObject with the same property names for the caller.
                    var JsonobjStr = JsonConvert.SerializeObject(rsp);
                    JObject objJson = JObject.Parse(JsonobjStr);
                    return objJson;
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "SetArchive", "", 42, "SetArchive Exception: " + ex.Message, "");
            }
            return null;
        }
        private static readonly log4net.ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
