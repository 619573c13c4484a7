/*
 * Tests checking and applying custom patches through the window. AddPatch packs file name and
 * content pairs into a zip with DotNetZip and inserts the zip as a CustomPatchCirculation row. The
 * window then lists these rows through btnCheckForPatches and runs them through btnApplyPatches.
 * The assertions read the grid and the window's _availableCustomPatches table. Afterwards they
 * check the statuses, the extracted files and the database changes that the apply step leaves
 * behind.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ionic.Zip;
using Xunit;

namespace AutoUpdate2.Tests
{
    /// <summary>
    /// Job 9 (check custom patches) and job 10 (apply custom patches) through the window.
    /// </summary>
    [Collection(ScratchPos.Collection)]
    public class PatchTests
    {
        /// <summary>
        /// The files array alternates entry name and text content, so it must hold an even number
        /// of items. Every patch is inserted as mandatory, with ExecutedOn left NULL.
        /// </summary>
        static void AddPatch(int id, string name, int status, int dataGatherer, params string[] files)
        {
            MemoryStream data = new MemoryStream();
            using (ZipFile zip = new ZipFile())
            {
                for (int i = 0; i < files.Length; i += 2)
                    zip.AddEntry(files[i], files[i + 1]);
                zip.Save(data);
            }
            // The values bind in order to @p0 through @p5, following the naming used in
            // Pos.Command.
            Pos.Execute("NPOS", "INSERT INTO CustomPatchCirculation (PatchId, PatchName, Description, Status, CustomDataGatherer, Mandatory, ExecutedOn, DataFile) VALUES (@p0, @p1, @p2, @p3, @p4, 1, NULL, @p5)",
                id, name, "Patch " + name, status, dataGatherer, data.ToArray());
        }

        [Fact]
        public void CheckForPatches_ListsCirculatingPatches()
        {
            Pos.Install();
            Ui ui = new Ui();

            ui.Run(() =>
            {
                // This first click runs before any patch exists, so the window must report that
                // the list is empty.
                ui.Click("btnCheckForPatches");
                Assert.Equal(new[] { "No patches are available for execution." }, ui.Messages);

                AddPatch(1, "ReceiptFix", 20, 0, "DBPatch.sql", "SELECT 1");
                AddPatch(2, "SalesGatherer", 20, 1, "DBPatch.sql", "SELECT 1");
                AddPatch(3, "OldFix", 30, 0, "DBPatch.sql", "SELECT 1");
                // Only ReceiptFix may be listed. A Status of 30 (OldFix) or a CustomDataGatherer
                // of 1 (SalesGatherer) each keeps a patch out of the grid.
                ui.Click("btnCheckForPatches");

                DataGridView grid = ui.Get<DataGridView>("dgvPatches");
                // Cell 1 of each grid row holds the patch name.
                Assert.Equal(new[] { "ReceiptFix" }, grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[1].Value)));
                Assert.Equal("Patch ReceiptFix", ui.Text("txtPatchDescription"));
            });
        }

        [Theory]
        [InlineData("")]
        [InlineData("th-TH")]
        public void ApplyPatches_RunsDBPatchAndWritesStatus(string culture)
        {
            string pos = Pos.Install();
            // TillRename runs two GO-separated batches, and the second one sets UpdStatus to 1.
            // NoScript has no DBPatch.sql. Broken differs from TillRename only in lacking the
            // UpdStatus line, yet it is expected to fail while its rename stays.
            AddPatch(1, "TillRename", 20, 0, "DBPatch.sql", "UPDATE Terminal SET Name = 'TILL-A'\nGO\nUPDATE DBUpdateStatus SET UpdStatus = 1\nGO\n");
            AddPatch(2, "NoScript", 20, 0, "ReadMe.txt", "nothing to run");
            AddPatch(3, "Broken", 20, 0, "DBPatch.sql", "UPDATE Terminal SET Name = 'TILL-B'\nGO\n");
            // The one-second margin lets the ExecutedOn range check pass even if the stored time
            // falls slightly before this moment.
            DateTime before = DateTime.Now.AddSeconds(-1);
            Ui ui = new Ui();
            // The program's thread takes this culture: a Buddhist-era year must not reach the executedOn literal.
            CultureInfo.DefaultThreadCurrentCulture = culture == "" ? null : new CultureInfo(culture);
            try
            {
                ui.Run(() =>
                {
                    ui.Click("btnCheckForPatches");
                    foreach (AutoUpdateCollection.CustomPatchRow row in ui.Get<AutoUpdateCollection.CustomPatchDataTable>("_availableCustomPatches"))
                        row["Selected"] = 1;
                    ui.Click("btnApplyPatches");

                    // Rows in the Deleted state are skipped because ADO.NET throws when values are
                    // read from a deleted row. The applied patch is gone, NoScript has an empty
                    // status, and Broken shows Failed.
                    Assert.Equal(new[] { "NoScript:", "Broken:Failed" }, ui.Get<AutoUpdateCollection.CustomPatchDataTable>("_availableCustomPatches")
                        .Cast<AutoUpdateCollection.CustomPatchRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => r.PatchName + ":" + r.UpdateStatus));
                });
            }
            finally
            {
                // Resetting the culture in finally keeps later tests on the default culture even
                // when an assertion fails.
                CultureInfo.DefaultThreadCurrentCulture = null;
            }

            DataTable patches = Pos.Query("NPOS", "SELECT PatchId, Status, ExecutedOn FROM CustomPatchCirculation ORDER BY PatchId");
            // The applied patch ends with status 30, and the other two end with -10. ExecutedOn is
            // set on all three rows.
            Assert.Equal(new[] { 30, -10, -10 }, patches.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["Status"])));
            foreach (DataRow row in patches.Rows)
                Assert.InRange((DateTime)row["ExecutedOn"], before, DateTime.Now);
            Assert.Equal("TILL-B", Pos.Scalar("NPOS", "SELECT Name FROM Terminal"));
            // Each patch's zip is extracted under Temp/ServerUpdate/<PatchId>.
            Assert.True(File.Exists(Path.Combine(pos, "Temp", "ServerUpdate", "1", "DBPatch.sql")));
            // The script output file is named <PatchName>_ScriptOutput.txt inside
            // ScriptRunOutputPath.
            Assert.True(File.Exists(Path.Combine(AppContext.ScriptRunOutputPath, "TillRename_ScriptOutput.txt")));
        }
    }
}
