/*
 * On application startup, registers MVC areas, Web API routes and MVC routes, loads log4net
 * settings from Web.config, and then gives the application logger system details. The logger is
 * first given details built locally on this machine. The backend is then asked for its system
 * settings through ApiPost, and the logger is set again with the details it returns. Any failure
 * in that exchange is logged and startup carries on. Before each response's headers are sent,
 * headers that reveal server and framework versions are removed.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.models.systemsettings;
using com.honeywell.usp.message.operations.systemsettings;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;
using WebApplication.Utilities;

namespace UspStandardWeb
{
    public class Global : HttpApplication
    {

        void Application_Start(object sender, EventArgs e)
        {
            // Code that runs on application startup
            AreaRegistration.RegisterAllAreas();
            // Web API routes are registered before the MVC routes because routes are matched in
            // order; if the catch-all {controller}/{action}/{id} came first, a URL such as
            // api/Devices would be taken by MVC.
            GlobalConfiguration.Configure(WebApiConfig.Register);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            // Server.MapPath turns the virtual path into the physical path of Web.config, whose
            // log4net section supplies the logging configuration.
            XmlConfigurator.Configure(new FileInfo(Server.MapPath("~/Web.config")));
            try
            {
                // Local details are set first, so the logger holds system settings even when the
                // backend call below throws and the second SetSystemSettings call is skipped.
                ApplicationLogger.Instance.SetSystemSettings("", "", false, "", "InitUspStandardWebSettings",
                                                             new SystemDetails
                                                                 {
                                                                     ComputerName = Dns.GetHostName(),
                                                                     BuildDate = System.DateTime.Today.ToString(),
                                                                     IpAddress = "localhost",
                                                                     MacAddress = "12:34:56:78",
                                                                     SystemVersion = "1.0.0",
                                                                     BuildDateSpecified = true,
                                                                     ComputerNameSpecified = true,
                                                                     IpAddressSpecified = true,
                                                                     MacAddressSpecified = true,
                                                                     SystemVersionSpecified = true
                                                                 });
                // A null response or a null SystemSettings throws at the property access below,
                // and that exception lands in the catch.
                GetSystemSettingsResponse objGetSystemSettingsResponse = ApiPost.SendMessage<GetSystemSettings, GetSystemSettingsResponse>(
                    new GetSystemSettings(), null);
                ApplicationLogger.Instance.SetSystemSettings("", "", false, "", "UspStandardWeb",
                                                             objGetSystemSettingsResponse.SystemSettings.
                                                                 SystemDetails);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "",
                    "Application_Start", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Global.asax.cs", 49, "ApplicationLogger.Instance.SetSystemSettings Exception: " + ex.Message, "", new object[] {});
            }
        }

        /// <summary>
        /// OWASP Recommendation
        /// Clean-up HTTP headers including X-Powered-By
        /// </summary>
        protected void Application_PreSendRequestHeaders()
        {
            Response.Headers.Remove("Server");
            Response.Headers.Remove("X-Powered-By");
            Response.Headers.Remove("X-AspNet-Version");
            Response.Headers.Remove("X-AspNetMvc-Version");
        }
    }
}
