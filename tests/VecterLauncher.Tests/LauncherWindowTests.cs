/*
 * Tests the launcher form inside the test process: its layout, and the timer tick that shows
 * download progress and the local version. The assembly attribute turns off parallel tests across
 * the whole assembly. Tests here and in Game.InFolder change the process's current folder, and all
 * tests share one storage account. Field reads private fields by reflection.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VecterLauncher.Tests
{
    public class LauncherWindowTests
    {
        static T Field<T>(object form, string name) =>
            (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        [Fact]
        public void WindowIsBorderlessWithArtLabelsAndFont()
        {
            using (var form = new VecterLauncher())
            {
                Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
                // The client size matches the background image at 584 by 297.
                Assert.Equal(new Size(584, 297), form.ClientSize);
                Assert.Equal(new Size(584, 297), form.BackgroundImage.Size);
                Assert.Equal(3, form.Controls.Count);
                // The call is only checked not to throw.
                form.InitCustomLabelFont();
            }
        }

        [Fact]
        public void TickShowsDownloadProgressAndLocalVersion()
        {
            string folder = Game.NewFolder();
            string cwd = Directory.GetCurrentDirectory();
            // The tick reads version.json and the download file relative to the current folder,
            // which is restored in finally.
            Directory.SetCurrentDirectory(folder);
            try
            {
                File.WriteAllText("version.json", "{\"VersionNumber\":\"1.2.3\"}");
                File.WriteAllBytes("part.zip", new byte[1000]);
                using (var form = new VecterLauncher())
                {
                    var tick = form.GetType().GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
                    // A 1000-byte file against 2000 expected bytes gives 1000 / 2000 = 50.00%.
                    form.downloadingFileSize = 2000;
                    form.downloadingFilePath = "part.zip";
                    tick.Invoke(form, new object[] { null, null });

                    Assert.StartsWith("50.00% (", Field<Label>(form, "lblFileSize").Text);
                    Assert.EndsWith(" MB/s)", Field<Label>(form, "lblFileSize").Text);
                    Assert.Equal("VERSION 1.2.3", Field<Label>(form, "gameVersionLabel").Text);

                    // The next download's file is not there yet.
                    form.downloadingFilePath = "next.zip";
                    tick.Invoke(form, new object[] { null, null });
                    // A missing download file makes the label empty rather than throwing.
                    Assert.Equal("", Field<Label>(form, "lblFileSize").Text);
                }
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
        }
    }
}
