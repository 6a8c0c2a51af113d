/*
 * Downloads a versioned launcher archive from the "launcherfiles" container into
 * Updates\<version>\launcherFiles.zip, overwriting any earlier copy. It keeps its own static
 * client and container, separate from the game-file ones. LoadConnectionString must run before the
 * first download for the connection-string client to be used, because the anonymous fallback
 * client and the container are created only while the fields are null.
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
    public static class LauncherFilesBlobAccess
    {
        public static CloudBlobClient cloudBlobClient;
        public static CloudBlobContainer cloudBlobContainer;
        public static void LoadConnectionString()
        {
            string storageConnection = Properties.Settings.Default.StorageConnectionString;
            if (!string.IsNullOrWhiteSpace(storageConnection))
                cloudBlobClient = CloudStorageAccount.Parse(storageConnection).CreateCloudBlobClient();
        }


        public static async Task RetreiveBlob(string versionNumber)
        {
            string fileName = Path.Combine(versionNumber, "launcherFiles.zip");

            // Create the blob client.
            if (cloudBlobClient == null)
                cloudBlobClient = new CloudBlobClient(new Uri("https://files.blob.example/"));

            // Retrieve reference to a previously created container.
            if (cloudBlobContainer == null)
                cloudBlobContainer = cloudBlobClient.GetContainerReference("launcherfiles");

            CloudBlockBlob cloudBlockBlob = cloudBlobContainer.GetBlockBlobReference(fileName);

            // The version folder must exist before DownloadToFileAsync opens its target file.
            if (!Directory.Exists(Path.Combine("Updates", versionNumber)))
                Directory.CreateDirectory(Path.Combine("Updates", versionNumber));

            await cloudBlockBlob.DownloadToFileAsync(Path.Combine("Updates", fileName), FileMode.Create);

        }
    }
}
