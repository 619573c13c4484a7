/*
 * Handles the form's download-and-apply work: software packages, loose dependency files, the
 * update list, and replacement of the updater executable. Button handlers first check
 * `_autoUpdateIsBusy`, then disable their panel and the other tabs, check the service status and
 * call the worker methods; their finally blocks always clear the flag and re-enable the tabs. A
 * software update runs download, zip extraction into SWExtractPath, DeleteListOfFiles, CopyFolder
 * into ApplicationPath, then version write and publish. Workers log, show the error and rethrow,
 * so the calling handler decides what follows. `_downloader` is shared by every download and is
 * replaced whenever a source radio button is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using Ionic.Zip;
using System.Configuration;
using System.ServiceProcess;

namespace AutoUpdate2
{
    public partial class SelectOptions : Form
    {
        /// <summary>
        /// Runs five stages in order: download the package named after the head-office version,
        /// extract it, delete listed obsolete files, copy the extracted tree over ApplicationPath,
        /// then store and publish the version. Each stage logs, shows and rethrows its error, so a
        /// failure stops all later stages. For example, if extraction fails, no files are copied
        /// and the stored software version stays at its old value.
        /// </summary>
        void DownloadAndApplySoftware()
        {
            Ionic.Zip.ZipFile zipFile = new Ionic.Zip.ZipFile();

            // The padded version string names the package: a version V is fetched as V.zip, at the
            // same relative name under the remote and the local update paths.
            string hqSWVersion = _versionManager.GetDBVersion();
            // The unpadded form appears only in the error message below.
            string localSWVersion = GetUnpaddedVersion(hqSWVersion);

            string fileName = hqSWVersion + ".zip";
            string downloadSource = Path.Combine(AppContext.RemoteSWUpdatesPath, fileName);
            string downloadDestination = Path.Combine(AppContext.DownloadedSWUpdatesPath, fileName);

            // The download bar uses a 0–100 scale. The apply bar starts at 0 until the archive's
            // entry count is known.
            ResetDownloadProgressBar(100, string.Format("Downloading update package {0}...", fileName));
            ResetApplyProgressBar(0, "Apply progress...");

            try
            {
                long fileLengthToDownload = _downloader.GetFileSize(downloadSource);

                // Set before Download so the download progress reported through the shared
                // downloader is attributed to the software update.
                _currentDownloadCaller = DownloadCaller.SoftwareUpdate;

                _downloader.Download(downloadSource, downloadDestination, true);

                SetDownloadProgressBar(100, "Update package downloaded", null);
            }
            catch (Exception ex)
            {
                ResetDownloadProgressBar(100, string.Format("Downloading update package {0} failed.", fileName));
                Logger.LogError(ex);
                Program.ShowException(string.Format("Error occured while getting downloading update package for version {0} from update server.", localSWVersion), ex);
                // The rethrow reaches btnDownloadAndApplySW_Click, whose catch opens the log and
                // skips RefreshVersions.
                throw;
            }

            try
            {
                // The empty instance created at the top is released before the variable is pointed
                // at the downloaded archive.
                zipFile.Dispose();
                zipFile = ZipFile.Read(downloadDestination);
                // The handler is attached only for this extraction and is detached again in the
                // finally block below.
                zipFile.ExtractProgress += zipFile_ExtractProgress;
                // The apply bar's maximum is the number of archive entries, so extraction progress
                // is counted in entries, not bytes.
                ResetApplyProgressBar(zipFile.Entries.Count, "Extracting files...");
                // Files already in SWExtractPath from an earlier package are overwritten without
                // prompting, so a retried update extracts cleanly over its own leftovers.
                zipFile.ExtractAll(AppContext.SWExtractPath, ExtractExistingFileAction.OverwriteSilently);
                SetApplyProgressBar(zipFile.Entries.Count, "Files extracted");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Error occured while extracting update package.", ex);
                throw;
            }
            finally
            {
                // This runs on both success and failure. The handler is removed and the archive
                // handle is released before the copy stage touches the files.
                zipFile.ExtractProgress -= zipFile_ExtractProgress;
                zipFile.Dispose();
                zipFile = null;
            }

            // This must follow extraction, because the deletion list is read from SWExtractPath,
            // where the package has just been unpacked.
            DeleteListOfFiles();

            try
            {
                // The flag is true only while files are being copied. The finally block resets it
                // even when CopyFolder throws.
                _updateInProgress = true;

                string warningMessage = "File copying is about to start. Please ensure the following:\n\n" +
                                        "1. No user is connected to the system.\n" +
                                        "2. TORDARIX POS application files are not in use by any application.\n";

                Program.ShowMessage(warningMessage, MessageBoxIcon.Warning);

                CopyFolder(AppContext.SWExtractPath,
                           AppContext.ApplicationPath,
                           CopyFolderCaller.SoftwareUpdate);

                // Reached only if CopyFolder returned normally, so a failed copy never records the
                // new version locally.
                _versionManager.WriteSWVersion(hqSWVersion);

                // Shows the new version immediately. DoEvents lets the label repaint while this
                // method is still running on the UI thread.
                lblCurrentSWVersion.Text = GetUnpaddedVersion(hqSWVersion);

                Application.DoEvents();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Error occured while updating software files.", ex);
                throw;
            }
            finally
            {
                _updateInProgress = false;
            }

            try
            {
                // Publishing comes last. If it fails, the error is rethrown even though the files
                // and the local version record are already updated.
                _versionManager.PublishSelfVersion();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Error occured while publishing self version to web database.", ex);
                throw;
            }
        }

        /// <summary>
        /// Downloads every row of `_availableThirdPartyUpdates` into the loose download folder and
        /// stamps each file with the row's timestamps. It then copies that folder over
        /// ApplicationPath and deletes every file it held. If CheckServiceRunningStatus reports the
        /// service running, the method returns after downloading: the files stay in the folder and
        /// nothing is copied or deleted. A later run then finds them already on disk and skips
        /// straight to the copy.
        /// </summary>
        void DownloadAndApplyDependency()
        {
            // Initialised to empty so the failure message in the catch has a value even when the
            // error happens before the first row is processed.
            string hqFilePath = "";
            string fileToDownload = "";
            string fileName = "";
            long fileSize;
            int downloadedFileCount = 0;
            bool filesDownloaded = false;

            try
            {
                ResetApplyProgressBar(0, "Apply progress...");

                foreach (AutoUpdateCollection.ThirdPartyFileListRow row in _availableThirdPartyUpdates)
                {
                    // `row.Name` is joined to both the remote and the local loose paths, so each
                    // file keeps the same relative name on both sides.
                    fileToDownload = Path.Combine(AppContext.RemoteThirdPartyAssembliesPathLoose, row.Name);
                    hqFilePath = Path.Combine(AppContext.DownloadedThirdPartyAssembliesPathLoose, row.Name);
                    fileName = Path.GetFileName(hqFilePath);
                    fileSize = row.Size;

                    ResetTPDownloadProgressBar(100, string.Format("Downloading file {0}...", fileName));

                    _currentDownloadCaller = DownloadCaller.ThirdPartyLoose;

                    // The status values are written into the bound row, so the grid shows each
                    // file's progress.
                    row.Status = "Downloading...";
                    // A file already present locally is not downloaded again. It is still marked
                    // "Downloaded", counted and re-stamped below.
                    if (!File.Exists(hqFilePath))
                        _downloader.Download(fileToDownload, hqFilePath, true);
                    row.Status = "Downloaded";

                    downloadedFileCount++;
                    // Scrolls the grid so the next row is visible. The check skips the last row,
                    // where an index equal to RowCount would be out of range. With 3 rows, the
                    // grid scrolls to index 1, then 2, and does not scroll after the third file.
                    if (downloadedFileCount != dgvTP.RowCount)
                    {
                        dgvTP.FirstDisplayedScrollingRowIndex = downloadedFileCount;
                    }

                    SetTPDownloadProgressBar(100, "File downloaded", null);

                    try
                    {
                        // The timestamps come from the update list row. Any failure here is
                        // swallowed, so a file whose times could not be set still counts as
                        // downloaded.
                        File.SetCreationTime(hqFilePath, row.CreatedOn);
                        File.SetLastWriteTime(hqFilePath, row.LastModifiedOn);
                    }
                    catch (Exception)
                    {
                    }

                    // Becomes true once at least one row completes. With an empty update list it
                    // stays false and the copy block below does nothing.
                    filesDownloaded = true;
                }
            }
            catch (Exception ex)
            {
                ResetTPDownloadProgressBar(100, string.Format("Downloading file {0} failed.", hqFilePath));
                Logger.LogError(ex);
                Program.ShowException("Error occured while extracting update package.", ex);
                throw;
            }

            bool serviceIsRunning = false;

            // The service check sits between download and copy. If it reports running, the method
            // returns here and the downloaded files are kept for the next attempt.
            CheckServiceRunningStatus(out serviceIsRunning);

            if (serviceIsRunning) return;

            // Uses the same SWExtractPath deletion list, keyed by `_swVersion`, as the software
            // update path.
            DeleteListOfFiles();

            try
            {
                _updateInProgress = true;

                if (filesDownloaded)
                {
                    string warningMessage = "Dependency file copying is about to start. Please ensure the following:\n\n" +
                                            "1. No user is connected to the system.\n" +
                                            "2. TORDARIX POS application files are not in use by any application.\n";

                    Program.ShowMessage(warningMessage, MessageBoxIcon.Warning);

                    CopyFolder(AppContext.DownloadedThirdPartyAssembliesPathLoose,
                               AppContext.ApplicationPath,
                               CopyFolderCaller.ThirdPartyFilesUpdate);

                    // Cleared only after a successful copy, so `Rows.Count` reads zero afterwards
                    // and the list is not offered again.
                    _availableThirdPartyUpdates.Clear();
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Error occured while extracting update package.", ex);
                throw;
            }
            finally
            {
                _updateInProgress = false;
            }

            // Reached only when the copy stage returned normally; a throw above leaves the
            // downloads in place. AllDirectories removes files in subfolders, but the folders
            // themselves remain.
            string[] filesToDelete = System.IO.Directory.GetFiles(AppContext.DownloadedThirdPartyAssembliesPathLoose, "*.*", SearchOption.AllDirectories);

            foreach (string file in filesToDelete)
            {
                System.IO.File.Delete(file);
            }
        }

        /// <summary>
        /// Reads the update list, one comma-separated line per version, and returns the rows newer
        /// than `_dataVersion` that this updater build can apply. Fields are: padded version,
        /// release-notes CP, DB patch flag, file patch flag, yyyyMMdd release date, description, an
        /// optional required updater version (default 1), and an optional web CP. In cut-off mode,
        /// versions after the fixed cut-off string are dropped. Otherwise, rows whose CP is after
        /// `_parentCP`, or whose version is after `_enforcedVersion`, are dropped. A malformed line
        /// throws out of the method; the finally block only restores the log indent.
        /// </summary>
        AutoUpdateCollection.UpdateListDataTable GetUpdatesTable(string updateListFile, bool updatesUptoCutOffVersion)
        {
            string versionString;
            string versionStringUnpadded;
            string releaseNotesCP, autoUpdateVersion, strDBPatchPresent, strFilePatchPresent;
            string webCP;
            int dbPatchPresent, filePatchPresent;
            decimal autoUpdateVersionNumber;
            DateTime releaseDate;
            string description;
            AutoUpdateCollection.UpdateListDataTable availableUpdateTable = new AutoUpdateCollection.UpdateListDataTable();

            // The existence check comes before IndentLevel is raised, so this throw cannot leave
            // the log indent unbalanced.
            if (!File.Exists(updateListFile)) throw new Exception(string.Format("{0} is not available.", updateListFile));

            strDBPatchPresent = "";
            strFilePatchPresent = "";

            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile(string.Format("Starting to read update list from {0}...", updateListFile));
                using (StreamReader sr = new StreamReader(updateListFile))
                {
                    while ((versionString = sr.ReadLine()) != null)
                    {
                        // Blank lines are skipped. A line with fewer than six fields throws
                        // IndexOutOfRangeException and aborts the whole read.
                        if (string.IsNullOrEmpty(versionString)) continue;
                        Logger.LogToFile(string.Format("Read line: {0}", versionString));
                        string[] lineItems = versionString.Split(new char[] { ',' });

                        versionString = lineItems[0];
                        versionStringUnpadded = GetUnpaddedVersion(lineItems[0]);
                        releaseNotesCP = lineItems[1];

                        // Only the value 1 counts as "Yes". Any other integer, such as 0 or 2, is
                        // displayed as "No" but is stored unchanged in the row.
                        dbPatchPresent = int.Parse(lineItems[2]);
                        strDBPatchPresent = dbPatchPresent == 1 ? "Yes" : "No";

                        filePatchPresent = int.Parse(lineItems[3]);
                        strFilePatchPresent = filePatchPresent == 1 ? "Yes" : "No";

                        // Release date
                        int year = int.Parse(lineItems[4].Substring(0, 4));
                        int month = int.Parse(lineItems[4].Substring(4, 2));
                        int date = int.Parse(lineItems[4].Substring(6, 2));
                        // The date field must start with at least eight digits: characters 1–4 are
                        // the year, 5–6 the month, 7–8 the day. An impossible month or day throws
                        // from the DateTime constructor.
                        releaseDate = new DateTime(year, month, date);

                        description = lineItems[5];
                        // A line with six fields gets updater version 1, so it is never filtered
                        // out by the AUTO_UPDATE_VERSION check unless that constant is below 1.
                        if (lineItems.Length < 7)
                            autoUpdateVersionNumber = 1;
                        else
                            autoUpdateVersionNumber = decimal.Parse(lineItems[6]);

                        // The web CP is read only when there are exactly eight fields. A line with
                        // nine or more fields gets an empty value.
                        webCP = lineItems.Length == 8 ? lineItems[7] : "";

                        int compareVersionResult = 0;
                        // Versions are compared as text, not numbers, so order is only correct for
                        // equal-length zero-padded strings. For example, "002001000" sorts after
                        // "001009000", but unpadded "10.0" would sort before "2.1". Equal versions
                        // are skipped, since only a result greater than 0 passes.
                        compareVersionResult = string.Compare(versionString, _dataVersion, true, System.Globalization.CultureInfo.InvariantCulture);
                        if (!(compareVersionResult > 0))
                        {
                            continue;
                        }

                        // Updates that need a newer updater than the running build are hidden
                        // rather than offered.
                        if (autoUpdateVersionNumber > AUTO_UPDATE_VERSION)
                        {
                            continue;
                        }

                        // This uses the two-argument, culture-sensitive and case-sensitive Compare
                        // overload, unlike the other comparisons here. A version equal to the
                        // cut-off is kept.
                        if (updatesUptoCutOffVersion && string.Compare(versionString, "001052000") > 0)
                        {
                            continue;
                        }

                        if (!updatesUptoCutOffVersion)
                        {
                            // A release-notes CP that sorts after the parent CP hides the update.
                            // Equal CPs pass.
                            int compareCPResult = string.Compare(releaseNotesCP, _parentCP, true, System.Globalization.CultureInfo.InvariantCulture);
                            if (compareCPResult > 0)
                            {
                                continue;
                            }

                            // With no enforced version set, no upper bound applies. Otherwise,
                            // versions equal to it pass and later ones are skipped.
                            if (!string.IsNullOrEmpty(_enforcedVersion))
                            {
                                int compareVersionResultAgainstEnforced = string.Compare(versionString, _enforcedVersion, true, System.Globalization.CultureInfo.InvariantCulture);
                                if (compareVersionResultAgainstEnforced > 0)
                                {
                                    continue;
                                }
                            }
                        }

                        AutoUpdateCollection.UpdateListRow newRow = availableUpdateTable.NewUpdateListRow();
                        newRow.VersionDisplay = versionStringUnpadded;
                        newRow.Version = versionString;
                        newRow.CP = releaseNotesCP;
                        newRow.DatabasePatchPresent = dbPatchPresent;
                        newRow.DatabasePatchPresentDisplay = strDBPatchPresent;
                        newRow.FilePatchPresent = filePatchPresent;
                        newRow.FilePatchPresentDisplay = strFilePatchPresent;
                        newRow.ReleaseDate = releaseDate;
                        newRow.Description = description;
                        newRow.AutoUpdateVersion = autoUpdateVersionNumber.ToString();
                        // ReleaseNotes holds fixed "View" text for the grid cell, not the content
                        // of the notes.
                        newRow.ReleaseNotes = "View";
                        newRow.WebCP = webCP;

                        availableUpdateTable.AddUpdateListRow(newRow);
                    }
                }
                Logger.LogToFile(string.Format("Update list reading completed."));
            }
            finally
            {
                Logger.IndentLevel--;
            }

            return availableUpdateTable;
        }

        /// <summary>
        /// Lists only top-level files in ApplicationPath, with name, folder, creation time and
        /// last-write time. Subfolders are not searched. Extensions are upper-cased before
        /// comparison, so ".txt", ".Log" and the like are excluded regardless of case.
        /// </summary>
        AutoUpdateCollection.FileListDataTable GetSoftwareFileList()
        {
            AutoUpdateCollection.FileListDataTable softwareFileList = new AutoUpdateCollection.FileListDataTable();
            string[] filesInMainPath = Directory.GetFiles(AppContext.ApplicationPath, "*.*", SearchOption.TopDirectoryOnly);

            DateTime createdOn, lastModifiedOn;
            string folderName;
            string fileName;

            foreach (string file in filesInMainPath)
            {
                if (Path.GetExtension(file).ToUpper() == ".TXT" || Path.GetExtension(file).ToUpper() == ".LOG")
                {
                    continue;
                }

                createdOn = File.GetCreationTime(file);
                lastModifiedOn = File.GetLastWriteTime(file);
                folderName = Path.GetDirectoryName(file);
                fileName = Path.GetFileName(file);

                softwareFileList.AddFileListRow(fileName, folderName, createdOn, lastModifiedOn);
            }

            return softwareFileList;
        }

        /// <summary>
        /// Downloads the updater version file into the temp path, reads it with
        /// ReadAutoUpdateVersion and returns true only when it is strictly greater than
        /// AUTO_UPDATE_VERSION. Download and parse errors propagate; btnCheckForDBUpdates_Click
        /// swallows them. The finally block restores the log indent even on the return path.
        /// </summary>
        bool IsNewAutoUpdateAvailable()
        {
            string fileToDownload, hqFilePath;
            decimal autoUpdateVersionHQ = 0.0m;

            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile(string.Format("Downloading AutoUpdate version file..."));
                fileToDownload = "Updates\\AutoUpdate\\AutoUpdate.version";
                hqFilePath = Path.Combine(AppContext.ApplicationTempPath, "AutoUpdate.version");

                _downloader.Download(fileToDownload, hqFilePath, false);
                Logger.LogToFile(string.Format("AutoUpdate version downloaded successfully."));

                autoUpdateVersionHQ = ReadAutoUpdateVersion(hqFilePath);

                return (autoUpdateVersionHQ > AUTO_UPDATE_VERSION);
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        /// <summary>
        /// Replaces AutoUpdate2.exe in ApplicationPath with the server copy, then marks a restart
        /// and exits the application. Because the download goes to the temp folder first, a failed
        /// download throws before the installed executable is touched.
        /// </summary>
        void DownLoadNewAutoUpdate()
        {
            string fileToDownload;
            string hqFilePath = "";

            try
            {
                Logger.IndentLevel++;
                fileToDownload = "Updates\\AutoUpdate\\AutoUpdate2.exe";
                hqFilePath = Path.Combine(AppContext.ApplicationPath, "AutoUpdate2.exe");

                Logger.LogToFile(string.Format("Downloading AutoUpdate file..."));

                ShowStatus(string.Format("Downloading new Auto Update utility..."));
                // The running program is mapped from hqFilePath: the new file takes its name instead of being written into it.
                string downloadedFilePath = Path.Combine(AppContext.ApplicationTempPath, "AutoUpdate2.exe");
                _downloader.Download(fileToDownload, downloadedFilePath, false);
                File.Delete(hqFilePath);
                // File.Move throws if the target exists, so the old executable is deleted first.
                File.Move(downloadedFilePath, hqFilePath);
                Logger.LogToFile(string.Format("AutoUpdate2.exe downloaded successfully."));
                ShowStatus(string.Format("Auto Update utility downloaded successfully."));

                Logger.LogToFile(string.Format("Starting to read AutoUpdate.exe from {0}...", hqFilePath));

                // Both restart markers are set before Application.Exit, so they are already in
                // place while the forms close.
                _applicationIsRestarting = true;
                AppDomain.CurrentDomain.SetData("RESTART", true);
                Application.Exit();
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        /// <summary>
        /// Reads only the first line of the file and parses it as a decimal using the current
        /// culture. For example, "2.5" gives 2.5 where '.' is the decimal separator. A missing
        /// file, or an empty first line, throws with a message instead of failing in Parse.
        /// </summary>
        decimal ReadAutoUpdateVersion(string versionFilePath)
        {
            if (!File.Exists(versionFilePath)) throw new Exception("TORDARIX AutoUpdate version information not found.");

            StreamReader sr = File.OpenText(versionFilePath);
            var line = sr.ReadLine();
            sr.Close();
            if (string.IsNullOrEmpty(line)) throw new Exception("TORDARIX AutoUpdate version information is damaged.");
            return decimal.Parse(line);
        }

        /// <summary>
        /// Deletes a file or directory tree depth-first. Attributes are reset to Normal first,
        /// because read-only entries would fail to delete. Children are removed before their
        /// directory, because a non-recursive DirectoryInfo.Delete throws on a non-empty directory.
        /// </summary>
        void DeleteFileSystemInfo(FileSystemInfo fsi)
        {
            fsi.Attributes = FileAttributes.Normal;
            var di = fsi as DirectoryInfo;

            if (di != null)
            {
                foreach (var dirInfo in di.GetFileSystemInfos())
                    DeleteFileSystemInfo(dirInfo);
            }

            fsi.Delete();
        }

        void WriteToZipFile(byte[] bytes, string zipFileName)
        {
            // FileMode.Create truncates an existing file, so the output contains only `bytes`.
            System.IO.FileStream fs = new System.IO.FileStream(zipFileName,
            System.IO.FileMode.Create, System.IO.FileAccess.Write);

            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fs);
            writer.Write(bytes);
            writer.Close();
        }

        /// <summary>
        /// Extracts a whole archive. The using block releases the archive file even when extraction
        /// throws.
        /// </summary>
        private void Unzip(string zipFileToRead, string extractLocation, ExtractExistingFileAction fileAction)
        {
            using (ZipFile zip = ZipFile.Read(zipFileToRead))
            {
                zip.ExtractAll(extractLocation, fileAction);
            }
        }

        /// <summary>
        /// Reads `FilesToDelete_&lt;_swVersion&gt;.txt` from SWExtractPath. Each line is a path
        /// relative to ApplicationPath, and only files that currently exist are queued. Each file
        /// is made writable, then deleted in a loop where a failure asks the user to Abort, Retry
        /// or Ignore. Abort throws, and the empty outer catch swallows that throw, so the rest of
        /// the list is skipped while the calling update continues. A missing list file means
        /// nothing is deleted.
        /// </summary>
        void DeleteListOfFiles()
        {
            string deleteFileList = Path.Combine(AppContext.SWExtractPath, string.Format("FilesToDelete_{0}.txt", _swVersion));

            List<string> filesToDelete = new List<string>();

            Logger.LogToFile("Checking existence of file deletion list...");
            if (File.Exists(deleteFileList))
            {
                try
                {
                    Logger.LogToFile("File deletion list found.");
                    string readLine = "";
                    using (StreamReader sr = new StreamReader(deleteFileList))
                    {
                        while ((readLine = sr.ReadLine()) != null)
                        {
                            // Path.Combine returns a rooted line unchanged, so an absolute path in
                            // the list is used as written.
                            string fileToDelete = Path.Combine(AppContext.ApplicationPath, readLine);
                            if (File.Exists(fileToDelete)) filesToDelete.Add(fileToDelete.Trim());
                        }
                    }

                    Logger.LogToFile("Start deleting file in file deletion list...");

                    foreach (string file in filesToDelete)
                    {
                        try
                        {
                            // Tests the ReadOnly bit alone, so files with other attributes set are
                            // still recognised. Failure here is only logged, and the delete is
                            // still attempted.
                            bool isReadOnlyFile = (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
                            if (isReadOnlyFile) File.SetAttributes(file, FileAttributes.Normal);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogToFile(string.Format("COULD NOT SET ATTRIBUTE FOR {0}. FILE DELETION MIGHT FAIL", file));
                            Logger.LogError(ex);
                        }
                        Logger.LogToFile(string.Format("File '{0}' is about to be deleted...", file));

                        bool abortDeletion = false;

                        // The loop ends only through break: after a successful delete, after
                        // Abort, or after Ignore. Retry (the else branch) attempts the same file
                        // again with no limit.
                        while (true)
                        {
                            try
                            {
                                File.Delete(file);
                                Logger.LogToFile(string.Format("File '{0}' is deleted", file));
                                break;
                            }
                            catch (Exception ex)
                            {
                                Logger.LogToFile(string.Format("File '{0}' cannot be deleted.\n\nReason:\n\n{1}", file, ex.Message));

                                DialogResult dr = Program.ShowMessage(
                                    string.Format("An error occured while deleting unused file '{0}'.", file),
                                    MessageBoxIcon.Question,
                                    MessageBoxButtons.AbortRetryIgnore);

                                if (dr == DialogResult.Abort)
                                {
                                    MessageBox.Show("File deletion is aborted by the user. Unused file deletion process cannot continue.\n" +
                                            "However, software update process will continue without this.", "AutoUpdate",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Information);

                                    Logger.LogToFile("File deletion is aborted by the user.");
                                    abortDeletion = true;
                                    break;
                                }
                                else if (dr == DialogResult.Ignore)
                                {
                                    MessageBox.Show(string.Format("Deletion of file '{0}' is ignored by the user. Rest of the unused files will be deleted now excluding this.", file),
                                            "AutoUpdate",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Information);

                                    Logger.LogToFile(string.Format("Deletion of file '{0}' is ignored by the user.", file));
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }

                        // The throw leaves the foreach, so files after the aborted one are never
                        // attempted.
                        if (abortDeletion) throw new Exception("File deletion was aborted by the user.");
                    }
                }
                catch
                {
                }

                Logger.LogToFile("End of file deletion list reached.");
            }
        }
        #region Events

        /// <summary>
        /// Checks for a newer updater (errors ignored) and confirms that a local store record
        /// exists, failing otherwise. It reads the site CUID, syncs parent versions, writes the
        /// enforced version and refreshes the displayed versions; errors in that step are only
        /// logged. It then runs the migration check and, when no migration is needed, loads
        /// database updates. The busy flag, panel and tabs are always restored in finally.
        /// </summary>
        private void btnCheckForDBUpdates_Click(object sender, EventArgs e)
        {
            if (_autoUpdateIsBusy)
            {
                Program.ShowMessage(BUSYMESSAGE, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                string hqSWVersion = string.Empty;
                string hqDataVersion = string.Empty;

                _autoUpdateIsBusy = true;
                pnlDBUpdateDescription.Enabled = false;
                ChangeTabPagesEnabledState(tpUpdateDatabase.Name, false);

                try
                {
                    // The updater check has its own empty catch, so an unreachable server does not
                    // stop the database check.
                    bool isNewAutoUpdateAvailable = IsNewAutoUpdateAvailable();

                    if (isNewAutoUpdateAvailable)
                    {
                        DialogResult dr = Program.ShowMessage("A new version of Auto Update utility is available. Do you want to download it now?",
                                            MessageBoxIcon.Question,
                                            MessageBoxButtons.YesNo);

                        if (dr == DialogResult.Yes) DownLoadNewAutoUpdate();
                    }
                }
                catch (Exception) { }

                Logger.LogToFile(string.Format("Checking if store record is created..."));
                ShowStatus(string.Format("Checking if store record is created..."));
                var storeInfo = _DAL.GetSiteInfo_Local();
                // An empty site table aborts the check through the outer catch, which shows the
                // message to the user.
                if (storeInfo.Rows.Count == 0)
                {
                    string errorMessage = "Store record is not found. Please run the software setup first.";
                    throw new Exception(errorMessage);
                }
                Logger.LogToFile(string.Format("Store record found. Getting CUID for site..."));
                ShowStatus(string.Format("Store record found. Getting CUID for site..."));
                _siteCUID = _DAL.GetSiteCUID_Local();
                Logger.LogToFile(string.Format("Site CUID = {0}", _siteCUID));

                try
                {
                    Logger.LogToFile(string.Format("Synchronising parent version..."));
                    ShowStatus(string.Format("Synchronising parent version..."));
                    _DAL.SyncParentVersions();

                    _versionManager.WriteEnforcedVersion();

                    // Refreshing depends on the synced parent version and the enforced version
                    // written just before it. If the sync throws, both later steps are skipped.
                    RefreshVersions(true);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex);
                }

                CheckForMigration();

                if (!IsMigrationRequired())
                {
                    CheckForDatabaseUpdates();
                }

                // This count is read even when migration is required and CheckForDatabaseUpdates
                // was not called.
                if (_availableDBUpdates.Rows.Count == 0)
                    Program.ShowMessage("No database updates were found for this installation.", MessageBoxIcon.Information, MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Error occured while getting updates from update server.", ex);
            }
            finally
            {
                _autoUpdateIsBusy = false;
                pnlSystemBusy.Visible = false;
                pnlDBUpdateDescription.Enabled = true;
                EnableAllTabPages();
            }
        }

        /// <summary>
        /// Applies the checked rows of `_availableDBUpdates`. When migration is required, the fixed
        /// cut-off version must be among the selected rows. Every exception is swallowed and the
        /// method returns silently. Early returns inside try still run the finally block. After a
        /// successful run with `_sw_db_Mismatch` set, the software update is started by clicking
        /// its button.
        /// </summary>
        private void btnDownloadAndApplyDBUpdates_Click(object sender, EventArgs e)
        {
            if (_autoUpdateIsBusy)
            {
                Program.ShowMessage(BUSYMESSAGE, MessageBoxIcon.Warning);
                return;
            }

            bool dbUpdateDone = true;

            try
            {
                _autoUpdateIsBusy = true;
                ShowTab((int)TabType.DatabaseUpdate);

                pnlDBUpdateDescription.Enabled = false;
                ChangeTabPagesEnabledState(tpUpdateDatabase.Name, false);

                bool serviceIsRunning = false;

                CheckServiceRunningStatus(out serviceIsRunning);

                if (serviceIsRunning) return;

                Logger.LogToFile("Checking if any update was selected...");

                // `Selected = 1` is a DataTable filter expression over the bound column, so the
                // result contains exactly the rows ticked in the grid.
                AutoUpdateCollection.UpdateListRow[] availableDBUpdateRows = (AutoUpdateCollection.UpdateListRow[])_availableDBUpdates.Select("Selected = 1");
                _selectedUpdateCount = availableDBUpdateRows.Length;

                if (!(_selectedUpdateCount > 0))
                {
                    Program.ShowMessage("No updates selected. Cannot proceed.", MessageBoxIcon.Warning);
                    pnlDBUpdateDescription.Enabled = true;
                    EnableAllTabPages();
                    return;
                }

                Logger.LogToFile(string.Format("Total available updates = {0}. Selected updates = {1}. Proceeding to download...", _availableDBUpdates.Rows.Count, _selectedUpdateCount));

                if (IsMigrationRequired())
                {
                    // Migration can proceed only when the cut-off version row is both present and
                    // selected. Otherwise the user is told which version to pick, and the method
                    // returns.
                    if (_availableDBUpdates.Select("Version = '001052000' and Selected = 1").Length == 0)
                    {
                        string msg = "Current Database version in H.O. is ({0})." + Environment.NewLine +
                                "Current Database version in store is ({1})." + Environment.NewLine +
                                "Your database needs to be migrated to H.O. compatible version." + Environment.NewLine +
                                "Before running migration script current database needs to be updated upto version 1.52.0." + Environment.NewLine +
                                "Please select version 1.52.0.";

                        Program.ShowMessage(string.Format(msg, GetUnpaddedVersion(_parentVersion), GetUnpaddedVersion(_dataVersion)), MessageBoxIcon.Information);

                        return;
                    }
                }

                // `dbUpdateDone` comes back through the out parameter and decides whether the
                // completion message is shown.
                DownloadAndApplyDBUpdates(availableDBUpdateRows, out dbUpdateDone);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                _autoUpdateIsBusy = false;
                pnlDBUpdateDescription.Enabled = true;
                EnableAllTabPages();
            }

            // This runs after finally has cleared `_autoUpdateIsBusy`. Without that, PerformClick
            // would hit the busy guard in the software handler and only show BUSYMESSAGE.
            if (_sw_db_Mismatch)
            {
                ShowTab((int)TabType.SoftwareUpdate);
                btnDownloadSW.PerformClick();
            }

            if (dbUpdateDone)
                Program.ShowMessage("Update complete.", MessageBoxIcon.Information);
        }

        /// <summary>
        /// Checks the service status, applies the software package and refreshes the versions. If
        /// anything throws, it opens the log file in Notepad and stops. On success, after the busy
        /// flag is cleared, it re-checks dependency files. If any are pending, it switches to that
        /// tab and starts their download, so one click runs both updates.
        /// </summary>
        private void btnDownloadAndApplySW_Click(object sender, EventArgs e)
        {
            if (_autoUpdateIsBusy)
            {
                Program.ShowMessage(BUSYMESSAGE, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                _autoUpdateIsBusy = true;

                pnlSWUpdateDescription.Enabled = false;
                ChangeTabPagesEnabledState(tpUpdateSoftware.Name, false);

                bool serviceIsRunning = false;

                CheckServiceRunningStatus(out serviceIsRunning);

                if (serviceIsRunning) return;

                DownloadAndApplySoftware();

                RefreshVersions(false);
            }
            catch (Exception)
            {
                try
                {
                    // UseShellExecute lets Notepad be located by name. A failure to start it only
                    // shows a warning, so the handler still returns normally.
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.UseShellExecute = true;
                    psi.FileName = "Notepad.exe";
                    psi.Arguments = Logger.LogFilePath;
                    Process.Start(psi);
                }
                catch (Exception ex)
                {
                    Program.ShowMessage("Error occured while trying to open log file.\n\n" + ex.Message, MessageBoxIcon.Warning);
                }

                return;
            }
            finally
            {
                _autoUpdateIsBusy = false;
                pnlSWUpdateDescription.Enabled = true;
                EnableAllTabPages();
            }

            // Called after finally clears the busy flag, so the dependency check is not blocked by
            // the guard.
            btnCheckTPUpdates.PerformClick();
            if (_availableThirdPartyUpdates.Rows.Count > 0)
            {
                ShowTab((int)TabType.ThirdPartyUpdate);
                btnDownloadTP.PerformClick();
            }
        }

        /// <summary>
        /// Refreshes `_availableThirdPartyUpdates`. When the "download all" box is ticked, it asks
        /// CheckForDependencyFiles for every file rather than only changed ones. An empty result
        /// changes the label to say everything is current.
        /// </summary>
        private void btnCheckTPUpdates_Click(object sender, EventArgs e)
        {
            if (_autoUpdateIsBusy)
            {
                Program.ShowMessage(BUSYMESSAGE, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                _autoUpdateIsBusy = true;

                pnlThirdPartyDescription.Enabled = false;
                ChangeTabPagesEnabledState(tpDownloadDependency.Name, false);

                if (chkDownloadAllTPFiles.Checked) CheckForDependencyFiles(true);
                else CheckForDependencyFiles(false);

                if (_availableThirdPartyUpdates.Rows.Count == 0)
                {
                    lblDownloadTP.Text = "All dependency files are updated.";
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Error occured while getting dependency file list from update server.", ex);
            }
            finally
            {
                _autoUpdateIsBusy = false;
                pnlThirdPartyDescription.Enabled = true;
                EnableAllTabPages();
            }
        }

        private void btnDownloadAndApplyThirdParty_Click(object sender, EventArgs e)
        {
            if (_autoUpdateIsBusy)
            {
                Program.ShowMessage(BUSYMESSAGE, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // This runs before `_autoUpdateIsBusy` is set, because the check handler returns
                // early when the flag is already true.
                if (chkDownloadAllTPFiles.Checked) btnCheckTPUpdates.PerformClick();

                _autoUpdateIsBusy = true;

                pnlThirdPartyDescription.Enabled = false;
                ChangeTabPagesEnabledState(tpDownloadDependency.Name, false);

                bool serviceIsRunning = false;

                CheckServiceRunningStatus(out serviceIsRunning);

                if (serviceIsRunning) return;

                // Errors from DownloadAndApplyDependency are shown here. The finally block
                // restores the panel and tabs either way.
                DownloadAndApplyDependency();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Error occured while updating dependency files from update server.", ex);
            }
            finally
            {
                _autoUpdateIsBusy = false;
                pnlThirdPartyDescription.Enabled = true;
                EnableAllTabPages();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Toggles the scheduler service according to its current state and updates the link and
        /// status texts. The link is disabled while the start or stop call runs and is re-enabled
        /// in finally, even after an error.
        /// </summary>
        private void lnkServiceStartStop_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                lnkServiceStartStop.Enabled = false;

                if (IsSchedulerServiceRunning())
                {
                    StopService(SCHEDULER_SERVICE_NAME);
                    lblServiceStatus.Text = "Stopping";

                    lnkServiceStartStop.Text = "Start";
                    lblServiceStatus.Text = "Stopped";
                }
                else
                {
                    StartService(SCHEDULER_SERVICE_NAME);
                    lblServiceStatus.Text = "Starting";

                    lnkServiceStartStop.Text = "Stop";
                    lblServiceStatus.Text = "Running";
                }

            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowException("Error occured while attempting to start/stop scheduler service.", ex);
            }
            finally
            {
                lnkServiceStartStop.Enabled = true;
            }
        }

        private void dgvUpdates_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Commits the checkbox edit to the bound row before it is read, so `row.Selected`
            // reflects the click instead of the previous value.
            dgvUpdates.CommitEdit(DataGridViewDataErrorContexts.Commit);
            bsUpdates.EndEdit();

            if (dgvUpdates.IsCurrentRowDirty)
            {
                this.Validate();
            }

            // Ticking column 0 marks every update up to the clicked version; unticking unmarks
            // them, which keeps the selection contiguous.
            if (e.ColumnIndex == 0)
            {
                var row = (AutoUpdateCollection.UpdateListRow)((System.Data.DataRowView)bsUpdates.Current).Row;
                bool isChecked = Convert.ToBoolean(row.Selected);
                string version = Convert.ToString(row.Version);

                if (isChecked)
                    MarkUpdatesUpto(version);
                else
                    UnmarkUpdatesUpto(version);
            }

            if (e.ColumnIndex == 5)
            {
                DownloadAndViewReleaseNote();
            }
        }

        /// <summary>
        /// Selects the download source and saves it to the configuration under FTPSource. Changing
        /// a radio group raises CheckedChanged for both the button being cleared and the one being
        /// set; the cleared button's event returns at once, so the work runs once per change. Only
        /// Mirror3 sets `_awsDownload` true.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rbtn = sender as RadioButton;
            if (rbtn != null)
                if (!rbtn.Checked) return;

            try
            {
                string ftpSource = "";

                if (rbtnFTPMirror1.Checked)
                {
                    _awsDownload = false;
                    _downloader = DownloadFactory.GetDownloader(DownloaderBase.DownloadSource.Mirror1);
                    ftpSource = "MIRROR1";
                }
                else if (rbtnFTPMirror2.Checked)
                {
                    _awsDownload = false;
                    _downloader = DownloadFactory.GetDownloader(DownloaderBase.DownloadSource.Mirror2);
                    ftpSource = "MIRROR2";
                }

                if (rbtnFTPMirror3.Checked)
                {
                    _awsDownload = true;
                    _downloader = DownloadFactory.GetDownloader(DownloaderBase.DownloadSource.Mirror3);
                    ftpSource = "MIRROR3";
                }

                if (rbtnFTPIniFile.Checked)
                {
                    _awsDownload = false;
                    _downloader = DownloadFactory.GetDownloader(DownloaderBase.DownloadSource.IniFile);
                    ftpSource = "INIFILE";
                }

                // Checking Mirror2 raises CheckedChanged synchronously, which re-enters this
                // handler and assigns the Mirror2 downloader before control returns here.
                if (_downloader == null)
                    rbtnFTPMirror2.Checked = true;

                // Removing before adding keeps exactly one subscription when the factory returns a
                // downloader that already has this handler attached.
                _downloader.DownloadProgress -= _downloader_DownloadProgress;
                _downloader.DownloadProgress += _downloader_DownloadProgress;

                lblCurrentFTPHostInUse.Text = _downloader.HostInUse;

                try
                {
                    // The key is added on first use and overwritten afterwards. Save errors are
                    // ignored, so the choice still applies for this session even if it is not
                    // persisted.
                    if (!AppContext.CurrentConfiguration.AppSettings.Settings.AllKeys.Contains("FTPSource"))
                        AppContext.CurrentConfiguration.AppSettings.Settings.Add("FTPSource", ftpSource);
                    else
                        AppContext.CurrentConfiguration.AppSettings.Settings["FTPSource"].Value = ftpSource;

                    AppContext.CurrentConfiguration.Save(ConfigurationSaveMode.Full);
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                Program.ShowMessage(string.Format("An error occured.\n\n{0}", ex.Message), MessageBoxIcon.Error);
            }
        }

        #endregion

        /// <summary>
        /// Opens the dependency update folder in the shell. The folder is checked first so the user
        /// gets a plain warning instead of a shell error.
        /// </summary>
        private void btnTPUpdatePath_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Directory.Exists(txtTPUpdatePath.Text))
                {
                    Program.ShowMessage("Folder does not exist.", MessageBoxIcon.Warning);
                    return;
                }

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.UseShellExecute = true;
                psi.FileName = txtTPUpdatePath.Text;
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Program.ShowMessage(string.Format("An error occured.\n\n{0}", ex.Message), MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the database update folder in the shell, with the same existence check as the
        /// dependency folder button.
        /// </summary>
        private void btnDBUpdatePath_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Directory.Exists(txtDBUpdatePath.Text))
                {
                    Program.ShowMessage("Folder does not exist.", MessageBoxIcon.Warning);
                    return;
                }

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.UseShellExecute = true;
                psi.FileName = txtDBUpdatePath.Text;
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Program.ShowMessage(string.Format("An error occured.\n\n{0}", ex.Message), MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the software update folder in the shell, with the same existence check as the
        /// other folder buttons.
        /// </summary>
        private void btnSWUpdatePath_Click(object sender, EventArgs e)
        {
            try
            {
                if (!Directory.Exists(txtSWUpdatePath.Text))
                {
                    Program.ShowMessage("Folder does not exist.", MessageBoxIcon.Warning);
                    return;
                }

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.UseShellExecute = true;
                psi.FileName = txtSWUpdatePath.Text;
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Program.ShowMessage(string.Format("An error occured.\n\n{0}", ex.Message), MessageBoxIcon.Error);
            }
        }
    }
}
