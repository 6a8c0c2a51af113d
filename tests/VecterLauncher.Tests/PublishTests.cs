/*
 * Drives GameFilesBlobAccess and GameVersionDataAccess directly, outside the launcher process. The
 * constructor resets the account and loads the connection strings that the argument-free calls
 * GetValues and RetreiveBlob use.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace VecterLauncher.Tests
{
    public class PublishTests
    {
        public PublishTests()
        {
            Game.NewAccount();
            GameFilesBlobAccess.LoadConnectionString();
            GameVersionDataAccess.LoadConnectionString();
        }

        [Fact]
        public void PublishedVersionIsFoundAndDownloadedByTheLauncher()
        {
            string folder = Game.NewFolder();
            Game.InFolder(folder, () =>
            {
                using (var zip = ZipFile.Open("gameFiles.zip", ZipArchiveMode.Create))
                    zip.CreateEntry("data.txt");
                long size = new FileInfo("gameFiles.zip").Length;

                GameFilesBlobAccess.PostBlob("1.2.10", Game.Storage).Wait();
                GameVersionDataAccess.WriteNewEntry(Game.Storage, "1.2.10", size, true).Wait();

                var row = GameVersionDataAccess.GetValues().Result.Single();
                // The row key for 1.2.10 is "0001"+"0002"+"0010" = "000100020010", which parses to
                // 100020010.
                Assert.Equal("100020010", row.RowKey);
                Assert.Equal("1.2.10", row.VersionNumber);
                Assert.Equal(size, row.FileSizeInBytes);
                Assert.True(row.FullVersion);

                // RetreiveBlob writes to Updates/1.2.10/gameFiles.zip under the current folder,
                // which InFolder has set.
                GameFilesBlobAccess.RetreiveBlob("1.2.10").Wait();
                Assert.Equal(File.ReadAllBytes("gameFiles.zip"), File.ReadAllBytes(Path.Combine("Updates", "1.2.10", "gameFiles.zip")));
            });
        }

        [Fact]
        public void FailedWriteIsNotSentAgainWithTheRetry()
        {
            var table = Microsoft.WindowsAzure.Storage.CloudStorageAccount.Parse(Game.Storage).CreateCloudTableClient()
                .GetTableReference(GameVersionDataAccess.APP_PARAM_TABLE_NAME);
            // Without the table, the first write fails.
            table.DeleteAsync().Wait();
            Assert.ThrowsAny<System.Exception>(() => GameVersionDataAccess.WriteNewEntry(Game.Storage, "1.0.0", 1, true).Wait());
            table.CreateAsync().Wait();

            GameVersionDataAccess.WriteNewEntry(Game.Storage, "1.0.0", 2, true).Wait();

            // A single row of size 2 shows that the failed write of size 1 was not stored later by
            // a retry.
            Assert.Equal(2, GameVersionDataAccess.GetValues().Result.Single().FileSizeInBytes);
        }

        [Fact]
        public void NonNumericVersionThrowsAndWritesNothing()
        {
            var error = Assert.ThrowsAny<System.Exception>(() => GameVersionDataAccess.WriteNewEntry(Game.Storage, "1.x.0", 1, true).Wait());
            // int.Parse("x") throws FormatException, and Wait wraps it in an AggregateException.
            Assert.IsType<System.FormatException>(error.InnerException);
            // The parse fails before any write, so the table stays empty.
            Assert.Empty(GameVersionDataAccess.GetValues().Result);
        }
    }
}
