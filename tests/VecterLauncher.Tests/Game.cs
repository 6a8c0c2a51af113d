using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VecterLauncher.Tests
{
    /// <summary>
    /// Game folders, the account and the launcher as the tests use them: the account is the one
    /// that the launcher's setting names (Azurite, started by run.sh), the launcher runs under Mono.
    /// </summary>
    static class Game
    {
        public const string Storage = "UseDevelopmentStorage=true";
        public static readonly string LauncherExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VecterLauncher.exe");
        public static readonly string LauncherVersion = FileVersionInfo.GetVersionInfo(LauncherExe).ProductVersion;
        public static readonly string GameExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vecter.exe");

        public static string NewFolder() =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        /// <summary>The account set up anew, with a LauncherFiles row of the launcher's own version.</summary>
        public static void NewAccount()
        {
            // Under Mono a request now and then fails after Azurite has done it, and the storage
            // client's retry then meets 404 or 409: the set-up is then done again.
            for (int tries = 1; ; tries++)
                try { Setup.Program.Init(Storage).Wait(); break; }
                catch (AggregateException) when (tries < 3) { }
            Setup.Program.PublishLauncher(Storage, LauncherVersion, null).Wait();
        }

        /// <summary>A game folder holding the game stand-in and version.json.</summary>
        public static string Installed(string version)
        {
            string folder = NewFolder();
            File.Copy(GameExe, Path.Combine(folder, "Vecter.exe"));
            File.WriteAllText(Path.Combine(folder, "version.json"), "{\"VersionNumber\":\"" + version + "\"}");
            return folder;
        }

        /// <summary>Publishes that folder plus data.txt as a game version, through the set-up stand-in's PublishGame.</summary>
        public static void Publish(string version, bool full, string data)
        {
            string files = Installed(version), folder = NewFolder();
            File.WriteAllText(Path.Combine(files, "data.txt"), data);
            ZipFile.CreateFromDirectory(files, Path.Combine(folder, "gameFiles.zip"));
            InFolder(folder, () => Setup.Program.PublishGame(Storage, version, full).Wait());
        }

        public static void InFolder(string folder, Action action)
        {
            string cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try { action(); }
            finally { Directory.SetCurrentDirectory(cwd); }
        }

        /// <summary>Starts the launcher (or another exe) under Mono with the game folder as working folder.</summary>
        public static Process Start(string folder, string exe = null) =>
            Process.Start(new ProcessStartInfo("mono", "\"" + (exe ?? LauncherExe) + "\"") { WorkingDirectory = folder, UseShellExecute = false });

        public static int Run(string folder, string exe = null)
        {
            using (var launcher = Start(folder, exe))
            {
                Assert.True(launcher.WaitForExit(120000), "the launcher did not end");
                return launcher.ExitCode;
            }
        }

        /// <summary>Answers the launcher's "Error while updating!" box, then waits for the launcher to end.</summary>
        public static void AnswerErrorBox(Process launcher)
        {
            var box = Process.Start(new ProcessStartInfo("timeout", "60 xdotool search --sync --name \"Error while updating!\" key --window %1 Return") { UseShellExecute = false });
            Assert.True(box.WaitForExit(70000) && box.ExitCode == 0, "no error box");
            Assert.True(launcher.WaitForExit(60000), "the launcher did not end");
        }

        /// <summary>The exes that recorded their start in the folder, after waiting up to 30 s for the first.</summary>
        public static string[] Started(string folder, int seconds = 30)
        {
            string log = Path.Combine(folder, "started.log");
            for (int i = 0; i < seconds * 5 && !File.Exists(log); i++)
                Thread.Sleep(200);
            Thread.Sleep(200);
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        /// <summary>The launch reports that the game's server stand-in received for that store.</summary>
        public static JObject[] Launches(string store)
        {
            string log = Environment.GetEnvironmentVariable("LAUNCH_LOG");
            return (File.Exists(log) ? File.ReadAllLines(log) : new string[0])
                .Select(JObject.Parse).Where(l => (string)l["store"] == store).ToArray();
        }
    }
}
