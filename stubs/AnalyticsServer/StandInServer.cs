// Stand-in for the game's analytics server: a local HTTP server that records what it receives and answers like the real one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace AnalyticsServer
{
    /// <summary>
    /// Listens on http://127.0.0.1:&lt;free port&gt;/. GET /test answers "ok"; POST /send takes
    /// {"user_info":{...},"infos":[...]} and answers with the count of infos received and, in debug,
    /// each info's kind. Every answer is a JSON {"output":..,"debug":[..],"error":[..]}; a bad body
    /// gives 400, an unknown path 404, and FailWith (when set) 500 with that message.
    /// </summary>
    public class StandInServer
    {
        public class ReceivedRequest
        {
            public string Path;
            public string Body;
        }

        /// <summary>
        /// When not null, every request is answered with HTTP 500 and this as its error.
        /// </summary>
        public volatile string FailWith;

        private readonly object _lock = new object();
        private readonly List<ReceivedRequest> _requests = new List<ReceivedRequest>();
        private HttpListener _listener;
        private Thread _thread;

        public string Url { get; private set; }

        /// <summary>
        /// A copy of the requests received so far, oldest first. Each is recorded before it is answered.
        /// </summary>
        public List<ReceivedRequest> Requests
        {
            get
            {
                lock (_lock)
                {
                    return new List<ReceivedRequest>(_requests);
                }
            }
        }

        /// <summary>
        /// Starts listening and returns the URL (ending in "/").
        /// </summary>
        public string Start()
        {
            if (_listener != null)
            {
                return Url;
            }
            for (int attempt = 0; ; attempt++)
            {
                string url = "http://127.0.0.1:" + FreePort() + "/";
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add(url);
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException)
                {
                    // The port was taken between finding and binding it: try another.
                    listener.Close();
                    if (attempt >= 10)
                    {
                        throw;
                    }
                    continue;
                }
                _listener = listener;
                Url = url;
                break;
            }
            _thread = new Thread(Serve) { IsBackground = true, Name = "AnalyticsServer" };
            _thread.Start(_listener);
            return Url;
        }

        public void Stop()
        {
            if (_listener == null)
            {
                return;
            }
            _listener.Close();
            _thread.Join();
            _listener = null;
            _thread = null;
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve(object state)
        {
            HttpListener listener = (HttpListener)state;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException)
                {
                    // The client went away; keep serving the others.
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            lock (_lock)
            {
                _requests.Add(new ReceivedRequest() { Path = path, Body = body });
            }

            string method = context.Request.HttpMethod;
            int status;
            string output = "";
            List<string> debug = new List<string>();
            List<string> error = new List<string>();
            string failWith = FailWith;
            if (failWith != null)
            {
                status = 500;
                error.Add(failWith);
            }
            else if (path == "/test" && method == "GET")
            {
                status = 200;
                output = "ok";
            }
            else if (path == "/send" && method == "POST")
            {
                status = ReadSend(body, debug, error);
                output = status == 200 ? "received " + debug.Count + " infos" : "";
            }
            else
            {
                status = 404;
                error.Add("unknown request: " + method + " " + path);
            }

            string json = JsonSerializer.Serialize(new Dictionary<string, object>()
            {
                { "output", output },
                { "debug", debug },
                { "error", error }
            });
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Checks the send body; on success adds each info's kind (its keys other than play_info) to debug.
        /// </summary>
        private static int ReadSend(string body, List<string> debug, List<string> error)
        {
            JsonDocument document;
            try
            {
                document = JsonDocument.Parse(body);
            }
            catch (JsonException e)
            {
                error.Add("body is not JSON: " + e.Message);
                return 400;
            }
            using (document)
            {
                JsonElement root = document.RootElement;
                JsonElement user;
                JsonElement infos;
                if (root.ValueKind != JsonValueKind.Object
                    || !root.TryGetProperty("user_info", out user) || user.ValueKind != JsonValueKind.Object
                    || !root.TryGetProperty("infos", out infos) || infos.ValueKind != JsonValueKind.Array)
                {
                    error.Add("body needs an object user_info and an array infos");
                    return 400;
                }
                foreach (JsonElement info in infos.EnumerateArray())
                {
                    JsonElement play;
                    if (info.ValueKind != JsonValueKind.Object || !info.TryGetProperty("play_info", out play))
                    {
                        debug.Clear();
                        error.Add("every info needs a play_info");
                        return 400;
                    }
                    List<string> kinds = new List<string>();
                    foreach (JsonProperty property in info.EnumerateObject())
                    {
                        if (property.Name != "play_info")
                        {
                            kinds.Add(property.Name);
                        }
                    }
                    debug.Add(string.Join(",", kinds));
                }
                return 200;
            }
        }
    }
}
