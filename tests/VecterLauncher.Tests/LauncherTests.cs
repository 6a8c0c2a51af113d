/*
 * Runs the launcher as a separate process against unusual account and folder states. Each test
 * checks the results through started.log, the launch log, version.json and the Updates folder.
 * xUnit creates a new instance per test, so the constructor gives each test a fresh account with
 * only the launcher's own version row.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace VecterLauncher.Tests
{
    public class LauncherTests
    {
        public LauncherTests() { Game.NewAccount(); }

        [Fact]
        public void GameStartsWhenTheTablesAreMissing()
        {
            // With both tables gone, the launcher cannot read any version. The test expects the
            // installed game to start anyway.
            foreach (string table in new[] { GameVersionDataAccess.APP_PARAM_TABLE_NAME, LauncherVersionDataAccess.APP_PARAM_TABLE_NAME })
                Microsoft.WindowsAzure.Storage.CloudStorageAccount.Parse(Game.Storage).CreateCloudTableClient()
                    .GetTableReference(table).DeleteAsync().Wait();
            string folder = Game.Installed("1.0.0");

            Game.Run(folder);

            Assert.Equal(new[] { Path.Combine(folder, "Vecter.exe") }, Game.Started(folder));
        }

        [Fact]
        public void NewerLauncherIsDownloadedExtractedAndStarted()
        {
            // The zip holds the game exe under the launcher's name. If the launcher starts the new
            // version, that exe records its path in started.log.
            string zipFolder = Game.NewFolder(), zip = Path.Combine(zipFolder, "launcherFiles.zip");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                archive.CreateEntryFromFile(Game.GameExe, "VecterLauncher.exe");
            Setup.Program.PublishLauncher(Game.Storage, "9.0.0.0", zip).Wait();
            string folder = Game.Installed("1.0.0");

            Assert.Equal(0, Game.Run(folder));

            Assert.Equal(new[] { Path.Combine(folder, "Updates", "9.0.0.0", "launcherFiles", "VecterLauncher.exe") }, Game.Started(folder));
        }

        [Fact]
        public void UpdatedLauncherCopiesItselfOverTheGameFolderAndGoesOn()
        {
            Game.Publish("1.0.0", true, "full");
            string folder = Game.Installed("1.0.0");
            Directory.CreateDirectory(Path.Combine(folder, "Music"));
            // The launcher's whole output folder is copied under Updates/<its own
            // version>/launcherFiles, and that copy is then run.
            string update = Directory.CreateDirectory(Path.Combine(folder, "Updates", Game.LauncherVersion, "launcherFiles")).FullName;
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Game.LauncherExe)))
                File.Copy(file, Path.Combine(update, Path.GetFileName(file)));

            Game.Run(folder, Path.Combine(update, "VecterLauncher.exe"));

            // The wait is 60 s rather than the default 30 s, because this run copies itself over
            // the game folder before it starts the game.
            Assert.Equal(new[] { Path.Combine(folder, "Vecter.exe") }, Game.Started(folder, 60));
            Assert.True(File.Exists(Path.Combine(folder, "VecterLauncher.exe")));
            Assert.False(Directory.Exists(Path.Combine(folder, "Updates")));
        }

        [Fact]
        public void LauncherRefusesWhileTheGameRuns()
        {
            Game.Publish("1.1.0", true, "full");
            // A copy of sleep named Vecter runs for 120 s so that the launcher sees a running
            // game. It is killed after the error box is answered.
            string folder = Game.NewFolder(), running = Path.Combine(Game.NewFolder(), "Vecter");
            File.WriteAllText(Path.Combine(folder, "store.ini"), "refused-store");
            Directory.CreateDirectory(Path.Combine(folder, "Updates", "1.1.0"));
            File.WriteAllText(Path.Combine(folder, "Updates", "1.1.0", "gameFiles.zip"), "left over");
            File.Copy("/bin/sleep", running);
            Process.Start("chmod", "+x " + running).WaitForExit();

            using (var game = Process.Start(running, "120"))
            using (var launcher = Game.Start(folder))
            {
                Game.AnswerErrorBox(launcher);
                game.Kill();
            }

            // The short 3 s wait is enough because no start is expected.
            Assert.Empty(Game.Started(folder, 3));
            Assert.Empty(Game.Launches("refused-store"));
            Assert.False(File.Exists(Path.Combine(folder, "version.json")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(folder, "Updates")));
        }

        [Fact]
        public void FailedUpdatePutsTheVersionBackAndDoesNotStartTheGame()
        {
            Game.Publish("1.1.0", true, "full");
            string zipFolder = Game.NewFolder();
            // A patch whose zip cannot be opened makes the update fail after the download.
            File.WriteAllText(Path.Combine(zipFolder, "gameFiles.zip"), "not a zip");
            Game.InFolder(zipFolder, () => Setup.Program.PublishGame(Game.Storage, "1.2.0", false).Wait());
            string folder = Game.Installed("1.0.0");

            using (var launcher = Game.Start(folder))
                Game.AnswerErrorBox(launcher);

            Assert.Empty(Game.Started(folder, 3));
            // The version stays 1.0.0 even though 1.1.0 and 1.2.0 are published.
            Assert.Equal("{\"VersionNumber\":\"1.0.0\"}", File.ReadAllText(Path.Combine(folder, "version.json")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(folder, "Updates")));
        }
    }
}
