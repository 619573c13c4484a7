/*
 * Runs the updater's main options window. On construction it makes sure the AWS SDK libraries are
 * present locally, downloading and unzipping them if they are not, and picks the download mirror
 * from configuration. It then reports the state of two Windows services and of PowerShell and
 * sqlcmd, and fills in paths, the database name and the timeout before opening a start tab.
 * Database scripts go through RunSQL, which launches sqlcmd inside PowerShell and judges success
 * from the database afterwards, not from the process. MarkUpdatesUpto and UnmarkUpdatesUpto set
 * the Selected flag on _availableDBUpdates by comparing fixed-width nine-digit version strings,
 * and the padding helpers convert between that form and dotted versions.
 */
using System;
using System.Linq;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using System.ServiceProcess;
using System.IO;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Data.SqlClient;
using Microsoft.Win32;
using AutoUpdate2.SQL;
using System.Drawing;

namespace AutoUpdate2
{
    public partial class SelectOptions : Form
    {
        private const string BUSYMESSAGE = "AutoUpdate is busy. Please wait for the current operation to finish.";
        /// <summary>
        /// Windows service name checked by IsSchedulerServiceRunning; the match in
        /// IsServiceInstalled is an exact, case-sensitive comparison with
        /// ServiceController.ServiceName.
        /// </summary>
        private const string SCHEDULER_SERVICE_NAME = "TORDARIXPOSScheduler";
        /// <summary>
        /// Windows service name used by IsLicenseServiceRunning and by the constructor's "Not
        /// Installed" check; it must match the installed ServiceName exactly.
        /// </summary>
        private const string LICENSE_SERVICE_NAME = "TordarixPOSLicensingService";
        private string _siteCUID = "";

        private AutoUpdate2.SQL.AutoUpdateDataAccess _DAL;

        private VersionManager _versionManager;

        DownloaderBase _downloader = null;

        /// <summary>
        /// Rows are walked in table order by MarkUpdatesUpto and UnmarkUpdatesUpto, so both depend
        /// on the rows being sorted by ascending Version.
        /// </summary>
        private AutoUpdateCollection.UpdateListDataTable _availableDBUpdates;
        private AutoUpdateCollection.ThirdPartyFileListDataTable _availableThirdPartyUpdates;
        private AutoUpdateCollection.CustomPatchDataTable _availableCustomPatches;
        private int _selectedUpdateCount;

        private string _parentVersion;
        private string _parentCP;
        private string _enforcedVersion;
        private string _dataVersion;
        private string _swVersion;
        private string _localCP;
        /// <summary>
        /// Chooses the start tab at the end of the constructor: true opens the software update tab,
        /// false the database update tab.
        /// </summary>
        private bool _sw_db_Mismatch = false;

        private DownloadCaller _currentDownloadCaller;

        private bool _updateInProgress;

        bool _applicationIsRestarting = false;

        string _applicationPath;
        string _tempPath;

        /// <summary>
        /// Initialised false and read together with the FTPSource setting when the constructor
        /// chooses which mirror radio button to check.
        /// </summary>
        bool _awsDownload = false;

        private bool _autoUpdateIsBusy;

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.BindingSource bsUpdates;
        private System.Windows.Forms.Label lblAutoUpdate2Version;
        private AutoUpdateCollection autoUpdateCollection;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblCurrentHOVersion;
        private System.Windows.Forms.BindingSource bsFileList;
        private System.Windows.Forms.BindingSource bsThirdPartyFileList;
        private System.Windows.Forms.Label lblCurrentEnforcedVersion;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Panel pnlSWMismatch;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lblCurrentDBVersion;
        private System.Windows.Forms.Label lblCurrentSWVersion;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.LinkLabel lnkCheckNewAutoUpdate;
        private System.Windows.Forms.BindingSource bsCustomPatch;
        private System.Windows.Forms.Panel pnlApplyPatch;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.Label lblAppliedPatches;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label lblAvailablePatches;
        private System.Windows.Forms.Button btnApplyPatches;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.Button btnCheckForPatches;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Panel pnlSWUpdateDescription;
        private System.Windows.Forms.Button btnDownloadSW;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel pnlToolsDescription;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Panel pnlThirdPartyDescription;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.CheckBox chkDownloadAllTPFiles;
        private System.Windows.Forms.Label lblApplicableTPUpdateCount;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Button btnCheckTPUpdates;
        private System.Windows.Forms.Button btnDownloadTP;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Panel pnlDBUpdateDescription;
        private System.Windows.Forms.Label lblAppliedUpdateCount;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label lblApplicableUpdateCount;
        private System.Windows.Forms.Button btnApplyDBUpdates;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Button btnShowAvailableUpdates;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel pnlLeft;
        private System.Windows.Forms.Panel pnlMiddleDBUpdates;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tpUpdateDatabase;
        private System.Windows.Forms.Panel pnlSystemBusy;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label lblSystemBusy;
        private System.Windows.Forms.DataGridView dgvUpdates;
        private System.Windows.Forms.TabPage tpUpdateSoftware;
        private System.Windows.Forms.Label lblUpdateSWNote;
        private System.Windows.Forms.Label lblUpdateSWNotification;
        private System.Windows.Forms.ProgressBar pgrApplySW;
        private System.Windows.Forms.Label lblApplySW;
        private System.Windows.Forms.ProgressBar pgrDownloadSW;
        private System.Windows.Forms.Label lblDownloadSW;
        private System.Windows.Forms.PictureBox pictInfo;
        private System.Windows.Forms.PictureBox pictExclamation;
        private System.Windows.Forms.TabPage tpDownloadDependency;
        private System.Windows.Forms.DataGridView dgvTP;
        private System.Windows.Forms.ProgressBar pgrApplyTP;
        private System.Windows.Forms.Label lblApplyTP;
        private System.Windows.Forms.ProgressBar pgrDownloadTP;
        private System.Windows.Forms.Label lblDownloadTP;
        private System.Windows.Forms.TabPage tpApplyPatch;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtPatchDescription;
        private System.Windows.Forms.DataGridView dgvPatches;
        private System.Windows.Forms.TabPage tpTools;
        private System.Windows.Forms.Label lblDatabase;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.NumericUpDown nudTimeout;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label lblPowerShellAccessibleStatus;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lblSQLCMDAccessibleStatus;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblServiceStatus;
        private System.Windows.Forms.Button btnScriptRunOutputPath;
        private System.Windows.Forms.LinkLabel lnkServiceStartStop;
        private System.Windows.Forms.TextBox txtScriptRunOutputPath;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.RadioButton rbtnFTPIniFile;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.RadioButton rbtnFTPMirror2;
        private System.Windows.Forms.RadioButton rbtnFTPMirror1;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label lblPowerShellVersion;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label lblPowerShellInstallStatus;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label lblCurrentFTPHostInUse;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Button btnTPUpdatePath;
        private System.Windows.Forms.TextBox txtTPUpdatePath;
        private System.Windows.Forms.Button btnSWUpdatePath;
        private System.Windows.Forms.TextBox txtSWUpdatePath;
        private System.Windows.Forms.Button btnDBUpdatePath;
        private System.Windows.Forms.TextBox txtDBUpdatePath;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label lblLICsServiceRunningStatus;
        private System.Windows.Forms.LinkLabel lnkLicServiceStartStop;
        private System.Windows.Forms.Label lblLicensingService;
        private System.Windows.Forms.LinkLabel lnkSnapshotIsolationEnable;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Panel pnlDatabaseMode;
        private System.Windows.Forms.Label labelUserModeStatus;
        private System.Windows.Forms.Label labelUserMode;
        private System.Windows.Forms.LinkLabel lnkChangeUserMode;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.DataGridViewTextBoxColumn UpdateStatus;
        private System.Windows.Forms.DataGridViewCheckBoxColumn mandatoryDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn patchNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn selectedDataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Status;
        private System.Windows.Forms.DataGridViewTextBoxColumn sizeDisplayDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewLinkColumn ReleaseNotes;
        private System.Windows.Forms.DataGridViewTextBoxColumn statusDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn releaseDateDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cPDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn versionDisplayDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn selectedDataGridViewTextBoxColumn;
        private System.Windows.Forms.Label lblSnapshotIsolationStatus;
        private System.Windows.Forms.RadioButton rbtnFTPMirror3;
        private System.Windows.Forms.Label lblSW_xOfy_Text;
        private System.Windows.Forms.Label lblTP_xOfy_Text;

        #region constructor

        public SelectOptions()
        {
            // Must run first, because every following step writes to controls that only exist once
            // the designer code has created them.
            InitializeComponent();

            toolTip1.SetToolTip(lnkChangeUserMode, "Your database is not in MULTI_USER mode. Users will not be able to access this database. Please click the 'Set MULTI_USER' link to enable multi-user mode.");

            _DAL = new SQL.AutoUpdateDataAccess();

            // Test whether AWS supporting DLLs are present locally or not
            // 1. If they are not present, we will download those DLLs
            // 2. If they are present, we will proceed as usual.

            string ftpArchiveName = "AutoUpdate_AWSDLL.zip";
            // The archive is downloaded into the temp folder and extracted from there into the
            // application folder, so the zip itself never lands beside the executables.
            string localArchivePath = Path.Combine(AppContext.ApplicationTempPath, ftpArchiveName);

            // The download is triggered when either of the two SDK assemblies is missing, so a
            // half-present install is repaired too.
            if (File.Exists(Path.Combine(AppContext.ApplicationPath, "AWSSDK.Core.dll")) == false || File.Exists(Path.Combine(AppContext.ApplicationPath, "AWSSDK.S3.dll")) == false)
            {
                // Download the files that are needed (AWS supporting DLLs)
                MessageBox.Show("AWS support files are not found in local installation.\n\nAutoUpdate will attempt to download the files now. Please be patient.", "AutoUpdate", MessageBoxButtons.OK, MessageBoxIcon.Information);

                string awsDLL_DownloadBaseURL = "https://updates.example/downloads/apps/POS/";
                DownloaderHTTP awsDownloader = new DownloaderHTTP(awsDLL_DownloadBaseURL, "", "");
                awsDownloader.ResponseTimeout = 120;
                awsDownloader.ActionTimeout = 300;

                try
                {
                    awsDownloader.Download(ftpArchiveName, localArchivePath, false);
                    Unzip(localArchivePath, AppContext.ApplicationPath, ExtractExistingFileAction.OverwriteSilently);
                    // Mirror 3 is pre-selected only after both the download and the extraction
                    // succeed; any exception skips this line.
                    rbtnFTPMirror3.Checked = true;
                }
                catch (Exception)
                {
                    // Any failure in download or extraction is swallowed after this warning and
                    // construction carries on; the configured FTPSource read below may still check
                    // Mirror 3.
                    string message = string.Format("Could not download AWS support files. Cannot use Mirror 3.\n\nPlease download the file manually from following locations, unzip to POS location and then restart AutoUpdate.\n\nhttps://updates.example/downloads/apps/POS/AutoUpdate_AWSDLL.zip\n\nClick CTRL+C to copy this message and paste into Notepad to copy the locations.");
                    Program.ShowMessage(message, MessageBoxIcon.Warning);
                }
            }

            // A recognised FTPSource value checks the matching radio button; an unrecognised value
            // checks none here. Without the key, Mirror 2 is the default.
            if (AppContext.CurrentConfiguration.AppSettings.Settings.AllKeys.Contains("FTPSource") || _awsDownload)
            {
                string mirrorIndex = AppContext.CurrentConfiguration.AppSettings.Settings["FTPSource"].Value;

                if (mirrorIndex == "MIRROR1")
                {
                    rbtnFTPMirror1.Checked = true;
                }
                else if (mirrorIndex == "MIRROR2")
                {
                    rbtnFTPMirror2.Checked = true;
                }
                else if (mirrorIndex == "MIRROR3")
                {
                    rbtnFTPMirror3.Checked = true;
                }
                else if (mirrorIndex == "INIFILE")
                {
                    rbtnFTPIniFile.Checked = true;
                }
            }
            else
            {
                rbtnFTPMirror2.Checked = true;
            }
            
            _versionManager = new VersionManager();

            _availableDBUpdates = new AutoUpdateCollection.UpdateListDataTable();
            _availableThirdPartyUpdates = new AutoUpdateCollection.ThirdPartyFileListDataTable();
            _availableCustomPatches = new AutoUpdateCollection.CustomPatchDataTable();

            // ** Check the status of Scheduler Service
            if (this.IsSchedulerServiceRunning() == true)
            {
                lblServiceStatus.Text = "Running";
                lnkServiceStartStop.Text = "Stop";
            }
            else
            {
                lblServiceStatus.Text = "Stopped";
                lnkServiceStartStop.Text = "Start";
            }

            // ** Check Service Status of TORDARIX POS Licensing Service

            if (this.IsApplicableLicenseChecking())
            {
                // visible services labels
                lblLICsServiceRunningStatus.Visible = true;
                // The licensing service status row is shown only when IsApplicableLicenseChecking
                // passes, and is hidden entirely otherwise.
                lnkLicServiceStartStop.Visible = true;
                lblLicensingService.Visible = true;

                // The install check comes first because IsLicenseServiceRunning also returns false
                // for a service that isn't installed, and that case needs its own "Not Installed"
                // label.
                if (this.IsServiceInstalled(LICENSE_SERVICE_NAME) == true)
                {
                    if (this.IsLicenseServiceRunning() == true)
                    {
                        lblLICsServiceRunningStatus.Text = "Running";
                        lnkLicServiceStartStop.Text = "Stop";
                    }
                    else
                    {
                        lblLICsServiceRunningStatus.Text = "Stopped";
                        lnkLicServiceStartStop.Text = "Start";
                    }
                }
                else
                {
                    lblLICsServiceRunningStatus.Text = "Not Installed";
                    lnkLicServiceStartStop.Text = "Start";
                }
            }
            else
            {
                // Hide Label and link Stop/Start Service
                lblLICsServiceRunningStatus.Visible = false;
                lnkLicServiceStartStop.Visible = false;
                lblLicensingService.Visible = false;
            }

            txtDBUpdatePath.Text = AppContext.DownloadedDBUpdatesPath;
            txtSWUpdatePath.Text = AppContext.DownloadedSWUpdatesPath;
            txtTPUpdatePath.Text = AppContext.DownloadedThirdPartyAssembliesPathLoose;
            txtScriptRunOutputPath.Text = AppContext.ScriptRunOutputPath;
  
            lblCurrentFTPHostInUse.Text = _downloader.HostInUse;

            // These probes run synchronously while the form is being built; each accessibility
            // probe starts the program and kills it at once.
            lblPowerShellInstallStatus.Text = IsPowerShellInstalled() ? "Yes" : "No";
            lblPowerShellVersion.Text = GetPowerShellVersion();
            lblPowerShellAccessibleStatus.Text = IsPowerShellAccessible() ? "Yes" : "No";
            lblSQLCMDAccessibleStatus.Text = IsSQLCMDAccessible() ? "Yes" : "No";

            // Runs before the tab choice at the end, which reads _sw_db_Mismatch.
            RefreshVersions(false);

            SqlConnectionStringBuilder cnstr = new SqlConnectionStringBuilder(AppContext.ConnectionString);
            // Only the server and catalog of the connection string are shown, joined as "server;
            // catalog"; credentials are not displayed.
            lblDatabase.Text = cnstr.DataSource + "; " + cnstr.InitialCatalog;

            // Convert.ToInt32 throws on a non-numeric setting, and assigning a value outside the
            // control's Minimum and Maximum throws as well; with no setting the value is 600.
            if (AppContext.AppSettings.Settings.AllKeys.Contains("AutoUpdateTimeout")) //if exists setting then read it. else set 10 mins.
                nudTimeout.Value = Convert.ToInt32(AppContext.AppSettings.Settings["AutoUpdateTimeout"].Value);
            else
                nudTimeout.Value = 600; // Set Timeout to 600 seconds (10 minutes)

            // The single timeout from the numeric box is applied to both the action and the
            // response timeout of the downloader.
            _downloader.ActionTimeout = Convert.ToInt32(nudTimeout.Value);
            _downloader.ResponseTimeout = Convert.ToInt32(nudTimeout.Value);

            _applicationPath = AppContext.ApplicationPath;
            // With an application path of C:\App, the result is C:\App\Temp\ServerUpdate.
            _tempPath = Path.Combine(_applicationPath, "Temp\\ServerUpdate");

            lblAutoUpdate2Version.Text = AUTO_UPDATE_VERSION.ToString();

            if (_sw_db_Mismatch == true)
            {
                ShowTab((int)TabType.SoftwareUpdate);
            }
            else
            {
                ShowTab((int)TabType.DatabaseUpdate);
            }
        }

        #endregion

        #region SCHEDULER_SERVICE

        /// <summary>
        /// Does nothing if the service is already running; otherwise it starts it, waits up to 30
        /// seconds, and throws if the service still isn't running.
        /// </summary>
        private void StartService(string serviceName)
        {
            ServiceController srv = new ServiceController(serviceName);
            if (srv.Status != ServiceControllerStatus.Running)
            {
                srv.Start();
                TimeSpan t = new TimeSpan(0, 0, 30);
                srv.WaitForStatus(ServiceControllerStatus.Running, t);
                if (srv.Status != ServiceControllerStatus.Running)
                {
                    throw new Exception(string.Format("Service {0} could not be started in 30 seconds.", serviceName));
                }
            }
        }

        /// <summary>
        /// Only a running service is stopped; any other state, including pending ones, is left
        /// alone. After Stop it waits up to 30 seconds for Stopped.
        /// </summary>
        private void StopService(string serviceName)
        {
            ServiceController srv = new ServiceController(serviceName);
            if (srv.Status == ServiceControllerStatus.Running)
            {
                srv.Stop();
                TimeSpan t = new TimeSpan(0, 0, 30);
                srv.WaitForStatus(ServiceControllerStatus.Stopped, t);
                if (srv.Status != ServiceControllerStatus.Stopped)
                {
                    throw new Exception(string.Format("Service {0} could not be stopped in 30 seconds.", serviceName));
                }
            }
        }

        /// <summary>
        /// Checks that the service is installed before reading its status, so a missing service
        /// yields false instead of an exception from ServiceController.
        /// </summary>
        private bool IsSchedulerServiceRunning()
        {
            if (this.IsServiceInstalled(SCHEDULER_SERVICE_NAME) == true)
            {
                ServiceController srv = new ServiceController(SCHEDULER_SERVICE_NAME);
                if (srv.Status == ServiceControllerStatus.Running)
                {
                    // The service is running
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns boolean whether Licensing Service is Running or Not
        /// </summary>
        /// <returns></returns>
        private bool IsLicenseServiceRunning()
        {
            if (this.IsServiceInstalled(LICENSE_SERVICE_NAME) == true)
            {
                ServiceController srv = new ServiceController(LICENSE_SERVICE_NAME);
                if (srv.Status == ServiceControllerStatus.Running)
                {
                    // The service is running
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        // Returns Bool value if Service is Installed
        private bool IsServiceInstalled(string serviceName)
        {
            bool isInstalled = false;

            // Scans every installed service rather than opening the name directly, so an unknown
            // name returns false instead of throwing.
            ServiceController[] serList = ServiceController.GetServices();

            foreach (ServiceController service in serList)
            {
                if (service.ServiceName == serviceName)
                    isInstalled = true;
            }

            return isInstalled;
        }

        /// <summary>
        /// Lists sessions on a fixed database whose client reported a host process ID. It returns
        /// an empty DataTable with no columns when no session is found, otherwise the full result.
        /// The two flags pick which of this process's ID and the scheduler process's ID are
        /// excluded by hostprocess.
        /// </summary>
        private DataTable GetConnectedUsersAndApplications(bool ignoreAutoUpdateProcess, bool ignoreVeldeBexSchedulerProcess)
        {
            bool anyConnectedUser = false;
            bool anyOtherProcess = false;

            try
            {
                // The indent level is raised here and lowered in the finally block, so every exit
                // path leaves the logger's indentation balanced.
                Logger.IndentLevel++;

                Logger.LogToFile(string.Format("Getting connected users and applications..."));

                Logger.LogToFile(string.Format("ignoreAutoUpdateProcess = {0}...", ignoreAutoUpdateProcess));
                Logger.LogToFile(string.Format("ignoreVeldeBexSchedulerProcess = {0}...", ignoreVeldeBexSchedulerProcess));

                int autoUpdateProcessId = Process.GetCurrentProcess().Id;

                int veldeBexSchedulerProcessId = 0;

                // Only the first process with that name is used; with none running the ID stays 0.
                Process[] ginAppProcess = Process.GetProcessesByName("VeldeBex.Scheduler");
                if (ginAppProcess.Length > 0)
                    veldeBexSchedulerProcessId = ginAppProcess[0].Id;

                string cmdNonSystemProcesses = string.Empty;

                // Four fixed variants of one query; they differ only in the trailing "hostprocess
                // <>" exclusions, which embed the integer process IDs.
                if (!ignoreAutoUpdateProcess && !ignoreVeldeBexSchedulerProcess)
                    cmdNonSystemProcesses = "select p.hostname, p.hostprocess, p.uid, d.name from master.dbo.sysprocesses p join master.dbo.sysdatabases d on p.dbid = d.dbid where d.name = 'NPOS' and ISNULL(p.hostprocess, '') <> ''";
                else if (!ignoreAutoUpdateProcess)
                    cmdNonSystemProcesses = "select p.hostname, p.hostprocess, p.uid, d.name from master.dbo.sysprocesses p join master.dbo.sysdatabases d on p.dbid = d.dbid where d.name = 'NPOS' and ISNULL(p.hostprocess, '') <> '' and hostprocess <> " + veldeBexSchedulerProcessId;
                else if (!ignoreVeldeBexSchedulerProcess)
                    cmdNonSystemProcesses = "select p.hostname, p.hostprocess, p.uid, d.name from master.dbo.sysprocesses p join master.dbo.sysdatabases d on p.dbid = d.dbid where d.name = 'NPOS' and ISNULL(p.hostprocess, '') <> '' and hostprocess <> " + autoUpdateProcessId;
                else
                    cmdNonSystemProcesses = "select p.hostname, p.hostprocess, p.uid, d.name from master.dbo.sysprocesses p join master.dbo.sysdatabases d on p.dbid = d.dbid where d.name = 'NPOS' and ISNULL(p.hostprocess, '') <> '' and hostprocess <> " + autoUpdateProcessId + " and hostprocess <> " + veldeBexSchedulerProcessId;

                Logger.LogToFile(string.Format("Query of connected users and applications..."));
                Logger.LogToFile(string.Format(cmdNonSystemProcesses));

                DataSet ds = _DAL.GetDataSet(cmdNonSystemProcesses);

                // Rows are split by HostName: other machines count as connected users, and this
                // machine counts as other applications.
                DataRow[] conectedRows = ds.Tables[0].Select("HostName <> '" + Environment.MachineName + "'");
                DataRow[] anotherProcessRows = ds.Tables[0].Select("HostName = '" + Environment.MachineName + "'");

                if (conectedRows.Length > 0)
                {
                    Logger.LogToFile(string.Format("{0} user(s) are connected in TORDARIX POS database.", conectedRows.Length, Environment.MachineName));

                    anyConnectedUser = true;
                }

                if (anotherProcessRows.Length > 0)
                {
                    Logger.LogToFile(string.Format("Another {0} application(s) are connected in TORDARIX POS database from this machine {1}.", anotherProcessRows.Length, Environment.MachineName));

                    anyOtherProcess = true;
                }

                // Callers get a zero-column table in the empty case, so they test for rows rather
                // than reading ds.Tables[0] themselves.
                if (!anyConnectedUser && !anyOtherProcess)
                    return new DataTable();

                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        #endregion

        #region support

        /// <summary>
        /// Turns a padded version into dotted form, for example "001049000" into "1.49.0". A
        /// six-character input such as "001049" gets a third part of "0". Input shorter than six
        /// characters, or non-numeric, throws.
        /// </summary>
        private String GetUnpaddedVersion(string version)
        {
            string version1 = int.Parse(version.Substring(0, 3)).ToString();
            string version2 = int.Parse(version.Substring(3, 3)).ToString();
            string version3;

            if (version.Length > 6)
                version3 = int.Parse(version.Substring(6, 3)).ToString();
            else
                version3 = "0";

            return version1 + "." + version2 + "." + version3;
        }

        /// <summary>
        /// Inverse of GetUnpaddedVersion. "1.49" becomes "001049000" and "1.49.2" becomes
        /// "001049002"; a string without a dot throws IndexOutOfRangeException.
        /// </summary>
        private String GetPaddedVersion(string version)
        {
            string[] versionParts = version.Split('.');
            string version1 = versionParts[0].PadLeft(3, '0');
            string version2 = versionParts[1].PadLeft(3, '0');
            string version3;

            if (versionParts.Length > 2)
                version3 = versionParts[2].PadLeft(3, '0');
            else
                version3 = "000";

            return version1 + version2 + version3;
        }

        /// <summary>
        /// Selects rows from the top down while their Version is less than or equal to the given
        /// one, and stops at the first greater row. With rows 001048000, 001049000 and 001050000
        /// and version 001049000, the first two are selected.
        /// </summary>
        private void MarkUpdatesUpto(string version)
        {
            for (int i = 0; i < _availableDBUpdates.Rows.Count; i++)
            {
                // A string comparison orders versions correctly here only because they are
                // zero-padded to the same nine digits; "001050000" sorts after "001049000" just as
                // the numbers do.
                int strCompareResult = string.Compare(_availableDBUpdates[i].Version, version, true, System.Globalization.CultureInfo.InvariantCulture);
                if (strCompareResult <= 0)
                    _availableDBUpdates[i].Selected = 1;
                else
                    return;
            }
        }

        /// <summary>
        /// Mirror of MarkUpdatesUpto. It walks from the bottom up, clearing Selected while Version
        /// is greater than or equal to the given one, and stops at the first lower row, so the
        /// given version itself is unselected too.
        /// </summary>
        private void UnmarkUpdatesUpto(string version)
        {

            for (int i = _availableDBUpdates.Rows.Count - 1; i >= 0; i--)
            {
                int strCompareResult = string.Compare(_availableDBUpdates[i].Version, version, true, System.Globalization.CultureInfo.InvariantCulture);
                if (strCompareResult >= 0)
                    _availableDBUpdates[i].Selected = 0;
                else
                    return;
            }
        }


        /// <summary>
        /// Runs one script and writes its output to "&lt;version&gt;_ScriptOutput.txt" under the
        /// script output path, for example 001049000_ScriptOutput.txt. The version picks how
        /// success is judged.
        /// </summary>
        private void RunSQL(string version, string sqlFilePath)
        {
            try
            {
                Logger.IndentLevel++;

                string outputFilePath = Path.Combine(AppContext.ScriptRunOutputPath, version + "_ScriptOutput.txt");

                Logger.LogToFile(string.Format("Running script {0}, Output path = {1}...", sqlFilePath, outputFilePath));

                try
                {
                    // Versions from 001049000 up are checked against the database's reported
                    // version; earlier ones use the patch-run status flag.
                    int strCompareResult = string.Compare(version, "001049000", true, System.Globalization.CultureInfo.InvariantCulture);
                    if (strCompareResult >= 0)
                        RunSQLScript(sqlFilePath, outputFilePath, version);
                    else
                        RunSQLScript(sqlFilePath, outputFilePath);// previous depriciated
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex);
                    throw ex;
                }
                finally
                {
                    // Runs on success and failure alike; a missing output file is only logged here
                    // and never changes the outcome.
                    if (!File.Exists(outputFilePath))
                    {
                        Logger.LogSeparator();
                        Logger.LogToFile(string.Format("ERROR: Output file was not constructed for version {0}.", version));
                        Logger.LogSeparator();
                    }
                }

            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        /// <summary>
        /// Runs the script for versions 001049000 and above; success is checked against the database version afterwards.
        /// </summary>
        /// <param name="sqlSQLFilePath"></param>
        /// <param name="outputPath"></param>
        /// <param name="lstVersion"></param>
        private void RunSQLScript(string sqlSQLFilePath, string outputPath, string lstVersion)
        {
            // The process exit code is never read; success is decided only by comparing the
            // database's Version with lstVersion afterwards.
            try
            {
                Logger.IndentLevel++;

                Logger.LogToFile("Setting DBUpdateStatus zero (0)...");
                // The status flag is reset here as well, even though this overload decides success
                // from the reported version and not from the flag.
                _DAL.ResetDBPatchRunStatus_Local();

                string servername, databaseName, userid, password;

                SqlConnectionStringBuilder conn = new SqlConnectionStringBuilder(_DAL.GetCurrentDBConnectionString());
                servername = Convert.ToString(conn.DataSource);
                databaseName = Convert.ToString(conn.InitialCatalog);
                userid = Convert.ToString(conn.UserID);
                password = Convert.ToString(conn.Password);

                Logger.LogToFile("Running script '" + sqlSQLFilePath + "'...");

                // sqlcmd flags: -S server, -U user, -d database, -i input file, -e echoes input,
                // -b aborts on error, -t 0 means no query timeout. Each value is quoted with
                // single quotes, so embedded quotes are doubled first.
                string psParameters = string.Format(" -S '{0}' -U '{1}' -d '{2}' -i '{3}' -e -b -t 0", EscapePowerShellLiteral(servername), EscapePowerShellLiteral(userid), EscapePowerShellLiteral(databaseName), EscapePowerShellLiteral(sqlSQLFilePath));

                // Tee-Object sends sqlcmd output both to the console and to the output file that
                // RunSQL checks for afterwards.
                string psScript = string.Format(@"sqlcmd {0} | Tee-Object -FilePath '{1}'", psParameters, EscapePowerShellLiteral(outputPath));

                string psArgs = string.Format(@"-command ""{0}"" ", psScript);

                // The logged command has no password in it, because the password goes through the
                // environment below.
                Logger.LogToFile(string.Format("Full executable command: powershell {0}", psArgs));

                ProcessStartInfo psi = new ProcessStartInfo("powershell", psArgs);

                psi.UseShellExecute = false;
                // sqlcmd reads SQLCMDPASSWORD when -U is given without -P, so the password never
                // appears on the command line. UseShellExecute must be false for
                // EnvironmentVariables to take effect.
                psi.EnvironmentVariables["SQLCMDPASSWORD"] = password;

                Process proc = new Process();
                proc.StartInfo = psi;

                proc.Start();

                Logger.LogToFile("Waiting for script completion...");
                // Blocks the calling thread with no timeout until PowerShell exits.
                proc.WaitForExit();
                proc.Close();

                Logger.LogToFile("Script run complete.");

                // The script succeeded only if the database now reports the script's version.
                DataSet currentDs = this._DAL.GetSysInfo_Local();
                // Reads the first row of the first table; an empty result throws here. The
                // comparison must be exact, so "001049000" matches only "001049000".
                string currentDsVersion = Convert.ToString(currentDs.Tables[0].Rows[0]["Version"]);
                if (string.Compare(currentDsVersion, lstVersion) == 0)
                {
                    Logger.LogToFile("Script completed successfully.");
                }
                else
                {
                    Logger.LogToFile("Script completed with ERRORS.");
                    throw new Exception("Errors were encountered while running the script. Please see the log file for detail.");
                }
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }


        /// <summary>
        /// Older path: it resets the patch-run status, runs the script the same way as the
        /// three-argument overload, and treats the run as successful only if the status reads 1
        /// afterwards.
        /// </summary>
        private void RunSQLScript(string sqlSQLFilePath, string outputPath)
        {
            try
            {
                Logger.IndentLevel++;

                Logger.LogToFile("Setting DBUpdateStatus zero (0)...");
                // The reset means a status of 1 left by an earlier run cannot be mistaken for
                // success of this one.
                _DAL.ResetDBPatchRunStatus_Local();

                string servername, databaseName, userid, password;

                SqlConnectionStringBuilder conn = new SqlConnectionStringBuilder(_DAL.GetCurrentDBConnectionString());
                servername = Convert.ToString(conn.DataSource);
                databaseName = Convert.ToString(conn.InitialCatalog);
                userid = Convert.ToString(conn.UserID);
                password = Convert.ToString(conn.Password);

                Logger.LogToFile("Running script '" + sqlSQLFilePath + "'...");

                string psParameters = string.Format(" -S '{0}' -U '{1}' -d '{2}' -i '{3}' -e -b -t 0", EscapePowerShellLiteral(servername), EscapePowerShellLiteral(userid), EscapePowerShellLiteral(databaseName), EscapePowerShellLiteral(sqlSQLFilePath));

                string psScript = string.Format(@"sqlcmd {0} | Tee-Object -FilePath '{1}'", psParameters, EscapePowerShellLiteral(outputPath));

                string psArgs = string.Format(@"-command ""{0}"" ", psScript);

                Logger.LogToFile(string.Format("Full executable command: powershell {0}", psArgs));

                ProcessStartInfo psi = new ProcessStartInfo("powershell", psArgs);

                psi.UseShellExecute = false;
                psi.EnvironmentVariables["SQLCMDPASSWORD"] = password;

                Process proc = new Process();
                proc.StartInfo = psi;

                proc.Start();

                Logger.LogToFile("Waiting for script completion...");
                proc.WaitForExit();
                proc.Close();

                Logger.LogToFile("Script run complete.");

                int patchStatus = _DAL.GetDBPatchRunStatus_Local();

                // Any value other than 1 counts as failure, including 0, meaning the flag was
                // never set during the run.
                if (patchStatus == 1)
                {
                    Logger.LogToFile("Script completed successfully.");
                }
                else
                {
                    Logger.LogToFile("Script completed with ERRORS.");

                    throw new Exception("Errors were encountered while running the script. Please see the log file for detail.");
                }
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        /// <summary>
        /// Prepares a value for a single-quoted PowerShell string by doubling its single quotes, so
        /// O'Brien becomes O''Brien. Null becomes an empty string.
        /// </summary>
        private static string EscapePowerShellLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Reads the Install value under the PowerShell 1 engine registry key; only the trimmed
        /// text "1" counts as installed, and a missing key returns false.
        /// </summary>
        private Boolean IsPowerShellInstalled()
        {
            RegistryKey psKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\PowerShell\1");

            if (psKey == null)
                return false;

            object psKeyValue = psKey.GetValue("Install");
            psKey.Close();

            if (psKeyValue.ToString().Trim() == "1")
                return true;
            else
                return false;
        }

        private Boolean IsSQLCMDAccessible()
        {
            return IsSQLCMDAccessible(false);
        }

        /// <summary>
        /// Probes by starting SQLCMD through the shell and killing it at once; a failure to start,
        /// typically when it isn't found on the path, yields false, or rethrows the original
        /// exception when throwException is true.
        /// </summary>
        private Boolean IsSQLCMDAccessible(bool throwException)
        {
            ProcessStartInfo psi = new ProcessStartInfo("SQLCMD");
            psi.UseShellExecute = true;

            Process proc = new Process();
            proc.StartInfo = psi;

            try
            {
                proc.Start();
                proc.Kill();
                return true;
            }
            catch (Exception)
            {
                if (throwException)
                    throw;

                return false;
            }
        }

        private Boolean IsPowerShellAccessible()
        {
            return IsPowerShellAccessible(false);
        }

        /// <summary>
        /// Same start-and-kill probe as IsSQLCMDAccessible, applied to POWERSHELL.
        /// </summary>
        private Boolean IsPowerShellAccessible(bool throwException)
        {
            ProcessStartInfo psi = new ProcessStartInfo("POWERSHELL");
            psi.UseShellExecute = true;

            Process proc = new Process();
            proc.StartInfo = psi;

            try
            {
                proc.Start();
                proc.Kill();
                return true;
            }
            catch (Exception)
            {
                if (throwException)
                    throw;

                return false;
            }
        }

        /// <summary>
        /// Returns an empty string when IsPowerShellInstalled is false; otherwise it reads the
        /// trimmed PowerShellVersion value under the engine subkey.
        /// </summary>
        private String GetPowerShellVersion()
        {
            if (!IsPowerShellInstalled())
                return "";

            RegistryKey psKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\PowerShell\1\PowerShellEngine");

            object version = psKey.GetValue("PowerShellVersion");
            psKey.Close();

            return version.ToString().Trim();
        }

        private void CopyFile(string sourcePath, string destinationPath)
        {

        }
        #endregion
    }
}
