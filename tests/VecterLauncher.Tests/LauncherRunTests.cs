/*
 * Runs the launcher once and lets three tests check what that run left behind. The LauncherRun
 * fixture resets the account, publishes a full 1.0.0, a patch 1.1.0 and five songs, and prepares a
 * folder at 0.9.0. It then runs the launcher there and saves the list of started exes. xUnit
 * builds the fixture once for the class, so every test reads the same folder and none of them may
 * change it.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace VecterLauncher.Tests
{
    /// <summary>
    /// One launcher run in a game folder at 0.9.0 with store.ini and no Music folder, against a full
    /// 1.0.0 and a patch 1.1.0 on it, and the five songs.
    /// </summary>
    public class LauncherRun
    {
        public readonly string Folder;
        public readonly string[] Started;

        public LauncherRun()
        {
            Game.NewAccount();
            // The data.txt text differs between the full version and the patch, so the file's
            // final content shows which one was applied last.
            Game.Publish("1.0.0", true, "full");
            Game.Publish("1.1.0", false, "patch");
            string songs = Game.NewFolder();
            // Each song file holds its own name, which lets SongsAreDownloadedIntoMusic compare
            // content to name.
            foreach (string song in LauncherRunTests.Songs)
            {
                File.WriteAllText(Path.Combine(songs, song), song);
                Setup.Program.PublishSong(Game.Storage, Path.Combine(songs, song)).Wait();
            }

            Folder = Game.NewFolder();
            File.WriteAllText(Path.Combine(Folder, "version.json"), "{\"VersionNumber\":\"0.9.0\"}");
            // This text is the store that Game.Launches filters on in
            // LaunchIsReportedAndGameStarted.
            File.WriteAllText(Path.Combine(Folder, "store.ini"), "reported-store");
            // The exit code is ignored here; Game.Run only asserts that the launcher ended within
            // 120 s.
            Game.Run(Folder);
            Started = Game.Started(Folder);
        }
    }

    public class LauncherRunTests : IClassFixture<LauncherRun>
    {
        public static readonly string[] Songs =
        {
            "Kai-Marlow-Crimson-Horizon.mp3", "Kai-Marlow-Enter-the-Void.mp3", "Kai-Marlow-Glitchout.mp3",
            "Kai-Marlow-Neon-Hyperway.mp3", "Kai-Marlow-Wireframe-Velocity.mp3",
        };
        readonly LauncherRun run;

        public LauncherRunTests(LauncherRun run) { this.run = run; }

        [Fact]
        public void FullVersionThenPatchAreApplied()
        {
            // If the patch had been applied before the full version, data.txt would read "full".
            Assert.Equal("patch", File.ReadAllText(Path.Combine(run.Folder, "data.txt")));
            Assert.Equal("{\"VersionNumber\":\"1.1.0\"}", File.ReadAllText(Path.Combine(run.Folder, "version.json")));
            Assert.False(Directory.Exists(Path.Combine(run.Folder, "Updates")));
        }

        [Fact]
        public void SongsAreDownloadedIntoMusic()
        {
            foreach (string song in Songs)
                Assert.Equal(song, File.ReadAllText(Path.Combine(run.Folder, "Music", song)));
        }

        [Fact]
        public void LaunchIsReportedAndGameStarted()
        {
            var launch = Game.Launches("reported-store").Single();
            Assert.NotEmpty((string)launch["macAddress"]);
            Assert.Matches("^[0-9a-f]{64}$", (string)launch["ga"]);
            Assert.True(File.Exists(Path.Combine(run.Folder, "Vecter.exe.1")));
            // The folder started without Vecter.exe, so this one came from the extracted versions.
            // It must have been started exactly once.
            Assert.Equal(new[] { Path.Combine(run.Folder, "Vecter.exe") }, run.Started);
        }
    }
}
