// Stand-in for the webhard API server, its upload/download file servers and the update feed:
// the HttpListener loop, routing on the raw path (matrix parameters included) and the JSON envelope.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace BELBELIOServer
{
    /// <summary>
    /// A failed call: answered as HTTP 200 with {code, message}; the file servers answer an HTTP
    /// error status with it, as their clients read no envelope.
    /// </summary>
    class ApiError : Exception
    {
        public readonly int code;
        public readonly int status;

        public ApiError(int code, string message, int status = 200) : base(message)
        {
            this.code = code;
            this.status = status;
        }
    }

    /// <summary>
    /// One request as the handlers see it. Area is "" for the normal tree, "/backup" or
    /// "/weboffice" when the path carried that prefix.
    /// </summary>
    class Call
    {
        public HttpListenerRequest request;
        public Match match;
        public string area;
        public JToken body;
        public byte[] rawBody;
        public NameValueCollection query;
        public Login login;
        public string baseUrl;

        public Account user { get { return login.user; } }

        public long Id(int group = 1)
        {
            return long.Parse(match.Groups[group].Value);
        }

        public string Str(string key)
        {
            JToken value = body is JObject ? body[key] : null;
            return value == null || value.Type == JTokenType.Null ? null : value.ToString();
        }

        public long Long(string key)
        {
            long value;
            return long.TryParse(Str(key), out value) ? value : 0;
        }
    }

    /// <summary>
    /// The answer of a handler that is not JSON: the file server's download bytes.
    /// </summary>
    class RawAnswer
    {
        public byte[] data;
        public int status = 200;
        public string contentRange;
    }

    public class StandIn : IDisposable
    {
        class Route
        {
            public string method;
            public Regex path;
            public bool open;
            public Func<Call, object> handler;
        }

        readonly HttpListener listener = new HttpListener();
        readonly List<Route> routes = new List<Route>();
        internal readonly Store store;

        public StandIn(Settings settings)
        {
            store = new Store(settings);
            Handlers.Register(this);
        }

        /// <summary>
        /// Paths are regular expressions over the raw path without the query. An "area" route also
        /// matches with a /backup or /weboffice prefix; open routes need no session.
        /// </summary>
        internal void On(string method, string path, Func<Call, object> handler, bool area = false, bool open = false)
        {
            string pattern = "^" + (area ? "(?<area>/backup|/weboffice)?" : "") + path + "$";
            routes.Add(new Route { method = method, path = new Regex(pattern), open = open, handler = handler });
        }

        public void Start(string prefix)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            var thread = new Thread(Loop) { IsBackground = true, Name = "BELBELIOServer" };
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            JObject envelope = new JObject();
            RawAnswer raw = null;
            int status = 200;
            string path = request.RawUrl;

            try
            {
                var call = new Call { request = request, baseUrl = request.Url.GetLeftPart(UriPartial.Authority) };
                using (var memory = new MemoryStream())
                {
                    request.InputStream.CopyTo(memory);
                    call.rawBody = memory.ToArray();
                }

                int question = path.IndexOf('?');
                call.query = HttpUtility.ParseQueryString(question < 0 ? "" : path.Substring(question + 1));
                path = question < 0 ? path : path.Substring(0, question);

                Route route = routes.Find(r => r.method == request.HttpMethod && r.path.IsMatch(path));
                if (route == null)
                    throw new ApiError(90404, "No such path: " + request.HttpMethod + " " + path);

                call.match = route.path.Match(path);
                call.area = call.match.Groups["area"].Value;
                string text = Encoding.UTF8.GetString(call.rawBody).Trim();
                if (text.StartsWith("{") || text.StartsWith("["))
                    call.body = JToken.Parse(text);

                object result;
                lock (store)
                {
                    call.login = store.FindLogin(request.Headers["Authorization"]);
                    if (call.login == null && !route.open)
                        throw new ApiError(11004, "유효한 세션이 아닙니다");
                    result = route.handler(call);
                }

                raw = result as RawAnswer;
                if (raw == null && result != null)
                    envelope = JObject.FromObject(result);
                envelope.AddFirst(new JProperty("message", "success"));
                envelope.AddFirst(new JProperty("code", "00000"));
            }
            catch (ApiError e)
            {
                envelope = new JObject { ["code"] = e.code.ToString(), ["message"] = e.Message };
                // The uploader and downloader take any 2xx as done, so the file servers fail with 400.
                status = e.status == 200 && path.StartsWith("/fileserver/") ? 400 : e.status;
            }
            catch (Exception e)
            {
                envelope = new JObject { ["code"] = "99999", ["message"] = e.Message };
            }

            try
            {
                byte[] data = raw != null ? raw.data : Encoding.UTF8.GetBytes(envelope.ToString(Newtonsoft.Json.Formatting.None));
                response.StatusCode = raw != null ? raw.status : status;
                response.ContentType = raw != null ? "application/octet-stream" : "application/json;charset=utf-8";
                if (raw != null && raw.contentRange != null)
                    response.AddHeader("Content-Range", raw.contentRange);
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
                response.Close();
            }
            catch (Exception)
            {
                response.Abort();
            }
        }
    }
}
