/*
 * Downloads versioned game archives and music files from the "gamefiles" blob container, and
 * uploads a new game archive into it. The three transfer methods share the static client and
 * container fields. The download methods create these fields only while they are null, so a client
 * that LoadConnectionString sets beforehand is used; otherwise an anonymous client on a fixed
 * endpoint is used. PostBlob replaces both fields with a connection-string client, so any download
 * after it goes through that account.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using System.Threading.Tasks;
using System.IO;
using Microsoft.WindowsAzure.Storage.Auth;
using System.Windows.Forms;

namespace VecterLauncher
{
    public static class GameFilesBlobAccess
    {
        public static CloudBlobClient cloudBlobClient;
        /// <summary>
        /// Once set, this stays bound to the client that created it. A client assigned later does
        /// not change it, and only PostBlob reassigns it.
        /// </summary>
        public static CloudBlobContainer cloudBlobContainer;
        public static void LoadConnectionString()
        {
            string storageConnection = Properties.Settings.Default.StorageConnectionString;
            if (!string.IsNullOrWhiteSpace(storageConnection))
                cloudBlobClient = CloudStorageAccount.Parse(storageConnection).CreateCloudBlobClient();
        }


        public static async Task RetreiveBlob(string versionNumber)
        {
            // For "1.2.3" the blob name is "1.2.3\gameFiles.zip", and the file is written to
            // Updates\1.2.3\gameFiles.zip under the working directory.
            string fileName = Path.Combine(versionNumber, "gameFiles.zip");

            // Create the blob client.
            if (cloudBlobClient == null)
                cloudBlobClient = new CloudBlobClient(new Uri("https://files.blob.example/"));

            // Retrieve reference to a previously created container.
            if (cloudBlobContainer == null)
                cloudBlobContainer = cloudBlobClient.GetContainerReference("gamefiles");

            CloudBlockBlob cloudBlockBlob = cloudBlobContainer.GetBlockBlobReference(fileName);

            if (!Directory.Exists(Path.Combine("Updates", versionNumber)))
                Directory.CreateDirectory(Path.Combine("Updates", versionNumber));

            // FileMode.Create overwrites an earlier download of the same version.
            await cloudBlockBlob.DownloadToFileAsync(Path.Combine("Updates", fileName), FileMode.Create);

        }

        public static async Task PostBlob(string versionNumber, string storageConnection)
        {
            cloudBlobClient = CloudStorageAccount.Parse(storageConnection).CreateCloudBlobClient();
            cloudBlobContainer = cloudBlobClient.GetContainerReference("gamefiles");

            // The backslash matches the blob name that RetreiveBlob builds with Path.Combine on
            // Windows, so uploads and downloads address the same blob.
            var fileName = versionNumber + "\\gameFiles.zip";
            CloudBlockBlob blob = cloudBlobContainer.GetBlockBlobReference(fileName);
            blob.Properties.ContentType = "application/zip";
            // Reads gameFiles.zip from the working directory, whatever version number is passed.
            await blob.UploadFromFileAsync("gameFiles.zip");



        }
        public static async Task GetMusicFile(string filename)
        {
            // The blob name; the file lands in Music\<filename> under the working directory, the
            // folder that CheckMusic and this method create.
            string fileName = Path.Combine("music", filename);

            // Create the blob client.
            if (cloudBlobClient == null)
                cloudBlobClient = new CloudBlobClient(new Uri("https://files.blob.example/"));

            // Retrieve reference to a previously created container.
            if (cloudBlobContainer == null)
                cloudBlobContainer = cloudBlobClient.GetContainerReference("gamefiles");

            CloudBlockBlob cloudBlockBlob = cloudBlobContainer.GetBlockBlobReference(fileName);

            if (!Directory.Exists("Music"))
                Directory.CreateDirectory("Music");

            await cloudBlockBlob.DownloadToFileAsync(Path.Combine("Music", filename), FileMode.Create);

        }
    }
}
