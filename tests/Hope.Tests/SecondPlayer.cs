using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace Hope.Tests
{
    // A second player beside a session (the PvP opponent, the tournament rival): the start run as a child process against
    // the session's server, fed typed commands; its screen is what "show" prints (an unknown command then prints the
    // command list, which ends the screen).
    public sealed class SecondPlayer : IDisposable
    {
        private readonly string folder;
        private readonly StringBuilder output = new StringBuilder();
        private Process process;

        public SecondPlayer(string folder)
        {
            this.folder = folder;
        }

        // Starts it, or starts it again on the same device folder after Stop.
        public void Start()
        {
            process = GameSession.StartAnother(folder, "play", output);
        }

        public void Type(string command)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
        }

        // The screen now, while the session's game keeps running (a battle steps in lockstep with it).
        public string Show(GameSession game)
        {
            int from;
            lock (output)
            {
                from = output.Length;
            }
            Type("show");
            Type("?");
            DateTime end = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                Assert.False(process.HasExited, "The second player's start has stopped");
                Assert.True(DateTime.UtcNow < end, "The second player's start does not answer");
                game.Run(0.2f);
                lock (output)
                {
                    string text = output.ToString(from, output.Length - from);
                    int stop = text.IndexOf("commands: ", StringComparison.Ordinal);
                    if (stop >= 0)
                    {
                        return text.Substring(0, stop);
                    }
                }
            }
        }

        public string WaitFor(GameSession game, string text, float seconds = 60f)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            string screen = Show(game);
            while (!screen.Contains(text))
            {
                Assert.True(DateTime.UtcNow < end, $"\"{text}\" not shown to the second player. Screen:\n" + screen);
                screen = Show(game);
            }
            return screen;
        }

        public void Stop()
        {
            if (process != null && !process.HasExited)
            {
                process.Kill(true);
                process.WaitForExit();
            }
        }

        public void Dispose()
        {
            Stop();
            process?.Dispose();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
