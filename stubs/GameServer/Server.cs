// Stand-in of the game's API server (not rebuilt): speaks the protocol that the client's GameAPI core
// (src/Assets/Scripts/GameAPI.Core.cs) sets out, on 127.0.0.1 only.
//
// Protocol:
//   GET|POST {base}[{server}/]api/{action}      e.g. http://127.0.0.1:5000/S1/api/player/me
//   request body (POST): Base64(AES(JSON of the parameters)); header "session": the session that login gave
//   answer body: Base64(AES({"status": 0, "message": "", "data": {...}})), data shaped as APIClass.<Action>
//   AES: key = MD5(UTF8(KEY)), iv = MD5(UTF8(IV)), CBC, PKCS7 (the client's GameAPI.KEY / GameAPI.IV)
//
// Actions: a static method marked [Action("player/me")] (any class of this assembly) answers that action; an
// action ending in "*" answers every action that starts with what stands before it. An action with no method is answered from
// Data/Player/{action}.json (the player's own copy, kept in memory) or else Data/Actions/{action}.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // Marks a static method `object Name(Request request)` as the answer of an action.
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ActionAttribute : Attribute
    {
        public readonly string Name;

        public ActionAttribute(string name)
        {
            Name = name;
        }
    }

    // Thrown by a handler to answer a status code other than 0 (e.g. 601: no player on that server).
    public sealed class ApiError : Exception
    {
        public readonly int Status;

        public ApiError(int status, string message) : base(message)
        {
            Status = status;
        }
    }

    // An answer sent as it is (no envelope, no encryption), e.g. a file behind a download_url.
    public sealed class RawAnswer
    {
        public readonly string Text;

        public RawAnswer(string text)
        {
            Text = text;
        }
    }

    public sealed class Request
    {
        public string Action;       // "player/me"
        public string ServerTag;    // the path part before "api/" ("S1"), empty when none
        public string Method;       // "GET" / "POST"
        public JObject Body;        // the decrypted parameters (empty for GET)
        public Player Player;       // the player whose session came with the request, or null
        public string BaseUrl;      // "http://127.0.0.1:port/"

        public string Get(string key)
        {
            JToken token = Body[key];
            return token == null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        // The player of the session; answers an error when there is none.
        public Player NeedPlayer()
        {
            if (Player == null)
                throw new ApiError(Server.STATUS_NO_SESSION, "no session");
            return Player;
        }
    }

    public static class Server
    {
        public const int STATUS_OK = 0;
        public const int STATUS_SERVER_ERROR = 500;
        public const int STATUS_NO_PLAYER = 601;
        public const int STATUS_NO_SESSION = 602;
        public const int STATUS_NO_ACTION = 404;

        // The client's GameAPI.KEY / GameAPI.IV.
        public static string KEY = "YOUR_AES_KEY_16B";
        public static string IV = "YOUR_AES_IV_16BY";

        public static readonly Dictionary<string, Func<Request, object>> Actions = new Dictionary<string, Func<Request, object>>();

        public static readonly object Lock = new object();

        static HttpListener s_Listener;
        static string s_BaseUrl;
        static string s_DataPath;

        public static string BaseUrl
        {
            get { return s_BaseUrl; }
        }

        // Data/ beside this assembly.
        public static string DataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    string dir = Path.GetDirectoryName(typeof(Server).Assembly.Location);
                    s_DataPath = Path.Combine(string.IsNullOrEmpty(dir) ? AppContext.BaseDirectory : dir, "Data");
                }
                return s_DataPath;
            }
            set { s_DataPath = value; }
        }

        // Starts listening on 127.0.0.1:port (0 = a free port) and returns the base URL ("http://127.0.0.1:port/").
        public static string Start(int port)
        {
            lock (Lock)
            {
                if (s_Listener != null)
                    return s_BaseUrl;
                RegisterActions();
                Players.Seed();
                for (int attempt = 0; ; attempt++)
                {
                    int p = port != 0 ? port : FreePort();
                    HttpListener listener = new HttpListener();
                    listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                    try
                    {
                        listener.Start();
                    }
                    catch (HttpListenerException)
                    {
                        listener.Close();
                        if (port != 0 || attempt >= 10)
                            throw;
                        continue;
                    }
                    s_Listener = listener;
                    s_BaseUrl = "http://127.0.0.1:" + p + "/";
                    break;
                }
                HttpListener running = s_Listener;
                Task.Run(() => Listen(running));
                return s_BaseUrl;
            }
        }

        public static void Stop()
        {
            lock (Lock)
            {
                if (s_Listener == null)
                    return;
                s_Listener.Close();
                s_Listener = null;
                s_BaseUrl = null;
                Players.Clear();
            }
        }

        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static void RegisterActions()
        {
            foreach (Type type in typeof(Server).Assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    foreach (ActionAttribute attribute in method.GetCustomAttributes<ActionAttribute>())
                    {
                        Actions[attribute.Name] = (Func<Request, object>)Delegate.CreateDelegate(typeof(Func<Request, object>), method);
                    }
                }
            }
        }

        static async Task Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        static void Answer(HttpListenerContext context)
        {
            string text;
            try
            {
                text = Handle(context.Request);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                text = Envelope(STATUS_SERVER_ERROR, e.Message, null);
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        static string Handle(HttpListenerRequest http)
        {
            string path = Uri.UnescapeDataString(http.Url.AbsolutePath).Trim('/');
            int api = ("/" + path + "/").IndexOf("/api/", StringComparison.Ordinal);
            Request request = new Request();
            request.Method = http.HttpMethod;
            request.BaseUrl = s_BaseUrl;
            request.ServerTag = api > 0 ? path.Substring(0, api - 1) : string.Empty;
            request.Action = api >= 0 ? (path.Length > api + 3 ? path.Substring(api + 4) : string.Empty) : path;

            string body;
            using (StreamReader reader = new StreamReader(http.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            lock (Lock)
            {
                try
                {
                    request.Body = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(Decrypt(body));
                    request.Player = Players.BySession(http.Headers["session"]);
                    object data = Dispatch(request);
                    if (data is RawAnswer)
                        return ((RawAnswer)data).Text;
                    Log(request, STATUS_OK);
                    return Envelope(STATUS_OK, string.Empty, data);
                }
                catch (ApiError error)
                {
                    Log(request, error.Status);
                    return Envelope(error.Status, error.Message, null);
                }
            }
        }

        static object Dispatch(Request request)
        {
            Func<Request, object> handler;
            if (Actions.TryGetValue(request.Action, out handler))
                return handler(request);
            string prefix = Actions.Keys.Where(k => k.EndsWith("*") && request.Action.StartsWith(k.Substring(0, k.Length - 1)))
                                        .OrderByDescending(k => k.Length).FirstOrDefault();
            if (prefix != null)
                return Actions[prefix](request);
            if (Players.HasTemplate(request.Action))
                return request.NeedPlayer().State[request.Action];
            JToken data = ReadData(Path.Combine("Actions", request.Action + ".json"));
            if (data != null)
                return data;
            throw new ApiError(STATUS_NO_ACTION, "no action " + request.Action);
        }

        static void Log(Request request, int status)
        {
            if (Verbose)
                Console.WriteLine(request.Method + " " + request.ServerTag + "/" + request.Action + " -> " + status);
        }

        public static bool Verbose;

        public static string Envelope(int status, string message, object data)
        {
            JObject envelope = new JObject();
            envelope["status"] = status;
            envelope["message"] = message ?? string.Empty;
            envelope["data"] = data == null ? JValue.CreateNull() : data as JToken ?? JToken.FromObject(data);
            return Encrypt(envelope.ToString(Formatting.None));
        }

        // A JSON file under Data/, with "{base}" replaced by this server's base URL; null when there is none.
        public static JToken ReadData(string relativePath)
        {
            string file = Path.Combine(DataPath, relativePath);
            if (!File.Exists(file))
                return null;
            return JToken.Parse(File.ReadAllText(file).Replace("{base}", s_BaseUrl ?? string.Empty));
        }

        public static string Encrypt(string text)
        {
            using (Aes aes = CreateAes())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string Decrypt(string base64)
        {
            using (Aes aes = CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] bytes = Convert.FromBase64String(base64);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Key = MD5.HashData(Encoding.UTF8.GetBytes(KEY));
            aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(IV));
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }
    }
}
