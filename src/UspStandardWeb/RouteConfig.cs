/*
 * Registers the MVC conventional route. Requests for .axd handlers bypass routing, and other paths
 * map to controller/action/id, so "/" resolves to Home/Index and "/Devices/List/7" gives id "7".
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace UspStandardWeb
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
