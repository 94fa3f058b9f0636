/*
 * Saves a device configuration as a user-defined template under the current web session's user,
 * with free-text remarks, and returns the service's reply as a JObject. The user name comes from
 * the ASP.NET session key "User" when it is present. The device configuration is taken from the
 * SetDeviceConfiguration argument, and the request is posted through ApiPost.SendMessage. A null
 * reply or any exception yields null.
 */
using System;
using System.Net.Http;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using System.Web;

using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.devicemanagement;
using com.honeywell.usp.message.models.common;
using com.honeywell.usp.message.models.database;
using com.honeywell.usp.message.models.device.generic;
using com.honeywell.usp.message.models.device;
using UspStandardWeb.UIModels.GetDeviceModel;
using WebApplication.Utilities;
using com.honeywell.usp.common.applicationlogger;

namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    public class SaveAsTemplateApi
    {

        private static readonly ILog logger = LogManager.GetLogger(
                                             MethodBase.GetCurrentMethod().DeclaringType);


        public JObject addUserDefinedDeviceTemplate(SetDeviceConfiguration SetDeviceConfiguration, string remarks)
        {
            try
            {
                AddUserDefinedDeviceTemplate objAddTemplate = new AddUserDefinedDeviceTemplate();

                objAddTemplate.UserDefinedDeviceTemplate = new UserDefinedDeviceTemplate();
                objAddTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo = new DeviceConfigInfo();
                objAddTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo.DeviceCommonInfo = new DeviceCommonInfo();


                // HttpContext.Current is null outside a request and Session can be null, and
                // either case throws into the catch; a missing "User" entry leaves UserName unset
                // instead of failing.
                if (HttpContext.Current.Session["User"] != null)
                {
                    // The cast throws InvalidCastException if something other than a string is
                    // stored under "User", which also ends in a null return.
                    objAddTemplate.UserDefinedDeviceTemplate.UserName = (string)HttpContext.Current.Session["User"];
                }


                // The template's configuration is taken from the argument, so a null
                // SetDeviceConfiguration throws here and nothing is posted.
                objAddTemplate.UserDefinedDeviceTemplate.DeviceConfigInfo = SetDeviceConfiguration.DeviceConfigInfo;


                // Remarks are stored as given, including null or empty text.
                objAddTemplate.UserDefinedDeviceTemplate.Remarks = remarks;



                var response =
                    ApiPost.SendMessage<AddUserDefinedDeviceTemplate,CommonResponse>(objAddTemplate);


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


                // The failure is logged at ERROR with the exception message in the text, and the
                // method returns null below.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, null, 0,
                    "",
                    "addUserDefinedDeviceTemplate",
                    @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\BusinessLayers\DeviceHandler\SaveAsTemplateApi.cs",
                    46,
                    "SaveAsTemplate" + @" Exception: " + ex.Message);

            }
            return null;
        }

      
    }

}
