// Stand-in for the game's own servers (remote-config HTTP, game TCP, chat TCP, Photon relay) on 127.0.0.1:
// settings from a JSON file and the command line, one thread per connection, prints every line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Settings
    {
        public string Host = "127.0.0.1";
        public int HttpPort = 8080;
        public int GamePort = 7000;
        public int ChatPort = 7001;
        public int PhotonPort = 5055;
        public string DataDir = "data";
        public string SaveDir = "data/saves";
        public string VersionFile = "../../src/PlayerSettings.json";
        public string ClientVersion = "";
        public bool Maintenance;
        public string Country = "TH";
        public int Seed = 1;
        public int TodayOffset;
        public string PackageName = "com.taltatix.hope";
        public string SkipTutorials = "";

        // Reads the settings file (JSON, snake_case keys) and then "--key value" pairs that override it.
        // Relative paths are taken from the folder of the settings file.
        public static Settings Load(string[] args)
        {
            var values = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                values[args[i].TrimStart('-').Replace('-', '_')] = args[i + 1];
            }

            string file = values.TryGetValue("settings", out var f) ? f : Path.Combine("stubs", "GameServer", "settings.json");
            if (!File.Exists(file) && !values.ContainsKey("settings"))
            {
                file = "settings.json";
            }

            string baseDir = Directory.GetCurrentDirectory();
            var s = new Settings();
            if (File.Exists(file))
            {
                baseDir = Path.GetDirectoryName(Path.GetFullPath(file));
                foreach (var p in Json.Parse(File.ReadAllText(file)).Properties())
                {
                    if (!values.ContainsKey(p.Name))
                    {
                        values[p.Name] = p.Value.ToString();
                    }
                }
            }
            else if (values.ContainsKey("settings"))
            {
                throw new FileNotFoundException("settings file not found", file);
            }

            foreach (var kv in values)
            {
                string v = kv.Value;
                switch (kv.Key)
                {
                    case "host": s.Host = v; break;
                    case "http_port": s.HttpPort = int.Parse(v); break;
                    case "game_port": s.GamePort = int.Parse(v); break;
                    case "chat_port": s.ChatPort = int.Parse(v); break;
                    case "photon_port": s.PhotonPort = int.Parse(v); break;
                    case "data_dir": s.DataDir = v; break;
                    case "save_dir": s.SaveDir = v; break;
                    case "version_file": s.VersionFile = v; break;
                    case "client_version": s.ClientVersion = v; break;
                    case "maintenance": s.Maintenance = v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase); break;
                    case "seed": s.Seed = int.Parse(v); break;
                    case "country": s.Country = v; break;
                    case "today_offset": s.TodayOffset = int.Parse(v); break;
                    case "package_name": s.PackageName = v; break;
                    case "skip_tutorials": s.SkipTutorials = v; break;
                    case "settings": break;
                    default: Console.WriteLine("unknown setting ignored: " + kv.Key); break;
                }
            }

            s.DataDir = Path.GetFullPath(Path.Combine(baseDir, s.DataDir));
            s.SaveDir = Path.GetFullPath(Path.Combine(baseDir, s.SaveDir));
            s.VersionFile = Path.GetFullPath(Path.Combine(baseDir, s.VersionFile));
            if (string.IsNullOrEmpty(s.ClientVersion))
            {
                s.ClientVersion = ReadVersion(s.VersionFile);
            }
            return s;
        }

        // The version file is the one the engine stand-in reads for Application.version: {"version":"..."} (or plain text).
        private static string ReadVersion(string file)
        {
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("version file not found (set version_file or client_version)", file);
            }
            string text = File.ReadAllText(file).Trim();
            return text.StartsWith("{") ? (string)Json.Parse(text)["version"] : text;
        }
    }

    public static class Json
    {
        private static readonly JsonSerializerSettings writeSettings = new JsonSerializerSettings
        {
            StringEscapeHandling = StringEscapeHandling.EscapeNonAscii,
            Formatting = Formatting.None
        };

        public static JObject Parse(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                return JObject.Load(reader);
            }
        }

        public static JToken ParseToken(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.Load(reader);
            }
        }

        public static JObject Load(string path)
        {
            return Parse(File.ReadAllText(path));
        }

        public static string Line(JToken token)
        {
            return JsonConvert.SerializeObject(token, writeSettings);
        }
    }

    public static class Program
    {
        public static readonly object Gate = new object();

        public static void Main(string[] args)
        {
            Settings settings;
            try
            {
                settings = Settings.Load(args);
            }
            catch (FileNotFoundException e)
            {
                Console.Error.WriteLine($"GameServer: {e.Message}: {e.FileName}");
                Environment.Exit(2);
                return;
            }
            var world = new World(settings);
            new HttpServer(settings).Start();
            // A client of another version is sent to the store the game data names.
            var update = new JObject { ["store_android"] = world.Config["store_android"], ["store_ios"] = world.Config["store_ios"] };
            new LineServer("game", settings.Host, settings.GamePort, settings.ClientVersion, update, () => new GameSession(world)).Start();
            new LineServer("chat", settings.Host, settings.ChatPort, settings.ClientVersion, update, () => new ChatSession(world)).Start();
            new Relay(settings.Host, settings.PhotonPort).Start();
            Console.WriteLine($"GameServer: client version {settings.ClientVersion}, http {settings.Host}:{settings.HttpPort}, game {settings.GamePort}, chat {settings.ChatPort}, photon {settings.PhotonPort}, data {settings.DataDir}, saves {settings.SaveDir}");
            Thread.Sleep(Timeout.Infinite);
        }

        // Prints one line; very long ones (the game data) are cut.
        public static void Log(string tag, string line)
        {
            if (line.Length > 4000)
            {
                line = line.Substring(0, 4000) + $"... ({line.Length} chars)";
            }
            lock (Gate)
            {
                Console.WriteLine($"[{DateTime.UtcNow:HH:mm:ss.fff}] {tag} {line}");
            }
        }

        public static long NowMs()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }

    // The remote config the client fetches at start (any path under /config), the screenshot bucket (/s3/), the files
    // under data/files/ (asset bundles as the engine stand-in reads them), and a blank image for any other file.
    public class HttpServer
    {
        private static readonly byte[] blankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        private readonly Settings settings;
        private readonly HttpListener listener = new HttpListener();

        public HttpServer(Settings settings)
        {
            this.settings = settings;
            listener.Prefixes.Add($"http://{settings.Host}:{settings.HttpPort}/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    string path = ctx.Request.Url.AbsolutePath;
                    byte[] body;
                    if (S3Bucket.Handles(path))
                    {
                        body = S3Bucket.Serve(ctx, path);
                    }
                    else if (path.StartsWith("/config", StringComparison.OrdinalIgnoreCase))
                    {
                        body = Encoding.UTF8.GetBytes(Json.Line(RemoteConfig()));
                        ctx.Response.ContentType = "application/json";
                    }
                    else if (File.Exists(Path.Combine(settings.DataDir, path.TrimStart('/'))))
                    {
                        body = File.ReadAllBytes(Path.Combine(settings.DataDir, path.TrimStart('/')));
                        ctx.Response.ContentType = "application/octet-stream; charset=utf-8";
                    }
                    else
                    {
                        body = blankPng;
                        ctx.Response.ContentType = "image/png; charset=utf-8";
                    }
                    Program.Log("http", $"{ctx.Request.HttpMethod} {path} -> {body.Length} bytes");
                    ctx.Response.ContentLength64 = body.Length;
                    if (ctx.Request.HttpMethod != "HEAD")
                    {
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    ctx.Response.Close();
                }
                catch (Exception e)
                {
                    Program.Log("http", "error " + e.Message);
                }
            }
        }

        private JObject RemoteConfig()
        {
            string files = $"http://{settings.Host}:{settings.HttpPort}/files/";
            return new JObject
            {
                ["maintenance"] = new JObject
                {
                    ["is_maintenance"] = settings.Maintenance,
                    ["titles"] = new JObject { ["en"] = "Maintenance" },
                    ["messages"] = new JObject { ["en"] = "The server is under maintenance." }
                },
                ["game_server"] = Connection("GameServer", settings.GamePort, files),
                ["chat_server"] = Connection("ChatServer", settings.ChatPort, files),
                ["photon_server"] = new JObject
                {
                    ["Address"] = settings.Host,
                    ["Port"] = settings.PhotonPort.ToString(),
                    ["TCP"] = false,
                    ["AppID"] = "",
                    ["PreferredRegion"] = "none"
                }
            };
        }

        private JObject Connection(string type, int port, string files)
        {
            return new JObject
            {
                ["Type"] = type,
                ["Host"] = settings.Host,
                ["Port"] = port,
                ["Password"] = "",
                ["APIVersion"] = "1",
                ["SSL"] = false,
                ["Compression"] = false,
                ["MaxTCPDelayMS"] = 5000,
                ["KeepAliveIntervalS"] = 10,
                ["HTTPPrefix"] = "http://",
                ["HTTPPostfix"] = "/",
                ["DisplayKeepAliveMessage"] = false,
                ["BaseFileStorageURL"] = files,
                ["AssetBundleDir"] = "bundles/"
            };
        }
    }

    public interface ISession
    {
        void Attach(Peer peer);
        void OnLine(string line);
        void OnClosed();
    }

    // One client socket: writes whole lines ending in CR-LF, reads lines.
    public class Peer
    {
        private readonly Socket socket;
        private readonly string tag;

        public Peer(Socket socket, string tag)
        {
            this.socket = socket;
            this.tag = tag;
        }

        public bool Closed { get; private set; }

        public void Send(JToken message)
        {
            SendRaw(Json.Line(message));
        }

        public void SendRaw(string line)
        {
            Program.Log(tag, "<- " + line);
            byte[] bytes = Encoding.ASCII.GetBytes(line + "\r\n");
            lock (this)
            {
                if (Closed)
                {
                    return;
                }
                try
                {
                    socket.Send(bytes);
                }
                catch (SocketException)
                {
                    Close();
                }
            }
        }

        public void Close()
        {
            lock (this)
            {
                if (!Closed)
                {
                    Closed = true;
                    try
                    {
                        socket.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException)
                    {
                    }
                    socket.Close();
                }
            }
        }
    }

    public class LineServer
    {
        private readonly string name;
        private readonly TcpListener listener;
        private readonly string clientVersion;
        private readonly JObject update;
        private readonly Func<ISession> makeSession;
        private int connections;

        public LineServer(string name, string host, int port, string clientVersion, JObject update, Func<ISession> makeSession)
        {
            this.name = name;
            this.listener = new TcpListener(IPAddress.Parse(host), port);
            this.clientVersion = clientVersion;
            this.update = update;
            this.makeSession = makeSession;
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    Socket socket = listener.AcceptSocket();
                    int id = Interlocked.Increment(ref connections);
                    new Thread(() => Serve(socket, $"{name}#{id}")) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(Socket socket, string tag)
        {
            var peer = new Peer(socket, tag);
            ISession session = makeSession();
            Program.Log(tag, "connected");
            session.Attach(peer);
            peer.Send(new JObject { ["welcome"] = "hi", ["supported_clients"] = new JArray(clientVersion), ["update"] = update.DeepClone() });
            try
            {
                using (var reader = new StreamReader(new NetworkStream(socket), Encoding.ASCII))
                {
                    string line;
                    while (!peer.Closed && (line = reader.ReadLine()) != null)
                    {
                        if (line.Length == 0)
                        {
                            continue;
                        }
                        Program.Log(tag, "-> " + line);
                        lock (Program.Gate)
                        {
                            session.OnLine(line);
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            lock (Program.Gate)
            {
                session.OnClosed();
            }
            peer.Close();
            Program.Log(tag, "closed");
        }
    }
}
