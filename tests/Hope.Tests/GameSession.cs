using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Hope.Start;
using Newtonsoft.Json.Linq;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.SceneManagement;

namespace Hope.Tests
{
    // The game as the start joins it (its scene builders, the engine stand-in's loop, the typed screen commands),
    // against the server stand-in run as a child process on free ports; the client's Resources are a copy whose
    // settings point at that server.
    public sealed class GameSession : IDisposable
    {
        public static readonly string Root = FindRoot();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "hope-session-" + Guid.NewGuid().ToString("N"));
        // One device folder per test process: the game keeps Application.persistentDataPath in statics once read.
        private static readonly string Device = Path.Combine(Path.GetTempPath(), "hope-device-" + Environment.ProcessId);
        private readonly int httpPort = FreePort();
        private readonly int gamePort = FreePort();
        private readonly int chatPort = FreePort();
        private Process server;

        public GameSession(string serverOptions = "")
        {
            string resources = Path.Combine(folder, "client", "Resources");
            CopyFolder(Path.Combine(Root, "src", "Resources"), resources);
            File.Copy(Path.Combine(Root, "src", "PlayerSettings.json"), Path.Combine(folder, "client", "PlayerSettings.json"));
            // The settings that name the server stand-in (the remote config, the screenshot bucket) name this session's.
            foreach (string config in Directory.GetFiles(resources, "*.json", SearchOption.AllDirectories))
            {
                File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1:8080", "127.0.0.1:" + httpPort));
            }
            Engine.Reset();
            Singleton.ClearAllSingleton();
            Facebook.Unity.FB.LogOut();
            Engine.ResourcesFolder = resources;
            if (Directory.Exists(Device))
            {
                Directory.Delete(Device, true);
            }
            Engine.PersistentDataPath = Device;
            UnityEngine.PlayerPrefs.DeleteAll();
            StartServer(serverOptions);
            UnityEngine.Application.logMessageReceivedThreaded += OnLog;
        }

        private readonly System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();

        private void OnLog(string message, string stackTrace, UnityEngine.LogType type)
        {
            if (type != UnityEngine.LogType.Log && type != UnityEngine.LogType.Warning)
            {
                lock (errors)
                {
                    errors.Add(type + ": " + message + "\n" + stackTrace);
                }
            }
        }

        // What the game logged as errors, exceptions and failed assertions so far, each with its type first.
        public string[] Errors
        {
            get
            {
                lock (errors)
                {
                    return errors.ToArray();
                }
            }
        }

        public string ServerLog { get; private set; } = "";

        public int GamePort
        {
            get { return gamePort; }
        }

        // Unless a test says otherwise, its new players are past the combat tutorial and its character creation.
        public void StartServer(string options = "")
        {
            if (!options.Contains("--skip_tutorials"))
            {
                options += " --skip_tutorials combat_tutorial";
            }
            string configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
            string dll = Path.Combine(Root, "stubs", "GameServer", "bin", configuration, "net10.0", "GameServer.dll");
            string args = $"\"{dll}\" --settings \"{Path.Combine(Root, "stubs", "GameServer", "settings.json")}\" --http_port {httpPort} " +
                $"--game_port {gamePort} --chat_port {chatPort} --photon_port {FreePort()} --save_dir \"{Path.Combine(folder, "saves")}\" {options}";
            server = Process.Start(new ProcessStartInfo("dotnet", args) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
            ManualResetEventSlim ready = new ManualResetEventSlim();
            DataReceivedEventHandler log = (sender, e) =>
            {
                lock (this)
                {
                    ServerLog += e.Data + "\n";
                }
                if (e.Data != null && e.Data.StartsWith("GameServer:", StringComparison.Ordinal))
                {
                    ready.Set();
                }
            };
            server.OutputDataReceived += log;
            server.ErrorDataReceived += log;
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            ready.Wait(TimeSpan.FromSeconds(20));
        }

        public void StopServer()
        {
            server.Kill(true);
            server.WaitForExit();
        }

        // Loads "Loader" as the start does.
        public void Launch()
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Loader);
        }

        // Runs the loop in real time until the screen shows the text, or fails after the timeout.
        public string WaitFor(string text, float seconds = 30f)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                Run(0.1f);
                string screen = UiConsole.Show();
                if (screen.Contains(text))
                {
                    return screen;
                }
            }
            throw new TimeoutException($"\"{text}\" not shown in {seconds} s. " + State());
        }

        // The screen, the server's log and the last errors the game logged.
        private string State()
        {
            return $"Screen:\n{UiConsole.Show()}\nServer:\n{ServerLog}\nErrors:\n" +
                string.Join("\n", errors.GetRange(Math.Max(0, errors.Count - 5), Math.Min(5, errors.Count)));
        }

        // Runs the loop until that many lines of the server stand-in's log (requests, replies or pushed events) match the pattern.
        public void WaitForServer(string pattern, float seconds = 30f, int count = 1)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (Regex.Matches(ServerLog, pattern).Count < count)
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    throw new TimeoutException($"{count} server lines do not match {pattern} in {seconds} s. Server:\n{ServerLog}");
                }
                Run(0.1f);
            }
        }

        // Runs the loop until the screen no longer shows the text (a closing dialog takes no clicks).
        public void WaitGone(string text, float seconds = 30f)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (UiConsole.Show().Contains(text))
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    throw new TimeoutException($"\"{text}\" still shown after {seconds} s. " + State());
                }
                Run(0.1f);
            }
        }

        // A new guest from the title screen to the main menu, past the quest tutorial's opening story.
        public void StartAsGuest()
        {
            Launch();
            WaitFor("TitleDialog(Clone)/loginGroup");
            Click("startGameButton");
            WaitFor("StorytellingDialog(Clone)/skipButton");
            // The story's opening transition ends before its skip button takes the click.
            Run(1f);
            Click("skipButton");
            WaitGone("StorytellingDialog(Clone)");
            WaitForServer("\"checkpoint_id\":\"start_tutorialText_mainmenu\"");
        }

        public void Run(float seconds)
        {
            for (float t = 0f; t < seconds; t += 1f / 30f)
            {
                Engine.Step(1f / 30f);
                Thread.Sleep(5);
            }
        }

        // What the game logs while the action runs, a message a line.
        public static string Logged(Action action)
        {
            string log = "";
            UnityEngine.Application.LogCallback record = (message, stack, type) => log += message + "\n";
            UnityEngine.Application.logMessageReceivedThreaded += record;
            action();
            UnityEngine.Application.logMessageReceivedThreaded -= record;
            return log;
        }

        // The game's buttons ignore clicks while the loading overlay shows (a request in flight): a player waits it out.
        public string Click(string path)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (LoadingOverlay.IsShowing && clock.Elapsed.TotalSeconds < 10)
            {
                Run(0.1f);
            }
            string result = UiConsole.Click(path);
            Run(0.2f);
            return result;
        }

        public void Dispose()
        {
            UnityEngine.Application.logMessageReceivedThreaded -= OnLog;
            Engine.Reset();
            Singleton.ClearAllSingleton();
            Engine.ResourcesFolder = null;
            if (!server.HasExited)
            {
                StopServer();
            }
            Directory.Delete(folder, true);
            if (Directory.Exists(Device))
            {
                Directory.Delete(Device, true);
            }
        }

        // A copy of the server stand-in's data with the test's changes to its game data and player template, as server options.
        public static string ServerData(string folder, Action<JObject, JObject> change)
        {
            string source = Path.Combine(GameSession.Root, "stubs", "GameServer", "data");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(folder, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            string gameDataPath = Path.Combine(folder, "game_data.json");
            string templatePath = Path.Combine(folder, "player_template.json");
            JObject gameData = JObject.Parse(File.ReadAllText(gameDataPath));
            JObject template = JObject.Parse(File.ReadAllText(templatePath));
            change(gameData, template);
            File.WriteAllText(gameDataPath, gameData.ToString());
            File.WriteAllText(templatePath, template.ToString());
            return $"--data_dir \"{folder}\"";
        }

        // New players of the server stand-in past every tutorial: each set's checkpoints all saved.
        public static void PastEveryTutorial(JObject gameData, JObject template)
        {
            template["tutorial_checkpoints"] = new JArray(gameData["tutorial_check_point"].GroupBy(step => (string)step["tutorial_set"]).Select(set =>
                new JObject { ["tutorial_set"] = set.Key, ["steps_from_checkpoint"] = new JObject(set.Select(step => new JProperty((string)step["check_point"], 1))) }));
        }

        // Another start of the game beside this session, as the README runs a second player: a child process whose working
        // folder holds a copy of this session's Resources (pointing at its server), with its own data folder; its screen
        // goes to the output.
        public static Process StartAnother(string folder, string data, StringBuilder output)
        {
            string resources = Path.Combine(folder, "src", "Resources");
            if (!Directory.Exists(resources))
            {
                CopyFolder(Engine.ResourcesFolder, resources);
                File.Copy(Path.Combine(Path.GetDirectoryName(Engine.ResourcesFolder), "PlayerSettings.json"), Path.Combine(folder, "src", "PlayerSettings.json"));
            }
            string start = Path.Combine(AppContext.BaseDirectory, "HopeStart.dll");
            Process process = Process.Start(new ProcessStartInfo("dotnet", $"\"{start}\" --data \"{Path.Combine(folder, data)}\"")
            {
                WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            });
            process.OutputDataReceived += (sender, e) =>
            {
                lock (output)
                {
                    output.Append(e.Data).Append('\n');
                }
            };
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        // A port no listener holds, below the range the system hands out to outgoing connections, so that none of those
        // takes it before the server binds it.
        private static int FreePort()
        {
            while (true)
            {
                int port = System.Random.Shared.Next(20000, 32000);
                try
                {
                    TcpListener listener = new TcpListener(IPAddress.Loopback, port);
                    listener.Start();
                    listener.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
            }
        }

        private static string FindRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Hope.sln")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }

        private static void CopyFolder(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
