/*
 * Runs the localization manager against a game server played by a background thread on a loopback
 * port, which takes one connection. The test connects the backend, downloads English and then
 * Thai, and checks what a key resolves to after each download. The server sends a welcome and then
 * answers each line: get_localization gets the table for the requested language, keep_alive gets
 * an empty result, and any other action gets an error. The engine loop is stepped until each
 * expected event fires, with a ten-second limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaltaTix.Backend;
using TaltaTix.Localization;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

namespace Hope.Tests
{
    // The localization manager shows the texts the game server sends for the current language.
    [Collection("Engine")]
    public class LocalizationTests : IDisposable
    {
        /// <summary>
        /// The one key both tables hold; the test also checks a key that neither table holds.
        /// </summary>
        private const string PlayKey = "main-menu/buttons/play";

        /// <summary>
        /// Keyed by the language_code the client sends; only en and th exist.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> ServerTexts = new Dictionary<string, Dictionary<string, string>>
        {
            { "en", new Dictionary<string, string> { { PlayKey, "Play" } } },
            { "th", new Dictionary<string, string> { { PlayKey, "เล่น" } } }
        };

        /// <summary>
        /// A new folder for each test instance, so each test's saved data starts empty; Dispose
        /// deletes it.
        /// </summary>
        private readonly string persistentDataPath = Path.Combine(Path.GetTempPath(), "hope-localization-tests-" + Guid.NewGuid().ToString("N"));
        private readonly TcpListener listener;
        private readonly Thread serverThread;

        public LocalizationTests()
        {
            Engine.PersistentDataPath = persistentDataPath;
            // The singletons are cleared so that the managers this test uses are created anew,
            // after the data path is set.
            Singleton.ClearAllSingleton();

            // Port 0 lets the system pick a free port; Connect reads the port it chose from
            // LocalEndpoint.
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // As a background thread, it does not keep the process alive while Serve is blocked in
            // AcceptTcpClient or ReadLine.
            serverThread = new Thread(Serve) { IsBackground = true };
            serverThread.Start();
        }

        public void Dispose()
        {
            // The backend's game object is destroyed before the singletons are cleared; stopping
            // the listener then ends a Serve still waiting to accept.
            UnityEngine.Object.DestroyImmediate(MonoSingleton<BackendService>.Instance.gameObject);
            Singleton.ClearAllSingleton();
            listener.Stop();
            Directory.Delete(persistentDataPath, true);
        }

        [Fact]
        public void TextsFollowTheDownloadedLanguage()
        {
            Connect();
            var manager = Singleton<LocalizationManager>.Instance;
            manager.Init(Resources.Load<LocalizationConfig>("LocalizationConfig"), null);

            // After the first download the current language is en, and the key resolves to the
            // English text.
            Download(manager.Download);
            Assert.Equal("en", manager.CurrentLanguageCode);
            Assert.Equal("Play", PlayKey.Get());

            // Changing the language sends get_localization with language_code th, and the server
            // answers with the Thai table.
            Download(() => manager.ChangeLanguage("th"));
            Assert.Equal("th", manager.CurrentLanguageCode);
            Assert.Equal("เล่น", PlayKey.Get());

            // A key with no entry resolves to the key itself.
            Assert.Equal("main-menu/buttons/no-such-text", "main-menu/buttons/no-such-text".Get());
        }

        private void Connect()
        {
            var backend = MonoSingleton<BackendService>.Instance;
            bool connected = false;
            // The flag is set by the Connected event; StepUntil runs the loop until it is set.
            backend.Connected += type => connected = true;
            // The connection points at the listener's own port.
            backend.AddConnection(new Connection { Type = ConnectionType.GameServer, Host = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port });
            backend.Connect(ConnectionType.GameServer);
            StepUntil(() => connected);
        }

        private static void Download(Action startDownload)
        {
            bool parsed = false;
            Action onParsed = () => parsed = true;
            // The handler is removed after the wait, so later downloads do not set this call's
            // flag.
            Singleton<LocalizationManager>.Instance.LanguageDataParsed += onParsed;
            startDownload();
            StepUntil(() => parsed);
            Singleton<LocalizationManager>.Instance.LanguageDataParsed -= onParsed;
        }

        private static void StepUntil(Func<bool> condition)
        {
            // The deadline is in real time: each pass steps 0.02 s of game time and sleeps 5 ms,
            // until the condition holds or 10 s have passed and the test fails.
            DateTime deadline = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                Engine.Step(0.02f);
                Thread.Sleep(5);
            }
        }

        // The game server's part: welcome, then each request answered in order.
        private void Serve()
        {
            // A stopped listener or a closed client ends the thread quietly through the catch
            // below.
            try
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                using (var reader = new StreamReader(stream, Encoding.ASCII))
                {
                    // The welcome is the first line the client reads, and it lists the running
                    // Application.version as a supported client.
                    Send(stream, new JObject { { "welcome", "hi" }, { "supported_clients", new JArray(Application.version) } });
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Blank lines between requests are skipped rather than parsed.
                        if (line.Length == 0)
                        {
                            continue;
                        }
                        JObject request = JObject.Parse(line);
                        string action = (string)request["action"];
                        // Each reply repeats the request's action and carries the server time in
                        // Unix milliseconds.
                        var reply = new JObject { { "action", action }, { "server_time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() } };
                        if (action == "get_localization")
                        {
                            string language = (string)request["params"]["language_code"];
                            // The result carries version 1 and the whole table for the requested
                            // language as one JSON object.
                            reply["result"] = new JObject
                            {
                                { "localization_version", 1 },
                                { "has_update", 1 },
                                { "localization", JObject.FromObject(ServerTexts[language]) }
                            };
                        }
                        else if (action == "keep_alive")
                        {
                            reply["result"] = new JObject();
                        }
                        else
                        {
                            // Any other action gets error_code 404 instead of a result.
                            reply["error"] = new JObject { { "error_code", 404 } };
                        }
                        Send(stream, reply);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        private static void Send(NetworkStream stream, JObject message)
        {
            string json = JsonConvert.SerializeObject(message, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
            // Each message goes out as one line ending in CRLF.
            byte[] bytes = Encoding.ASCII.GetBytes(json + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
