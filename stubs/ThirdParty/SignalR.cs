// Stand-in for Microsoft.AspNet.SignalR (not served here in a form this app can bind to): Hub with
// Clients.All and Clients.Caller, and a plain HTTP call path instead of the SignalR wire protocol. A
// POST to /signalr/send (see Owin.OwinStartupModule) names a hub, a method and a JSON array of
// arguments; HubDispatcher runs the method on a new hub and answers with what it sent to its clients.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>Base class of hubs. A new instance serves each call.</summary>
    public abstract class Hub
    {
        private readonly HubClients clients = new HubClients();

        public HubClients Clients
        {
            get { return clients; }
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    /// <summary>The clients a hub can send to.</summary>
    public sealed class HubClients
    {
        private readonly ClientCallRecorder all = new ClientCallRecorder();

        /// <summary>Every call made on it (Clients.All.someMethod(args)) is recorded.</summary>
        public dynamic All
        {
            get { return all; }
        }

        /// <summary>The HTTP caller is the one connection, so its calls are recorded with All's.</summary>
        public dynamic Caller
        {
            get { return all; }
        }

        internal JArray Calls
        {
            get { return all.Calls; }
        }
    }

    /// <summary>Records each method called on it as {"method": name, "args": [...]}.</summary>
    internal sealed class ClientCallRecorder : DynamicObject
    {
        internal readonly JArray Calls = new JArray();

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            Calls.Add(new JObject { { "method", binder.Name }, { "args", new JArray(args.Select(HubJson.Snapshot)) } });
            result = null;
            return true;
        }
    }

    /// <summary>An HTTP answer: status code, content type and body.</summary>
    public sealed class HubResponse
    {
        internal HubResponse(int statusCode, string contentType, string body)
        {
            StatusCode = statusCode;
            ContentType = contentType;
            Body = body;
        }

        public int StatusCode { get; private set; }
        public string ContentType { get; private set; }
        public string Body { get; private set; }
    }

    /// <summary>Runs a hub method named over HTTP.</summary>
    public static class HubDispatcher
    {
        /// <summary>
        /// Finds the hub class (by name, any case, among loaded types deriving from Hub) and its
        /// public method (by name, any case, taking as many parameters as <paramref name="argsJson"/>
        /// has items), converts the arguments with Newtonsoft.Json, runs the method on a new hub and
        /// answers 200 with the JSON array of calls made on Clients.All and Clients.Caller. Unknown hub
        /// or method: 404. Arguments that are not a JSON array or do not convert: 400. The method
        /// throws: 500.
        /// </summary>
        public static HubResponse Dispatch(string hubName, string methodName, string argsJson)
        {
            Type hubType = FindHub(hubName);
            if (hubType == null) return Text(404, "Unknown hub: " + hubName);

            JArray args;
            try
            {
                args = string.IsNullOrWhiteSpace(argsJson) ? new JArray() : JArray.Parse(argsJson);
            }
            catch (JsonReaderException e)
            {
                return Text(400, "args must be a JSON array: " + e.Message);
            }

            MethodInfo method = hubType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => !m.IsSpecialName
                    && m.DeclaringType != typeof(object) && m.DeclaringType != typeof(Hub)
                    && string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase)
                    && m.GetParameters().Length == args.Count);
            if (method == null)
                return Text(404, "Unknown method: " + hubType.Name + "." + methodName + " with " + args.Count + " argument(s)");

            ParameterInfo[] parameters = method.GetParameters();
            var values = new object[parameters.Length];
            try
            {
                for (int i = 0; i < parameters.Length; i++)
                    values[i] = HubJson.ToParameter(args[i], parameters[i].ParameterType);
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException || e is FormatException || e is InvalidCastException)
            {
                return Text(400, "Cannot convert the arguments of " + hubType.Name + "." + method.Name + ": " + e.Message);
            }

            var hub = (Hub)Activator.CreateInstance(hubType);
            try
            {
                var task = method.Invoke(hub, values) as Task;
                if (task != null) task.GetAwaiter().GetResult();
            }
            catch (TargetInvocationException e)
            {
                return Text(500, hubType.Name + "." + method.Name + " failed: " + e.InnerException.Message);
            }
            finally
            {
                var disposable = hub as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
            return new HubResponse(200, "application/json", hub.Clients.Calls.ToString(Formatting.None));
        }

        private static Type FindHub(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Only assemblies that reference this one can hold hubs; types of others may not load
            // (System.Web.Helpers' chart types need System.Web.DataVisualization, which Mono lacks).
            string hubAssembly = typeof(Hub).Assembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == typeof(Hub).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == hubAssembly)))
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                catch (NotSupportedException) { continue; } // dynamic assemblies
                foreach (Type type in types)
                    if (!type.IsAbstract && typeof(Hub).IsAssignableFrom(type)
                        && string.Equals(type.Name, name, StringComparison.OrdinalIgnoreCase)
                        && type.GetConstructor(Type.EmptyTypes) != null)
                        return type;
            }
            return null;
        }

        private static HubResponse Text(int statusCode, string message)
        {
            return new HubResponse(statusCode, "text/plain", message);
        }
    }
}

// UtilityController has "using Microsoft.AspNet.SignalR.Json;" but uses nothing from it. A
// namespace is only seen by other assemblies when it holds a type; this one holds the JSON
// conversions of the hub call path.
namespace Microsoft.AspNet.SignalR.Json
{
    internal static class HubJson
    {
        /// <summary>Converts a JSON argument to a parameter type with Newtonsoft.Json. A string
        /// parameter also takes a JSON object or array, as its JSON text.</summary>
        internal static object ToParameter(JToken arg, Type type)
        {
            if (type == typeof(string) && (arg.Type == JTokenType.Object || arg.Type == JTokenType.Array))
                return arg.ToString(Formatting.None);
            return arg.ToObject(type);
        }

        /// <summary>A copy of a value sent to clients, so later changes by the hub are not seen.</summary>
        internal static JToken Snapshot(object value)
        {
            if (value == null) return JValue.CreateNull();
            var token = value as JToken;
            return token != null ? token.DeepClone() : JToken.FromObject(value);
        }
    }
}
