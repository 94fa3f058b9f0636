// Stand-in for Owin (IAppBuilder), Microsoft.Owin (OwinStartupAttribute), SignalR's MapSignalR()
// extension, and Microsoft.Owin.Host.SystemWeb's start-up wiring (none is served here in a form
// this app can bind to). OwinStartupModule is an IHttpModule the web app registers in Web.config:
// on its first Init in the app domain it runs the [assembly: OwinStartup(typeof(X))] class's
// Configuration(IAppBuilder) once. After MapSignalR() it answers POST /signalr/send (form fields
// hub, method, args) through Microsoft.AspNet.SignalR.Hubs.HubDispatcher; other requests pass by.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Owin;

namespace Microsoft.Owin
{
    /// <summary>Names the class whose Configuration(IAppBuilder) runs at start.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class OwinStartupAttribute : Attribute
    {
        public OwinStartupAttribute(Type startupType)
        {
            StartupType = startupType;
        }

        public Type StartupType { get; private set; }
    }
}

namespace Owin
{
    /// <summary>What the start-up class configures; here only MapSignalR() is done with it.</summary>
    public interface IAppBuilder
    {
    }

    public static class OwinExtensions
    {
        /// <summary>Makes hubs reachable at POST /signalr/send for this app domain.</summary>
        public static IAppBuilder MapSignalR(this IAppBuilder app)
        {
            if (app == null) throw new ArgumentNullException("app");
            OwinStartupModule.SignalRMapped = true;
            return app;
        }
    }

    /// <summary>
    /// Register in Web.config (system.web/httpModules, and system.webServer/modules for IIS):
    /// &lt;add name="OwinStartup" type="Owin.OwinStartupModule, ThirdParty" /&gt;
    /// </summary>
    public sealed class OwinStartupModule : IHttpModule
    {
        private const string SendPath = "~/signalr/send";
        private static readonly object Gate = new object();
        private static bool started;
        internal static volatile bool SignalRMapped;

        public void Init(HttpApplication application)
        {
            lock (Gate)
            {
                if (!started)
                {
                    started = true; // once per app domain, even if the start-up class throws
                    RunStartup();
                }
            }
            application.BeginRequest += OnBeginRequest;
        }

        public void Dispose()
        {
        }

        private static void RunStartup()
        {
            if (HostingEnvironment.IsHosted)
                BuildManager.GetReferencedAssemblies(); // loads the web app's bin assemblies

            OwinStartupAttribute startup = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetCustomAttributes(typeof(OwinStartupAttribute), false).Cast<OwinStartupAttribute>())
                .FirstOrDefault(a => a.StartupType != null);
            if (startup == null) return;

            MethodInfo configuration = startup.StartupType.GetMethod("Configuration",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static, null, new[] { typeof(IAppBuilder) }, null);
            if (configuration == null)
                throw new InvalidOperationException(startup.StartupType.FullName + " has no public Configuration(IAppBuilder) method.");
            object instance = configuration.IsStatic ? null : Activator.CreateInstance(startup.StartupType);
            try
            {
                configuration.Invoke(instance, new object[] { new AppBuilder() });
            }
            catch (TargetInvocationException e)
            {
                throw new InvalidOperationException(startup.StartupType.FullName + ".Configuration failed: " + e.InnerException.Message, e.InnerException);
            }
        }

        private static void OnBeginRequest(object sender, EventArgs e)
        {
            var application = (HttpApplication)sender;
            HttpRequest request = application.Context.Request;
            if (!SignalRMapped
                || !string.Equals(request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase)
                || !string.Equals(VirtualPathUtility.ToAppRelative(request.Path), SendPath, StringComparison.OrdinalIgnoreCase))
                return;

            // Unvalidated: the JSON arguments may hold '<' and would trip request validation.
            var form = request.Unvalidated.Form;
            HubResponse answer = HubDispatcher.Dispatch(form["hub"], form["method"], form["args"]);

            HttpResponse response = application.Context.Response;
            response.StatusCode = answer.StatusCode;
            response.TrySkipIisCustomErrors = true;
            response.ContentType = answer.ContentType;
            response.ContentEncoding = Encoding.UTF8;
            response.Write(answer.Body);
            application.CompleteRequest();
        }

        private sealed class AppBuilder : IAppBuilder
        {
        }
    }
}
