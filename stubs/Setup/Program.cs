// Stand-in for the storage account's owner, whose tools are not part of this project. It sets the
// account up anew (tables GameFiles and LauncherFiles, containers gamefiles and launcherfiles),
// stores launcher versions and songs, and publishes game versions through the launcher's own
// GameFilesBlobAccess.PostBlob and GameVersionDataAccess.WriteNewEntry:
//   Setup <connection string> init
//   Setup <connection string> launcher [<version> [<launcherFiles.zip>]]   (default: the launcher's own version)
//   Setup <connection string> song <file>...
//   Setup <connection string> game <version> full|patch                   (stores ./gameFiles.zip)
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;

namespace VecterLauncher.Setup
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string storageConnection = args[0];
            switch (args[1])
            {
                case "init":
                    Init(storageConnection).Wait();
                    break;
                case "launcher":
                    string version = args.Length > 2 ? args[2] : FileVersionInfo.GetVersionInfo(typeof(VecterLauncher).Assembly.Location).ProductVersion;
                    PublishLauncher(storageConnection, version, args.Length > 3 ? args[3] : null).Wait();
                    break;
                case "song":
                    foreach (string song in args.Skip(2))
                        PublishSong(storageConnection, song).Wait();
                    break;
                case "game":
                    PublishGame(storageConnection, args[2], args[3] == "full").Wait();
                    break;
            }
        }

        public static async Task Init(string storageConnection)
        {
            // Not DeleteIfExistsAsync: under Mono it was seen to return before its DELETE was sent,
            // which then removed the table created after it.
            var account = CloudStorageAccount.Parse(storageConnection);
            foreach (string name in new[] { GameVersionDataAccess.APP_PARAM_TABLE_NAME, LauncherVersionDataAccess.APP_PARAM_TABLE_NAME })
            {
                var table = account.CreateCloudTableClient().GetTableReference(name);
                if (await table.ExistsAsync())
                    await table.DeleteAsync();
                await table.CreateAsync();
            }
            foreach (string name in new[] { "gamefiles", "launcherfiles" })
            {
                var container = account.CreateCloudBlobClient().GetContainerReference(name);
                if (await container.ExistsAsync())
                    await container.DeleteAsync();
                await container.CreateAsync();
            }
        }

        public static async Task PublishLauncher(string storageConnection, string version, string zipPath)
        {
            var account = CloudStorageAccount.Parse(storageConnection);
            if (zipPath != null)
                await account.CreateCloudBlobClient().GetContainerReference("launcherfiles")
                    .GetBlockBlobReference(version + "/launcherFiles.zip").UploadFromFileAsync(zipPath);

            // The same row key as GameVersionDataAccess.WriteNewEntry: each part padded to four digits.
            string rowKey = long.Parse(string.Concat(version.Split('.').Select(s => int.Parse(s).ToString("0000")))).ToString();
            await account.CreateCloudTableClient().GetTableReference(LauncherVersionDataAccess.APP_PARAM_TABLE_NAME)
                .ExecuteAsync(TableOperation.InsertOrReplace(new LauncherFilesDBEntry { PartitionKey = "LauncherFiles", RowKey = rowKey, VersionNumber = version }));
        }

        public static async Task PublishGame(string storageConnection, string version, bool fullVersion)
        {
            await GameFilesBlobAccess.PostBlob(version, storageConnection);
            await GameVersionDataAccess.WriteNewEntry(storageConnection, version, new FileInfo("gameFiles.zip").Length, fullVersion);
        }

        public static async Task PublishSong(string storageConnection, string path)
        {
            await CloudStorageAccount.Parse(storageConnection).CreateCloudBlobClient().GetContainerReference("gamefiles")
                .GetBlockBlobReference("music/" + Path.GetFileName(path)).UploadFromFileAsync(path);
        }
    }
}
