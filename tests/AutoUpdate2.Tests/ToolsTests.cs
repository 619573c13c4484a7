/*
 * Drives the options window against a scratch POS install, clicking controls inside ui.Run and
 * then checking both the labels on screen and the real effect: service state, database settings
 * read through Pos.Scalar, or keys written to VeldeBex.Config. Every test calls Pos.Install first,
 * so each one works on its own install. ui.Messages gathers every message box shown, including
 * those raised while the window closes after the Run body ends. The persistence tests call
 * ScratchPos.ReloadConfiguration and open a second Ui to prove that a setting is read back at
 * start. The Answer delegate picks the reply to each prompt from the prompt's text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace AutoUpdate2.Tests
{
    /// <summary>
    /// Jobs 12 to 19: services, snapshot isolation, user mode, download source and timeout, folders and closing.
    /// </summary>
    [Collection(ScratchPos.Collection)]
    public class ToolsTests
    {
        /// <summary>
        /// The tool-tab labels are only checked after this runs, and the snapshot test leaves the
        /// tab and calls this again to make the status be read anew.
        /// </summary>
        static void ShowTools(Ui ui)
        {
            ui.Get<TabControl>("tabControl1").SelectedIndex = (int)TabType.ToolsAndSnapshot;
        }

        [Fact]
        public void SchedulerLink_StopsAndStarts_AndClosingOffersToStartIt()
        {
            Pos.Install();
            Ui ui = new Ui();

            ui.Run(() =>
            {
                ShowTools(ui);
                ui.ClickLink("lnkServiceStartStop");
                Assert.False(Pos.IsRunning(Pos.Scheduler));
                Assert.Equal(new[] { "Stopped", "Start" }, new[] { ui.Text("lblServiceStatus"), ui.Text("lnkServiceStartStop") });
                ui.ClickLink("lnkServiceStartStop");
                Assert.True(Pos.IsRunning(Pos.Scheduler));
                Assert.Equal(new[] { "Running", "Stop" }, new[] { ui.Text("lblServiceStatus"), ui.Text("lnkServiceStartStop") });
                // The third click stops the scheduler again, so the window closes with it stopped
                // and asks the start question; the final check shows that answering it with the
                // Ui's default reply restarted the service.
                ui.ClickLink("lnkServiceStartStop");
            });

            Assert.Equal(new[] { "Scheduler Service is NOT running.\n\nDo you want to start it now?" }, ui.Messages);
            Assert.True(Pos.IsRunning(Pos.Scheduler));
        }

        [Theory]
        [InlineData(DialogResult.No)]
        [InlineData(DialogResult.Yes)]
        public void ApplyDBUpdates_OffersToStopRunningServices_NoCancels(DialogResult answer)
        {
            Pos.Install();
            // Only the "found running" prompt gets the theory's answer; every other prompt is
            // answered No.
            Ui ui = new Ui { Answer = text => text.Contains("found running") ? answer : DialogResult.No };

            ui.Run(() =>
            {
                ui.Click("btnApplyDBUpdates");
                // With No both services stay running; with Yes both are stopped and the status
                // label turns to Stopped.
                Assert.Equal(answer == DialogResult.No, Pos.IsRunning(Pos.Scheduler));
                Assert.Equal(answer == DialogResult.No, Pos.IsRunning(Pos.Licensing));
                Assert.Equal(answer == DialogResult.No ? "Running" : "Stopped", ui.Text("lblServiceStatus"));
            });

            // With Yes, nothing is ticked for update, so the stop is followed by "No updates
            // selected" and then an offer to start the services again; that offer is answered No,
            // which is why both services stay stopped.
            string question = "One or more services is found running.\n\nDo you want to stop it now?";
            Assert.Equal(answer == DialogResult.No ? new[] { question }
                : new[] { question, "No updates selected. Cannot proceed.", "One or more services is not running.\n\nDo you want to start it now?" }, ui.Messages);
        }

        /// <summary>
        /// Each version is a nine-digit string written as the first line of NPOS.version. Both
        /// 001099000 and 001100000 leave the licensing link hidden and only 001110000 shows it, so
        /// the cutoff lies strictly above 001100000.
        /// </summary>
        [Theory]
        [InlineData("001099000", false)]
        [InlineData("001100000", false)]
        [InlineData("001110000", true)]
        public void LicensingLink_OnlyAfterVersion1_100(string softwareVersion, bool applicable)
        {
            File.WriteAllText(Path.Combine(Pos.Install(), "NPOS.version"), softwareVersion);
            Ui ui = new Ui { Answer = text => DialogResult.No };

            ui.Run(() =>
            {
                ShowTools(ui);
                Assert.Equal(applicable, ui.Get<LinkLabel>("lnkLicServiceStartStop").Visible);
                // The link is clicked even when it is hidden; in that case the licensing service
                // must stay running, so a hidden link has no effect.
                ui.ClickLink("lnkLicServiceStartStop");
                Assert.Equal(!applicable, Pos.IsRunning(Pos.Licensing));
                if (applicable)
                    Assert.Equal(new[] { "Stopped", "Start" }, new[] { ui.Text("lblLICsServiceRunningStatus"), ui.Text("lnkLicServiceStartStop") });
            });

            // The closing prompt about licensing appears only when the link applies, and answering
            // No leaves the service stopped.
            Assert.Equal(applicable, ui.Messages.Contains("License Service is NOT running.\n\nDo you want to start it now?"));
        }

        [Fact]
        public void SnapshotIsolationLink_EnablesItAndStaysOn()
        {
            Pos.Install();
            Ui ui = new Ui();

            ui.Run(() =>
            {
                ShowTools(ui);
                Assert.Equal("OFF", ui.Text("lblSnapshotIsolationStatus"));
                Assert.True(ui.Get<LinkLabel>("lnkSnapshotIsolationEnable").Visible);
                ui.ClickLink("lnkSnapshotIsolationEnable");
                Assert.Equal("ON", ui.Text("lblSnapshotIsolationStatus"));
                // Switching away and back makes the tab read the status again; the enable link
                // then stays hidden because isolation is already ON.
                ui.Get<TabControl>("tabControl1").SelectedIndex = (int)TabType.DatabaseUpdate;
                ShowTools(ui);
                Assert.Equal("ON", ui.Text("lblSnapshotIsolationStatus"));
                Assert.False(ui.Get<LinkLabel>("lnkSnapshotIsolationEnable").Visible);
            });

            Assert.Equal(new[] { "Snapshot isolation successfully enabled." }, ui.Messages);
            // Both settings are checked in sys.databases itself, and the database must be left in
            // MULTI_USER access after enabling.
            Assert.Equal("ON", Pos.Scalar("NPOS", "SELECT snapshot_isolation_state_desc FROM sys.databases WHERE name = 'NPOS'"));
            Assert.Equal("MULTI_USER", Pos.Scalar("NPOS", "SELECT user_access_desc FROM sys.databases WHERE name = 'NPOS'"));
        }

        [Fact]
        public void UserModeLink_SetsMultiUser()
        {
            Pos.Install();
            // The database is set to SINGLE_USER before the window opens, so the mode panel and
            // its link show on load.
            Pos.Execute("NPOS", "ALTER DATABASE [NPOS] SET SINGLE_USER");
            Ui ui = new Ui();

            ui.Run(() =>
            {
                ShowTools(ui);
                Assert.True(ui.Get<Panel>("pnlDatabaseMode").Visible);
                Assert.Equal("SINGLE_USER", ui.Text("labelUserModeStatus"));
                Assert.True(ui.Get<LinkLabel>("lnkChangeUserMode").Visible);
                ui.ClickLink("lnkChangeUserMode");
                Assert.Equal("MULTI_USER", ui.Text("labelUserModeStatus"));
                Assert.False(ui.Get<LinkLabel>("lnkChangeUserMode").Visible);
            });

            Assert.Empty(ui.Messages);
            Assert.Equal("MULTI_USER", Pos.Scalar("NPOS", "SELECT user_access_desc FROM sys.databases WHERE name = 'NPOS'"));
        }

        [Theory]
        [InlineData("rbtnFTPMirror1", "MIRROR1", "ftp://mirror1.vendor.example")]
        [InlineData("rbtnFTPMirror2", "MIRROR2", "ftp://mirror2.vendor.example")]
        [InlineData("rbtnFTPMirror3", "MIRROR3", "s3://tordarix-pos-updates")]
        [InlineData("rbtnFTPIniFile", "INIFILE", null)]
        public void DownloadSource_MakesItsDownloader_AndIsChosenAtTheNextStart(string button, string source, string host)
        {
            string pos = Pos.Install();
            // INIFILE has no fixed host, so the expected host falls back to the local FTP address
            // on Pos.FtpPort.
            host = host ?? "ftp://127.0.0.1:" + Pos.FtpPort;
            Ui ui = new Ui();

            ui.Run(() =>
            {
                // Another button is checked first so that checking the target always raises a
                // change, even when it is already selected at start; Mirror1 stands in when
                // Mirror2 is the target.
                ui.Get<RadioButton>(button == "rbtnFTPMirror2" ? "rbtnFTPMirror1" : "rbtnFTPMirror2").Checked = true;
                ui.Get<RadioButton>(button).Checked = true;
                ShowTools(ui);
                Assert.Equal(host, ui.Text("lblCurrentFTPHostInUse"));
                Assert.Equal(host, ui.Get<DownloaderBase>("_downloader").HostInUse);
                // Only MIRROR3 yields the S3 downloader; every other source gets the FTP one.
                Assert.Equal(source == "MIRROR3" ? "DownloaderS3" : "DownloaderFTP", ui.Get<DownloaderBase>("_downloader").GetType().Name);
            });
            // The choice is saved as the FTPSource key in VeldeBex.Config.
            Assert.Contains("<add key=\"FTPSource\" value=\"" + source + "\" />", File.ReadAllText(Path.Combine(pos, "VeldeBex.Config")));

            // The config is reloaded so that the second window reads the saved file rather than
            // the settings already loaded.
            ScratchPos.ReloadConfiguration();
            ui = new Ui();
            ui.Run(() =>
            {
                Assert.True(ui.Get<RadioButton>(button).Checked);
                Assert.Equal(host, ui.Text("lblCurrentFTPHostInUse"));
            });
            Assert.Empty(ui.Messages);
        }

        [Fact]
        public void DownloadSource_IniFileMissing_IsReported()
        {
            string pos = Pos.Install();
            File.Delete(Path.Combine(pos, "NPOSFTP.ini"));
            Ui ui = new Ui();

            // The body is empty because the missing ini file is reported while the window loads,
            // naming the install folder.
            ui.Run(() => { });

            Assert.Equal(new[] { "Required NPOSFTP.ini file not found in " + pos }, ui.Messages);
        }

        [Fact]
        public void Timeout_ReachesTheDownloader_AndIsReadAtTheNextStart()
        {
            string pos = Pos.Install();
            Ui ui = new Ui();

            ui.Run(() =>
            {
                ShowTools(ui);
                NumericUpDown timeout = ui.Get<NumericUpDown>("nudTimeout");
                timeout.Value = 120;
                // Setting Value alone does not commit the timeout, so OnValidated is invoked
                // through reflection to raise Validated, as leaving the control would; that one
                // value then drives both the response and action timeouts.
                typeof(Control).GetMethod("OnValidated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(timeout, new object[] { EventArgs.Empty });
                Assert.Equal(120, ui.Get<DownloaderBase>("_downloader").ResponseTimeout);
                Assert.Equal(120, ui.Get<DownloaderBase>("_downloader").ActionTimeout);
            });
            // The timeout is saved as the AutoUpdateTimeout key.
            Assert.Contains("<add key=\"AutoUpdateTimeout\" value=\"120\" />", File.ReadAllText(Path.Combine(pos, "VeldeBex.Config")));

            ScratchPos.ReloadConfiguration();
            ui = new Ui();
            ui.Run(() =>
            {
                Assert.Equal(120, ui.Get<NumericUpDown>("nudTimeout").Value);
                // After the restart the action timeout comes from the saved key.
                Assert.Equal(120, ui.Get<DownloaderBase>("_downloader").ActionTimeout);
            });
            Assert.Empty(ui.Messages);
        }

        [Theory]
        [InlineData("btnDBUpdatePath", "txtDBUpdatePath")]
        [InlineData("btnSWUpdatePath", "txtSWUpdatePath")]
        [InlineData("btnTPUpdatePath", "txtTPUpdatePath")]
        [InlineData("btnScriptRunOutputPath", "txtScriptRunOutputPath")]
        public void FolderButton_HandsAnExistingFolderToTheShell(string button, string textBox)
        {
            string pos = Pos.Install();
            Ui ui = new Ui();

            ui.Run(() =>
            {
                ShowTools(ui);
                // Each folder box starts with an existing path. The first click hands that path to
                // the shell; the second, once the box points at a "missing" subfolder, shows
                // "Folder does not exist." instead.
                Assert.True(Directory.Exists(ui.Text(textBox)));
                ui.Click(button);
                ui.Get<TextBox>(textBox).Text = Path.Combine(pos, "missing");
                ui.Click(button);
            });

            // Mono 6.8 starts no desktop handler for a folder (it looks up xdg-open but runs nothing): its shell
            // execute fails at once, and the program shows that error.
            Assert.Equal(new[] { "An error occured.\n\nCannot find the specified file", "Folder does not exist." }, ui.Messages);
        }

        [Fact]
        public void Close_WhileBusy_NoKeepsTheWindowOpen()
        {
            Pos.Install();
            // The scheduler is stopped before the window opens, so closing asks to start it; every
            // prompt is answered No, so it stays stopped.
            Pos.SetService(Pos.Scheduler, false);
            Ui ui = new Ui { Answer = text => DialogResult.No };

            ui.Run(() =>
            {
                // _autoUpdateIsBusy is set through reflection so that Cancel reaches its busy
                // branch without a real update running. While it is true Cancel shows the busy
                // warning and keeps the window open; once it is cleared, Cancel closes the window
                // and raises the scheduler prompt, which gives exactly two messages.
                FieldInfo busy = typeof(SelectOptions).GetField("_autoUpdateIsBusy", BindingFlags.NonPublic | BindingFlags.Instance);
                busy.SetValue(ui.Window, true);
                ui.Click("btnCancel");
                Assert.True(ui.Window.Visible);
                busy.SetValue(ui.Window, false);
                ui.Click("btnCancel");
                Assert.False(ui.Window.Visible);
            });

            Assert.Equal(2, ui.Messages.Count);
            Assert.StartsWith("AutoUpdate is busy performing an action.", ui.Messages[0]);
            Assert.Equal("Scheduler Service is NOT running.\n\nDo you want to start it now?", ui.Messages[1]);
            Assert.False(Pos.IsRunning(Pos.Scheduler));
        }
    }
}
