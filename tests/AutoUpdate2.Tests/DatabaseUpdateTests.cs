/*
 * Drives the update form through Ui against a freshly installed POS database: it checks, selects
 * and applies database updates and runs migration, then asserts on the grid, the labels, the shown
 * messages and the database afterwards. Each test calls Pos.Install first, so every test starts
 * from the same state. It then changes SysInfo, StoreParent or the NPOSWeb SITE table to steer
 * which versions are listed. Grid, Row, Versions and Selected read the rows bound to dgvUpdates,
 * and ClickCell imitates a user's click, so every check sees the rows the form itself works on.
 * The class sits in ScratchPos.Collection, and xUnit runs the tests of one collection one at a
 * time.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace AutoUpdate2.Tests
{
    /// <summary>
    /// Jobs 2 to 5 (check, select, apply database updates, migration) and the rules they rest on.
    /// </summary>
    [Collection(ScratchPos.Collection)]
    public class DatabaseUpdateTests
    {
        /// <summary>
        /// A session of a till: another host and another process (Mono's C# shell), open until the process is killed.
        /// </summary>
        static Process TillSession()
        {
            // The script travels inside the double-quoted -e argument, so its inner quotes are
            // escaped twice here to reach the shell as \". Workstation ID makes the session report
            // TILL-01 as its host, which the connected-users check later lists.
            string script = "var c = new System.Data.SqlClient.SqlConnection(\\\"" + Pos.ConnectionString("NPOS") + ";Workstation ID=TILL-01\\\"); c.Open(); "
                + "System.Console.WriteLine(\\\"open\\\"); System.Threading.Thread.Sleep(600000);";
            // Standard output is redirected so the caller can wait for the script's line. The
            // script then sleeps 600000 ms, ten minutes, holding the connection open until the
            // test kills it.
            Process till = Process.Start(new ProcessStartInfo("csharp", "-r:System.Data -e \"" + script + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the script has opened its connection, so the session is already visible
            // to the database when the test goes on.
            Assert.Equal("open", till.StandardOutput.ReadLine());
            return till;
        }

        static DataGridView Grid(Ui ui)
        {
            return ui.Get<DataGridView>("dgvUpdates");
        }

        static AutoUpdateCollection.UpdateListRow Row(Ui ui, int index)
        {
            // Each grid row is bound to a DataRowView. Its Row is the typed UpdateListRow, which
            // holds Version, Selected and Status.
            return (AutoUpdateCollection.UpdateListRow)((DataRowView)Grid(ui).Rows[index].DataBoundItem).Row;
        }

        static string[] Versions(Ui ui)
        {
            return Enumerable.Range(0, Grid(ui).Rows.Count).Select(i => Row(ui, i).Version).ToArray();
        }

        static int[] Selected(Ui ui)
        {
            return Enumerable.Range(0, Grid(ui).Rows.Count).Select(i => Row(ui, i).Selected).ToArray();
        }

        /// <summary>
        /// A click on a cell of the updates grid, then CellContentClick. Mono's check box cell reads only bool values (Selected
        /// is int 1/0; TrueValue and FalseValue are ignored), so its click always ticks; with a value, the box first shows
        /// the opposite tick, as on Windows, and the click toggles it to that value.
        /// </summary>
        static void ClickCell(Ui ui, int row, int column, int? value = null)
        {
            DataGridView grid = Grid(ui);
            // Making the cell current first lets BeginEdit and the content click both act on this
            // cell.
            grid.CurrentCell = grid.Rows[row].Cells[column];
            if (value.HasValue)
            {
                IDataGridViewEditingCell cell = (IDataGridViewEditingCell)grid.CurrentCell;
                grid.BeginEdit(false);
                cell.EditingCellFormattedValue = value == 0;
                cell.EditingCellValueChanged = true;
            }
            // OnCellContentClick is protected, so it is called through reflection to raise
            // CellContentClick and run the form's handler for that column.
            typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(column, row) });
        }

        static void DeleteFile(string path)
        {
            // Lets a test clear a file left by an earlier run without failing when the file is
            // absent.
            if (File.Exists(path))
                File.Delete(path);
        }

        [Fact]
        public void CheckForDBUpdates_ListsWhatTheFiltersAllow()
        {
            Pos.Install();
            Ui ui = new Ui();

            ui.Run(() =>
            {
                ui.Click("btnShowAvailableUpdates");

                // With the installed enforced version 001111000, the list stops there: 001112000
                // is the H.O. version but is not offered.
                Assert.Equal(new[] { "001110500", "001111000" }, Versions(ui));
                Assert.Equal("2", ui.Text("lblApplicableUpdateCount"));
                Assert.Equal("1.112.0", ui.Text("lblCurrentHOVersion"));
                Assert.Equal("1.111.0", ui.Text("lblCurrentEnforcedVersion"));
            });

            // After the check, the store's StoreParent and SysInfo hold the same H.O. version, CP
            // and enforced version that the labels showed. For example, 001112000 is shown as
            // 1.112.0.
            Assert.Equal("001112000", Pos.Scalar("NPOS", "SELECT Version FROM StoreParent"));
            Assert.Equal("0112", Pos.Scalar("NPOS", "SELECT CP FROM StoreParent"));
            Assert.Equal("001111000", Pos.Scalar("NPOS", "SELECT EnforcedVersion FROM SysInfo"));
            Assert.Empty(ui.Messages);
        }

        [Fact]
        public void UpdatesGrid_MarksUpToTheClickedRow_AndShowsItsReleaseNote()
        {
            Pos.Install();
            // Clearing the enforced version lets 001112000 into the list, which gives three rows
            // to mark.
            Pos.Execute("NPOSWeb", "UPDATE SITE SET EnforcedVersion = NULL");
            Ui ui = new Ui();

            ui.Run(() =>
            {
                ui.Click("btnShowAvailableUpdates");
                Assert.Equal(new[] { "001110500", "001111000", "001112000" }, Versions(ui));

                // Ticking row 2 marks rows 0 to 2. Unticking row 1 then clears rows 1 and 2,
                // leaving [1,0,0].
                ClickCell(ui, 2, 0, 1);
                Assert.Equal(new[] { 1, 1, 1 }, Selected(ui));
                ClickCell(ui, 1, 0, 0);
                Assert.Equal(new[] { 1, 0, 0 }, Selected(ui));

                // Column 5 is the release-note cell. A click there copies the version's PDF from
                // the mirror into DownloadedReleaseNotesPath, so the file is deleted first to show
                // that this click fetched it.
                string note = Path.Combine(AppContext.DownloadedReleaseNotesPath, "001110500.pdf");
                DeleteFile(note);
                ClickCell(ui, 0, 5);
                Assert.Equal(File.ReadAllBytes(Path.Combine(Pos.FtpRoot, "Updates/ReleaseNotes/001110500.pdf")), File.ReadAllBytes(note));
            });

            // Mono's Process.Start does not hand a document to xdg-open: it fails with "Access denied", which is reported.
            Assert.Contains("Error occured while viewing release notes.\n\nAccess denied\n\n", ui.Messages);
        }

        [Fact]
        public void ApplyDBUpdates_AsksForServicesAndUsers_RunsTheScripts()
        {
            Pos.Install();
            // Both versions' script output files are removed, so the later File.Exists checks show
            // that this run wrote them.
            foreach (string version in new[] { "001110500", "001111000" })
                DeleteFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TORDARIX/AutoUpdate2/ScriptOutput", version + "_ScriptOutput.txt"));
            // An open connection from another host gives the connected-users prompt someone to
            // show.
            Process till = TillSession();
            bool stopServices = false;
            // The stop-services prompt gets No until stopServices is set. Every other prompt, and
            // that prompt afterwards, gets DialogResult.None.
            Ui ui = new Ui { Answer = text => text.StartsWith("One or more services is found running.") && !stopServices ? DialogResult.No : DialogResult.None };
            // One Retry is queued. The second Apply shows the users dialog, gets Retry and shows
            // it again, which gives two entries. With the queue then empty, that attempt ends
            // without updating: SysInfo.Version stays 001110000.
            ui.ConnectedUsersAnswers.Enqueue(DialogResult.Retry);

            ui.Run(() =>
            {
                ui.Click("btnShowAvailableUpdates");
                // A click with no value always ticks, and ticking row 1 also marks row 0, so both
                // updates are selected.
                ClickCell(ui, 1, 0);
                Assert.Equal(new[] { 1, 1 }, Selected(ui));

                ui.Click("btnApplyDBUpdates");
                // Answering No leaves the services running and stops the apply before any
                // connected-users check.
                Assert.Equal("Running", ui.Text("lblServiceStatus"));
                Assert.Empty(ui.ConnectedUsers);

                stopServices = true;
                ui.Click("btnApplyDBUpdates");
                Assert.Equal("Stopped", ui.Text("lblServiceStatus"));
                Assert.Equal("Stopped", ui.Text("lblLICsServiceRunningStatus"));
                Assert.Equal(2, ui.ConnectedUsers.Count);
                // The second showing lists TILL-01 as the only host, read from the hostname column
                // and trimmed.
                Assert.Equal(new[] { "TILL-01" }, ui.ConnectedUsers[1].Rows.Cast<DataRow>().Select(r => r["hostname"].ToString().Trim()).Distinct());
                Assert.Equal("001110000", Pos.Scalar("NPOS", "SELECT Version FROM SysInfo"));

                // With the till's session gone, the third Apply finds no users, runs both scripts
                // and empties the grid.
                till.Kill();
                till.WaitForExit();
                ui.Click("btnApplyDBUpdates");
                Assert.Empty(Versions(ui));
                Assert.Equal("2", ui.Text("lblAppliedUpdateCount"));
                foreach (string version in new[] { "001110500", "001111000" })
                    Assert.True(File.Exists(Path.Combine(AppContext.ScriptRunOutputPath, version + "_ScriptOutput.txt")));
            });

            Assert.Equal("001111000", Pos.Scalar("NPOS", "SELECT Version FROM SysInfo"));
            Assert.Equal(0, Pos.Query("NPOS", "SELECT * FROM StockTransfer").Rows.Count);
            Assert.Equal(new[] { "One or more services is found running.\n\nDo you want to stop it now?" }, ui.Messages.Take(1));
            Assert.Contains("Update complete.", ui.Messages);
        }

        [Fact]
        public void Migration_UpdatesTo1_52_ThenRunsTheMigrationScript()
        {
            Pos.Install();
            // The store is set to 001050000 with CP 0050, so the list offers 001051000 and
            // 001052000.
            Pos.Execute("NPOS", "UPDATE SysInfo SET Version = '001050000', CP = '0050'");
            Ui ui = new Ui();

            ui.Run(() =>
            {
                ui.Click("btnShowAvailableUpdates");
                Assert.Equal(new[] { "001051000", "001052000" }, Versions(ui));

                // Selecting the last row and applying ends at 001100000, using the downloaded
                // migration script 001052000_001100000.sql, as the checks below show.
                ClickCell(ui, 1, 0, 1);
                ui.Click("btnApplyDBUpdates");
            });

            Assert.Equal("001100000", Pos.Scalar("NPOS", "SELECT Version FROM SysInfo"));
            // The message gives both versions in dotted form, 1.112.0 for the H.O. and 1.50.0 for
            // the store.
            Assert.Contains(ui.Messages, m => m.StartsWith("Current Database version in H.O. is '1.112.0'." + Environment.NewLine + "Current Database version in store is '1.50.0'."));
            Assert.Contains("Database is updated to version 1.100.0.", ui.Messages);
            Assert.True(File.Exists(Path.Combine(AppContext.DownloadedDBUpdatesPath, "001052000_001100000.sql")));
        }

        /// <summary>
        /// The cases, traced in order. First, store 001110000, parent 001112000, no enforced
        /// version: everything up to the parent is listed. Second, with enforced version 001111200,
        /// the list ends at it and 001112000 is left out. Third, a store already at its enforced
        /// version gets an empty list. Fourth, store 001048000 under parent 001050000 gets only
        /// 001050000.
        /// </summary>
        [Theory]
        [InlineData("001110000", "001112000", "0112", null, "001110500,001111000,001112000")]
        [InlineData("001110000", "001112000", "0113", "001111200", "001110500,001111000,001111200")]
        [InlineData("001111000", "001112000", "0112", "001111000", "")]
        [InlineData("001048000", "001050000", "0050", null, "001050000")]
        public void CheckForDBUpdates_FiltersByVersionCPEnforcedVersionAndAutoUpdateVersion(string dataVersion, string parentVersion, string parentCP, string enforcedVersion, string expected)
        {
            Pos.Install();
            Pos.Execute("NPOS", "UPDATE SysInfo SET Version = @p0", dataVersion);
            Pos.Execute("NPOSWeb", "UPDATE SITE SET Version = @p0, CP = @p1 WHERE IsParent = 1", parentVersion, parentCP);
            // The enforced version goes on the store rows (IsParent = 0), while version and CP go
            // on the parent row. A null parameter clears it.
            Pos.Execute("NPOSWeb", "UPDATE SITE SET EnforcedVersion = @p0 WHERE IsParent = 0", enforcedVersion);
            Ui ui = new Ui();

            ui.Run(() =>
            {
                ui.Click("btnShowAvailableUpdates");
                Assert.Equal(expected, string.Join(",", Versions(ui)));
            });

            // The no-updates message appears exactly when the list is empty.
            Assert.Equal(expected == "", ui.Messages.Contains("No database updates were found for this installation."));
        }

        /// <summary>
        /// Below 1.49.0 a script succeeds when it sets DBUpdateStatus.UpdStatus to 1 and the program writes the version; from
        /// 1.49.0 on when SysInfo.Version is the script's version. A failed row stays in the grid marked "Failed".
        /// </summary>
        [Theory]
        [InlineData("001048000", "UPDATE DBUpdateStatus SET UpdStatus = 1", true)]
        [InlineData("001048000", "UPDATE SysInfo SET Version = '001048000'", false)]
        [InlineData("001110500", "UPDATE SysInfo SET Version = '001110500'", true)]
        [InlineData("001110500", "UPDATE DBUpdateStatus SET UpdStatus = 1", false)]
        [InlineData("001110500", "SELECT * FROM NoSuchTable\nGO\nUPDATE SysInfo SET Version = '001110500'", false)]
        public void ApplyDBUpdates_ReadsTheScriptsSuccessFromTheDatabase(string version, string script, bool applied)
        {
            Pos.Install();
            // The store starts below the script's version, so that version is the one update
            // listed.
            string before = version == "001048000" ? "001047000" : "001110000";
            Pos.Execute("NPOS", "UPDATE SysInfo SET Version = @p0", before);
            // For 001048000 the parent is raised to that version so it gets listed. Otherwise the
            // store's enforced version caps the list at 001110500.
            if (version == "001048000")
                Pos.Execute("NPOSWeb", "UPDATE SITE SET Version = '001048000', CP = '0048' WHERE IsParent = 1");
            else
                Pos.Execute("NPOSWeb", "UPDATE SITE SET EnforcedVersion = '001110500' WHERE IsParent = 0");
            string mirrorScript = Path.Combine(Pos.FtpRoot, "Updates/DBUpdates/" + version + ".SQL");
            // The mirror's script is swapped for the case's script and restored in finally, so
            // other tests still read the real file.
            string original = File.ReadAllText(mirrorScript);
            // The trailing GO closes the last batch of the case's script.
            File.WriteAllText(mirrorScript, script + "\nGO\n");
            Ui ui = new Ui();

            try
            {
                ui.Run(() =>
                {
                    ui.Click("btnShowAvailableUpdates");
                    Assert.Equal(new[] { version }, Versions(ui));
                    ClickCell(ui, 0, 0, 1);
                    ui.Click("btnApplyDBUpdates");

                    // A successful update leaves the grid. A failed one stays as the only row.
                    Assert.Equal(applied ? new string[0] : new[] { version }, Versions(ui));
                    if (!applied)
                        Assert.Equal("Failed", Row(ui, 0).Status);
                });
            }
            finally
            {
                File.WriteAllText(mirrorScript, original);
            }

            // In the last case the first batch fails on a missing table, so the update is reported
            // as failed even though a later batch writes the version.
            Assert.Equal(applied, ui.Messages.Contains("Update complete."));
            if (applied)
                Assert.Equal(version, Pos.Scalar("NPOS", "SELECT Version FROM SysInfo"));
            else
                Assert.Contains(ui.Messages, m => m.StartsWith("Error occured while trying to open script output file."));
        }

        /// <summary>
        /// Only the first case needs migration: parent 001112000 with store 001050000. A store
        /// already at 001110000, a store at 001047000, or a parent at 001050000 needs none.
        /// </summary>
        [Theory]
        [InlineData("001112000", "001050000", true)]
        [InlineData("001112000", "001110000", false)]
        [InlineData("001050000", "001047000", false)]
        [InlineData("001050000", "001110000", false)]
        public void IsMigrationRequired_ForA1_0xDatabaseUnderA1_100OrLaterParent(string parentVersion, string dataVersion, bool required)
        {
            Pos.Install();
            // Only the store's own StoreParent copy is changed, and no check is run first, so the
            // method decides from the store database alone.
            Pos.Execute("NPOS", "UPDATE StoreParent SET Version = @p0", parentVersion);
            Pos.Execute("NPOS", "UPDATE SysInfo SET Version = @p0", dataVersion);
            Ui ui = new Ui();

            // Ui.Call invokes the form's IsMigrationRequired inside Run and returns its result for
            // comparison.
            ui.Run(() => Assert.Equal(required, ui.Call("IsMigrationRequired")));
        }
    }
}
