/*
 * Handles the long-running work behind the update screens: copying extracted folders, downloading
 * update lists and files, running database scripts and stored custom patches, and keeping the
 * version labels and progress bars current. All of it runs synchronously on the UI thread. Each
 * step writes a label or moves a progress bar and then calls Application.DoEvents so the form
 * keeps repainting. Every download first records which operation it belongs to in
 * _currentDownloadCaller. Downloaded lists are parsed into the _available... tables that the grids
 * are bound to, and rows that end as applied are deleted from those tables in finally blocks.
 * Logger.IndentLevel is raised at the start of each try and lowered in its finally, so the log
 * lines written in between are indented.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using Ionic.Zip;
using System.Linq;
using System.Globalization;
using AutoUpdate2.SQL;

namespace AutoUpdate2
{
    public partial class SelectOptions : Form
    {
        // copy folder        
        private void CopyFolder(string sourceFolder, string destinationFolder, CopyFolderCaller caller)
        {
            // Mirrors sourceFolder into destinationFolder in two passes. First every missing
            // subdirectory is created, then every file is copied with overwrite, so each File.Copy
            // finds its target folder already present. The caller value only decides whether the
            // software-update or the third-party labels and progress bar report the work. A copy
            // the user cancels ends the whole method with an exception.
            try
            {
                Logger.IndentLevel++;
                // The extra character skips the separator after the source root. For source "C:\A"
                // (length 4) and file "C:\A\b\c.dll", Substring(5) gives "b\c.dll". This expects
                // sourceFolder without a trailing separator.
                int sourcePathLength = sourceFolder.Length + 1;
                // AllDirectories also returns nested folders, and Directory.CreateDirectory
                // creates any missing parents, so the order of the returned list does not matter.
                foreach (string directoryPath in Directory.GetDirectories(sourceFolder, "*", SearchOption.AllDirectories))
                {
                    string subDirectoryName = directoryPath.Substring(sourcePathLength);
                    string newDestinationDir = Path.Combine(destinationFolder, subDirectoryName);


                    if (caller == CopyFolderCaller.SoftwareUpdate)
                        this.lblApplySW.Text = string.Format("Checking directory {0}", newDestinationDir);
                    else
                        this.lblApplyTP.Text = string.Format("Checking directory {0}", newDestinationDir);
                    // The loop holds the UI thread, so DoEvents lets the label repaint before the
                    // next file-system call.
                    Application.DoEvents();


                    if (!Directory.Exists(newDestinationDir))
                    {
                        if (caller == CopyFolderCaller.SoftwareUpdate)
                            this.lblApplySW.Text = string.Format("Creating new folder {0}", newDestinationDir);
                        else
                            this.lblApplyTP.Text = string.Format("Creating new folder {0}", newDestinationDir);
                        Application.DoEvents();

                        Logger.LogToFile(string.Format("Creating new folder {0}", newDestinationDir));
                        Directory.CreateDirectory(newDestinationDir);
                    }
                }

                // The file list is taken once, up front, so its length can become the bar maximum
                // that the per-file Value++ below counts toward.
                string[] files = Directory.GetFiles(sourceFolder, "*.*", SearchOption.AllDirectories);
                if (caller == CopyFolderCaller.SoftwareUpdate)
                    ResetApplyProgressBar(files.Length, "Copying files...");
                else
                    ResetTPApplyProgressBar(files.Length, "Copying files...");

                // Set only when the user answers Cancel in the retry dialog. It is checked after
                // the retry loop, so the exception is raised outside the catch.
                bool abortFileCopy = false;
                foreach (string sourcePath in files)
                {
                    string subDirectoryName = sourcePath.Substring(sourcePathLength);
                    string destinationPath = Path.Combine(destinationFolder, subDirectoryName);

                    // remove read-only attribute
                    if (File.Exists(destinationPath))
                    {
                        // File.Copy with overwrite refuses a read-only destination, so that
                        // attribute is cleared first. Setting Normal also drops any other
                        // attributes. A failure here is only logged, and the copy below still gets
                        // its own chance to fail and prompt.
                        try
                        {
                            bool isread_only = (File.GetAttributes(destinationPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
                            if (isread_only) File.SetAttributes(destinationPath, FileAttributes.Normal);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogToFile(string.Format("COULD NOT SET ATTRIBUTE FOR {0}. COPY MIGHT FAIL. PLEASE CONTACT SUPPORT.", destinationPath));
                            Logger.LogError(ex);
                        }
                    }


                    if (caller == CopyFolderCaller.SoftwareUpdate)
                        this.lblApplySW.Text = string.Format("Copying file {0}", Path.GetFileName(destinationPath));
                    else
                        this.lblApplyTP.Text = string.Format("Copying file {0}", Path.GetFileName(destinationPath));
                    Application.DoEvents();

                    // Retries the same file until it copies or the user answers Cancel. Each
                    // failure is logged and shown with source, target and error text, and Retry
                    // loops again with no limit on attempts.
                    while (true)
                    {
                        try
                        {
                            File.Copy(sourcePath, destinationPath, true);
                            break;
                        }
                        catch (Exception ex)
                        {
                            Logger.LogToFile(string.Format("COULD NOT COPY FILE {0}. PLEASE CONTACT SUPPORT.", sourcePath));
                            Logger.LogError(ex);

                            // RetryCancel offers only two answers, so any result other than Cancel
                            // means another attempt.
                            DialogResult errorResult = Program.ShowMessage(string.Format("An error occured while copying file.\n\n.Source: {0}\nTarget: {1}\n\nError:\n{2}", sourcePath, destinationPath, ex.Message), MessageBoxIcon.Question, MessageBoxButtons.RetryCancel);
                            if (errorResult == DialogResult.Cancel)
                            {
                                abortFileCopy = true;
                                break;
                            }
                        }
                    }

                    // Cancel stops the remaining files, but files copied before it stay in the
                    // destination.
                    if (abortFileCopy)
                        throw new Exception("File copying was aborted.");

                    // Value rises by one per copied file and so reaches the files.Length maximum
                    // set before the loop.
                    if (caller == CopyFolderCaller.SoftwareUpdate)
                        this.pgrApplySW.Value++;
                    else
                        this.pgrApplyTP.Value++;
                    Application.DoEvents();
                }
            }
            finally
            {
                // Runs on success and on abort alike, so the bar always ends full and the label
                // reads complete even when copying stopped early. The indent decrement pairs with
                // the increment at the top of the try.
                if (caller == CopyFolderCaller.SoftwareUpdate)
                    SetApplyProgressBar(pgrApplySW.Maximum, "File copy complete");
                else
                    SetTPApplyProgressBar(pgrApplyTP.Maximum, "File copy complete");
                Logger.IndentLevel--;
            }

        }


        /// <summary>
        /// Reset methods set Maximum before zeroing Value, and Set methods only move Value. A later
        /// Set call must therefore pass a value between 0 and the Maximum last given to the
        /// matching Reset, or the ProgressBar throws.
        /// </summary>
        private void ResetDownloadProgressBar(int maximum, string text)
        {
            pgrDownloadSW.Maximum = maximum;
            pgrDownloadSW.Value = 0;
            // The label text is replaced unconditionally here, unlike the Set methods, which keep
            // the old text when given null or empty.
            lblDownloadSW.Text = text;
            Application.DoEvents();
        }

        /// <summary>
        /// Moves the software download bar and rewrites its size label. When e is null the size
        /// label falls back to the bare "KB" text, and an empty or null text leaves the main label
        /// unchanged.
        /// </summary>
        private void SetDownloadProgressBar(int value, string text, ProgressEventArgs e)
        {

            // calculate the bytes received
            if (e != null)
            {
                decimal bytesToDownload = 0;
                decimal bytesDownloaded = 0;
                // Sizes are divided by 1000 here, while the dependency list uses 1024. For
                // example, 1,536,000 bytes to download shows as "1536 KB".
                bytesToDownload = e.BytesToDownload / 1000;
                bytesDownloaded = e.BytesDownloaded / 1000;
                this.lblSW_xOfy_Text.Text = bytesDownloaded.ToString() + " KB of " + bytesToDownload.ToString() + " KB";

            }
            else
            {
                this.lblSW_xOfy_Text.Text = "KB";
            }

            pgrDownloadSW.Value = value;
            if (!string.IsNullOrEmpty(text))
                lblDownloadSW.Text = text;
            Application.DoEvents();
        }

        /// <summary>
        /// Prepares the software apply bar for a run of maximum steps. CopyFolder calls it with the
        /// file count.
        /// </summary>
        private void ResetApplyProgressBar(int maximum, string text)
        {
            pgrApplySW.Maximum = maximum;
            pgrApplySW.Value = 0;
            lblApplySW.Text = text;
            Application.DoEvents();
        }

        /// <summary>
        /// CopyFolder calls this with the bar's own Maximum when it finishes, to show completion.
        /// </summary>
        private void SetApplyProgressBar(int value, string text)
        {
            pgrApplySW.Value = value;
            if (!string.IsNullOrEmpty(text))
                lblApplySW.Text = text;
            Application.DoEvents();
        }


        /// <summary>
        /// Third-party counterparts of the software bar helpers, acting on the TP controls in the
        /// same way.
        /// </summary>
        private void ResetTPDownloadProgressBar(int maximum, string text)
        {
            pgrDownloadTP.Maximum = maximum;
            pgrDownloadTP.Value = 0;
            lblDownloadTP.Text = text;
            Application.DoEvents();
        }
        /// <summary>
        /// Uses the same size arithmetic as SetDownloadProgressBar, written to the third-party size
        /// label.
        /// </summary>
        private void SetTPDownloadProgressBar(int value, string text, ProgressEventArgs e)
        {
            // calculate the bytes received
            if (e != null)
            {
                decimal bytesToDownload = 0;
                decimal bytesDownloaded = 0;
                bytesToDownload = e.BytesToDownload / 1000;
                bytesDownloaded = e.BytesDownloaded / 1000;
                this.lblTP_xOfy_Text.Text = bytesDownloaded.ToString() + " KB of " + bytesToDownload.ToString() + " KB";

            }
            else
            {
                this.lblTP_xOfy_Text.Text = "KB";
            }

            pgrDownloadTP.Value = value;
            if (!string.IsNullOrEmpty(text))
                lblDownloadTP.Text = text;
            Application.DoEvents();
        }

        /// <summary>
        /// CopyFolder calls this with the file count when the third-party caller is active.
        /// </summary>
        private void ResetTPApplyProgressBar(int maximum, string text)
        {
            pgrApplyTP.Maximum = maximum;
            pgrApplyTP.Value = 0;
            lblApplyTP.Text = text;
            Application.DoEvents();
        }

        /// <summary>
        /// Same rule as SetApplyProgressBar: value must stay within the maximum last set by
        /// ResetTPApplyProgressBar.
        /// </summary>
        private void SetTPApplyProgressBar(int value, string text)
        {
            pgrApplyTP.Value = value;
            if (!string.IsNullOrEmpty(text))
                lblApplyTP.Text = text;
            Application.DoEvents();
        }



        /// <summary>
        /// Reloads all six version values from _versionManager into the form's fields, then redraws
        /// the version labels and the mismatch panel from them. writeLog adds the four displayed
        /// values to the log.
        /// </summary>
        private void RefreshVersions(bool writeLog)
        {
            // refresh version numbers
            this._parentVersion = _versionManager.GetParentVersion();
            this._parentCP = _versionManager.GetParentCP();
            this._enforcedVersion = _versionManager.GetEnforcedVersion();
            this._dataVersion = _versionManager.GetDBVersion();
            this._swVersion = _versionManager.GetSoftwareVersion();
            this._localCP = _versionManager.GetLocalCP();
            
            // The labels show the GetUnpaddedVersion form, while the fields keep the raw value
            // that CheckForDatabaseUpdates later slices by position.
            this.lblCurrentDBVersion.Text = GetUnpaddedVersion(_dataVersion);
            this.lblCurrentSWVersion.Text = GetUnpaddedVersion(_swVersion);
            this.lblCurrentHOVersion.Text = GetUnpaddedVersion(_parentVersion);
            // A null or empty enforced version shows "None" in regular weight, and any other value
            // is shown in bold. Each Font assignment builds a new Font from the current one with
            // only the style changed.
            if (!string.IsNullOrEmpty(_enforcedVersion))
            {
                lblCurrentEnforcedVersion.Text = GetUnpaddedVersion(_enforcedVersion);
                lblCurrentEnforcedVersion.Font = new System.Drawing.Font(lblCurrentEnforcedVersion.Font, System.Drawing.FontStyle.Bold);
            }
            else
            {
                lblCurrentEnforcedVersion.Text = "None";
                lblCurrentEnforcedVersion.Font = new System.Drawing.Font(lblCurrentEnforcedVersion.Font, System.Drawing.FontStyle.Regular);
            }

            if (writeLog)
            {
                Logger.LogToFile("HO Version: " + lblCurrentHOVersion.Text);
                Logger.LogToFile("Enforced Version: " + lblCurrentEnforcedVersion.Text);
                Logger.LogToFile("Database Version: " + lblCurrentDBVersion.Text);
                Logger.LogToFile("Software Version: " + lblCurrentSWVersion.Text);
            }

            // highlight if versions are not tally
            if (lblCurrentDBVersion.Text == lblCurrentSWVersion.Text)
            {
                // The match test compares the displayed texts, not the raw fields. Equal texts
                // give regular black labels, the info icon, the "no need to update" note, and
                // _sw_db_Mismatch set to false.
                this.lblCurrentDBVersion.Font = new System.Drawing.Font(this.lblCurrentDBVersion.Font, System.Drawing.FontStyle.Regular);
                this.lblCurrentSWVersion.Font = new System.Drawing.Font(this.lblCurrentSWVersion.Font, System.Drawing.FontStyle.Regular);
                this.lblCurrentDBVersion.ForeColor = System.Drawing.SystemColors.ControlText;
                this.lblCurrentSWVersion.ForeColor = System.Drawing.SystemColors.ControlText;

                this.pnlSWMismatch.BackColor = System.Drawing.Color.Transparent;
                this.pnlSWMismatch.BorderStyle = BorderStyle.None;
                pictInfo.Visible = true;
                pictExclamation.Visible = false;
                this.lblUpdateSWNotification.Text = "Your Database and Software versions are matching.\nThere is no need to update the Software.";
                this.lblUpdateSWNote.Visible = true;
                _sw_db_Mismatch = false;
            }
            else
            {
                // Different texts turn both labels bold red and show the khaki bordered panel with
                // the exclamation icon. They also hide the note and set _sw_db_Mismatch to true.
                this.lblCurrentDBVersion.Font = new System.Drawing.Font(this.lblCurrentDBVersion.Font, System.Drawing.FontStyle.Bold);
                this.lblCurrentSWVersion.Font = new System.Drawing.Font(this.lblCurrentSWVersion.Font, System.Drawing.FontStyle.Bold);
                this.lblCurrentDBVersion.ForeColor = System.Drawing.Color.Red;
                this.lblCurrentSWVersion.ForeColor = System.Drawing.Color.Red;

                this.pnlSWMismatch.BackColor = System.Drawing.Color.Khaki;
                this.pnlSWMismatch.BorderStyle = BorderStyle.FixedSingle;
                pictInfo.Visible = false;
                pictExclamation.Visible = true;
                this.lblUpdateSWNotification.Text = "Your Database and Software versions are not matching.\nYou need to download the Software.";
                this.lblUpdateSWNote.Visible = false;
                _sw_db_Mismatch = true;
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Raises the description panel for the selected tab. SelectedIndex is compared against
        /// TabType values, so the page order in tabControl1 must follow that enum.
        /// </summary>
        private void ShowDescriptionPanel()
        {
            if (this.tabControl1.SelectedIndex == (int)TabType.DatabaseUpdate)
                this.pnlDBUpdateDescription.BringToFront();
            else if (this.tabControl1.SelectedIndex == (int)TabType.SoftwareUpdate)
                this.pnlSWUpdateDescription.BringToFront();
            else if (this.tabControl1.SelectedIndex == (int)TabType.ThirdPartyUpdate)
                this.pnlThirdPartyDescription.BringToFront();
            else if (this.tabControl1.SelectedIndex == (int)TabType.ApplyCustomPatch)
            {
                // The patch tab also sends every description panel back before raising
                // pnlApplyPatch.
                this.pnlDBUpdateDescription.SendToBack();
                this.pnlSWUpdateDescription.SendToBack();
                this.pnlThirdPartyDescription.SendToBack();
                this.pnlToolsDescription.SendToBack();
                this.pnlApplyPatch.BringToFront();
            }
            else if (this.tabControl1.SelectedIndex == (int)TabType.ToolsAndSnapshot)
            {
                this.pnlToolsDescription.BringToFront();

                // The tools tab queries the database each time it is shown, so the snapshot and
                // user-mode status reflect the moment the tab is selected.
                bool isSnapIsoEnabled = _DAL.IsDBSnapshotIsolationEnabled();
                if (isSnapIsoEnabled)
                {
                    // When snapshot isolation is on, the enable link is hidden. When it is off,
                    // the link is labelled "ON" and enabled beside an "OFF" status.
                    lblSnapshotIsolationStatus.Text = "ON";
                    lnkSnapshotIsolationEnable.Visible = false;
                }
                else
                {
                    lnkSnapshotIsolationEnable.Text = "ON";
                    lblSnapshotIsolationStatus.Text = "OFF";
                    lnkSnapshotIsolationEnable.Enabled = true;
                }

                labelUserModeStatus.Text = _DAL.GetDatabaseUserMode();
                // The change link is shown for any mode text other than exactly "MULTI_USER".
                lnkChangeUserMode.Visible = labelUserModeStatus.Text != "MULTI_USER";
            }
        }

        /// <summary>
        /// Refresh paints the label at once, and DoEvents lets the rest of the form catch up,
        /// because callers keep the UI thread busy straight afterwards.
        /// </summary>
        private void ShowStatus(string text)
        {
            this.lblSystemBusy.Text = text;
            this.lblSystemBusy.Refresh();
            Application.DoEvents();
        }

        /// <summary>
        /// Persists the version and both CP values through _versionManager before touching the
        /// label. If the write throws, the label keeps the old version and the exception reaches
        /// the caller.
        /// </summary>
        private void UpdateDatabaseVersion(string version, string versionDisplay, string cp, string webCP)
        {
            Logger.LogToFile(string.Format("Updating database version to {0}...", versionDisplay));
            
            this._versionManager.WriteDBVersion(version, cp, webCP);

            lblCurrentDBVersion.Text = versionDisplay;
            Logger.LogToFile(string.Format("Database version updated."));
            
            Application.DoEvents();
        }

        /// <summary>
        /// Sets the tab in code and then raises its matching panel through ShowDescriptionPanel.
        /// </summary>
        private void ShowTab(int selectedIndex)
        {
            this.tabControl1.SelectedIndex = selectedIndex;
            ShowDescriptionPanel();
            Application.DoEvents();
        }


        /// <summary>
        /// Disables every tab page whose name differs from callerTabPageName, comparing without
        /// regard to case. The caller's own page keeps its current state, and EnableAllTabPages
        /// turns all pages back on.
        /// </summary>
        private void ChangeTabPagesEnabledState(string callerTabPageName, bool abStatus)
        {
            foreach (TabPage tpage in this.tabControl1.TabPages)
            {
                if (tpage.Name.ToUpper() != callerTabPageName.ToUpper())
                    tpage.Enabled = false;
            }
        }

        private void EnableAllTabPages()
        {
            foreach (TabPage tpage in this.tabControl1.TabPages)
            {
                tpage.Enabled = true;
            }
        }


        /// <summary>
        /// Fetches the update list that matches the current database version range into the temp
        /// folder. It then parses the list into _availableDBUpdates, shows it in the grid and
        /// restarts the selection count.
        /// </summary>
        private void CheckForDatabaseUpdates()
        {

            // clear available update list
            this._availableDBUpdates.Clear();
            this.pnlSystemBusy.Visible = true;
            string updateListRemoteFile;
            string updateListLocalFile;
            bool isZeroRangeVersion;

            // minor part of the data version starts with 0, i.e. 1.0x.x
            isZeroRangeVersion = this._dataVersion.Substring(3, 3).StartsWith("0");

            Logger.LogToFile(string.Format("Downloading update list..."));
            ShowStatus(string.Format("Downloading update list..."));

            // Chooses the list by the minor part of the version. For a _dataVersion of
            // "001049000", Substring(3, 3) is "049", which starts with "0" and selects
            // Updates.lst. For "001100000" it is "100", which selects Updates_100.lst.
            // _dataVersion must have at least six characters, or Substring throws.
            if (isZeroRangeVersion)
            {
                updateListRemoteFile = "Updates\\Updates.lst";
                updateListLocalFile = Path.Combine(AppContext.ApplicationTempPath, "Updates.lst");
            }
            else
            {
                updateListRemoteFile = "Updates\\Updates_100.lst";
                updateListLocalFile = Path.Combine(AppContext.ApplicationTempPath, "Updates_100.lst");
            }


            // Every download in this file first records its caller here.
            _currentDownloadCaller = DownloadCaller.DatabaseUpdate;
            // The local list is read right after this call, so the download must be complete by
            // the time it returns. Any exception it throws leaves the method before the list is
            // replaced.
            _downloader.Download(updateListRemoteFile, updateListLocalFile, false);

            Logger.LogToFile(string.Format("Update list downloaded successfully."));
            ShowStatus(string.Format("Update list downloaded successfully."));


            Logger.LogToFile(string.Format("Processing update list..."));
            ShowStatus(string.Format("Processing update list..."));

            // get list of updates available
            this._availableDBUpdates = GetUpdatesTable(updateListLocalFile, false);

            Logger.LogToFile(string.Format("Update list processed."));
            ShowStatus(string.Format("Update list processed."));

            // show updates available
            ShowInGrid();
            // The selection counter restarts at zero for the freshly loaded list.
            this._selectedUpdateCount = 0;

        }


        /// <summary>
        /// Downloads ThirdPartyAssemblies.lst and fills _availableThirdPartyUpdates. With allFiles
        /// set, every listed file is offered. Otherwise only files missing locally, or whose local
        /// write time is older than the listed time, are offered. The result is bound to
        /// bsThirdPartyFileList, and its row count is shown in lblApplicableTPUpdateCount.
        /// </summary>
        private void CheckForDependencyFiles(bool allFiles)
        {
            Logger.LogToFile(string.Format("Downloading dependency assembly list..."));
            ShowStatus(string.Format("Downloading dependency assembly list..."));

            string thirdPartyRemoteFile = "Updates\\ThirdPartyAssemblies.lst"; // name must be always ThirdPartyAssemblies.lst
            string thirdPartyLocalFile = Path.Combine(AppContext.ApplicationTempPath, "ThirdPartyAssemblies.lst");

            _currentDownloadCaller = DownloadCaller.ThirdPartyList;
   
            _downloader.Download(thirdPartyRemoteFile, thirdPartyLocalFile, false);


            Logger.LogToFile(string.Format("Dependency assembly list downloaded successfully."));
            ShowStatus(string.Format("Dependency assembly list downloaded successfully."));

            // Turns a download that left no file into an exception before any parsing or progress
            // reset happens.
            if (!File.Exists(thirdPartyLocalFile))
                throw new Exception(string.Format("Dependency update list was not sucessfuly downloaded."));

            ResetDownloadProgressBar(100, string.Format("Download progress..."));
            ResetApplyProgressBar(0, "Apply progress...");


            // Emptied before reading, so rows from an earlier check are not carried over.
            this._availableThirdPartyUpdates.Clear();
            string line;
            string fileName;
            string fileLength;
            string localFile;
            DateTime localFileLastWriteTime;
            DateTime remoteFileLastWriteTime;
            string[] fileDetails;

            Logger.LogToFile(string.Format("Processing dependency assembly list..."));
            ShowStatus(string.Format("Processing dependency assembly list..."));

            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile(string.Format("Starting to read dependency list from {0}...", thirdPartyLocalFile));
                // The using block closes the reader even when a malformed line throws partway
                // through.
                using (StreamReader srThirdParty = new StreamReader(thirdPartyLocalFile))
                {
                    while ((line = srThirdParty.ReadLine()) != null)
                    {
                        // Each non-empty line holds comma-separated fields: a file name, two
                        // yyyyMMddHHmmss time stamps, then a size in bytes. A line with fewer
                        // fields, or with a bad time or number, throws. That ends the read and
                        // leaves the rows added so far in the table.
                        if (!string.IsNullOrEmpty(line))
                        {
                            Logger.LogToFile(string.Format("Read line: {0}", line));
                            fileDetails = line.Split(',');
                            fileName = fileDetails[0];

                            // convert string to date format (yyyyMMddHHmmss --> DateTime
                            localFileLastWriteTime = DateTime.ParseExact(fileDetails[1], "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                            // ParseExact yields times of unspecified kind, which ToLocalTime
                            // treats as UTC. The comparison with File.GetLastWriteTimeUtc below
                            // also reads them as UTC.
                            remoteFileLastWriteTime = DateTime.ParseExact(fileDetails[2], "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

                            localFile = Path.Combine(AppContext.ApplicationPath, fileName);
                            // Integer division gives whole units of 1024 bytes: 2,048,000 bytes
                            // becomes 2000, shown as "2000 KB", and anything under 1024 bytes
                            // becomes 0.
                            long fileLen = long.Parse(fileDetails[3]) / 1024;
                            fileLength = fileLen + " KB";
                            if (!allFiles)
                            {
                                // A name with no file under AppContext.ApplicationPath is always
                                // offered.
                                if (!File.Exists(localFile))
                                {
                                    // check and add for files not exist is the local folder
                                    this._availableThirdPartyUpdates.AddThirdPartyFileListRow(fileName, localFileLastWriteTime.ToLocalTime(), remoteFileLastWriteTime.ToLocalTime(), fileLen, "", fileLength);
                                }
                                else
                                {
                                    // check and add for files with different LastWriteTime between local and remote version
                                    if (File.GetLastWriteTimeUtc(localFile) < remoteFileLastWriteTime)
                                        this._availableThirdPartyUpdates.AddThirdPartyFileListRow(fileName, localFileLastWriteTime.ToLocalTime(), remoteFileLastWriteTime.ToLocalTime(), fileLen, "", fileLength);
                                }
                            }
                            else
                            {
                                // With allFiles set, nothing on disk is checked, and every listed
                                // line becomes a row.
                                this._availableThirdPartyUpdates.AddThirdPartyFileListRow(fileName, localFileLastWriteTime.ToLocalTime(), remoteFileLastWriteTime.ToLocalTime(), fileLen, "", fileLength);
                            }
                        }
                    }
                }
                Logger.LogToFile(string.Format("Dependency assembly list processed."));
                ShowStatus(string.Format("Dependency assembly list processed."));
            }
            finally
            {
                Logger.IndentLevel--;
            }

            // show updates available
            this.lblApplicableTPUpdateCount.Text = this._availableThirdPartyUpdates.Rows.Count.ToString();
            // Rebinding after the loop shows the complete list at once, instead of row by row
            // while parsing.
            this.bsThirdPartyFileList.DataSource = this._availableThirdPartyUpdates;

        }


        /// <summary>
        /// Loads the patches not yet installed from the local database into a fresh
        /// CustomPatchDataTable and binds it to bsCustomPatch. With no rows it shows a message and
        /// returns before rebinding, so the grid keeps its previous source. Errors are shown to the
        /// user and not rethrown.
        /// </summary>
        private void CheckForCustomPatches()
        {
            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile(string.Format("Reading available patches that are not yet installed..."));
                // Only the first table of the returned DataSet is used, both for the rows and for
                // the count.
                DataSet ds = _DAL.GetUninstalledCustomPatches_Local();

                this._availableCustomPatches = new AutoUpdateCollection.CustomPatchDataTable();
                this._availableCustomPatches.Merge(ds.Tables[0]);
                if (ds.Tables[0].Rows.Count == 0)
                {
                    Program.ShowMessage("No patches are available for execution.", MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
                    return;
                }

                Logger.LogToFile(string.Format("{0} patches found that are not yet executed.", ds.Tables[0].Rows.Count));
                this.bsCustomPatch.DataSource = this._availableCustomPatches;
            }
            catch (Exception ex)
            {
                Program.ShowException("Error occured while reading available patches.", ex);
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        /// <summary>
        /// Applies each selected patch in turn. The stored DataFile bytes are written as a zip into
        /// a per-patch temp folder and extracted, and the DBPatch.sql at its root is run through
        /// RunSQLScript. Each outcome is recorded with UpdatePatchCirculationStatus_Local, using a
        /// timestamp taken before the run: -10 for a missing or failed script and 30 for success.
        /// </summary>
        private void ApplyPatches(AutoUpdateCollection.CustomPatchRow[] selectedPatches)
        {
            string zipFilePath = "";
            string patchFilePath = "";
            string fileName = "";
            string runOutputFilePath = "";

            try
            {
                Logger.IndentLevel++;
                int totalRows = selectedPatches.Length;
                int currentRow = 0;
                foreach (AutoUpdateCollection.CustomPatchRow patch in selectedPatches)
                {
                    currentRow ++;
                    // The folder is named by PatchId under _tempPath, so each patch works in its
                    // own directory.
                    patchFilePath = Path.Combine(this._tempPath, patch.PatchId.ToString());
                    Logger.LogToFile(string.Format("Creating directory {0}...", patchFilePath));

                    // A folder left from an earlier run is removed first, so the extraction holds
                    // only this patch's files.
                    if (Directory.Exists(patchFilePath))
                    {
                        DirectoryInfo current = new DirectoryInfo(patchFilePath);
                        DeleteFileSystemInfo(current);
                    }

                    Directory.CreateDirectory(patchFilePath);

                    // Takes the first row of the first table and casts its DataFile column
                    // straight to a byte array.
                    byte[] patchData = (byte[])_DAL.GetUninstalledCustomPatchData_Local(patch.PatchId).Tables[0].Rows[0]["DataFile"];

                    zipFilePath = Path.Combine(patchFilePath, patch.PatchId + ".zip");

                    Logger.LogToFile(string.Format("Creating zip {0} to {1}.", zipFilePath, patchFilePath));
                    WriteToZipFile(patchData, zipFilePath);

                    Logger.LogToFile(string.Format("Extracting zip {0} to {1}.", zipFilePath, patchFilePath));
                    // Existing files are overwritten without prompting, which matters if the zip
                    // repeats a name.
                    Unzip(zipFilePath, patchFilePath, ExtractExistingFileAction.OverwriteSilently);
       
                     
                    fileName = "DBPatch.sql";
                    DateTime patchProcessDateTime = DateTime.Now;

                    // patchFilePath now names the script inside the extracted folder rather than
                    // the folder itself.
                    patchFilePath = Path.Combine(patchFilePath, fileName);

                    // A patch without DBPatch.sql is marked -10 and skipped. Its UpdateStatus is
                    // left as it was, so the finally block keeps it in the list.
                    if (!File.Exists(patchFilePath))
                    {
                        Logger.LogToFile(string.Format("Custom patch file (DBPatch.sql) not found in {0}...", patchFilePath));
                        _DAL.UpdatePatchCirculationStatus_Local(patchProcessDateTime, -10, patch.PatchId);
                        continue;
                    }

                    // patch is valid
                    try
                    {
                        Logger.LogToFile(string.Format("Applying patch id {0}...", patch.PatchId));
                        // The output file is named after PatchName, so two patches with the same
                        // name write to the same file.
                        runOutputFilePath = Path.Combine(AppContext.ScriptRunOutputPath, patch.PatchName + "_ScriptOutput.txt");
                        this.RunSQLScript(patchFilePath, runOutputFilePath);
                        _DAL.UpdatePatchCirculationStatus_Local(patchProcessDateTime, 30, patch.PatchId);
                        patch.UpdateStatus = "Applied";
                        Logger.LogToFile(string.Format("Patch id {0} applied successfully.", patch.PatchId));

                    }
                    catch (Exception ex)
                    {
                        // A script failure affects only this patch: it is logged, marked -10 and
                        // "Failed", and the loop moves on to the next one.
                        Logger.LogToFile(string.Format("Failed to apply patch id {0}...", patch.PatchId));
                        Logger.LogError(ex);
                        _DAL.UpdatePatchCirculationStatus_Local(patchProcessDateTime, -10, patch.PatchId);
                        patch.UpdateStatus = "Failed";
                        continue;
                    }
                }


            }
            catch (Exception ex)
            {
                // Errors outside the per-script try, such as a failed extraction or a missing data
                // row, stop the remaining patches and are reported in a message box.
                Logger.LogError(ex);
                string message = "AutoUpdate encountered some errors while applying one or more patches. Please see the log file for detail.\n\nError message as below:\n" + ex.Message;
                System.Windows.Forms.MessageBox.Show(message, "Error", System.Windows.Forms.MessageBoxButtons.OK);
            }
            finally
            {
                Logger.IndentLevel--;
                // Rows whose status reads "Applied", in any case, are deleted whether the loop
                // finished or stopped early. Only pending or failed patches stay on screen.
                foreach (AutoUpdateCollection.CustomPatchRow patch in selectedPatches)
                {
                    if (patch.UpdateStatus.ToUpper() == "APPLIED")
                        patch.Delete();
                }
            }
        }

        /// <summary>
        /// Downloads the PDF release note for the version in bsUpdates.Current and opens it. The
        /// _autoUpdateIsBusy flag turns away a second request, or any other busy operation, with
        /// BUSYMESSAGE.
        /// </summary>
        private void DownloadAndViewReleaseNote()
        {

            if (_autoUpdateIsBusy)
            {
                Program.ShowMessage(BUSYMESSAGE, MessageBoxIcon.Exclamation);
                return;
            }

            try
            {
                Logger.IndentLevel++;
                this._autoUpdateIsBusy = true;
                pnlSystemBusy.Visible = true;

                ShowStatus(string.Format("Downloading Release Note..."));

                // With no current row nothing is downloaded, and the finally block still clears
                // the busy state.
                if (bsUpdates.Current != null)
                {
                    AutoUpdateCollection.UpdateListRow updateRow = (AutoUpdateCollection.UpdateListRow)((DataRowView)bsUpdates.Current).Row;

                    Logger.LogToFile(string.Format("Downloading release note for version {0}...", updateRow.VersionDisplay));

                    _currentDownloadCaller = DownloadCaller.DatabaseUpdate;

                    // The remote and local file names are both the raw Version value plus ".pdf".
                    string version = updateRow.Version + ".pdf";

                    string remoteDownloadFile = Path.Combine(AppContext.RemoteReleaseNotesPath, version);
                    string localDownloadFile = Path.Combine(AppContext.DownloadedReleaseNotesPath, version);

                    this._downloader.Download(remoteDownloadFile, localDownloadFile, false);

                    Logger.LogToFile(string.Format("Download successful."));
                    Logger.LogToFile("Starting registered PDF viewer...");
                    // The downloaded document path itself is passed as the process file name. Any
                    // failure to start it is logged and shown by the catch below.
                    Process p = new Process();
                    p.StartInfo.FileName = localDownloadFile;
                    p.Start();
                }
                
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);

                Program.ShowException("Error occured while viewing release notes.", ex);
            }
            finally
            {
                Logger.IndentLevel--;
                this._autoUpdateIsBusy = false;
                pnlSystemBusy.Visible = false;
            }
        }


        /// <summary>
        /// This is a core function.
        /// </summary>
        private void DownloadAndApplyDBUpdates(AutoUpdateCollection.UpdateListRow[] selectedRows, out bool updateWasStarted)
        {
            // Downloads and runs each selected database update script in order, updating row
            // status and the grid as it goes. Nothing is downloaded until no other user or
            // application is connected and both PowerShell and SQLCMD checks pass. Declining any
            // of these returns with updateWasStarted false. A failed update marks its row, opens
            // the script output and the log in Notepad, and rethrows, so later rows are not
            // attempted.
            _updateInProgress = true;
            updateWasStarted = true;

            // Repeats the connection check until nobody else is connected. Abort or Cancel in the
            // dialog leaves the method, and any other result checks again.
            while(true)
            {
                // check for other users
                Logger.LogToFile(string.Format("Checking if any user or other applications are using the database (except AutoUpdate)..."));
                DataTable dt = GetConnectedUsersAndApplications(true, false);


                Logger.LogToFile(string.Format("Total connected users and applications: {0}.", dt.Rows.Count));

                if (dt.Rows.Count > 0)
                {
                    Logger.LogToFile(string.Format("Users and applications are found connected. Cannot proceed."));
                    DisplayConnectedUser dcu = new DisplayConnectedUser(dt);
                    DialogResult dr = dcu.ShowDialog();
                    dcu.Dispose();
                    if (dr == System.Windows.Forms.DialogResult.Abort || dr == System.Windows.Forms.DialogResult.Cancel)
                    {
                        updateWasStarted = false;
                        return;
                    }
                }
                else
                {
                    break;
                }
            }


            // The tool checks come after the connection check, so an external user may have been
            // asked to disconnect before a missing tool stops the update.
            if (!IsPowerShellInstalled())
            {
                Program.ShowMessage("PowerShell installation is not found. Please install PowerShell from TORDARIX POS Installation disc or download from http://support.microsoft.com/kb/968929", MessageBoxIcon.Exclamation);
                updateWasStarted = false;
                return;
            }

            if (!IsSQLCMDAccessible())
            {
                Program.ShowMessage("SQLCMD utility is not accessible. Please make sure that the path to SQLCMD utility is set in environment variable (PATH).", MessageBoxIcon.Exclamation);
                updateWasStarted = false;
                return;
            }

            Logger.LogToFile(string.Format("Start downloading and applying patches from web..."));
            Logger.LogToFile(string.Format("Database updates will be downloaded at {0}", AppContext.DownloadedDBUpdatesPath));


            string fileName = "";
            int totalAppliedPatches = 0;
            AutoUpdateCollection.UpdateListRow currentRow = null;
            try
            {
                Logger.IndentLevel++;
                // Rows stay in the table during the loop and are deleted only in finally, so the
                // indexes from Find and the scroll position remain valid while updates run.
                foreach (AutoUpdateCollection.UpdateListRow row in selectedRows)
                {
                    currentRow = row;
                    int rowIndex = bsUpdates.Find("Version", row.Version);

                    if (rowIndex >= 0)
                    {
                        this.dgvUpdates.Rows[rowIndex].Selected = true;
                        Application.DoEvents();
                    }

                    // The script name is the raw Version plus ".SQL", used for both the remote and
                    // the local path.
                    fileName = row.Version + ".SQL";
                    string remoteDownloadFile = Path.Combine(AppContext.RemoteDBUpdatesPath, fileName);
                    string localDownloadFile = Path.Combine(AppContext.DownloadedDBUpdatesPath, fileName);

                    Logger.LogToFile(string.Format("Downloading database update for version {0}...", row.VersionDisplay));
                    // The status text changes in step: Downloading, Downloaded, Applying, then
                    // Applied. The catch sets it to "Failed" for the row being worked on.
                    row.Status = "Downloading...";

                    _currentDownloadCaller = DownloadCaller.DatabaseUpdate;

                    this._downloader.Download(remoteDownloadFile, localDownloadFile, false);

                    Logger.LogToFile(string.Format("Download successful."));
                    row.Status = "Downloaded";
                    Application.DoEvents();

                    Logger.LogToFile(string.Format("Applying database update for version {0}...", row.VersionDisplay));
                    row.Status = "Applying";
                    if (rowIndex >= 0)
                        this.dgvUpdates.Rows[rowIndex].Selected = true;

                    // Any exception from RunSQL goes straight to the catch, which marks this row
                    // "Failed", so the "Applied" status and the version write are skipped for it.
                    RunSQL(row.Version, localDownloadFile);

                    row.Status = "Applied";

                    totalAppliedPatches ++;

                    // Scrolls so the previous row stays at the top. After the first update the
                    // index is 0, and after the third it is 2.
                    dgvUpdates.FirstDisplayedScrollingRowIndex = totalAppliedPatches - 1; // using -1 to see previous one.
                    lblAppliedUpdateCount.Text = totalAppliedPatches.ToString();
                    Logger.LogToFile(string.Format("Apply successful."));

                    Application.DoEvents();

                    // update DB version only for releases below 001049000
                    int versionVsV100 = string.Compare(row.Version, "001049000", true, CultureInfo.InvariantCulture);
                    // string.Compare is a case-insensitive text comparison here. For example,
                    // "001048000" sorts before "001049000", so its version is written. This
                    // matches numeric order only when both strings have equal length with leading
                    // zeros.
                    if (versionVsV100  < 0) 
                    {
                        UpdateDatabaseVersion(row.Version, row.VersionDisplay, row.CP);
                    }
                }

                // Versions are reloaded once after the whole batch, which also recomputes the
                // software mismatch display.
                RefreshVersions(false);

                // Migration is checked only after every selected update has applied without error.
                if (IsMigrationRequired())
                    CheckForMigration();

            }
            catch (Exception ex)
            {
                // currentRow stays null only if the loop never reached a row, for example with an
                // empty selection, so the second branch covers errors from the steps after the
                // loop.
                if (currentRow != null)
                {
                    currentRow.Status = "Failed";
                    string message = string.Format("Error occured while downloading or applying update {0}. The script output and the update log will now be opened for viewing.", currentRow.VersionDisplay);
                    Logger.LogToFile(message);
                    Logger.LogError(ex);
                    Program.ShowMessage(message, MessageBoxIcon.Error);

                    // open script run output file
                    try
                    {
                        string runOutputFile = Path.Combine(AppContext.ScriptRunOutputPath, currentRow.Version + "_ScriptOutput.txt");
                        // Notepad is started through the shell. If it cannot start, a warning is
                        // shown and the log file is still tried next.
                        ProcessStartInfo notepadproc = new ProcessStartInfo();
                        notepadproc.UseShellExecute = true;
                        notepadproc.FileName = "Notepad.exe";
                        notepadproc.Arguments = runOutputFile;
                        Process.Start(notepadproc);
                    }
                    catch (Exception ex2)
                    {
                        Program.ShowMessage("Error occured while trying to open script output file.\n\n" + ex2.Message, MessageBoxIcon.Warning);
                    }

                    // open log file
                    try
                    {
                        ProcessStartInfo notepadproc = new ProcessStartInfo();
                        notepadproc.UseShellExecute = true;
                        notepadproc.FileName = "Notepad.exe";
                        notepadproc.Arguments = Logger.LogFilePath;
                        Process.Start(notepadproc);
                    }
                    catch (Exception ex2)
                    {
                        Program.ShowMessage("Error occured while trying to open log file.\n\n" + ex2.Message, MessageBoxIcon.Warning);
                    }

                    // re-throw
                    throw;
                    
                }
                else
                {
                    string message = string.Format("Error occured while attempting to apply database updates. The update log will now be opened for viewing.");
                    Logger.LogToFile(message);
                    Logger.LogError(ex);
                    Program.ShowMessage(message, MessageBoxIcon.Error);

                    // open log file
                    try
                    {
                        ProcessStartInfo notepadproc = new ProcessStartInfo();
                        notepadproc.UseShellExecute = true;
                        notepadproc.FileName = "Notepad.exe";
                        notepadproc.Arguments = Logger.LogFilePath;
                        Process.Start(notepadproc);
                    }
                    catch (Exception ex2)
                    {
                        Program.ShowMessage("Error occured while trying to open log file.\n\n" + ex2.Message, MessageBoxIcon.Warning);
                    }

                    // re-throw
                    throw;
                }
            }
            finally
            {
                // Runs after success and after failure alike. It clears the in-progress flag and
                // deletes rows marked Applied, so a retry offers only the rest, and it sends the
                // mail report every time.
                this._updateInProgress = false;
                Logger.IndentLevel--;

                // clean the updated rows from grid
                foreach (AutoUpdateCollection.UpdateListRow row in selectedRows)
                {
                    if (row.Status.ToUpper() == "APPLIED")
                        row.Delete();
                }

                // send email report
                AutoUpdateErrorMailSender mailer = new AutoUpdateErrorMailSender();
                mailer.Send();
            }
        }

    }

}
