/*
 * Reads and writes version records in two storage tables, GameFiles and LauncherFiles, where each
 * record's partition key equals its table name. In each class, GetValues lazily builds a table
 * client and pages through every row of that partition. The client comes from the setting via
 * LoadConnectionString, or else is a SAS-credential client on a fixed endpoint. WriteNewEntry adds
 * one game version row through a client built from the connection string it is given, leaving the
 * cached read fields untouched.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Auth;
using System.Windows.Forms;

namespace VecterLauncher
{
    public static class GameVersionDataAccess
    {
        /// <summary>
        /// This is also the partition key that GetValues filters on, and it matches the "GameFiles"
        /// partition that WriteNewEntry writes.
        /// </summary>
        public static string APP_PARAM_TABLE_NAME = "GameFiles";
        public static CloudTableClient tableClient;
        public static CloudTable table;
        /// <summary>
        /// Static and reused across calls, and cleared at the end of each call, whether its batch succeeds or not.
        /// </summary>
        public static TableBatchOperation tableBatchOperations = new TableBatchOperation();

        public static void LoadConnectionString()
        {
            string storageConnection = Properties.Settings.Default.StorageConnectionString;
            if (!string.IsNullOrWhiteSpace(storageConnection))
                tableClient = CloudStorageAccount.Parse(storageConnection).CreateCloudTableClient();
        }
        /// <summary>
        /// Reads through the client that LoadConnectionString makes (the SAS client below when the
        /// setting is empty), while WriteNewEntry writes through its own connection-string client.
        /// </summary>
        public static async Task<List<GameFilesDBEntry>> GetValues()
        {
            try
            {
                List<GameFilesDBEntry> entries = new List<GameFilesDBEntry>();

                if (tableClient == null)
                    tableClient = new CloudTableClient(new Uri("https://files.table.example/"), new StorageCredentials(@"<SAS_TOKEN>"));

                if (table == null)
                    table = tableClient.GetTableReference(APP_PARAM_TABLE_NAME);

                TableQuery<GameFilesDBEntry> query = new TableQuery<GameFilesDBEntry>();

                // With a blank name the query stays unfiltered and returns every row of the table.
                if (!string.IsNullOrWhiteSpace(APP_PARAM_TABLE_NAME))
                {
                    var partitionKeyFilter = TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, APP_PARAM_TABLE_NAME);
                    query = new TableQuery<GameFilesDBEntry>().Where(partitionKeyFilter);
                }

                // Each request returns one segment plus a token for the next. The loop ends when
                // the service returns a null token, so the list holds all pages in the order they
                // arrive.
                TableContinuationToken token = null;
                do
                {
                    TableQuerySegment<GameFilesDBEntry> resultSegment = await table.ExecuteQuerySegmentedAsync(query, token);
                    token = resultSegment.ContinuationToken;
                    entries.AddRange(resultSegment.Results);
                }
                while (token != null);

                return entries;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static async Task WriteNewEntry(string storageConnection, string versionNumber, long fileSizeInBytes, bool fullVersion)
        {

            try
            {
                // For example, "1.2.3" becomes [1, 2, 3], then "0001", "0002", "0003", joined to
                // "000100020003"; long.Parse turns that into 100020003, the RowKey. A non-numeric
                // part makes int.Parse throw a FormatException, which the StorageException catch
                // does not handle, though the finally block still runs.
                List<int> splitValues = versionNumber.Split('.').Select(s => int.Parse(s)).ToList();

                List<string> formatted = splitValues.Select(s => s.ToString("0000")).ToList();

                long sortNumber = long.Parse(string.Join("", formatted));


                GameFilesDBEntry temp = new GameFilesDBEntry
                {
                    PartitionKey = "GameFiles",
                    RowKey = sortNumber.ToString(),
                    FileSizeInBytes = fileSizeInBytes,
                    VersionNumber = versionNumber,
                    FullVersion = fullVersion
                };

                // InsertOrReplace overwrites an existing row with the same RowKey instead of
                // failing on the duplicate.
                tableBatchOperations.InsertOrReplace(temp);



                // The write uses a fresh client from the storageConnection argument, not the
                // cached tableClient or table.
                var storageAccount = CloudStorageAccount.Parse(storageConnection);
                CloudTableClient tableClient = storageAccount.CreateCloudTableClient();
                CloudTable newTable = tableClient.GetTableReference(APP_PARAM_TABLE_NAME);
                await newTable.ExecuteBatchAsync(tableBatchOperations);


            }
            catch (StorageException)
            {
                throw;
            }
            finally
            {
                // Without this reset, the next call would send the previous row again along with
                // its own.
                tableBatchOperations = new TableBatchOperation();
            }

        }

    }

    /// <summary>
    /// Reads the LauncherFiles partition the same way GameVersionDataAccess reads GameFiles, with
    /// its own cached client and table.
    /// </summary>
    public static class LauncherVersionDataAccess
    {
        public static string APP_PARAM_TABLE_NAME = "LauncherFiles";
        public static CloudStorageAccount storageAccount = null;
        public static CloudTableClient tableClient;
        public static CloudTable table;
        public static TableBatchOperation tableBatchOperations = new TableBatchOperation();

        /// <summary>
        /// With a blank setting, both fields keep their current values, and GetValues then falls
        /// back to the SAS client.
        /// </summary>
        public static void LoadConnectionString()
        {
            string storageConnection = Properties.Settings.Default.StorageConnectionString;
            if (!string.IsNullOrWhiteSpace(storageConnection))
            {
                storageAccount = CloudStorageAccount.Parse(storageConnection);
                tableClient = storageAccount.CreateCloudTableClient();
            }
        }
        public static async Task<List<LauncherFilesDBEntry>> GetValues()
        {
            try
            {
                List<LauncherFilesDBEntry> entries = new List<LauncherFilesDBEntry>();

                if (tableClient == null)
                    tableClient = new CloudTableClient(new Uri("https://files.table.example/"), new StorageCredentials(@"<SAS_TOKEN>"));

                if (table == null)
                    table = tableClient.GetTableReference(APP_PARAM_TABLE_NAME);

                TableQuery<LauncherFilesDBEntry> query = new TableQuery<LauncherFilesDBEntry>();

                if (!string.IsNullOrWhiteSpace(APP_PARAM_TABLE_NAME))
                {
                    var partitionKeyFilter = TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, APP_PARAM_TABLE_NAME);
                    query = new TableQuery<LauncherFilesDBEntry>().Where(partitionKeyFilter);
                }

                TableContinuationToken token = null;
                do
                {
                    TableQuerySegment<LauncherFilesDBEntry> resultSegment = await table.ExecuteQuerySegmentedAsync(query, token);
                    token = resultSegment.ContinuationToken;
                    entries.AddRange(resultSegment.Results);
                }
                while (token != null);

                return entries;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
