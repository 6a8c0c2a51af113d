using System.IO;
using Newtonsoft.Json;

namespace VecterLauncher
{
    /// <summary>
    /// The game's installed version, kept in version.json in the game folder.
    /// </summary>
    public class GameVersion
    {
        public string VersionNumber { get; set; }

        public void ReadVersionNumberFile()
        {
            if (File.Exists("version.json"))
            {
                JsonConvert.PopulateObject(File.ReadAllText("version.json"), this);
            }
        }

        public void WriteVersionNumberFile()
        {
            File.WriteAllText("version.json", JsonConvert.SerializeObject(this));
        }
    }
}
