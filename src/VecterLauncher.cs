/*
 * Runs a borderless WinForms launcher that brings itself and then the game up to the newest
 * version before starting the game. On load it tests write access to the working directory and
 * relaunches elevated if that fails, stops if a process named Vecter is running, and then hands
 * control to SyncLauncher on a background thread. SyncLauncher compares this executable's product
 * version with the newest launcher entry. If they differ, it downloads and unzips the newer
 * launcher under Updates and starts it, and that copy overwrites the installed launcher files and
 * restarts them. Otherwise SyncGame applies each needed game update in order, fetches music if it
 * is absent, reports the launch and starts the game, while a 500 ms timer reads the shared
 * download fields to show progress and speed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.WindowsAzure.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VecterLauncher
{
    public class VecterLauncher : Form
    {
        /// <summary>
        /// Game updates still to apply, keyed by the numeric RowKey of their version entry;
        /// SyncGame fills it while walking downward and then reorders it ascending before
        /// downloading.
        /// </summary>
        Dictionary<long, GameFilesDBEntry> updatesRequired = new Dictionary<long, GameFilesDBEntry>();
        /// <summary>
        /// Local game version seen at the start of SyncGame; RevertToOriginalVersion writes it back
        /// after a failure, and it stays null when no local version was found.
        /// </summary>
        string startVersion = null;
        /// <summary>
        /// Expected size of the archive being downloaded. It is non-null only from the start of a
        /// download until its unzip, and timer1_Tick shows progress only while it is set.
        /// </summary>
        public long? downloadingFileSize = null;
        public string downloadingFilePath = null;
        /// <summary>
        /// Length of the download file at the previous timer tick, used to get the bytes added per
        /// 500 ms.
        /// </summary>
        public long lastValue = 0;

        private System.ComponentModel.IContainer components = null;
        private Label lblStatusText;
        private Label gameVersionLabel;
        private System.Windows.Forms.Timer timer1;
        private Label lblFileSize;

        /// <summary>
        /// Builds the controls and loads the font, then has the four data-access classes read their
        /// connection strings before Form1_Load starts the worker that queries them.
        /// </summary>
        public VecterLauncher()
        {
            InitializeComponent();
            InitCustomLabelFont();

            GameFilesBlobAccess.LoadConnectionString();
            LauncherFilesBlobAccess.LoadConnectionString();
            GameVersionDataAccess.LoadConnectionString();
            LauncherVersionDataAccess.LoadConnectionString();
        }

        /// <summary>
        /// Copies the embedded font resource into unmanaged memory from AllocCoTaskMem, because
        /// AddMemoryFont takes a pointer and a length rather than a byte array.
        /// </summary>
        public void InitCustomLabelFont()
        {
            PrivateFontCollection _pFonts = new PrivateFontCollection();

            int fontLength = Properties.Resources.eurofighterhalf.Length;
            byte[] fontdata = Properties.Resources.eurofighterhalf;

            IntPtr data = Marshal.AllocCoTaskMem(fontLength);
            Marshal.Copy(fontdata, 0, data, fontLength);
            _pFonts.AddMemoryFont(data, fontLength);
        }

        /// <summary>
        /// The admin check and the running-game check come first because either one ends this
        /// launch. Only then does a separate thread run SyncLauncher, so the UI thread keeps
        /// painting while the status updates sleep.
        /// </summary>
        private async void Form1_Load(object sender, EventArgs e)
        {
            if (RequiresAdmin())
            {
                RestartProgramAndRunAsAdmin();
                return;
            }

            if (IsGameRunning())
            {
                RevertToOriginalVersion("Vecter is already running. Please close Vecter and try again");
                return;
            }

            // Opens every file below the working directory exclusively; IsFileLocked relaunches
            // elevated when any file refuses access.
            AnyFileLocked(".");

            Thread worker = new Thread(SyncLauncher);
            worker.Start();
        }

        /// <summary>
        /// Starts a second copy of this executable with the runas verb, which asks Windows for
        /// elevation, and then exits this one; Process.Start throws if the user declines the
        /// prompt.
        /// </summary>
        private void RestartProgramAndRunAsAdmin()
        {
            ProcessStartInfo processInfo = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName)
            {
                Verb = "runas"
            };
            Process.Start(processInfo);
            Application.Exit();
        }

        /// <summary>
        /// Tests write access by creating and then deleting TestDirectory in the working directory,
        /// and takes any exception, such as access denied, to mean elevation is needed. A leftover
        /// TestDirectory is removed first so both the create and the delete are really exercised.
        /// </summary>
        private bool RequiresAdmin()
        {
            try
            {
                if (Directory.Exists("TestDirectory"))
                {
                    Directory.Delete("TestDirectory");
                }

                Directory.CreateDirectory("TestDirectory");
                Directory.Delete("TestDirectory");
                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Process names omit the extension, so this matches any running Vecter.exe.
        /// </summary>
        private bool IsGameRunning()
        {
            if (Process.GetProcessesByName("Vecter").Length != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs on the worker thread and takes one of two roles, depending on where the executable
        /// lives. A copy running from Updates/&lt;version&gt;/launcherFiles copies itself over the
        /// install folder and starts the installed launcher. The installed copy removes any Updates
        /// folder, checks for a newer launcher and otherwise goes on to SyncGame.
        /// </summary>
        private async void SyncLauncher()
        {
            String currentLauncherPath = AppContext.BaseDirectory;
            FileVersionInfo thisProcessInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            string version = thisProcessInfo.ProductVersion;

            // Example: version 1.2 run from C:\Game\Updates\1.2\launcherFiles\ matches, and
            // replacing that segment with nothing gives a destination that starts with C:\Game.
            if (currentLauncherPath.Contains(Path.Combine("Updates", version, "launcherFiles")))
            {
                // running overwrite
                CopyAndOverwriteUpdate(currentLauncherPath, currentLauncherPath.Replace(Path.Combine("Updates", version, "launcherFiles"), ""));
                // If starting the installed launcher fails, this update copy starts itself again
                // elevated through runas.
                try
                {
                    Process.Start(Path.Combine(currentLauncherPath.Replace(Path.Combine("Updates", version, "launcherFiles"), ""), "VecterLauncher.exe"));
                }
                catch
                {
                    ProcessStartInfo processInfo = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName)
                    {
                        Verb = "runas"
                    };
                    Process.Start(processInfo);
                    Application.Exit();
                }
                // Every branch exits, so only the newly started process stays running.
                Application.Exit();
                return;
            }
            else
            {
                // cleanup
                if (Directory.Exists("Updates"))
                {
                    // Cleanup empties and removes the subfolders and deletes unlocked files, but
                    // keeps Updates itself. A non-recursive Directory.Delete then removes it only
                    // if it is empty, and throws otherwise.
                    Cleanup("Updates");
                    if (Directory.Exists("Updates"))
                    {
                        Directory.Delete("Updates");
                    }
                }
            }

            try
            {
                List<LauncherFilesDBEntry> versions = await LauncherVersionDataAccess.GetValues();
                // Entries are ordered by RowKey parsed as a number, so the newest launcher is the
                // one with the largest key. A non-numeric key or an empty list throws, and the
                // catch below then skips the launcher update.
                if (versions.OrderBy(o => long.Parse(o.RowKey)).Last().VersionNumber != version)
                {
                    version = versions.OrderBy(o => long.Parse(o.RowKey)).Last().VersionNumber;

                    // The next line reads the archive from Updates/<version>/launcherFiles.zip, so
                    // this download has to leave it there.
                    await LauncherFilesBlobAccess.RetreiveBlob(version);

                    // ExtractToDirectory throws if a file from the archive already exists in the
                    // target folder; the Updates cleanup above normally leaves no such folder.
                    ZipFile.ExtractToDirectory(Path.Combine("Updates", version, "launcherFiles.zip"), Path.Combine("Updates", version, "launcherFiles"));
                    String exeFilePath = Path.Combine("Updates", version, "launcherFiles", "VecterLauncher.exe");
                    try
                    {
                        // The started launcher runs from the launcherFiles path, so its own
                        // SyncLauncher takes the overwrite branch.
                        Process.Start(exeFilePath);
                    }
                    catch
                    {
                        ProcessStartInfo processInfo = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName)
                        {
                            Verb = "runas"
                        };
                        Process.Start(processInfo);
                        Application.Exit();
                    }
                    Application.Exit();
                    return;
                }
            }
            catch (Exception)
            {
                // The launcher's versions can't be had: go on with this launcher.
            }

            // Reached when the launcher is already current or when its version check failed.
            await SyncGame();
        }

        /// <summary>
        /// Reads the local version and works out which server versions must be applied. It then
        /// downloads, unzips and copies each one in ascending order over the working directory,
        /// cleans up, fetches music and starts the game. A StorageException anywhere starts the
        /// current game after a three-second pause; any other exception restores the recorded
        /// version and exits.
        /// </summary>
        private async Task SyncGame()
        {
            ChangeStatusText("CHECKING GAME VERSION...");

            try
            {
                GameVersion localGameVersion = new GameVersion();
                localGameVersion.ReadVersionNumberFile();

                if (localGameVersion.VersionNumber != null)
                {
                    startVersion = localGameVersion.VersionNumber;
                    ChangeStatusText("LOCAL VERSION IS " + localGameVersion.VersionNumber);
                    ChangeGameVersionText("VERSION " + localGameVersion.VersionNumber);
                    ChangeStatusText("CHECKING WITH SERVER FOR NEW VERSION...");
                }
                else
                {
                    ChangeStatusText("NO LOCAL VERSION DETECTED." + Environment.NewLine + "WILL DOWNLOAD EVERYTHING!");
                }

                // Server versions are keyed by numeric RowKey. A duplicate key makes ToDictionary
                // throw and an empty list makes Max throw; both land in the general catch.
                var gameVersions = (await GameVersionDataAccess.GetValues()).ToDictionary(k => long.Parse(k.RowKey), v=>v);
                if (gameVersions[gameVersions.Max(o => o.Key)].VersionNumber != localGameVersion.VersionNumber)
                {
                    ChangeStatusText("FOUND NEWER VERSION ONLINE");

                    // go down the list until we find the version number
                    for(long i = gameVersions.Max(o => o.Key); i > 0; i--)
                    {
                        if (gameVersions.ContainsKey(i))
                        {
                            if (gameVersions[i].VersionNumber == localGameVersion.VersionNumber)
                            {
                                break;
                            }
                            else
                            {
                                if (gameVersions.ContainsKey(i))
                                { 
                                    updatesRequired.Add(i, gameVersions[i]);
                                }
                                if (gameVersions[i].FullVersion)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                // Ascending order makes older patches apply first, so newer files overwrite them;
                // Dictionary enumeration order is not guaranteed to follow insertion.
                updatesRequired = updatesRequired.OrderBy(o => o.Key).ToDictionary(k => k.Key, v => v.Value);

                foreach (var update in updatesRequired)
                {
                    ChangeStatusText("DOWNLOADING VERSION " + update.Value.VersionNumber);
                    // Setting the size and the path lets timer1_Tick show progress from the
                    // growing file; clearing the size afterwards blanks the progress label during
                    // the unzip.
                    downloadingFileSize = update.Value.FileSizeInBytes;
                    downloadingFilePath = Path.Combine("Updates", update.Value.VersionNumber, "gameFiles.zip");
                    await GameFilesBlobAccess.RetreiveBlob(update.Value.VersionNumber);
                    ChangeStatusText("UNZIPPING VERSION " + update.Value.VersionNumber);
                    downloadingFileSize = null;
                    ZipFile.ExtractToDirectory(Path.Combine("Updates", update.Value.VersionNumber, "gameFiles.zip"), Path.Combine("Updates", update.Value.VersionNumber, "gameFiles"));
                    ChangeStatusText("COPYING NEW FILES FROM VERSION " + update.Value.VersionNumber);
                    // An empty destination makes Path.Combine return bare names, so files land
                    // relative to the working directory.
                    CopyAndOverwriteUpdate(Path.Combine("Updates", update.Value.VersionNumber, "gameFiles"), "");
                }

                ChangeStatusText("DELETING DOWNLOADED FILES");
                Cleanup("Updates");
                if (Directory.Exists("Updates"))
                {
                    Directory.Delete("Updates");
                }

                // Music is checked only after all updates succeed; StartGame then exits the
                // process.
                await CheckMusic();
                await StartGame();
            }
            catch (StorageException)
            {
                ChangeStatusText("CANNOT REACH GAME SERVER. WILL START CURRENT GAME VERSION...");
                // The pause keeps the message readable before StartGame replaces it; it blocks
                // only the worker thread.
                Thread.Sleep(3000);

                await StartGame();
            }
            catch (Exception e)
            {
                RevertToOriginalVersion(e.Message);
            }
        }

        /// <summary>
        /// Sends body as a synchronous JSON POST and reads the response to its end without using
        /// it; GetResponse throws WebException on a failed status or connection.
        /// </summary>
        public static void HttpPost(string url, string body)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";

            using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                streamWriter.Write(body);
                streamWriter.Flush();
                streamWriter.Close();  
            }
            var httpResponse = httpWebRequest.GetResponse();
            using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
            {
                streamReader.ReadToEnd();
            }
        }

        /// <summary>
        /// The launch report gets at most two seconds. WhenAny completes with whichever task
        /// finishes first and its result is not inspected, so a slow or failed report does not hold
        /// up the game.
        /// </summary>
        private async Task StartGame()
        {
            ChangeStatusText("READY! WILL NOW START GAME");

            if (!File.Exists("Vecter.exe.1"))
            {
                // Create returns an open stream, so it is closed at once and an empty file is
                // left.
                File.Create("Vecter.exe.1").Close();
            }

            await Task.WhenAny(
                                new[]
                                {
                                    SubmitStartingGameTOServer(),
                                    Task.Delay(2000)
                                });

            Process.Start("Vecter.exe");
            Application.Exit();
        }

        /// <summary>
        /// Builds the query from the store id (the whole contents of store.ini, or Unknown when the
        /// file is absent), an adapter address and a SHA-256 hex digest. It then posts on a
        /// thread-pool thread so the synchronous HttpPost does not block the caller.
        /// </summary>
        public async Task SubmitStartingGameTOServer()
        {
            string storeId = "Unknown";
            if (File.Exists("store.ini"))
            {
                StreamReader sr = new StreamReader("store.ini");
                storeId = sr.ReadToEnd();
                sr.Close();
            }

            var hashString = ComputeSha256Hash("YOUR_SHARED_SECRET");

            var url = "http://localhost:7071/api/PostGameLaunched?store=" + storeId + "&macAddress=" + GetMacAddress() + "&ga="+ hashString;
            await Task.Run(() => HttpPost(url, ""));
        }

        /// <summary>
        /// Returns the physical address of the first interface reporting Up, as hex digits without
        /// separators, or an empty string when no interface is up.
        /// </summary>
        public string GetMacAddress()
        {
            string macAddresses = "";
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up)
                {
                    macAddresses += nic.GetPhysicalAddress().ToString();
                    break;
                }
            }

            return macAddresses;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, giving a
        /// 64-character string; for example, byte 0x0A becomes 0a.
        /// </summary>
        private static string ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // ComputeHash - returns byte array  
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                // Convert byte array to a string   
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Downloads only when no Music folder exists. The folder is created before the five tracks
        /// are fetched one after another, so an existing Music folder, even an empty one, skips all
        /// downloads.
        /// </summary>
        private async Task CheckMusic()
        {
            if (!Directory.Exists(@"Music"))
            {
                Directory.CreateDirectory(@"Music");
                ChangeStatusText("MUSIC FILES DON'T EXIST." + Environment.NewLine + "DOWNLOADING MUSIC FILES");
                ChangeStatusText("DOWNLOADING SONG: " + Environment.NewLine + "Crimson Horizion");
                await GameFilesBlobAccess.GetMusicFile("Kai-Marlow-Crimson-Horizon.mp3");
                ChangeStatusText("DOWNLOADING SONG: " + Environment.NewLine + "Enter the Void");
                await GameFilesBlobAccess.GetMusicFile("Kai-Marlow-Enter-the-Void.mp3");
                ChangeStatusText("DOWNLOADING SONG: " + Environment.NewLine + "Glitchout");
                await GameFilesBlobAccess.GetMusicFile("Kai-Marlow-Glitchout.mp3");
                ChangeStatusText("DOWNLOADING SONG: " + Environment.NewLine + "Neon Hyperway");
                await GameFilesBlobAccess.GetMusicFile("Kai-Marlow-Neon-Hyperway.mp3");
                ChangeStatusText("DOWNLOADING SONG: " + Environment.NewLine + "Wireframe Velocity");
                await GameFilesBlobAccess.GetMusicFile("Kai-Marlow-Wireframe-Velocity.mp3");
            }
        }

        /// <summary>
        /// Recursively copies every file into destinationFolder, overwriting existing ones, and
        /// creates each subfolder before recursing into it. Destination files that the source lacks
        /// are left in place, and a locked target file makes CopyTo throw.
        /// </summary>
        private void CopyAndOverwriteUpdate(string sourceFolder, string destinationFolder)
        {
            DirectoryInfo sourceDir = new DirectoryInfo(sourceFolder);

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = sourceDir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destinationFolder, file.Name);
                file.CopyTo(temppath, true);
            }

            // If copying subdirectories, copy them and their contents to new location.
            DirectoryInfo[] dirs = sourceDir.GetDirectories();
            foreach (DirectoryInfo dir in dirs)
            {
                string temppath = Path.Combine(destinationFolder, dir.Name);
                Directory.CreateDirectory(temppath);
                CopyAndOverwriteUpdate(dir.FullName, temppath);
            }
        }

        /// <summary>
        /// Deletes from the bottom up: each subfolder is emptied recursively and then removed, and
        /// unlocked files are deleted while locked ones stay. A subfolder still holding a locked
        /// file makes Directory.Delete throw, and the folder at path itself is never removed.
        /// </summary>
        private void Cleanup(string path)
        {
            if (Directory.Exists(path))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(path);

                foreach (DirectoryInfo dir in dirInfo.GetDirectories())
                {
                    Cleanup(dir.FullName);
                    Directory.Delete(dir.FullName);
                }
                foreach (FileInfo file in dirInfo.GetFiles())
                {
                    if (!IsFileLocked(file))
                    {
                        file.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Callable from any thread: off the UI thread it posts the change with BeginInvoke. It
        /// then sleeps 250 ms so each message stays on screen briefly.
        /// </summary>
        private void ChangeStatusText(string text)
        {
            if (lblStatusText.InvokeRequired)
            {
                lblStatusText.BeginInvoke((MethodInvoker)(() => lblStatusText.Text = text));
            }
            else
            {
                lblStatusText.Text = text;
            }
            Thread.Sleep(250);
        }

        /// <summary>
        /// SyncGame calls this from the worker thread and timer1_Tick from the UI thread, so both
        /// paths are handled.
        /// </summary>
        private void ChangeGameVersionText(string text)
        {
            if (gameVersionLabel.InvokeRequired)
            {
                gameVersionLabel.BeginInvoke((MethodInvoker)(() => gameVersionLabel.Text = text));
            }
            else
            {
                gameVersionLabel.Text = text;
            }
        }

        /// <summary>
        /// With a recorded start version it rewrites the version file to that version; otherwise it
        /// deletes version.json. It then shows the error, clears Updates and exits.
        /// </summary>
        private void RevertToOriginalVersion(string errorMessage)
        {
            if (startVersion != null)
            {
                var gVersion = new GameVersion();
                gVersion.ReadVersionNumberFile();
                gVersion.VersionNumber = startVersion;
                gVersion.WriteVersionNumberFile();
            }
            else if (File.Exists("version.json"))
            {
                File.Delete("version.json");
            }

            MessageBox.Show(errorMessage, "Error while updating!",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);

            Cleanup("Updates");

            Application.Exit();
        }

        /// <summary>
        /// Opening with FileShare.None fails whenever another handle is open, and that IOException
        /// counts as locked. Access denied instead triggers an elevated restart, and the method
        /// then returns false.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            catch (UnauthorizedAccessException) // RUN AS ADMIN
            {
                RestartProgramAndRunAsAdmin();
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Collects the full paths of locked files below path, depth first, with one list shared
        /// through the recursion; a missing path yields an empty list.
        /// </summary>
        List<string> AnyFileLocked(string path = ".", List<string> filesSoFar = null)
        {
            if (filesSoFar == null)
            {
                filesSoFar = new List<string>();
            }

            if (Directory.Exists(path))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(path);

                foreach (DirectoryInfo dir in dirInfo.GetDirectories())
                {
                    filesSoFar = AnyFileLocked(dir.FullName, filesSoFar);
                }

                foreach (FileInfo file in dirInfo.GetFiles())
                {
                    if (IsFileLocked(file))
                    {
                        filesSoFar.Add(file.FullName);
                    }
                }
            }

            return filesSoFar;
        }

        /// <summary>
        /// Runs every 500 ms on the UI thread. Example: if the file grew from 10 MiB to 11 MiB
        /// since the last tick, changedBytes is 1,048,576, which doubles to 2 MiB/s; with
        /// downloadingFileSize at 100 MiB the label reads 11.00% (2.000 MB/s).
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (downloadingFileSize == null || !File.Exists(downloadingFilePath))
            {
                lblFileSize.Text = "";
            } else
            {
                FileInfo file = new FileInfo(downloadingFilePath);

                // A file shorter than last seen means a new download began, so the speed is
                // measured from zero bytes.
                if (lastValue > file.Length)
                {
                    lastValue = 0;
                }

                var changedBytes = file.Length - lastValue;
                double currentBytesPerSecond = changedBytes * 2; // multiply by 2 because of timer interval 500ms
                double currentMegabytesPerSecond = currentBytesPerSecond / (1024 * 1024);

                lastValue = file.Length;

                lblFileSize.Text = ((float)file.Length / downloadingFileSize.Value * 100.0f).ToString("0.00") + "% (" + currentMegabytesPerSecond.ToString("0.000") + " MB/s)";
            }

            // Rereads the version file on every tick, so the label shows whichever version file is
            // present at that moment, or UNKNOWN.
            var gVersion = new GameVersion();
            gVersion.ReadVersionNumberFile();
            ChangeGameVersionText("VERSION " + (string.IsNullOrWhiteSpace(gVersion.VersionNumber)?"UNKNOWN": gVersion.VersionNumber));
        }

        /// <summary>
        /// Disposes the container holding timer1 before the form's own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// timer1 is enabled here with a 500 ms interval, which the doubling in timer1_Tick relies
        /// on; Form1_Load is wired to Load here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblStatusText = new System.Windows.Forms.Label();
            this.gameVersionLabel = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.lblFileSize = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblStatusText
            // 
            this.lblStatusText.AutoSize = true;
            this.lblStatusText.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblStatusText.Font = new System.Drawing.Font("Eurofighter Halftone", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatusText.ForeColor = System.Drawing.SystemColors.Control;
            this.lblStatusText.Location = new System.Drawing.Point(-3, 0);
            this.lblStatusText.Name = "lblStatusText";
            this.lblStatusText.Size = new System.Drawing.Size(217, 42);
            this.lblStatusText.TabIndex = 0;
            this.lblStatusText.Text = "Checking for \r\nnewer version...";
            this.lblStatusText.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // gameVersionLabel
            // 
            this.gameVersionLabel.AutoSize = true;
            this.gameVersionLabel.BackColor = System.Drawing.Color.Transparent;
            this.gameVersionLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gameVersionLabel.Font = new System.Drawing.Font("Eurofighter Halftone", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gameVersionLabel.ForeColor = System.Drawing.SystemColors.Control;
            this.gameVersionLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.gameVersionLabel.Location = new System.Drawing.Point(0, 276);
            this.gameVersionLabel.Name = "gameVersionLabel";
            this.gameVersionLabel.Size = new System.Drawing.Size(190, 21);
            this.gameVersionLabel.TabIndex = 1;
            this.gameVersionLabel.Text = "VERSION 0.0.0.1";
            this.gameVersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // lblFileSize
            // 
            this.lblFileSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFileSize.AutoSize = true;
            this.lblFileSize.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblFileSize.Font = new System.Drawing.Font("Eurofighter Halftone", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFileSize.ForeColor = System.Drawing.SystemColors.Control;
            this.lblFileSize.Location = new System.Drawing.Point(-3, 42);
            this.lblFileSize.Name = "lblFileSize";
            this.lblFileSize.Size = new System.Drawing.Size(101, 21);
            this.lblFileSize.TabIndex = 2;
            this.lblFileSize.Text = "128/168";
            this.lblFileSize.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // VecterLauncher
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::VecterLauncher.Properties.Resources.Launcher;
            this.ClientSize = new System.Drawing.Size(584, 297);
            this.Controls.Add(this.lblFileSize);
            this.Controls.Add(this.gameVersionLabel);
            this.Controls.Add(this.lblStatusText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "VecterLauncher";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
