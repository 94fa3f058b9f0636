// Stand-in for the app service (see Program.cs): the HTTP listener and the dispatch of each
// SendMessage envelope, by its MessageClass, to the handler registered for that message type (and
// of a plain JSON post to <url><message type>, as ApiPost.Post sends, to the same handler).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using com.honeywell.usp.message.models.common;
using Newtonsoft.Json;
using ProtoBuf;

namespace AppService
{
    public partial class AppServiceHost : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Func<byte[], string, object>> handlers = new Dictionary<string, Func<byte[], string, object>>();
        private readonly Dictionary<string, Func<string, string, object>> jsonHandlers = new Dictionary<string, Func<string, string, object>>();
        private readonly object sync = new object();

        public AppServiceHost(string url, Store store)
        {
            Store = store;
            listener.Prefixes.Add(url);
            RegisterUserHandlers();
            RegisterSystemHandlers();
            RegisterDeviceHandlers();
            RegisterMaintenanceHandlers();
            RegisterDeviceDataHandlers();
            RegisterConfigurationHandlers();
            RegisterReportHandlers();
        }

        public Store Store { get; }

        /// <summary>The MessageGUID of the envelope being answered (a queued request keeps it as its id).</summary>
        public string MessageGuid { get; private set; }

        /// <summary>Registers the answer to one message type; accessToken is the caller's AccessToken header.</summary>
        private void On<TRequest, TResponse>(Func<TRequest, string, TResponse> handler)
        {
            handlers[typeof(TRequest).Name] = (data, accessToken) =>
            {
                TRequest request;
                using (var stream = new MemoryStream(data ?? new byte[0]))
                {
                    request = Serializer.Deserialize<TRequest>(stream);
                }
                return handler(request, accessToken);
            };
            jsonHandlers[typeof(TRequest).Name] = (json, accessToken) => handler(JsonConvert.DeserializeObject<TRequest>(json), accessToken);
        }

        /// <summary>The web app's INI: its AppServiceReady flag is 1 while the host listens, 0 after.</summary>
        public string SettingsFile { get; set; }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnContext, null);
            SetReady("1");
        }

        /// <summary>Sets AppServiceReady in SettingsFile, in its line, else first in [Sotera].</summary>
        private void SetReady(string flag)
        {
            if (SettingsFile == null)
            {
                return;
            }
            List<string> lines = new List<string>(File.ReadAllLines(SettingsFile));
            int line = lines.FindIndex(l => l.Trim().StartsWith("AppServiceReady=", StringComparison.OrdinalIgnoreCase));
            if (line < 0)
            {
                line = lines.FindIndex(l => l.Trim().Equals("[Sotera]", StringComparison.OrdinalIgnoreCase)) + 1;
                lines.Insert(line, "");
            }
            lines[line] = "AppServiceReady=" + flag;
            File.WriteAllLines(SettingsFile, lines);
        }

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception ex)
            {
                Reply(context, 500, "text/plain", ex.Message);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            // ApiPost.Post sends the request as plain JSON to <url><message type>, and reads JSON back.
            Func<string, string, object> jsonHandler;
            if (context.Request.HttpMethod == "POST" && jsonHandlers.TryGetValue(context.Request.Url.Segments[context.Request.Url.Segments.Length - 1], out jsonHandler))
            {
                object reply;
                lock (sync)
                {
                    MessageGuid = Guid.NewGuid().ToString();
                    reply = jsonHandler(body, context.Request.Headers["AccessToken"]);
                }
                Reply(context, 200, "application/json", JsonConvert.SerializeObject(reply));
                return;
            }
            if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.EndsWith("/SendMessage"))
            {
                Reply(context, 404, "text/plain", "not found");
                return;
            }
            USPMessage message = JsonConvert.DeserializeObject<USPMessage>(body);
            Func<byte[], string, object> handler;
            if (message == null || message.MessageClass == null || !handlers.TryGetValue(message.MessageClass, out handler))
            {
                Reply(context, 501, "text/plain", "message not handled: " + (message == null ? "" : message.MessageClass));
                return;
            }
            object response;
            lock (sync)
            {
                MessageGuid = message.MessageGUID;
                response = handler(message.MessageData, context.Request.Headers["AccessToken"]);
            }
            byte[] data;
            using (var stream = new MemoryStream())
            {
                Serializer.NonGeneric.Serialize(stream, response);
                data = stream.ToArray();
            }
            var answer = new USPMessage
            {
                MessageGUID = Guid.NewGuid().ToString(),
                MessageClass = response.GetType().Name,
                MessageData = data,
                CorrelationGUID = message.MessageGUID
            };
            Reply(context, 200, "application/json", JsonConvert.SerializeObject(answer));
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
            SetReady("0");
        }
    }
}
