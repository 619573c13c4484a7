/*
 * Tests start-up, the choice of web database and the data access rules these rely on. The window
 * tests install a POS and read labels across both tabs. The failure tests remove one piece of
 * configuration and expect a single stopping message before the window's code runs. The remaining
 * tests call AppContext.WebConnectionString and AutoUpdateDataAccess directly against the
 * installed NPOS catalog.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AutoUpdate2.SQL;
using Xunit;

namespace AutoUpdate2.Tests
{
    /// <summary>
    /// Job 1 (start), job 21 (web database choice) and the data access rules they rest on.
    /// </summary>
    [Collection(ScratchPos.Collection)]
    public class StartTests
    {
        [Fact]
        public void Start_ShowsVersionsAndTools()
        {
            Pos.Install();
            // Setting an enforced version gives lblCurrentEnforcedVersion a value different from
            // the other version labels.
            Pos.Execute("NPOS", "UPDATE SysInfo SET EnforcedVersion = '001111000'");
            Ui ui = new Ui();

            ui.Run(() =>
            {
                Assert.Equal("1.110.0", ui.Text("lblCurrentHOVersion"));
                Assert.Equal("1.111.0", ui.Text("lblCurrentEnforcedVersion"));
                Assert.Equal("1.110.0", ui.Text("lblCurrentDBVersion"));
                Assert.Equal("1.110.0", ui.Text("lblCurrentSWVersion"));

                // The tool labels are read only after the tools tab has been selected.
                ui.Get<TabControl>("tabControl1").SelectedIndex = (int)TabType.ToolsAndSnapshot;
                // Shows the server and port, then the catalog, separated by "; ".
                Assert.Equal("127.0.0.1," + Pos.SqlPort + "; NPOS", ui.Text("lblDatabase"));
                Assert.Equal("Running", ui.Text("lblServiceStatus"));
                Assert.Equal("Running", ui.Text("lblLICsServiceRunningStatus"));
                Assert.Equal("Yes", ui.Text("lblPowerShellInstallStatus"));
                Assert.Equal("7.6.10", ui.Text("lblPowerShellVersion"));
                Assert.Equal("Yes", ui.Text("lblPowerShellAccessibleStatus"));
                Assert.Equal("Yes", ui.Text("lblSQLCMDAccessibleStatus"));
                Assert.Equal("ftp://127.0.0.1:" + Pos.FtpPort, ui.Text("lblCurrentFTPHostInUse"));
                Assert.Equal(AppContext.DownloadedDBUpdatesPath, ui.Text("txtDBUpdatePath"));
                Assert.Equal(AppContext.ScriptRunOutputPath, ui.Text("txtScriptRunOutputPath"));
                // The timeout box must start at 600.
                Assert.Equal(600, ui.Get<NumericUpDown>("nudTimeout").Value);
                // These two labels depend on the settings that Pos.ResetDatabase restores.
                Assert.Equal("OFF", ui.Text("lblSnapshotIsolationStatus"));
                Assert.Equal("MULTI_USER", ui.Text("labelUserModeStatus"));
            });

            Assert.Empty(ui.Messages);
        }

        [Theory]
        [InlineData("VeldeBex.Config", "VeldeBex.config file is missing. AutoUpdate cannot proceed.")]
        [InlineData("NPOS.version", "NPOS.version file is missing. AutoUpdate cannot proceed.")]
        [InlineData("POSLiteSQL", "Local database connection configuration is not found. Cannot proceed.")]
        [InlineData("<add name=\"POSLiteSQL\"", "Local database connection configuration is not found. Cannot proceed.")]
        [InlineData("<add name=\"WEBDB\"", "Web database connection configuration is not found. Cannot proceed.")]
        public void Start_WithoutItsConfiguration_Stops(string missing, string message)
        {
            string pos = Pos.Install();
            string config = Path.Combine(pos, "VeldeBex.Config");
            // Keeps the POSLiteSQL entry but blanks its connection string, so the entry exists
            // without a usable value.
            if (missing == "POSLiteSQL")
                File.WriteAllText(config, File.ReadAllText(config).Replace("Data Source=127.0.0.1," + Pos.SqlPort + ";Initial Catalog=NPOS;User ID=sa;Password=pos", ""));
            else if (missing.StartsWith("<"))
            {
                // Removes every line containing the entry. Clearing WebDBConfiguration as well
                // means the table cannot supply a web connection either.
                File.WriteAllLines(config, File.ReadAllLines(config).Where(line => !line.Contains(missing)));
                Pos.Execute("NPOS", "DELETE FROM WebDBConfiguration");
            }
            else
                File.Delete(Path.Combine(pos, missing));
            Ui ui = new Ui();

            // The body throws, so the test fails if start-up gets as far as running it.
            ui.Run(() => { throw new Exception("The window must not open."); });

            // Exactly one message is expected, and it is the one tied to the removed piece.
            Assert.Equal(new[] { message }, ui.Messages);
        }

        [Fact]
        public void WebConnectionString_BelowVersion1_47_IsTheWebdbEntry()
        {
            Pos.Install();
            // A SysInfo version below 1.47 makes the web connection come from the WEBDB entry in
            // the config.
            Pos.Execute("NPOS", "UPDATE SysInfo SET Version = '001046000'");

            Assert.Equal("Data Source=127.0.0.1," + Pos.SqlPort + ";Initial Catalog=NPOSWeb;User ID=sa;Password=pos", AppContext.WebConnectionString);
        }

        [Fact]
        public void WebConnectionString_FromVersion1_47_IsTheNewestEffectiveRowWithItsPort()
        {
            Pos.Install();
            // There are two rows: one effective yesterday with port 1500 and one effective
            // tomorrow with no port. Only the row already in effect may be used, and its port is
            // joined to the host with a comma.
            Pos.Execute("NPOS", "INSERT INTO WebDBConfiguration (HostName, Port, UserName, Password, [Database], EffectiveDate) VALUES ('web2', '1500', 'pos', 'secret', 'Web2', @p0)", DateTime.Today.AddDays(-1));
            Pos.Execute("NPOS", "INSERT INTO WebDBConfiguration (HostName, Port, UserName, Password, [Database], EffectiveDate) VALUES ('web3', '', 'pos', 'secret', 'Web3', @p0)", DateTime.Today.AddDays(1));

            Assert.Equal("Data Source=web2,1500;Initial Catalog=Web2;User ID=pos;Password=secret", AppContext.WebConnectionString);
        }

        [Fact]
        public void DataAccess_WithoutCommandTimeout_Uses300Seconds()
        {
            string pos = Pos.Install();
            // Removes the CommandTimeout key and reloads the configuration. A query must still
            // succeed without it.
            File.WriteAllText(Path.Combine(pos, "VeldeBex.Config"), File.ReadAllText(Path.Combine(pos, "VeldeBex.Config")).Replace("<add key=\"CommandTimeout\" value=\"300\" />", ""));
            ScratchPos.ReloadConfiguration();

            Assert.Equal("001110000", new AutoUpdateDataAccess().GetVersion());
        }

        [Fact]
        public void ResetDBPatchRunStatus_InsertsTheRowOnlyWhenMissing()
        {
            Pos.Install();
            AutoUpdateDataAccess dal = new AutoUpdateDataAccess();
            // The row exists with 1. A reset must set it to 0 without adding a second row. After
            // the row is deleted, the next reset must insert it with 0.
            Pos.Execute("NPOS", "UPDATE DBUpdateStatus SET UpdStatus = 1");

            dal.ResetDBPatchRunStatus_Local();
            Assert.Equal(1, Pos.Query("NPOS", "SELECT UpdStatus FROM DBUpdateStatus").Rows.Count);
            Assert.Equal(0, dal.GetDBPatchRunStatus_Local());

            Pos.Execute("NPOS", "DELETE FROM DBUpdateStatus");
            dal.ResetDBPatchRunStatus_Local();
            Assert.Equal(0, Convert.ToInt32(Pos.Scalar("NPOS", "SELECT UpdStatus FROM DBUpdateStatus")));
        }

        [Fact]
        public void UpdateEnforcedVersion_WritesNullForAnEmptyValue()
        {
            Pos.Install();
            AutoUpdateDataAccess dal = new AutoUpdateDataAccess();

            dal.UpdateEnforcedVersion_Local("001111000");
            Assert.Equal("001111000", dal.GetEnforcedVersion_Local());
            // An empty string must be stored as NULL, which Scalar returns as DBNull.Value.
            dal.UpdateEnforcedVersion_Local("");
            Assert.Equal(DBNull.Value, Pos.Scalar("NPOS", "SELECT EnforcedVersion FROM SysInfo"));
        }
    }
}
