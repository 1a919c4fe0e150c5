using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Game.Tests
{
    /// <summary>
    /// Runs the built game as a child process, as a player does: a fresh save folder, a fixed seed,
    /// console commands on standard input; hands back what it printed.
    /// </summary>
    public class GameRun
    {
        public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        public string ServerData { get; set; }
        public int ExitCode { get; private set; }

        public GameRun()
        {
            Directory.CreateDirectory(DataDir);
        }

        public string Play(params string[] commands)
        {
            string dll = typeof(ApolloBootstrap).Assembly.Location;
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.Environment["GAME_DATA_DIR"] = DataDir;
            info.Environment["GAME_SEED"] = "7";
            if (ServerData != null)
            {
                info.Environment["GAME_SERVER_DATA"] = ServerData;
            }
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(string.Join("\n", commands) + "\n");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                ExitCode = process.ExitCode;
                return output + error.Result;
            }
        }

        /// <summary>A copy of the stand-in server's data that a test may change.</summary>
        public string CopyServerData()
        {
            string from = Path.Combine(AppContext.BaseDirectory, "stubs", "Server", "Data");
            ServerData = Path.Combine(DataDir, "server");
            Directory.CreateDirectory(ServerData);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(ServerData, Path.GetFileName(file)));
            }
            return ServerData;
        }

        /// <summary>Sets one saved value, as the game's save would hold it.</summary>
        public void Save(string key, int value)
        {
            string path = Path.Combine(DataDir, "playerprefs.json");
            JObject prefs = JObject.Parse(File.ReadAllText(path));
            prefs[key] = value;
            File.WriteAllText(path, prefs.ToString());
        }

        /// <summary>Changes one JSON file of this run's copy of the server's data.</summary>
        public void EditServerData(string file, Action<JToken> edit)
        {
            string path = Path.Combine(ServerData ?? CopyServerData(), file);
            JToken json = JToken.Parse(File.ReadAllText(path));
            edit(json);
            File.WriteAllText(path, json.ToString());
        }
    }
}
