/*
 * Hosts the web app for tests and drives it like a browser. WebAppFixture picks a free loopback
 * port, writes an INI pointing the app at the app service started on that port, copies the web
 * root into a temp folder and starts ASP.NET in a separate application domain. Browser builds each
 * request, with cookies, AJAX and CSRF headers and a form or multipart body. It crosses into that
 * domain through WebHost.Send, which runs the request through HttpRuntime with a custom worker
 * request and returns a serializable WebResponse. Cookies from Set-Cookie and the token pair from
 * the page's meta tags stay in Browser for later calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using System.Web.Hosting;
using AppService;
using Newtonsoft.Json.Linq;

namespace UspStandardWeb.Tests
{
    /// <summary>
    /// The program as it starts: the app-service stand-in on a free loopback port, seeded from its
    /// data file, and the web app hosted by ASP.NET in its own application domain (Application_Start,
    /// routes, session state, Razor views), over a copy of the web root whose INI points at the stand-in.
    /// </summary>
    public sealed class WebAppFixture : IDisposable
    {
        /// <summary>
        /// The INI is written before Program.Start, which receives its path, and all copying ends
        /// before CreateApplicationHost, because ASP.NET then runs the app from WebRoot.
        /// </summary>
        public WebAppFixture()
        {
            // Binding port 0 lets the OS pick a free port; the listener is stopped at once so the
            // service can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/AppService/";
            // Walks five levels up from the test output folder to reach the web project's source
            // folder.
            string source = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "src", "UspStandardWeb"));
            // The folder name carries the port, so runs that get different ports use separate web
            // roots.
            WebRoot = Path.Combine(Path.GetTempPath(), "uspweb-" + port);
            string settings = Path.Combine(WebRoot, "App_Data", "UspSettings.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(settings));
            // Writes a minimal INI whose ApiService key points at the local service URL built
            // above.
            File.WriteAllText(settings, "[Sotera]\nApiService=" + url + "\nAppServiceReady=0\n");
            AppService = Program.Start(settings, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));

            foreach (string name in new[] { "Web.config", "Global.asax" })
            {
                File.Copy(Path.Combine(source, name), Path.Combine(WebRoot, name), true);
            }
            CopyDirectory(Path.Combine(source, "Views"), Path.Combine(WebRoot, "Views"));
            CopyDirectory(Path.Combine(source, "DataDump"), Path.Combine(WebRoot, "DataDump"));
            CopyDirectory(Path.Combine(source, "DeviceConfig"), Path.Combine(WebRoot, "DeviceConfig"));
            CopyDirectory(Path.Combine(source, "bin"), Path.Combine(WebRoot, "bin"));
            // The test assemblies go into bin as well, so the new domain can load WebHost and
            // WebResponse; this pass runs after the app's bin and overwrites any file with the
            // same name.
            CopyDirectory(AppDomain.CurrentDomain.BaseDirectory, Path.Combine(WebRoot, "bin"));
            // CreateApplicationHost builds a WebHost inside the new domain and returns a proxy to
            // it, so every call on Web crosses the domain boundary.
            Web = (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/", WebRoot);
        }

        public AppServiceHost AppService { get; }
        public string WebRoot { get; }
        public WebHost Web { get; }

        private static void CopyDirectory(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // Rebuilds each file's relative path by cutting the source root off its full path,
                // then places it under the target root.
                string target = Path.Combine(to, file.Substring(from.Length).TrimStart(Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        public void Dispose()
        {
            AppService.Dispose();
        }
    }

    /// <summary>
    /// Serializable because Send returns it across the domain boundary by value.
    /// </summary>
    [Serializable]
    public class WebResponse
    {
        public int Status;
        public string Body;
        /// <summary>
        /// Case-insensitive so a header is found however ASP.NET cases its name; a repeated header
        /// keeps only its last value, which is why SetCookies collects every Set-Cookie separately.
        /// </summary>
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<string> SetCookies = new List<string>();

        public JToken Json
        {
            // A blank or whitespace body gives null instead of a parse error; any other body goes
            // to JToken.Parse, which throws if it isn't JSON.
            get { return string.IsNullOrWhiteSpace(Body) ? null : Newtonsoft.Json.Linq.JToken.Parse(Body); }
        }
    }

    /// <summary>Runs inside the web app's application domain and hands it requests.</summary>
    public class WebHost : MarshalByRefObject
    {
        /// <summary>
        /// Returning null gives the remote object no lease, so its proxy stays usable however long
        /// the tests run.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Output collects in a StringWriter handed to the worker request; ProcessRequest can
        /// finish asynchronously, so the call waits for EndOfRequest to set Done, up to 60 seconds,
        /// before reading the body.
        /// </summary>
        public WebResponse Send(string method, string path, string query, string[][] headers, byte[] body)
        {
            var output = new StringWriter();
            var request = new Request(method, path, query, headers, body, output);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne(TimeSpan.FromSeconds(60));
            request.Response.Body = output.ToString();
            return request.Response;
        }

        /// <summary>Runs code inside the web app's domain (for calling a business class directly).</summary>
        public string Run(Func<string> code)
        {
            return code();
        }

        /// <summary>
        /// Feeds ASP.NET the method, the headers and a fully preloaded body, and records status,
        /// headers and cookies into Response.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            private readonly string method;
            private readonly string[][] headers;
            private readonly byte[] body;
            private readonly TextWriter output;
            public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
            public readonly WebResponse Response = new WebResponse();

            public Request(string method, string path, string query, string[][] headers, byte[] body, TextWriter output)
                : base(path.TrimStart('/'), query, output)
            {
                this.method = method;
                this.headers = headers;
                // A null body becomes empty, so the length methods report 0 for a GET.
                this.body = body ?? new byte[0];
                this.output = output;
            }

            public override string GetHttpVerbName() { return method; }

            public override string GetKnownRequestHeader(int index)
            {
                // Known headers are looked up by name in the same list that holds all the others.
                return GetUnknownRequestHeader(GetKnownRequestHeaderName(index));
            }

            public override string GetUnknownRequestHeader(string name)
            {
                // The first case-insensitive match wins; a header that isn't in the list gives
                // null.
                string[] header = headers.FirstOrDefault(h => string.Equals(h[0], name, StringComparison.OrdinalIgnoreCase));
                return header == null ? null : header[1];
            }

            public override string[][] GetUnknownRequestHeaders()
            {
                // Only names that ASP.NET has no known index for are listed here, so no known
                // header is reported twice.
                return headers.Where(h => GetKnownRequestHeaderIndex(h[0]) < 0).ToArray();
            }

            public override byte[] GetPreloadedEntityBody() { return body; }
            /// <summary>
            /// The whole body is handed over up front, so ASP.NET never asks to read more.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override int GetPreloadedEntityBodyLength() { return body.Length; }
            public override int GetTotalEntityBodyLength() { return body.Length; }

            public override void SendStatus(int statusCode, string statusDescription)
            {
                Response.Status = statusCode;
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                if (string.Equals(name, "Set-Cookie", StringComparison.OrdinalIgnoreCase))
                {
                    Response.SetCookies.Add(value);
                }
                Response.Headers[name] = value;
            }

            public override void SendResponseFromMemory(byte[] data, int length)
            {
                // Response bytes are decoded as UTF-8 and appended to the writer that Send reads
                // once the request ends.
                output.Write(Encoding.UTF8.GetString(data, 0, length));
            }

            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                // A negative length means everything from offset to the end of the file.
                byte[] data = File.ReadAllBytes(filename).Skip((int)offset).Take(length < 0 ? int.MaxValue : (int)length).ToArray();
                SendResponseFromMemory(data, data.Length);
            }

            public override void EndOfRequest()
            {
                // Releases the wait in Send.
                Done.Set();
            }
        }
    }

    /// <summary>A browser: its cookies, and the token pair the last page carried.</summary>
    public class Browser
    {
        private readonly WebHost web;
        private readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

        public Browser(WebHost web)
        {
            this.web = web;
        }

        /// <summary>
        /// These three values come from the meta tags of the last page that had a session-token;
        /// Guid has a public setter so a test can change it.
        /// </summary>
        public string SessionToken { get; private set; }
        public string Guid { get; set; }
        public string CsrfHeader { get; private set; }

        /// <summary>
        /// Opens a page, following redirects; when it carries the token pair, keeps it for the next
        /// AJAX call. With ajax, it is a GET as the page's script makes it.
        /// </summary>
        public WebResponse Open(string path, bool ajax = false)
        {
            WebResponse response = Send("GET", path, null, ajax);
            string location;
            // On a 302 that has a Location header, the target is opened as a normal GET and that
            // result is returned instead.
            if (response.Status == 302 && response.Headers.TryGetValue("Location", out location))
            {
                return Open(location);
            }
            // The pair is replaced only when the page carries session-token; the guid and CSRF
            // values are read from that same page and become null if it lacks them.
            string token = Meta(response.Body, "session-token");
            if (token != null)
            {
                SessionToken = token;
                Guid = Meta(response.Body, "session-guid");
                CsrfHeader = Meta(response.Body, "csrf-token");
            }
            return response;
        }

        /// <summary>
        /// Signs in as the sign-in page does: the user check first (it loads the service's locale
        /// and texts), then DoLogin. Returns DoLogin's answer.
        /// </summary>
        public JToken SignIn(string userId, string password)
        {
            Open("/");
            Post("/User/IsUserExisted", new Dictionary<string, string> { { "data", new JObject { { "UserId", userId }, { "Token", Token } }.ToString() } });
            // The page is opened again after the user check, so DoLogin is posted with the token
            // pair from this page.
            Open("/");
            var login = new JObject { { "UserId", userId }, { "Password", password }, { "token", Token } };
            return Post("/Login/DoLogin", new Dictionary<string, string> { { "getlogindatajson", Convert.ToBase64String(Encoding.UTF8.GetBytes(login.ToString())) } }).Json;
        }

        /// <summary>The token JSON that every AJAX action reads.</summary>
        public string Token
        {
            // Rebuilt on every read from the current SessionToken and Guid.
            get { return new JObject { { "Token", SessionToken }, { "guid", Guid } }.ToString(); }
        }

        public WebResponse Post(string path, IDictionary<string, string> form, bool ajax = true, string csrf = null)
        {
            // Keys and values are URL-encoded and joined with &, as an HTML form posts them.
            string body = string.Join("&", form.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value)));
            return Send("POST", path, Encoding.UTF8.GetBytes(body), ajax, csrf);
        }

        /// <summary>Posts a multipart form as the page's file upload does.</summary>
        public WebResponse Upload(string path, string boundary, byte[] body)
        {
            return Send("POST", path, body, true, null, "multipart/form-data; boundary=" + boundary);
        }

        private WebResponse Send(string method, string path, byte[] bytes, bool ajax, string csrf = null, string contentType = "application/x-www-form-urlencoded")
        {
            string query = "";
            // A query string in the path is split off because the worker request takes the path
            // and the query separately.
            int q = path.IndexOf('?');
            if (q >= 0)
            {
                query = path.Substring(q + 1);
                path = path.Substring(0, q);
            }
            var headers = new List<string[]> { new[] { "Host", "127.0.0.1" } };
            if (cookies.Count > 0)
            {
                // Every kept cookie goes out on every request, with no check of path or expiry.
                headers.Add(new[] { "Cookie", string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value)) });
            }
            if (ajax)
            {
                headers.Add(new[] { "X-Requested-With", "XMLHttpRequest" });
                // An explicit csrf beats the one from the last page; when neither exists, an empty
                // header is still sent.
                headers.Add(new[] { "X-Csrf-Token", csrf ?? CsrfHeader ?? "" });
            }
            if (bytes != null)
            {
                headers.Add(new[] { "Content-Type", contentType });
                headers.Add(new[] { "Content-Length", bytes.Length.ToString() });
            }
            WebResponse response = web.Send(method, path, query, headers.ToArray(), bytes);
            foreach (string setCookie in response.SetCookies)
            {
                // Only the name=value part before the first semicolon is kept; its attributes are
                // dropped, and a later cookie with the same name replaces the earlier one.
                string pair = setCookie.Split(';')[0];
                int eq = pair.IndexOf('=');
                cookies[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
            }
            return response;
        }

        private static string Meta(string html, string name)
        {
            // Expects name before content, both in double quotes; a null page is searched as an
            // empty string and gives null.
            var match = System.Text.RegularExpressions.Regex.Match(html ?? "", "name=\"" + name + "\" content=\"([^\"]*)\"");
            return match.Success ? match.Groups[1].Value : null;
        }
    }
}
