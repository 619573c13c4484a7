/*
 * Handles the events of the SelectOptions form: opening the script output folder, showing download
 * and extraction progress, checking for and applying patches, migrating the database version, and
 * starting or stopping the scheduler and license services. Long-running handlers share the
 * _autoUpdateIsBusy flag. Each one refuses to start while it is set, sets it itself, disables its
 * panel and tabs, and clears it in a finally block before calling EnableAllTabPages. Download
 * progress is routed by _currentDownloadCaller, so callers set that field before calling
 * _downloader.Download. Versions are nine-digit strings, and characters 3 to 5 decide whether a
 * database needs migration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using Amazon.S3.Model;
using System.Configuration;
using System.Diagnostics;
using Ionic.Zip;
using System.ServiceProcess;
using AutoUpdate2.SQL;
using System.Globalization;
namespace AutoUpdate2
{
    public partial class SelectOptions : Form
    {
        #region Application Events

        /// <summary>
        /// Opens the folder typed in txtScriptRunOutputPath in the shell after checking that it
        /// exists. A failed launch is shown as an error message and is not rethrown.
        /// </summary>
        private void btnScriptRunOutputPath_Click(object sender, EventArgs e)
        {
            try
            {
                //check if folder exists
                if (!Directory.Exists(txtScriptRunOutputPath.Text))
                {
                    Program.ShowMessage("Folder does not exist.", MessageBoxIcon.Exclamation);
                    return;
                }

                ProcessStartInfo procStartInfo = new ProcessStartInfo();
                // With UseShellExecute the shell opens the folder with its default handler.
                // Without it, Process.Start would try to run the folder path as an executable and
                // fail.
                procStartInfo.UseShellExecute = true;
                procStartInfo.FileName = txtScriptRunOutputPath.Text;
                Process.Start(procStartInfo);
            }
            catch (Exception ex)
            {
                Program.ShowMessage(string.Format("An error occured.\n\n{0}", ex.Message), 
                                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Progress callback from _downloader that turns bytes into a percentage and picks the bar
        /// by _currentDownloadCaller. Only SoftwareUpdate and ThirdPartyLoose move a bar, so other
        /// callers such as DatabaseUpdate update nothing here. Example: 512 of 2048 bytes gives
        /// 0.25, which becomes 25.
        /// </summary>
        private void _downloader_DownloadProgress(object sender, ProgressEventArgs e)
        {
            try
            {
                // BytesDownloaded is cast to decimal so the fraction keeps its precision. A zero total
                // throws DivideByZeroException, which the empty catch absorbs, so the bar simply
                // does not move for that event.
                decimal currPercent = (decimal)e.BytesDownloaded / e.BytesToDownload;
                
                // Completion is pinned to exactly 100. Otherwise a download that overshoots its
                // stated size, such as 2100 of 2048 bytes, would compute about 103.
                if (e.BytesDownloaded >= e.BytesToDownload)
                {
                    if(_currentDownloadCaller == DownloadCaller.SoftwareUpdate)
                        SetDownloadProgressBar(100, "", e);
                    if (_currentDownloadCaller == DownloadCaller.ThirdPartyLoose)
                        SetTPDownloadProgressBar(100, "", e);
                }
                else
                {
                    // The fraction is scaled and rounded to a whole percent. For example, 1023 of
                    // 2048 gives 0.49951..., which becomes 49.951 and rounds to 50.
                    if (_currentDownloadCaller == DownloadCaller.SoftwareUpdate)
                        SetDownloadProgressBar((int)Math.Round(currPercent * 100, 0), "", e);
                    if (_currentDownloadCaller == DownloadCaller.ThirdPartyLoose)
                        SetTPDownloadProgressBar((int)Math.Round(currPercent * 100, 0), "", e);
                }
            }
            catch (Exception)
            {
                //Do nothing
            }
        }

        /// <summary>
        /// Keeps the apply bar at its current value and only changes the status text to the entry
        /// being extracted. Any exception is swallowed so a display problem does not propagate into
        /// the zip extraction that raised the event.
        /// </summary>
        private void zipFile_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            try
            {
                SetApplyProgressBar(pgrApplySW.Value, string.Format("Extracting file {0}...", e.CurrentEntry.FileName));
            }
            catch (Exception)
            {
                //Do nothing
            }
        }


        /// <summary>
        /// Any tab change refreshes the description panel so it matches the newly selected tab.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowDescriptionPanel();
        }

        #endregion Application Events

        /// <summary>
        /// Runs on every close unless _applicationIsRestarting is set. First it confirms the exit
        /// if an operation is busy, then it offers to start any stopped service, and last it ends
        /// the process if a busy exit was confirmed. Setting e.Cancel keeps the form open.
        /// </summary>
        private void SelectOptions_FormClosing(object sender, FormClosingEventArgs e)
        {
            string message = string.Empty;
            string question = string.Empty;
          
            if (!_applicationIsRestarting)
            {
                bool terminateApplication = false;

                #region Stop AutoUpdate TTF

                //check if auto update is busy
                if (_autoUpdateIsBusy)
                {
                    DialogResult userResponse = Program.ShowMessage("AutoUpdate is busy performing an action." +
                                                                    "Terminating the process at this stage may leave the system in an unstable state.\n\n" +
                                                                    "Do you want to cancel the current operation and exit?",
                                                                    MessageBoxIcon.Exclamation,
                                                                    MessageBoxButtons.YesNo);

                    if (userResponse == DialogResult.No)
                    {
                        // Cancelling the close leaves the running operation untouched and the form
                        // open.
                        e.Cancel = true;
                        return; // exit on no
                    }
                    else
                    {
                        // Records that the user chose to exit while an operation held the busy
                        // flag. The process is then ended with Environment.Exit after the service
                        // prompt, not just closed normally.
                        if (_autoUpdateIsBusy)
                            terminateApplication = true;
                    }
                }

                #endregion Stop AutoUpdate TTF

                #region Get Services TTF

                // Both flags start true, so a service that is not checked never triggers the
                // prompt. The license service is not checked when license checking does not apply.
                bool schedulerServiceIsRunning = true;
                bool licenseServiceIsRunning = true;

                //scheduler check
                if (!IsSchedulerServiceRunning())
                    schedulerServiceIsRunning = false;

                //Get IsLicenseServiceRunning
                if (IsApplicableLicenseChecking())
                {
                    if (!IsLicenseServiceRunning())
                        licenseServiceIsRunning = false;
                }

                //Computer services question string
                if (!schedulerServiceIsRunning && !licenseServiceIsRunning)
                {
                    // When both services are down, one combined question is asked. Otherwise the
                    // question names the single stopped service. If both are running, question
                    // stays empty and no prompt appears.
                    question = string.Format("One or more services is not running.\n\nDo you want to start it now?");
                }
                else if (!schedulerServiceIsRunning)
                {
                    question = string.Format("Scheduler Service is NOT running.\n\nDo you want to start it now?");
                }
                else if (!licenseServiceIsRunning)
                {
                    question = string.Format("License Service is NOT running.\n\nDo you want to start it now?");
                }

                //question is not empty and services are not running, ask question
                if (!string.IsNullOrEmpty(question))
                {
                    DialogResult userResponse = Program.ShowMessage(question,
                                                                    MessageBoxIcon.Question,
                                                                    MessageBoxButtons.YesNo);

                    // Answering No lets the form close with the stopped services left as they are.
                    if (userResponse == DialogResult.Yes)
                    {
                        try
                        {
                            //start scheduler service
                            if (!schedulerServiceIsRunning)
                            {
                                // The status label and link are updated only after StartService
                                // returns. If starting the scheduler throws, the license service
                                // is not attempted.
                                StartService(SCHEDULER_SERVICE_NAME);
                                lblServiceStatus.Text = "Running";
                                lnkServiceStartStop.Text = "Stop";
                            }

                            //start license service
                            if (!licenseServiceIsRunning)
                            {
                                StartService(LICENSE_SERVICE_NAME);
                                lblLICsServiceRunningStatus.Text = "Running";
                                lnkLicServiceStartStop.Text = "Stop";
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex);
                            Program.ShowException("Error occurred while attempting to start service.", ex);
                            // A start failure cancels the close so the user can retry. The return
                            // also skips Environment.Exit, even when a busy exit was confirmed.
                            e.Cancel = true;
                            return;
                        }
                    }
                }

                #endregion Get Services TTF

                #region Terminate Application TTF

                if (terminateApplication)
                {
                    // Ends the whole process immediately with exit code 0, including any work
                    // still running for the busy operation.
                    Environment.Exit(0);
                }

                #endregion Terminate Application TTF
            }
        }

        /// <summary>
        /// Checks for a newer version of the AutoUpdate utility and, if the user agrees, downloads
        /// it. The busy flag and disabled controls are restored in finally whether the check
        /// succeeds, fails or finds nothing.
        /// </summary>
        private void lnkCheckNewAutoUpdate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // This guard, shared by the long-running handlers, rejects a second action while
            // another one holds the flag.
            if (_autoUpdateIsBusy)
            {
                Program.ShowMessage(BUSYMESSAGE, MessageBoxIcon.Exclamation);
                return;
            }

            try
            {
                #region Check For Update

                _autoUpdateIsBusy = true;
                pnlDBUpdateDescription.Enabled = false;
                // The tab state is changed using this page's name and false. The call to
                // EnableAllTabPages in finally reverses it.
                ChangeTabPagesEnabledState(tpUpdateDatabase.Name, false);

                //check auto update
                bool isNewAutoUpdateAvailable = IsNewAutoUpdateAvailable();

                //if new autoupdate available download and prompt use to restart
                if (isNewAutoUpdateAvailable)
                {
                    DialogResult userResponse = Program.ShowMessage("A new version of Auto Update utility is available." +
                                                                    " Do you want to download it now?",
                                                                    MessageBoxIcon.Question,
                                                                    MessageBoxButtons.YesNo);

                    if (userResponse == System.Windows.Forms.DialogResult.Yes)
                        DownLoadNewAutoUpdate();
                }
                else
                {
                    Program.ShowMessage("No new update found.", System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxButtons.OK);
                }

                #endregion Check For Update
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Error occured while checking for new Auto Update utility.", ex);
            }
            finally
            {
                // Finally runs on success, error and early exit, so the flag is always cleared. It
                // also hides pnlSystemBusy, which may have been shown by the called methods.
                _autoUpdateIsBusy = false;
                pnlSystemBusy.Visible = false;
                pnlDBUpdateDescription.Enabled = true;
                EnableAllTabPages();
            }
        }


        /// <summary>
        /// Applies the custom patches ticked in the grid. The selection is captured first, then the
        /// UI is locked and the user is asked to stop running services. The code waits until no
        /// other users or applications are connected, checks that PowerShell and SQLCMD are
        /// available, and then calls ApplyPatches. Every early return still runs the finally block
        /// that unlocks the UI.
        /// </summary>
        private void btnApplyPatches_Click(object sender, EventArgs e)
        {
            #region Supporting Variables TTF
            AutoUpdateCollection.CustomPatchRow[] selectedRows;
            bool stopSelfOperation = false;

            #endregion Supporting Variables TTF

            if (_autoUpdateIsBusy)
            {
                Program.ShowMessage(BUSYMESSAGE, MessageBoxIcon.Exclamation);
                return;
            }

            try
            {
                _autoUpdateIsBusy = true;

                #region Get Selected Updates TTF
                // Filters the patch table for rows whose Selected column is 1. The rows are
                // captured before any prompt, so later grid changes do not affect this run. If
                // nothing is ticked, ApplyPatches receives an empty array.
                selectedRows = (AutoUpdateCollection.CustomPatchRow[])_availableCustomPatches.Select("Selected = 1");
                #endregion Get Selected Updates TTF

                #region Stop Self TTF

                //block operation
                pnlApplyPatch.Enabled = false;
                ChangeTabPagesEnabledState(tpApplyPatch.Name, false);

                //stop current users from using gPOS
                CheckServiceRunningStatus(out stopSelfOperation);
                // If the user declines to stop the running services, applying is abandoned before
                // anything is changed.
                if (stopSelfOperation)
                    return; //exit incase operation is cancelled by user

                #endregion Stop Self TTF

                #region Users Operation TTF

                // The connection check repeats after every dialog until nobody else is connected.
                // Only Abort or Cancel from the dialog leaves without applying; any other result
                // checks again.
                while (true)
                {
                    //----------------------------------------
                    //check if any user other than admi is using the system
                    Logger.LogToFile(string.Format("Checking if any user or other applications are using the database (except AutoUpdate)..."));

                    // AutoUpdate's own connection is excluded from the count. The second flag is
                    // false, so the connections it covers are counted and block the run.
                    bool ignoreAutoUpdate = true;
                    bool ignoreVeldeBexScheduler = false;
                    DataTable result = GetConnectedUsersAndApplications(ignoreAutoUpdate, ignoreVeldeBexScheduler);

                    Logger.LogToFile(string.Format("Total connected users and applications: {0}.", result.Rows.Count));

                    if (result.Rows.Count > 0)
                    {
                        Logger.LogToFile(string.Format("Users and applications are found connected. Cannot proceed."));

                        //prompt if anybody is connected to db
                        DisplayConnectedUser dcu = new DisplayConnectedUser(result);
                        DialogResult dr = dcu.ShowDialog();
                        // The dialog is disposed as soon as its result is read, because a form
                        // shown with ShowDialog is not disposed when it closes.
                        dcu.Dispose();
                        if (dr == DialogResult.Abort || dr == DialogResult.Cancel)
                            return;
                    }
                    else
                    {
                        //exit while loop if there is no user logged
                        break;
                    }
                }

                #endregion Users Operation TTF

                #region Check FOR SQLCMD TTF

                // Both tools are checked only after connections are clear and before any patch
                // runs. If either is missing, the run stops with a message and nothing is applied.
                if (!IsPowerShellInstalled())
                {
                    Program.ShowMessage("PowerShell installation is not found. Please install PowerShell from TORDARIX POS Installation disc or download from http://support.microsoft.com/kb/968929", MessageBoxIcon.Exclamation);
                    return;
                }

                if (!IsSQLCMDAccessible())
                {
                    Program.ShowMessage("SQLCMD utility is not accessible. Please make sure that the path to SQLCMD utility is set in environment variable (PATH).", MessageBoxIcon.Exclamation);
                    return;
                }

                #endregion Check FOR SQLCMD TTF

                #region Perform Patching TTF

                // Runs the patches captured at the start of the handler.
                ApplyPatches(selectedRows);

                #endregion Perform Patching TTF
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Error occured while applying patches.", ex);
            }
            finally
            {
                _autoUpdateIsBusy = false;
                pnlApplyPatch.Enabled = true;
                EnableAllTabPages();
            }
        }


        /// <summary>
        /// Fetches the list of available custom patches under the same busy guard and UI lock as
        /// applying them.
        /// </summary>
        private void btnCheckForPatches_Click(object sender, EventArgs e)
        {
            if (_autoUpdateIsBusy)
            {
                Program.ShowMessage(BUSYMESSAGE, MessageBoxIcon.Exclamation);
                return;
            }

            try
            {
                _autoUpdateIsBusy = true;
                pnlApplyPatch.Enabled = false;
                ChangeTabPagesEnabledState(tpApplyPatch.Name, false);
                CheckForCustomPatches();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Error occured while getting patches.", ex);
            }
            finally
            {
                _autoUpdateIsBusy = false;
                pnlSystemBusy.Visible = false;
                pnlApplyPatch.Enabled = true;
                EnableAllTabPages();
            }
        }

        #region Supporting Methods

        /// <summary>
        /// Applies the timeout value to both of the downloader's timeouts right away, then saves it
        /// as AutoUpdateTimeout in the application configuration, adding the key if it is missing.
        /// If saving fails, the user is told, but the downloader keeps the new value for this
        /// session.
        /// </summary>
        private void nudTimeout_Validated(object sender, EventArgs e)
        {
            // Convert.ToInt32 on a decimal rounds to the nearest integer, with halves going to the
            // even number. For example, 2.5 becomes 2 and 3.5 becomes 4.
            _downloader.ResponseTimeout = Convert.ToInt32(nudTimeout.Value);
            _downloader.ActionTimeout = Convert.ToInt32(nudTimeout.Value);

            try
            {
                if (!AppContext.CurrentConfiguration.AppSettings.Settings.AllKeys.Contains("AutoUpdateTimeout"))
                    AppContext.CurrentConfiguration.AppSettings.Settings.Add("AutoUpdateTimeout", Convert.ToInt32(nudTimeout.Value).ToString());
                else
                    AppContext.CurrentConfiguration.AppSettings.Settings["AutoUpdateTimeout"].Value = Convert.ToInt32(nudTimeout.Value).ToString();

                // ConfigurationSaveMode.Full writes every property, not just the modified ones.
                AppContext.CurrentConfiguration.Save(ConfigurationSaveMode.Full);

            }

            catch (Exception ex)
            {
                Program.ShowMessage("Timeout value could not be saved.\n\n" + ex.Message,
                    MessageBoxIcon.Error, MessageBoxButtons.OK);

            }
        }
        
        /// <summary>
        /// Looks in the server's Updates\Migration folder for a patch whose name starts with the
        /// current data version followed by an underscore. The search runs only when the version's
        /// middle part starts with 0. Example: "001021000" has middle part "021", and the file
        /// "001021000_001051100.sql" matches it.
        /// </summary>
        private bool CheckForMigrationPatch(out string migrationPatchFileName)
        {
            //with current data version find for migration patch in the server
            migrationPatchFileName = string.Empty;

            //if version no [4,5,6] is 0 i.e 1.0x.x then files exist in updates/migration
            if (_dataVersion.Substring(3, 3).StartsWith("0"))
            {
                //filename formation for updates/migration = 001021000_001051100.sql
                //search for string starting with 001021000_

                //migratino patches are in 'updates/migration' folder
                string migrationFolder = "Updates\\Migration";

                string[] fileList = _downloader.GetFileList(migrationFolder);
                // The first matching name in the order returned by GetFileList wins, and later
                // matches are ignored.
                foreach (string file in fileList)
                {
                    //fileName = 001021000_001051100.sql
                    if (file.StartsWith(_dataVersion + "_"))
                    {
                        migrationPatchFileName = file;
                        return true;
                    }
                }
            }

            // Returns false with an empty file name when nothing matches or when the version's
            // middle part does not start with 0.
            return false;
        }

        /// <summary>
        /// Writes the new version through _versionManager together with cp, then shows the display
        /// form in the label. DoEvents lets the label repaint while a longer sequence is still
        /// running on the UI thread.
        /// </summary>
        private void UpdateDatabaseVersion(string version, string versionDisplay,string cp)
        {
            Logger.LogToFile(string.Format("Updating database version to {0}...", versionDisplay));

            _versionManager.WriteDBVersion(version,cp);

            //get current version and populate view
            lblCurrentDBVersion.Text = versionDisplay;

            Logger.LogToFile(string.Format("Database version updated.", versionDisplay));
            Application.DoEvents();
        }

        /// <summary>
        /// Enables snapshot isolation with read committed on the database. On success it shows ON
        /// and hides the link so the action is not offered again.
        /// </summary>
        private void lnkSnapshotIsolationEnable_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                _DAL.EnableSnapshotIsolationWithReadcommited();
                MessageBox.Show("Snapshot isolation successfully enabled.", "Snapshot Isolation", MessageBoxButtons.OK);
                lblSnapshotIsolationStatus.Text = "ON";
                lnkSnapshotIsolationEnable.Visible = false;

            }
            catch (Exception ex)
            {
                Program.ShowMessage("Snapshot isolation level could not be enabled. Reason :" + Environment.NewLine + ex.Message, MessageBoxIcon.Error);

            }
        }

        /// <summary>
        /// Switches the database to multi-user mode, then reads the mode back from the database
        /// instead of assuming it changed. The link stays visible unless the database reports
        /// exactly "MULTI_USER".
        /// </summary>
        private void lnkChangeUserMode_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                _DAL.TakeDBToMultiUserMode();
                labelUserModeStatus.Text = _DAL.GetDatabaseUserMode();
                lnkChangeUserMode.Visible = labelUserModeStatus.Text != "MULTI_USER";
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowMessage("Database user mode could not be changed. Reason :" + Environment.NewLine + ex.Message, MessageBoxIcon.Error);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            _currentDownloadCaller = DownloadCaller.SoftwareUpdate;
            _downloader.Download("Updates/001117001.zip", @"D:\001117001.zip", true);
        }

        /// <summary>
        /// Binds _availableDBUpdates to the grid's binding source and shows its row count. The
        /// Selected column is moved to position 0 before binding so the binding sees the new column
        /// order.
        /// </summary>
        private void ShowInGrid()
        {
            //move check column to left
            _availableDBUpdates.SelectedColumn.SetOrdinal(0);

            Logger.LogToFile(string.Format("Loading data in grid..."));
            ShowStatus(string.Format("Loading data in grid..."));

            bsUpdates.DataSource = _availableDBUpdates;

            Logger.LogToFile(string.Format("Data loaded in grid."));
            ShowStatus(string.Format("Data loaded in grid."));

            lblApplicableUpdateCount.Text = _availableDBUpdates.Rows.Count.ToString();
        }

        /// <summary>
        /// Migration is required only when the parent version's middle part does not start with 0
        /// and the data version's middle part does. For example, parent "001102000" gives "102" and
        /// data "001041000" gives "041", so the result is true. Both strings must have at least six
        /// characters for Substring to work.
        /// </summary>
        private bool IsMigrationRequired()
        {
            bool migrationRequired = false;

            //Only if pharent ver is not 0 and data ver is 0. (pharent ver 1.02.00 and data ver  1.51.02 it will be triger)
            string parentVersion = _parentVersion.Substring(3, 3);
            string dataVersion = _dataVersion.Substring(3, 3);

            if (!parentVersion.StartsWith("0") && dataVersion.StartsWith("0"))
                migrationRequired = true;

            return migrationRequired;
        }

        /// <summary>
        /// Drives database migration when IsMigrationRequired is true. A database below 1.52.0 is
        /// first offered the ordinary updates up to that cut-off, which are shown in the grid and
        /// end this call. Otherwise the code finds the migration patch for the current version,
        /// confirms with the user, downloads it, runs it with RunSQL and refreshes the versions. A
        /// missing patch for a 0x version stops with a message.
        /// </summary>
        private void CheckForMigration()
        {
            string sourceDownloadPath = string.Empty;
            string destinationDownloadPath = string.Empty;

            if (IsMigrationRequired())
            {
                // The versions are equal-length, zero-padded digit strings, so the text comparison
                // orders them like numbers. For example, "001051100" is less than "001052000".
                if (string.Compare(_dataVersion, "001052000") < 0) //if database version is less than 1.52.0
                {
                    string message = string.Format("Current Database version in H.O. is '{0}'." + Environment.NewLine +
                                                        "Current Database version in store is '{1}'." + Environment.NewLine +
                                                        "Your database needs to be migrated to H.O compatible version." + Environment.NewLine +
                                                        "Before running migration script current database needs to be updated upto version 1.52.0." + Environment.NewLine +
                                                        "Do you want to continue?", GetUnpaddedVersion(_parentVersion), GetUnpaddedVersion(_dataVersion));

                    if (Program.ShowMessage(message, MessageBoxIcon.Information, MessageBoxButtons.YesNo) == DialogResult.No)
                        return;

                    //Download Patch Info
                    ShowStatus(string.Format("Downloading Update list..."));

                    //Download Updates.lst
                    sourceDownloadPath = "Updates\\Updates.lst";
                    // The update list goes to the temporary path and is then read by
                    // GetUpdatesTable.
                    destinationDownloadPath = Path.Combine(AppContext.ApplicationTempPath, "Updates.lst");

                    // The DatabaseUpdate caller means the progress handler moves neither progress
                    // bar during this download.
                    _currentDownloadCaller = DownloadCaller.DatabaseUpdate;
                    _downloader.Download(sourceDownloadPath, destinationDownloadPath, false);

                    Logger.LogToFile(string.Format("Update list downloaded successfully."));
                    ShowStatus(string.Format("Update list downloaded successfully."));

                    ShowStatus(string.Format("Identify database patches to update upto cut-off version..."));
                    //Get Patch Info
                    _availableDBUpdates = GetUpdatesTable(destinationDownloadPath, true);

                    //load to grid
                    if (_availableDBUpdates.Rows.Count > 0)
                    {
                        ShowStatus(string.Format("Identify database patches to update upto cut-off version..."));
                        // Returning here leaves migration for a later pass, after the listed
                        // updates have been applied.
                        ShowInGrid();
                        return;
                    }
                }
                // Reached when the data version is already at or above 1.52.0 or no updates were
                // listed. It runs before the patch search, which reads _dataVersion.
                RefreshVersions(true);

                //-----------------------------------------------------
                //Find for migration patch with current db version
                Logger.LogToFile("Searching for migration patch(if any) for current database version...");
                ShowStatus(string.Format("Searching for migration patch(if any) for current database version..."));

                string migrationPatchFileName = string.Empty;
                bool patchAvailable = CheckForMigrationPatch(out migrationPatchFileName);

                Logger.LogToFile("Check complete.");

                if (patchAvailable)
                {
                    Logger.LogToFile("Migration patch found. Determining the target version from patch filename...");
                    ShowStatus(string.Format("Migration patch found. Determining the target version from patch filename..."));

                    //contains patch names in the form '001021000_001051100.sql' so 
                    //according "_" the string is split and based on second part the search is made. second part version is update version
                    string[] fileNameSplit = migrationPatchFileName.Split(new char[] { '_' });

                    //file name = 001021000_001051100.sql here '001051100' is updated version
                    string updatedVersion = fileNameSplit[1].Remove(fileNameSplit[1].IndexOf("."));

                    // The target version is the text between the underscore and the first dot. For
                    // example, "001041000_001102000.sql" splits into "001102000.sql", which
                    // becomes "001102000".
                    Logger.LogToFile(string.Format("Target version is '{0}'.", updatedVersion));

                    //---------------------------
                    //Ask User confirmation for updation

                    string message = string.Format("A migration script has been found for the current database version ({0})." + Environment.NewLine +
                                       "Running the migration script would upgrade your database to ({1}), after which you can view and apply further applicable updates, if any." + Environment.NewLine +
                                       "Would you to like to run the migration script now?", GetUnpaddedVersion(_dataVersion), GetUnpaddedVersion(updatedVersion));

                    if (Program.ShowMessage(message, MessageBoxIcon.Exclamation, MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        ShowStatus(string.Format("Migration patch execution cancelled by user."));
                        return;
                    }

                    //Download patch
                    try
                    {
                        // The remote path uses the same Updates\Migration folder that was listed.
                        // The local copy goes under DownloadedDBUpdatesPath.
                        sourceDownloadPath = "Updates\\Migration\\" + migrationPatchFileName;
                        destinationDownloadPath = Path.Combine(AppContext.DownloadedDBUpdatesPath, migrationPatchFileName);

                        Logger.LogToFile(string.Format("Downloading migration patch update for version {0}...", _dataVersion));
                        ShowStatus(string.Format("Downloading migration patch update for version {0}...", _dataVersion));

                        _currentDownloadCaller = DownloadCaller.DatabaseUpdate;
                        _downloader.Download(sourceDownloadPath, destinationDownloadPath, false);

                        Logger.LogToFile(string.Format("Download successful."));
                        ShowStatus(string.Format("Migration patch downloaded successfully."));

                        Application.DoEvents();
                    }
                    catch (Exception ex)
                    {
                        // A download failure is logged and shown, and the method returns before
                        // any script runs.
                        Logger.LogToFile(ex.Message);
                        Logger.LogError(ex);
                        Program.ShowMessage(ex.Message, MessageBoxIcon.Error);
                        return;
                    }


                    //Run patch
                    try
                    {
                        ShowStatus(string.Format("Running migration script..."));

                        // Runs the downloaded script with the parsed target version.
                        RunSQL(updatedVersion, destinationDownloadPath);

                        ShowStatus(string.Format("Migration script executed successfully."));
                    }
                    catch (Exception)
                    {
                        //catch pre-set error message
                        Logger.LogToFile("Script completed with ERRORS.");

                        // The original exception is replaced by one that names only the patch
                        // file. It propagates to this method's caller, and the details are
                        // expected in the log.
                        throw new Exception(string.Format("Errors were encountered while running migration patch '{0}'. Please see the log file for detail.", migrationPatchFileName));
                    }

                    //If Code is success then Inform user that migration script applied successfully
                    Program.ShowMessage(string.Format("Database is updated to version {0}.", GetUnpaddedVersion(updatedVersion)), MessageBoxIcon.Information);

                    ShowStatus(string.Format("Searching for required database updates..."));
                }
                else
                {
                    //if version no [4,5,6] is 0 i.e 1.0x.x then files exist in updates/migration
                    if (_dataVersion.Substring(3, 3).StartsWith("0"))
                    {
                    // With no migration patch for a 0x data version, the method stops here and the
                    // final RefreshVersions(false) is skipped.
                    Program.ShowMessage(string.Format("Database version is '{0}' but respective migration patch is not available in update location. Please call TORDARIX support.", GetUnpaddedVersion(_dataVersion)), MessageBoxIcon.Information);
                    return;

                    }
                }

                //If migration success refresh database version variables
                RefreshVersions(false);
            }
        }

        /// <summary>
        /// Toggles the license service, but only when license checking applies to the installed
        /// version; otherwise the click does nothing. The link is disabled during the call and
        /// re-enabled in finally, even on error.
        /// </summary>
        private void lnkLicServiceStartStop_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                lnkLicServiceStartStop.Enabled = false;  //so that people can't click again and again.

                if (IsApplicableLicenseChecking())
                {
                    #region Stop TTF

                    if (IsLicenseServiceRunning())
                    {
                        // The link text flips to the opposite action so the next click reverses
                        // this one.
                        StopService(LICENSE_SERVICE_NAME);
                        lblLICsServiceRunningStatus.Text = "Stopping";
                        lnkLicServiceStartStop.Text = "Start";

                        lblLICsServiceRunningStatus.Text = "Stopped";
                    }
                    #endregion Stop TTF

                    #region Start TTF

                    else
                    {
                        StartService(LICENSE_SERVICE_NAME);
                        lblLICsServiceRunningStatus.Text = "Starting";
                        lnkLicServiceStartStop.Text = "Stop";

                        lblLICsServiceRunningStatus.Text = "Running";
                    }

                    #endregion Start TTF
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Error occurred while attempting to start/stop licensing service.", ex);
            }
            finally
            {
                lnkLicServiceStartStop.Enabled = true;
            }
        }

        /// <summary>
        /// Returns true only when the installed software version is greater than the padded
        /// 1.100.0. If the version equals 1.100.0, ret is 0 and the result is false.
        /// </summary>
        private bool IsApplicableLicenseChecking()
        {
            //get application version
            string version = _versionManager.GetSoftwareVersion();
            string maxLicensingVer = GetPaddedVersion("1.100.0");

            // Both sides are nine-digit, zero-padded versions, so the text comparison orders them
            // by number. License checks apply only to software versions after 1.100.0.
            int ret = string.Compare(maxLicensingVer, version, true, CultureInfo.InvariantCulture);

            if (ret < 0)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Before patching, offers to stop the scheduler service and, when license checking
        /// applies, the license service. cancelledByUser is set to true only when the user answers
        /// No. If a stop fails, the error is shown and the method returns with cancelledByUser
        /// still false.
        /// </summary>
        private void CheckServiceRunningStatus(out bool cancelledByUser)
        {
            #region Supporting Variables
            string question = "";
            bool schedulerServiceIsRunning = false;
            bool licenseServiceIsRunning = false;
            cancelledByUser = false;
            #endregion Supporting Variables

            #region Terminate Services TTF

            if (IsSchedulerServiceRunning())
                schedulerServiceIsRunning = true;

            // The license service is considered only for versions where license checking applies.
            // Otherwise it counts as not running.
            if (IsApplicableLicenseChecking())
            {
                if (IsLicenseServiceRunning())
                    licenseServiceIsRunning = true;
            }

            // The single & is a logical AND on two booleans that are already computed. It gives
            // the same result as && here.
            if (schedulerServiceIsRunning & licenseServiceIsRunning)
            {
                question = string.Format("One or more services is found running.\n\nDo you want to stop it now?");
            }
            else if (schedulerServiceIsRunning)
            {
                question = string.Format("Scheduler Service is found running.\n\nDo you want to stop it now?");
            }
            else if (licenseServiceIsRunning)
            {
                question = string.Format("License Service is found running.\n\nDo you want to stop it now?");
            }

            if (!string.IsNullOrEmpty(question))
            {
                DialogResult dr = Program.ShowMessage(question,
                                                      MessageBoxIcon.Question,
                                                      MessageBoxButtons.YesNo);

                if (dr == System.Windows.Forms.DialogResult.Yes)
                {
                    try
                    {
                        // The scheduler is stopped first. If that throws, the license service is
                        // not stopped and the catch below runs.
                        if (schedulerServiceIsRunning)
                        {
                            StopService(SCHEDULER_SERVICE_NAME);
                            lblServiceStatus.Text = "Stopped";
                            lnkServiceStartStop.Text = "Start";
                        }
                        if (licenseServiceIsRunning)
                        {
                            StopService(LICENSE_SERVICE_NAME);
                            lblLICsServiceRunningStatus.Text = "Stopped";
                            lnkLicServiceStartStop.Text = "Start";
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex);
                        Program.ShowException("Error occurred while attempting to stop service(s).", ex);
                        return;
                    }
                }
                else
                {
                    cancelledByUser = true;
                }
            }

            #endregion Terminate Services TTF
        }

        #endregion

        /// <summary>
        /// When disposing, disposes the designer's components container if it was created, then
        /// lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
