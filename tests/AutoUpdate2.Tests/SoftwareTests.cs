/*
 * Window-driven tests for downloading software, checking and applying dependency files, updating
 * the AutoUpdate program itself and using the S3 mirror. Each test installs a fresh POS and works
 * the window by control and field names. Some tests attach handlers to the window's own objects
 * first, so that every progress and label change is recorded in order. After the window closes,
 * the tests check the scratch folder, the NPOS and NPOSWeb rows, and the messages shown. The
 * self-update test also restores the served FTP files in finally, because later tests read the
 * same FTP root.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AutoUpdate2.Tests
{
    /// <summary>
    /// Job 6 (software), 7 and 8 (dependency files), 11 (new AutoUpdate) and mirror 3 (S3) through the window.
    /// </summary>
    [Collection(ScratchPos.Collection)]
    public class SoftwareTests
    {
        [Fact]
        public void DownloadSoftware_AppliesPackagePublishesVersionAndDependencyFiles()
        {
            string pos = Pos.Install();
            // Raising SysInfo to 001111000 with VersionUpdated = 1 gives the download a target.
            // The test later expects this flag back at 0 after it has been copied to the web SITE
            // row.
            Pos.Execute("NPOS", "UPDATE SysInfo SET Version = '001111000', CP = '0111', VersionUpdated = 1");
            // A stray report that applying the package is expected to remove.
            File.WriteAllText(Path.Combine(pos, "OldTransfer.rpt"), "old report");
            List<string> downloadTexts = new List<string>(), applyTexts = new List<string>();
            List<int> bar = new List<int>();
            Ui ui = new Ui();

            ui.Run(() =>
            {
                // The handlers are attached before the click, so each progress event records the
                // bar value at that moment and each label change records its new text.
                ui.Get<DownloaderBase>("_downloader").DownloadProgress += (s, e) => bar.Add(ui.Get<ProgressBar>("pgrDownloadSW").Value);
                ui.Get<Label>("lblSW_xOfy_Text").TextChanged += (s, e) => downloadTexts.Add(ui.Text("lblSW_xOfy_Text"));
                ui.Get<Label>("lblApplySW").TextChanged += (s, e) => applyTexts.Add(ui.Text("lblApplySW"));
                ui.Click("btnDownloadSW");

                Assert.Equal("1.111.0", ui.Text("lblCurrentSWVersion"));
            });

            // The bar must reach 100 at some progress event.
            Assert.Contains(100, bar);
            // At least one download label text must end with " KB of 0 KB".
            Assert.Contains(downloadTexts, t => t.EndsWith(" KB of 0 KB"));
            Assert.Contains("Extracting file NPOS.Transfers.dll...", applyTexts);
            // The first line of NPOS.version must carry the new version.
            Assert.Equal("001111000", File.ReadAllLines(Path.Combine(pos, "NPOS.version"))[0]);
            Assert.Equal("NPOS.Transfers 1.111.0", File.ReadAllText(Path.Combine(pos, "NPOS.Transfers.dll")).Trim());
            Assert.True(File.Exists(Path.Combine(pos, "Reports", "StockTransfer.rpt")));
            Assert.False(File.Exists(Path.Combine(pos, "OldTransfer.rpt")));
            // The NPOSWeb SITE row for store S001 receives the version, the CP value and
            // VersionUpdated = 1, while the local flag is cleared.
            DataRow site = Pos.Query("NPOSWeb", "SELECT Version, CP, VersionUpdated FROM SITE WHERE StoreId = 'S001'").Rows[0];
            Assert.Equal(new object[] { "001111000", "0111", 1 }, site.ItemArray);
            Assert.Equal(0, Convert.ToInt32(Pos.Scalar("NPOS", "SELECT VersionUpdated FROM SysInfo")));
            // The download run must also copy both dependency files.
            Assert.True(File.Exists(Path.Combine(pos, "Tordarix.Printing.dll")) && File.Exists(Path.Combine(pos, "Tordarix.Scales.dll")));
            // Install started both services, so the first message must be the prompt to stop them.
            Assert.Equal("One or more services is found running.\n\nDo you want to stop it now?", ui.Messages[0]);
            Assert.Contains(ui.Messages, m => m.StartsWith("Dependency file copying is about to start."));
        }

        /// <summary>
        /// Returns the first-column values of the dgvTP grid, which are the listed dependency file
        /// names.
        /// </summary>
        static string[] Listed(Ui ui)
        {
            return ui.Get<DataGridView>("dgvTP").Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[0].Value)).ToArray();
        }

        [Fact]
        public void CheckDependencyFiles_AllFiles_ListsEveryFileWithItsDates()
        {
            string pos = Pos.Install();
            // Both local copies are written now, making them newer than the listed files. With
            // chkDownloadAllTPFiles checked, both must still be listed.
            foreach (string file in new[] { "Tordarix.Printing.dll", "Tordarix.Scales.dll" })
                File.WriteAllText(Path.Combine(pos, file), "newer");
            Ui ui = new Ui();

            ui.Run(() =>
            {
                ui.Get<CheckBox>("chkDownloadAllTPFiles").Checked = true;
                ui.Click("btnCheckTPUpdates");

                Assert.Equal(new[] { "Tordarix.Printing.dll", "Tordarix.Scales.dll" }, Listed(ui));
                Assert.Equal("2", ui.Text("lblApplicableTPUpdateCount"));
                // Row 0 is Tordarix.Printing.dll. Its CreatedOn and LastModifiedOn must carry the
                // dates from the server list.
                AutoUpdateCollection.ThirdPartyFileListRow row = (AutoUpdateCollection.ThirdPartyFileListRow)ui.Get<DataTable>("_availableThirdPartyUpdates").Rows[0];
                Assert.Equal(new DateTime(2026, 10, 1, 9, 30, 0), row.CreatedOn);
                Assert.Equal(new DateTime(2026, 10, 2, 14, 30, 0), row.LastModifiedOn);
            });

            // The fetched list is saved as ThirdPartyAssemblies.lst under ApplicationTempPath.
            Assert.True(File.Exists(Path.Combine(AppContext.ApplicationTempPath, "ThirdPartyAssemblies.lst")));
        }

        [Theory]
        [InlineData(null, "Tordarix.Scales.dll")]
        [InlineData("2026-09-01", "Tordarix.Scales.dll")]
        [InlineData("2026-09-03", null)]
        public void CheckDependencyFiles_ListsMissingOrOlderFiles(string localDate, string listed)
        {
            string pos = Pos.Install();
            File.WriteAllText(Path.Combine(pos, "Tordarix.Printing.dll"), "newer");
            File.SetLastWriteTimeUtc(Path.Combine(pos, "Tordarix.Printing.dll"), new DateTime(2026, 11, 1));
            if (localDate != null)
            {
                File.WriteAllText(Path.Combine(pos, "Tordarix.Scales.dll"), "local");
                File.SetLastWriteTimeUtc(Path.Combine(pos, "Tordarix.Scales.dll"), DateTime.Parse(localDate));
            }
            Ui ui = new Ui();

            ui.Run(() =>
            {
                ui.Click("btnCheckTPUpdates");

                Assert.Equal(listed == null ? new string[0] : new[] { listed }, Listed(ui));
            });
        }

        [Fact]
        public void ApplyDependencyFiles_CopiesDatedFilesIntoTheProgramFolder()
        {
            string pos = Pos.Install();
            Ui ui = new Ui();

            ui.Run(() =>
            {
                ui.Click("btnCheckTPUpdates");
                // Applies what the check listed. The window's table must be empty afterwards.
                ui.Click("btnDownloadTP");

                Assert.Empty(ui.Get<DataTable>("_availableThirdPartyUpdates").Rows);
            });

            Assert.Equal("Tordarix.Printing 2.4", File.ReadAllText(Path.Combine(pos, "Tordarix.Printing.dll")).Trim());
            // Each copied file's write time is set to the list's last-modified value. The check
            // compares it in local time through GetLastWriteTime.
            Assert.Equal(new DateTime(2026, 10, 2, 14, 30, 0), File.GetLastWriteTime(Path.Combine(pos, "Tordarix.Printing.dll")));
            Assert.Equal(new DateTime(2026, 9, 2, 9, 30, 0), File.GetLastWriteTime(Path.Combine(pos, "Tordarix.Scales.dll")));
            // The download folder must be emptied once the files have been copied.
            Assert.Empty(Directory.GetFiles(AppContext.DownloadedThirdPartyAssembliesPathLoose));
            Assert.Contains(ui.Messages, m => m.StartsWith("Dependency file copying is about to start."));
        }

        [Fact]
        public void CheckNewAutoUpdate_AboveVersion8_DownloadsItAndRestarts()
        {
            string pos = Pos.Install();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DotNetZip.dll"), Path.Combine(pos, "DotNetZip.dll"));
            string versionFile = Path.Combine(Pos.FtpRoot, "Updates", "AutoUpdate", "AutoUpdate.version");
            string served = Path.Combine(Pos.FtpRoot, "Updates", "AutoUpdate", "AutoUpdate2.exe");
            string program = Path.Combine(pos, "AutoUpdate2.exe");
            Ui ui = new Ui();
            // With the served version file at its normal state, the first run must only report
            // that there is no update.
            ui.Run(() => ui.ClickLink("lnkCheckNewAutoUpdate"));
            Assert.Equal(new[] { "No new update found." }, ui.Messages);

            // The old program stays readable through a handle opened before, as the running program's mapped image must.
            File.WriteAllText(program, "old program");
            // FileShare.ReadWrite | FileShare.Delete lets the update overwrite or replace the
            // program while this handle stays open.
            FileStream running = new FileStream(program, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            string oldProgram;
            try
            {
                // Setting the served version to 8.1 makes an update available. The assembly that
                // defines SelectOptions is served as the new program.
                File.WriteAllText(versionFile, "8.1\n");
                File.Copy(typeof(SelectOptions).Assembly.Location, served);
                ui = new Ui();
                ui.Run(() => ui.ClickLink("lnkCheckNewAutoUpdate"));
                // The handle reads "old program" only if the update replaced the file rather than
                // writing into the existing one.
                oldProgram = new StreamReader(running).ReadToEnd();
            }
            finally
            {
                running.Dispose();
                // Restores the served version to 8.0, removes the served program and clears the
                // AppDomain's RESTART entry, so later runs start from the same state.
                File.WriteAllText(versionFile, "8.0\n");
                File.Delete(served);
                System.AppDomain.CurrentDomain.SetData("RESTART", null);
            }

            Assert.Equal(new[] { "A new version of Auto Update utility is available. Do you want to download it now?" }, ui.Messages);
            // The program in the scratch folder must now hold exactly the served bytes.
            Assert.Equal(File.ReadAllBytes(typeof(SelectOptions).Assembly.Location), File.ReadAllBytes(program));
            System.Diagnostics.Process restarted = null;
            // Polls at most 100 times, sleeping 100 ms after each miss, so it waits about 10
            // seconds. It looks for any process whose command line contains the program path.
            for (int i = 0; i < 100 && restarted == null; i++, System.Threading.Thread.Sleep(100))
                restarted = System.Diagnostics.Process.GetProcesses().FirstOrDefault(p => CommandLine(p.Id).Contains(program));
            Assert.NotNull(restarted);
            // The restarted process is killed so it does not outlive the test.
            restarted.Kill();
            Assert.Equal("old program", oldProgram);
        }

        /// <summary>
        /// Reads /proc/&lt;pid&gt;/cmdline and turns its NUL separators into spaces. A process that
        /// has exited or cannot be read gives "", which never matches.
        /// </summary>
        static string CommandLine(int pid)
        {
            try
            {
                return File.ReadAllText("/proc/" + pid + "/cmdline").Replace('\0', ' ');
            }
            catch (Exception)
            {
                return "";
            }
        }

        [Fact]
        public void Mirror3_ChecksAndAppliesDatabaseUpdatesFromS3()
        {
            Pos.Install();
            Ui ui = new Ui();

            ui.Run(() =>
            {
                // The mirror radio button is on the tools tab, so that tab is selected before the
                // choice and DatabaseUpdate is selected again afterwards.
                ui.Get<TabControl>("tabControl1").SelectedIndex = (int)TabType.ToolsAndSnapshot;
                ui.Get<RadioButton>("rbtnFTPMirror3").Checked = true;
                Assert.Equal("s3://tordarix-pos-updates", ui.Text("lblCurrentFTPHostInUse"));
                // Choosing mirror 3 must replace _downloader with a DownloaderS3.
                Assert.IsType<AutoUpdate2.Common.DownloaderS3>(ui.Get<DownloaderBase>("_downloader"));
                ui.Get<TabControl>("tabControl1").SelectedIndex = (int)TabType.DatabaseUpdate;

                ui.Click("btnShowAvailableUpdates");
                DataTable updates = ui.Get<DataTable>("_availableDBUpdates");
                // Both updates are listed in this order, but only the first is selected for
                // applying.
                Assert.Equal(new[] { "001110500", "001111000" }, updates.Rows.Cast<DataRow>().Select(r => (string)r["Version"]));
                updates.Rows[0]["Selected"] = 1;
                ui.Click("btnApplyDBUpdates");
            });

            // SysInfo must advance only to the selected update, not the newer one.
            Assert.Equal("001110500", Pos.Scalar("NPOS", "SELECT Version FROM SysInfo"));
            // The choice is saved in a VeldeBex.Config read from the working directory, not from
            // the scratch POS folder.
            Assert.Contains("<add key=\"FTPSource\" value=\"MIRROR3\" />", File.ReadAllText("VeldeBex.Config"));
            Assert.Contains("Update complete.", ui.Messages);
        }
    }
}
