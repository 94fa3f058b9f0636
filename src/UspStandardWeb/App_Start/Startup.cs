using Microsoft.Owin;
using Owin;

[assembly: OwinStartup(typeof(UspStandardWeb.App_Start.Startup))]
namespace UspStandardWeb.App_Start
{
    public class Startup
    {
        /// <summary>
        /// The OwinStartup attribute makes OWIN call Configuration once at startup.
        /// </summary>
        public void Configuration(IAppBuilder app)
        {
            // Any connection or hub wire up and configuration should go here
            app.MapSignalR();
        }
    }
}
