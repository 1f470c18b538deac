/*
 * Stand-in for the two outside servers that WebServerModule talks to: the waiting-room board (receipt)
 * server and the patient GET paths of the imaging web server. It listens on this machine only and
 * answers from the patients and receipts of stubs/data.json, filtered by each request.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
    public class StubServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly JArray _patients;
        readonly JArray _receipts;

        public int Port { get; }

        public StubServer(int port, string dataPath = null)
        {
            JObject data = JObject.Parse(File.ReadAllText(dataPath ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
            _patients = (JArray)data["patients"];
            _receipts = (JArray)data["receipts"];
            Port = port;
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        /// <summary>
        /// Starts on a port that is free on this machine.
        /// </summary>
        public static StubServer StartOnFreePort(string dataPath = null)
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new StubServer(port, dataPath);
            server.Start();
            return server;
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Loop);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }

        async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            NameValueCollection query = HttpUtility.ParseQueryString(context.Request.Url.Query, Encoding.UTF8);
            JToken body = Route(path, query);
            context.Response.StatusCode = body == null ? 404 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(body == null ? "not found" : body.ToString(Formatting.None));
            context.Response.ContentType = body == null ? "text/plain" : "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        JToken Route(string path, NameValueCollection query)
        {
            // Receipt server paths.
            if (path == "REST/echo/value")
                return new JObject(new JProperty("value", "ok"));
            if (path == "REST/accept/interface" && query["sdate"] != null)
                return new JObject(new JProperty("Result",
                    new JArray(_receipts.Where(r => (string)r["sdate"] == query["sdate"]))));
            if (path == "REST/outinterface" && query["sendtype"] == "12" && query["keyword"] != null)
            {
                string keyword = query["keyword"];
                var found = _patients.Where(p => ((string)p["pntname"]).Contains(keyword) || ((string)p["pntuid"]).Contains(keyword));
                return new JObject(new JProperty("Return", new JObject(new JProperty("ReturnObject", new JArray(found)))));
            }

            // Imaging web server patient paths.
            if (path.StartsWith("echo/json/message/"))
                return new JObject(new JProperty("message", Uri.UnescapeDataString(path.Substring("echo/json/message/".Length))));
            if (path == "patient/json/search/all")
                return new JArray(_patients);
            if (path == "patient/json/search/chart/id" && query["param"] != null)
                return new JArray(_patients.Where(p => (string)p["pntuid"] == query["param"]));
            if (path == "patient/json/search/uids/token/params" && query["token"] != null)
            {
                var found = _patients.Where(p => ((string)p["pntname"]).Contains(query["token"])).ToList();
                int from = int.TryParse(query["from"], out int f) ? Math.Max(f, 0) : 0;
                int to = int.TryParse(query["to"], out int t) ? Math.Min(t, found.Count) : found.Count;
                return new JArray(found.Skip(from).Take(Math.Max(to - from, 0)));
            }
            return null;
        }
    }
}
