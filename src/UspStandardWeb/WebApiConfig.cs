/*
 * Registers Web API routes: attribute routes first, then the convention route
 * api/{controller}/{id}, so both api/Devices and api/Devices/5 reach DevicesController.
 */
using System.Web.Http;

namespace UspStandardWeb
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API configuration and services
            config.MapHttpAttributeRoutes();
            
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
