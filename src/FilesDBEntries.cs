using Microsoft.WindowsAzure.Storage.Table;

namespace VecterLauncher
{
    /// <summary>
    /// A row of the GameFiles table: PartitionKey "GameFiles", RowKey the version's sort number.
    /// </summary>
    public class GameFilesDBEntry : TableEntity
    {
        public string VersionNumber { get; set; }
        public long FileSizeInBytes { get; set; }
        public bool FullVersion { get; set; }
    }

    /// <summary>
    /// A row of the LauncherFiles table: PartitionKey "LauncherFiles", RowKey the version's sort number.
    /// </summary>
    public class LauncherFilesDBEntry : TableEntity
    {
        public string VersionNumber { get; set; }
    }
}
