namespace AutoUpdate2
{
    partial class SelectOptions
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.pnlSWMismatch = new System.Windows.Forms.Panel();
            this.lblCurrentSWVersion = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblCurrentDBVersion = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lblCurrentEnforcedVersion = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.lblCurrentHOVersion = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.lnkCheckNewAutoUpdate = new System.Windows.Forms.LinkLabel();
            this.lblAutoUpdate2Version = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlLeft = new System.Windows.Forms.Panel();
            this.pnlDBUpdateDescription = new System.Windows.Forms.Panel();
            this.btnApplyDBUpdates = new System.Windows.Forms.Button();
            this.lblAppliedUpdateCount = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.lblApplicableUpdateCount = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.btnShowAvailableUpdates = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.pnlSWUpdateDescription = new System.Windows.Forms.Panel();
            this.btnDownloadSW = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.pnlThirdPartyDescription = new System.Windows.Forms.Panel();
            this.btnDownloadTP = new System.Windows.Forms.Button();
            this.lblApplicableTPUpdateCount = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.chkDownloadAllTPFiles = new System.Windows.Forms.CheckBox();
            this.btnCheckTPUpdates = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.pnlApplyPatch = new System.Windows.Forms.Panel();
            this.btnApplyPatches = new System.Windows.Forms.Button();
            this.lblAppliedPatches = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.lblAvailablePatches = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.btnCheckForPatches = new System.Windows.Forms.Button();
            this.label33 = new System.Windows.Forms.Label();
            this.label34 = new System.Windows.Forms.Label();
            this.pnlToolsDescription = new System.Windows.Forms.Panel();
            this.label27 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.pnlMiddleDBUpdates = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tpUpdateDatabase = new System.Windows.Forms.TabPage();
            this.pnlSystemBusy = new System.Windows.Forms.Panel();
            this.lblSystemBusy = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.dgvUpdates = new System.Windows.Forms.DataGridView();
            this.selectedDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.versionDisplayDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cPDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.releaseDateDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.statusDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ReleaseNotes = new System.Windows.Forms.DataGridViewLinkColumn();
            this.bsUpdates = new System.Windows.Forms.BindingSource(this.components);
            this.autoUpdateCollection = new AutoUpdate2.AutoUpdateCollection();
            this.tpUpdateSoftware = new System.Windows.Forms.TabPage();
            this.pgrApplySW = new System.Windows.Forms.ProgressBar();
            this.lblApplySW = new System.Windows.Forms.Label();
            this.pgrDownloadSW = new System.Windows.Forms.ProgressBar();
            this.lblSW_xOfy_Text = new System.Windows.Forms.Label();
            this.lblDownloadSW = new System.Windows.Forms.Label();
            this.lblUpdateSWNote = new System.Windows.Forms.Label();
            this.lblUpdateSWNotification = new System.Windows.Forms.Label();
            this.pictExclamation = new System.Windows.Forms.PictureBox();
            this.pictInfo = new System.Windows.Forms.PictureBox();
            this.tpDownloadDependency = new System.Windows.Forms.TabPage();
            this.pgrApplyTP = new System.Windows.Forms.ProgressBar();
            this.lblApplyTP = new System.Windows.Forms.Label();
            this.pgrDownloadTP = new System.Windows.Forms.ProgressBar();
            this.lblTP_xOfy_Text = new System.Windows.Forms.Label();
            this.lblDownloadTP = new System.Windows.Forms.Label();
            this.dgvTP = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sizeDisplayDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bsThirdPartyFileList = new System.Windows.Forms.BindingSource(this.components);
            this.tpApplyPatch = new System.Windows.Forms.TabPage();
            this.txtPatchDescription = new System.Windows.Forms.TextBox();
            this.bsCustomPatch = new System.Windows.Forms.BindingSource(this.components);
            this.label13 = new System.Windows.Forms.Label();
            this.dgvPatches = new System.Windows.Forms.DataGridView();
            this.selectedDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.patchNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mandatoryDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.UpdateStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tpTools = new System.Windows.Forms.TabPage();
            this.label37 = new System.Windows.Forms.Label();
            this.nudTimeout = new System.Windows.Forms.NumericUpDown();
            this.label36 = new System.Windows.Forms.Label();
            this.lblCurrentFTPHostInUse = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.rbtnFTPIniFile = new System.Windows.Forms.RadioButton();
            this.rbtnFTPMirror3 = new System.Windows.Forms.RadioButton();
            this.rbtnFTPMirror2 = new System.Windows.Forms.RadioButton();
            this.rbtnFTPMirror1 = new System.Windows.Forms.RadioButton();
            this.label23 = new System.Windows.Forms.Label();
            this.btnScriptRunOutputPath = new System.Windows.Forms.Button();
            this.txtScriptRunOutputPath = new System.Windows.Forms.TextBox();
            this.label26 = new System.Windows.Forms.Label();
            this.btnTPUpdatePath = new System.Windows.Forms.Button();
            this.txtTPUpdatePath = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.btnSWUpdatePath = new System.Windows.Forms.Button();
            this.txtSWUpdatePath = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.btnDBUpdatePath = new System.Windows.Forms.Button();
            this.txtDBUpdatePath = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.lblSQLCMDAccessibleStatus = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.lblPowerShellAccessibleStatus = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.lblPowerShellVersion = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.lblPowerShellInstallStatus = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.pnlDatabaseMode = new System.Windows.Forms.Panel();
            this.lnkChangeUserMode = new System.Windows.Forms.LinkLabel();
            this.labelUserModeStatus = new System.Windows.Forms.Label();
            this.labelUserMode = new System.Windows.Forms.Label();
            this.lnkSnapshotIsolationEnable = new System.Windows.Forms.LinkLabel();
            this.lblSnapshotIsolationStatus = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.lnkLicServiceStartStop = new System.Windows.Forms.LinkLabel();
            this.lblLICsServiceRunningStatus = new System.Windows.Forms.Label();
            this.lblLicensingService = new System.Windows.Forms.Label();
            this.lnkServiceStartStop = new System.Windows.Forms.LinkLabel();
            this.lblServiceStatus = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblDatabase = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.bsFileList = new System.Windows.Forms.BindingSource(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pnlTop.SuspendLayout();
            this.pnlSWMismatch.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.pnlLeft.SuspendLayout();
            this.pnlDBUpdateDescription.SuspendLayout();
            this.pnlSWUpdateDescription.SuspendLayout();
            this.pnlThirdPartyDescription.SuspendLayout();
            this.pnlApplyPatch.SuspendLayout();
            this.pnlToolsDescription.SuspendLayout();
            this.pnlMiddleDBUpdates.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tpUpdateDatabase.SuspendLayout();
            this.pnlSystemBusy.SuspendLayout();
            this.tpUpdateSoftware.SuspendLayout();
            this.tpDownloadDependency.SuspendLayout();
            this.tpApplyPatch.SuspendLayout();
            this.tpTools.SuspendLayout();
            this.pnlDatabaseMode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUpdates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsUpdates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.autoUpdateCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictExclamation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTP)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsThirdPartyFileList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsCustomPatch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPatches)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsFileList)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.pnlSWMismatch);
            this.pnlTop.Controls.Add(this.lblCurrentEnforcedVersion);
            this.pnlTop.Controls.Add(this.label31);
            this.pnlTop.Controls.Add(this.lblCurrentHOVersion);
            this.pnlTop.Controls.Add(this.label1);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(854, 56);
            this.pnlTop.TabIndex = 0;
            // 
            // pnlSWMismatch
            // 
            this.pnlSWMismatch.Controls.Add(this.lblCurrentSWVersion);
            this.pnlSWMismatch.Controls.Add(this.label3);
            this.pnlSWMismatch.Controls.Add(this.lblCurrentDBVersion);
            this.pnlSWMismatch.Controls.Add(this.label6);
            this.pnlSWMismatch.Location = new System.Drawing.Point(300, 4);
            this.pnlSWMismatch.Name = "pnlSWMismatch";
            this.pnlSWMismatch.Size = new System.Drawing.Size(250, 48);
            this.pnlSWMismatch.TabIndex = 4;
            // 
            // lblCurrentSWVersion
            // 
            this.lblCurrentSWVersion.AutoSize = true;
            this.lblCurrentSWVersion.Location = new System.Drawing.Point(115, 27);
            this.lblCurrentSWVersion.Name = "lblCurrentSWVersion";
            this.lblCurrentSWVersion.Size = new System.Drawing.Size(31, 13);
            this.lblCurrentSWVersion.TabIndex = 3;
            this.lblCurrentSWVersion.Text = "0.0.0";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 27);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Software Version:";
            // 
            // lblCurrentDBVersion
            // 
            this.lblCurrentDBVersion.AutoSize = true;
            this.lblCurrentDBVersion.Location = new System.Drawing.Point(115, 6);
            this.lblCurrentDBVersion.Name = "lblCurrentDBVersion";
            this.lblCurrentDBVersion.Size = new System.Drawing.Size(31, 13);
            this.lblCurrentDBVersion.TabIndex = 1;
            this.lblCurrentDBVersion.Text = "0.0.0";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 6);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(100, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Database Version:";
            // 
            // lblCurrentEnforcedVersion
            // 
            this.lblCurrentEnforcedVersion.AutoSize = true;
            this.lblCurrentEnforcedVersion.Location = new System.Drawing.Point(115, 33);
            this.lblCurrentEnforcedVersion.Name = "lblCurrentEnforcedVersion";
            this.lblCurrentEnforcedVersion.Size = new System.Drawing.Size(26, 13);
            this.lblCurrentEnforcedVersion.TabIndex = 3;
            this.lblCurrentEnforcedVersion.Text = "None";
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(12, 33);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(100, 13);
            this.label31.TabIndex = 2;
            this.label31.Text = "Enforced Version:";
            // 
            // lblCurrentHOVersion
            // 
            this.lblCurrentHOVersion.AutoSize = true;
            this.lblCurrentHOVersion.Location = new System.Drawing.Point(115, 10);
            this.lblCurrentHOVersion.Name = "lblCurrentHOVersion";
            this.lblCurrentHOVersion.Size = new System.Drawing.Size(31, 13);
            this.lblCurrentHOVersion.TabIndex = 1;
            this.lblCurrentHOVersion.Text = "0.0.0";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(66, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "HO Version:";
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.lnkCheckNewAutoUpdate);
            this.pnlBottom.Controls.Add(this.lblAutoUpdate2Version);
            this.pnlBottom.Controls.Add(this.label2);
            this.pnlBottom.Controls.Add(this.btnCancel);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 519);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(854, 42);
            this.pnlBottom.TabIndex = 1;
            // 
            // lnkCheckNewAutoUpdate
            // 
            this.lnkCheckNewAutoUpdate.AutoSize = true;
            this.lnkCheckNewAutoUpdate.Location = new System.Drawing.Point(180, 15);
            this.lnkCheckNewAutoUpdate.Name = "lnkCheckNewAutoUpdate";
            this.lnkCheckNewAutoUpdate.Size = new System.Drawing.Size(140, 13);
            this.lnkCheckNewAutoUpdate.TabIndex = 3;
            this.lnkCheckNewAutoUpdate.TabStop = true;
            this.lnkCheckNewAutoUpdate.Text = "Check for new AutoUpdate";
            this.lnkCheckNewAutoUpdate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkCheckNewAutoUpdate_LinkClicked);
            // 
            // lblAutoUpdate2Version
            // 
            this.lblAutoUpdate2Version.AutoSize = true;
            this.lblAutoUpdate2Version.Location = new System.Drawing.Point(125, 15);
            this.lblAutoUpdate2Version.Name = "lblAutoUpdate2Version";
            this.lblAutoUpdate2Version.Size = new System.Drawing.Size(20, 13);
            this.lblAutoUpdate2Version.TabIndex = 2;
            this.lblAutoUpdate2Version.Text = "8.0";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "AutoUpdate Version:";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(767, 9);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pnlLeft
            // 
            this.pnlLeft.Controls.Add(this.pnlDBUpdateDescription);
            this.pnlLeft.Controls.Add(this.pnlSWUpdateDescription);
            this.pnlLeft.Controls.Add(this.pnlThirdPartyDescription);
            this.pnlLeft.Controls.Add(this.pnlApplyPatch);
            this.pnlLeft.Controls.Add(this.pnlToolsDescription);
            this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLeft.Location = new System.Drawing.Point(0, 56);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.Size = new System.Drawing.Size(230, 463);
            this.pnlLeft.TabIndex = 2;
            // 
            // pnlDBUpdateDescription
            // 
            this.pnlDBUpdateDescription.Controls.Add(this.btnApplyDBUpdates);
            this.pnlDBUpdateDescription.Controls.Add(this.lblAppliedUpdateCount);
            this.pnlDBUpdateDescription.Controls.Add(this.label21);
            this.pnlDBUpdateDescription.Controls.Add(this.lblApplicableUpdateCount);
            this.pnlDBUpdateDescription.Controls.Add(this.label19);
            this.pnlDBUpdateDescription.Controls.Add(this.btnShowAvailableUpdates);
            this.pnlDBUpdateDescription.Controls.Add(this.label10);
            this.pnlDBUpdateDescription.Controls.Add(this.label5);
            this.pnlDBUpdateDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDBUpdateDescription.Location = new System.Drawing.Point(0, 0);
            this.pnlDBUpdateDescription.Name = "pnlDBUpdateDescription";
            this.pnlDBUpdateDescription.Size = new System.Drawing.Size(230, 463);
            this.pnlDBUpdateDescription.TabIndex = 4;
            // 
            // btnApplyDBUpdates
            // 
            this.btnApplyDBUpdates.Location = new System.Drawing.Point(10, 215);
            this.btnApplyDBUpdates.Name = "btnApplyDBUpdates";
            this.btnApplyDBUpdates.Size = new System.Drawing.Size(210, 30);
            this.btnApplyDBUpdates.TabIndex = 7;
            this.btnApplyDBUpdates.Text = "Apply Updates";
            this.btnApplyDBUpdates.UseVisualStyleBackColor = true;
            this.btnApplyDBUpdates.Click += new System.EventHandler(this.btnDownloadAndApplyDBUpdates_Click);
            // 
            // lblAppliedUpdateCount
            // 
            this.lblAppliedUpdateCount.AutoSize = true;
            this.lblAppliedUpdateCount.Location = new System.Drawing.Point(150, 188);
            this.lblAppliedUpdateCount.Name = "lblAppliedUpdateCount";
            this.lblAppliedUpdateCount.Size = new System.Drawing.Size(9, 13);
            this.lblAppliedUpdateCount.TabIndex = 6;
            this.lblAppliedUpdateCount.Text = "0";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(10, 188);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(94, 13);
            this.label21.TabIndex = 5;
            this.label21.Text = "Applied updates:";
            // 
            // lblApplicableUpdateCount
            // 
            this.lblApplicableUpdateCount.AutoSize = true;
            this.lblApplicableUpdateCount.Location = new System.Drawing.Point(150, 165);
            this.lblApplicableUpdateCount.Name = "lblApplicableUpdateCount";
            this.lblApplicableUpdateCount.Size = new System.Drawing.Size(9, 13);
            this.lblApplicableUpdateCount.TabIndex = 4;
            this.lblApplicableUpdateCount.Text = "0";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(10, 165);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(111, 13);
            this.label19.TabIndex = 3;
            this.label19.Text = "Applicable updates:";
            // 
            // btnShowAvailableUpdates
            // 
            this.btnShowAvailableUpdates.Location = new System.Drawing.Point(10, 120);
            this.btnShowAvailableUpdates.Name = "btnShowAvailableUpdates";
            this.btnShowAvailableUpdates.Size = new System.Drawing.Size(210, 30);
            this.btnShowAvailableUpdates.TabIndex = 2;
            this.btnShowAvailableUpdates.Text = "Check for Updates";
            this.btnShowAvailableUpdates.UseVisualStyleBackColor = true;
            this.btnShowAvailableUpdates.Click += new System.EventHandler(this.btnCheckForDBUpdates_Click);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(10, 40);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(210, 75);
            this.label10.TabIndex = 1;
            this.label10.Text = "Click Check for Updates to list the database updates available for this installation. Tick the updates to apply, then click Apply Updates.";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(10, 12);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(106, 16);
            this.label5.TabIndex = 0;
            this.label5.Text = "Update Database";
            // 
            // pnlSWUpdateDescription
            // 
            this.pnlSWUpdateDescription.Controls.Add(this.btnDownloadSW);
            this.pnlSWUpdateDescription.Controls.Add(this.label8);
            this.pnlSWUpdateDescription.Controls.Add(this.label7);
            this.pnlSWUpdateDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSWUpdateDescription.Location = new System.Drawing.Point(0, 0);
            this.pnlSWUpdateDescription.Name = "pnlSWUpdateDescription";
            this.pnlSWUpdateDescription.Size = new System.Drawing.Size(230, 463);
            this.pnlSWUpdateDescription.TabIndex = 3;
            // 
            // btnDownloadSW
            // 
            this.btnDownloadSW.Location = new System.Drawing.Point(10, 120);
            this.btnDownloadSW.Name = "btnDownloadSW";
            this.btnDownloadSW.Size = new System.Drawing.Size(210, 30);
            this.btnDownloadSW.TabIndex = 2;
            this.btnDownloadSW.Text = "Download and Apply";
            this.btnDownloadSW.UseVisualStyleBackColor = true;
            this.btnDownloadSW.Click += new System.EventHandler(this.btnDownloadAndApplySW_Click);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(10, 40);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(210, 75);
            this.label8.TabIndex = 1;
            this.label8.Text = "Downloads the software package matching the database version and copies its files into the program folder.";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(10, 12);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(106, 16);
            this.label7.TabIndex = 0;
            this.label7.Text = "Update Software";
            // 
            // pnlThirdPartyDescription
            // 
            this.pnlThirdPartyDescription.Controls.Add(this.btnDownloadTP);
            this.pnlThirdPartyDescription.Controls.Add(this.lblApplicableTPUpdateCount);
            this.pnlThirdPartyDescription.Controls.Add(this.label14);
            this.pnlThirdPartyDescription.Controls.Add(this.label29);
            this.pnlThirdPartyDescription.Controls.Add(this.chkDownloadAllTPFiles);
            this.pnlThirdPartyDescription.Controls.Add(this.btnCheckTPUpdates);
            this.pnlThirdPartyDescription.Controls.Add(this.label12);
            this.pnlThirdPartyDescription.Controls.Add(this.label11);
            this.pnlThirdPartyDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlThirdPartyDescription.Location = new System.Drawing.Point(0, 0);
            this.pnlThirdPartyDescription.Name = "pnlThirdPartyDescription";
            this.pnlThirdPartyDescription.Size = new System.Drawing.Size(230, 463);
            this.pnlThirdPartyDescription.TabIndex = 2;
            // 
            // btnDownloadTP
            // 
            this.btnDownloadTP.Location = new System.Drawing.Point(10, 240);
            this.btnDownloadTP.Name = "btnDownloadTP";
            this.btnDownloadTP.Size = new System.Drawing.Size(210, 30);
            this.btnDownloadTP.TabIndex = 7;
            this.btnDownloadTP.Text = "Download and Apply";
            this.btnDownloadTP.UseVisualStyleBackColor = true;
            this.btnDownloadTP.Click += new System.EventHandler(this.btnDownloadAndApplyThirdParty_Click);
            // 
            // lblApplicableTPUpdateCount
            // 
            this.lblApplicableTPUpdateCount.AutoSize = true;
            this.lblApplicableTPUpdateCount.Location = new System.Drawing.Point(150, 215);
            this.lblApplicableTPUpdateCount.Name = "lblApplicableTPUpdateCount";
            this.lblApplicableTPUpdateCount.Size = new System.Drawing.Size(9, 13);
            this.lblApplicableTPUpdateCount.TabIndex = 6;
            this.lblApplicableTPUpdateCount.Text = "0";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(10, 215);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(100, 13);
            this.label14.TabIndex = 5;
            this.label14.Text = "Applicable files:";
            // 
            // label29
            // 
            this.label29.Location = new System.Drawing.Point(27, 178);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(193, 28);
            this.label29.TabIndex = 4;
            this.label29.Text = "Lists every file, whatever its date.";
            // 
            // chkDownloadAllTPFiles
            // 
            this.chkDownloadAllTPFiles.AutoSize = true;
            this.chkDownloadAllTPFiles.Location = new System.Drawing.Point(10, 158);
            this.chkDownloadAllTPFiles.Name = "chkDownloadAllTPFiles";
            this.chkDownloadAllTPFiles.Size = new System.Drawing.Size(126, 17);
            this.chkDownloadAllTPFiles.TabIndex = 3;
            this.chkDownloadAllTPFiles.Text = "Download all files";
            this.chkDownloadAllTPFiles.UseVisualStyleBackColor = true;
            // 
            // btnCheckTPUpdates
            // 
            this.btnCheckTPUpdates.Location = new System.Drawing.Point(10, 120);
            this.btnCheckTPUpdates.Name = "btnCheckTPUpdates";
            this.btnCheckTPUpdates.Size = new System.Drawing.Size(210, 30);
            this.btnCheckTPUpdates.TabIndex = 2;
            this.btnCheckTPUpdates.Text = "Check for Updates";
            this.btnCheckTPUpdates.UseVisualStyleBackColor = true;
            this.btnCheckTPUpdates.Click += new System.EventHandler(this.btnCheckTPUpdates_Click);
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(10, 40);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(210, 75);
            this.label12.TabIndex = 1;
            this.label12.Text = "Click Check for Updates to list the dependency files that are missing or older than the ones on the update server.";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(10, 12);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(112, 16);
            this.label11.TabIndex = 0;
            this.label11.Text = "Dependency Files";
            // 
            // pnlApplyPatch
            // 
            this.pnlApplyPatch.Controls.Add(this.btnApplyPatches);
            this.pnlApplyPatch.Controls.Add(this.lblAppliedPatches);
            this.pnlApplyPatch.Controls.Add(this.label35);
            this.pnlApplyPatch.Controls.Add(this.lblAvailablePatches);
            this.pnlApplyPatch.Controls.Add(this.label30);
            this.pnlApplyPatch.Controls.Add(this.btnCheckForPatches);
            this.pnlApplyPatch.Controls.Add(this.label33);
            this.pnlApplyPatch.Controls.Add(this.label34);
            this.pnlApplyPatch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlApplyPatch.Location = new System.Drawing.Point(0, 0);
            this.pnlApplyPatch.Name = "pnlApplyPatch";
            this.pnlApplyPatch.Size = new System.Drawing.Size(230, 463);
            this.pnlApplyPatch.TabIndex = 1;
            // 
            // btnApplyPatches
            // 
            this.btnApplyPatches.Location = new System.Drawing.Point(10, 215);
            this.btnApplyPatches.Name = "btnApplyPatches";
            this.btnApplyPatches.Size = new System.Drawing.Size(210, 30);
            this.btnApplyPatches.TabIndex = 7;
            this.btnApplyPatches.Text = "Apply Patches";
            this.btnApplyPatches.UseVisualStyleBackColor = true;
            this.btnApplyPatches.Click += new System.EventHandler(this.btnApplyPatches_Click);
            // 
            // lblAppliedPatches
            // 
            this.lblAppliedPatches.AutoSize = true;
            this.lblAppliedPatches.Location = new System.Drawing.Point(150, 188);
            this.lblAppliedPatches.Name = "lblAppliedPatches";
            this.lblAppliedPatches.Size = new System.Drawing.Size(9, 13);
            this.lblAppliedPatches.TabIndex = 6;
            this.lblAppliedPatches.Text = "0";
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(10, 188);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(94, 13);
            this.label35.TabIndex = 5;
            this.label35.Text = "Applied patches:";
            // 
            // lblAvailablePatches
            // 
            this.lblAvailablePatches.AutoSize = true;
            this.lblAvailablePatches.Location = new System.Drawing.Point(150, 165);
            this.lblAvailablePatches.Name = "lblAvailablePatches";
            this.lblAvailablePatches.Size = new System.Drawing.Size(9, 13);
            this.lblAvailablePatches.TabIndex = 4;
            this.lblAvailablePatches.Text = "0";
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(10, 165);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(106, 13);
            this.label30.TabIndex = 3;
            this.label30.Text = "Available patches:";
            // 
            // btnCheckForPatches
            // 
            this.btnCheckForPatches.Location = new System.Drawing.Point(10, 120);
            this.btnCheckForPatches.Name = "btnCheckForPatches";
            this.btnCheckForPatches.Size = new System.Drawing.Size(210, 30);
            this.btnCheckForPatches.TabIndex = 2;
            this.btnCheckForPatches.Text = "Check for Patches";
            this.btnCheckForPatches.UseVisualStyleBackColor = true;
            this.btnCheckForPatches.Click += new System.EventHandler(this.btnCheckForPatches_Click);
            // 
            // label33
            // 
            this.label33.Location = new System.Drawing.Point(10, 40);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(210, 75);
            this.label33.TabIndex = 1;
            this.label33.Text = "Click Check for Patches to list the custom patches waiting to be applied. Tick the patches to apply, then click Apply Patches.";
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label34.Location = new System.Drawing.Point(10, 12);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(99, 16);
            this.label34.TabIndex = 0;
            this.label34.Text = "Custom Patches";
            // 
            // pnlToolsDescription
            // 
            this.pnlToolsDescription.Controls.Add(this.label27);
            this.pnlToolsDescription.Controls.Add(this.label28);
            this.pnlToolsDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlToolsDescription.Location = new System.Drawing.Point(0, 0);
            this.pnlToolsDescription.Name = "pnlToolsDescription";
            this.pnlToolsDescription.Size = new System.Drawing.Size(230, 463);
            this.pnlToolsDescription.TabIndex = 0;
            // 
            // label27
            // 
            this.label27.Location = new System.Drawing.Point(10, 40);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(210, 100);
            this.label27.TabIndex = 1;
            this.label27.Text = "Shows the database, the services and the download settings. Start or stop the services, choose the download source and set the download timeout here.";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label28.Location = new System.Drawing.Point(10, 12);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(37, 16);
            this.label28.TabIndex = 0;
            this.label28.Text = "Tools";
            // 
            // pnlMiddleDBUpdates
            // 
            this.pnlMiddleDBUpdates.Controls.Add(this.tabControl1);
            this.pnlMiddleDBUpdates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMiddleDBUpdates.Location = new System.Drawing.Point(230, 56);
            this.pnlMiddleDBUpdates.Name = "pnlMiddleDBUpdates";
            this.pnlMiddleDBUpdates.Size = new System.Drawing.Size(624, 463);
            this.pnlMiddleDBUpdates.TabIndex = 3;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tpUpdateDatabase);
            this.tabControl1.Controls.Add(this.tpUpdateSoftware);
            this.tabControl1.Controls.Add(this.tpDownloadDependency);
            this.tabControl1.Controls.Add(this.tpApplyPatch);
            this.tabControl1.Controls.Add(this.tpTools);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(624, 463);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tpUpdateDatabase
            // 
            this.tpUpdateDatabase.Controls.Add(this.pnlSystemBusy);
            this.tpUpdateDatabase.Controls.Add(this.dgvUpdates);
            this.tpUpdateDatabase.Location = new System.Drawing.Point(4, 22);
            this.tpUpdateDatabase.Name = "tpUpdateDatabase";
            this.tpUpdateDatabase.Padding = new System.Windows.Forms.Padding(3);
            this.tpUpdateDatabase.Size = new System.Drawing.Size(616, 437);
            this.tpUpdateDatabase.TabIndex = 0;
            this.tpUpdateDatabase.Text = "Update Database";
            this.tpUpdateDatabase.UseVisualStyleBackColor = true;
            // 
            // pnlSystemBusy
            // 
            this.pnlSystemBusy.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pnlSystemBusy.BackColor = System.Drawing.SystemColors.Info;
            this.pnlSystemBusy.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlSystemBusy.Controls.Add(this.lblSystemBusy);
            this.pnlSystemBusy.Controls.Add(this.label16);
            this.pnlSystemBusy.Location = new System.Drawing.Point(148, 168);
            this.pnlSystemBusy.Name = "pnlSystemBusy";
            this.pnlSystemBusy.Size = new System.Drawing.Size(320, 100);
            this.pnlSystemBusy.TabIndex = 1;
            this.pnlSystemBusy.Visible = false;
            // 
            // lblSystemBusy
            // 
            this.lblSystemBusy.Location = new System.Drawing.Point(10, 35);
            this.lblSystemBusy.Name = "lblSystemBusy";
            this.lblSystemBusy.Size = new System.Drawing.Size(298, 55);
            this.lblSystemBusy.TabIndex = 1;
            this.lblSystemBusy.Text = "";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label16.Location = new System.Drawing.Point(10, 10);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(99, 16);
            this.label16.TabIndex = 0;
            this.label16.Text = "Please wait...";
            // 
            // dgvUpdates
            // 
            this.dgvUpdates.AllowUserToAddRows = false;
            this.dgvUpdates.AllowUserToDeleteRows = false;
            this.dgvUpdates.AutoGenerateColumns = false;
            this.dgvUpdates.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvUpdates.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.selectedDataGridViewTextBoxColumn,
            this.versionDisplayDataGridViewTextBoxColumn,
            this.cPDataGridViewTextBoxColumn,
            this.releaseDateDataGridViewTextBoxColumn,
            this.statusDataGridViewTextBoxColumn,
            this.ReleaseNotes});
            this.dgvUpdates.DataSource = this.bsUpdates;
            this.dgvUpdates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvUpdates.Location = new System.Drawing.Point(3, 3);
            this.dgvUpdates.Name = "dgvUpdates";
            this.dgvUpdates.RowHeadersVisible = false;
            this.dgvUpdates.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvUpdates.Size = new System.Drawing.Size(610, 431);
            this.dgvUpdates.TabIndex = 0;
            this.dgvUpdates.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvUpdates_CellContentClick);
            // 
            // selectedDataGridViewTextBoxColumn
            // 
            this.selectedDataGridViewTextBoxColumn.DataPropertyName = "Selected";
            this.selectedDataGridViewTextBoxColumn.FalseValue = 0;
            this.selectedDataGridViewTextBoxColumn.HeaderText = "Select";
            this.selectedDataGridViewTextBoxColumn.Name = "selectedDataGridViewTextBoxColumn";
            this.selectedDataGridViewTextBoxColumn.TrueValue = 1;
            this.selectedDataGridViewTextBoxColumn.Width = 45;
            // 
            // versionDisplayDataGridViewTextBoxColumn
            // 
            this.versionDisplayDataGridViewTextBoxColumn.DataPropertyName = "VersionDisplay";
            this.versionDisplayDataGridViewTextBoxColumn.HeaderText = "Version";
            this.versionDisplayDataGridViewTextBoxColumn.Name = "versionDisplayDataGridViewTextBoxColumn";
            this.versionDisplayDataGridViewTextBoxColumn.ReadOnly = true;
            this.versionDisplayDataGridViewTextBoxColumn.Width = 80;
            // 
            // cPDataGridViewTextBoxColumn
            // 
            this.cPDataGridViewTextBoxColumn.DataPropertyName = "CP";
            this.cPDataGridViewTextBoxColumn.HeaderText = "CP";
            this.cPDataGridViewTextBoxColumn.Name = "cPDataGridViewTextBoxColumn";
            this.cPDataGridViewTextBoxColumn.ReadOnly = true;
            this.cPDataGridViewTextBoxColumn.Width = 60;
            // 
            // releaseDateDataGridViewTextBoxColumn
            // 
            this.releaseDateDataGridViewTextBoxColumn.DataPropertyName = "ReleaseDate";
            this.releaseDateDataGridViewTextBoxColumn.HeaderText = "Release Date";
            this.releaseDateDataGridViewTextBoxColumn.Name = "releaseDateDataGridViewTextBoxColumn";
            this.releaseDateDataGridViewTextBoxColumn.ReadOnly = true;
            this.releaseDateDataGridViewTextBoxColumn.Width = 90;
            // 
            // statusDataGridViewTextBoxColumn
            // 
            this.statusDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.statusDataGridViewTextBoxColumn.DataPropertyName = "Status";
            this.statusDataGridViewTextBoxColumn.HeaderText = "Status";
            this.statusDataGridViewTextBoxColumn.Name = "statusDataGridViewTextBoxColumn";
            this.statusDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // ReleaseNotes
            // 
            this.ReleaseNotes.DataPropertyName = "ReleaseNotes";
            this.ReleaseNotes.HeaderText = "Release Notes";
            this.ReleaseNotes.Name = "ReleaseNotes";
            this.ReleaseNotes.Width = 85;
            // 
            // bsUpdates
            // 
            this.bsUpdates.DataMember = "UpdateList";
            this.bsUpdates.DataSource = this.autoUpdateCollection;
            // 
            // autoUpdateCollection
            // 
            this.autoUpdateCollection.DataSetName = "AutoUpdateCollection";
            // 
            // tpUpdateSoftware
            // 
            this.tpUpdateSoftware.Controls.Add(this.pgrApplySW);
            this.tpUpdateSoftware.Controls.Add(this.lblApplySW);
            this.tpUpdateSoftware.Controls.Add(this.pgrDownloadSW);
            this.tpUpdateSoftware.Controls.Add(this.lblSW_xOfy_Text);
            this.tpUpdateSoftware.Controls.Add(this.lblDownloadSW);
            this.tpUpdateSoftware.Controls.Add(this.lblUpdateSWNote);
            this.tpUpdateSoftware.Controls.Add(this.lblUpdateSWNotification);
            this.tpUpdateSoftware.Controls.Add(this.pictExclamation);
            this.tpUpdateSoftware.Controls.Add(this.pictInfo);
            this.tpUpdateSoftware.Location = new System.Drawing.Point(4, 22);
            this.tpUpdateSoftware.Name = "tpUpdateSoftware";
            this.tpUpdateSoftware.Padding = new System.Windows.Forms.Padding(3);
            this.tpUpdateSoftware.Size = new System.Drawing.Size(616, 437);
            this.tpUpdateSoftware.TabIndex = 1;
            this.tpUpdateSoftware.Text = "Update Software";
            this.tpUpdateSoftware.UseVisualStyleBackColor = true;
            // 
            // pgrApplySW
            // 
            this.pgrApplySW.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pgrApplySW.Location = new System.Drawing.Point(16, 198);
            this.pgrApplySW.Name = "pgrApplySW";
            this.pgrApplySW.Size = new System.Drawing.Size(584, 23);
            this.pgrApplySW.TabIndex = 8;
            // 
            // lblApplySW
            // 
            this.lblApplySW.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblApplySW.Location = new System.Drawing.Point(16, 180);
            this.lblApplySW.Name = "lblApplySW";
            this.lblApplySW.Size = new System.Drawing.Size(584, 15);
            this.lblApplySW.TabIndex = 7;
            this.lblApplySW.Text = "Apply progress...";
            // 
            // pgrDownloadSW
            // 
            this.pgrDownloadSW.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pgrDownloadSW.Location = new System.Drawing.Point(16, 138);
            this.pgrDownloadSW.Name = "pgrDownloadSW";
            this.pgrDownloadSW.Size = new System.Drawing.Size(584, 23);
            this.pgrDownloadSW.TabIndex = 6;
            // 
            // lblSW_xOfy_Text
            // 
            this.lblSW_xOfy_Text.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSW_xOfy_Text.Location = new System.Drawing.Point(440, 120);
            this.lblSW_xOfy_Text.Name = "lblSW_xOfy_Text";
            this.lblSW_xOfy_Text.Size = new System.Drawing.Size(160, 15);
            this.lblSW_xOfy_Text.TabIndex = 5;
            this.lblSW_xOfy_Text.Text = "";
            this.lblSW_xOfy_Text.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblDownloadSW
            // 
            this.lblDownloadSW.Location = new System.Drawing.Point(16, 120);
            this.lblDownloadSW.Name = "lblDownloadSW";
            this.lblDownloadSW.Size = new System.Drawing.Size(420, 15);
            this.lblDownloadSW.TabIndex = 4;
            this.lblDownloadSW.Text = "Download progress...";
            // 
            // lblUpdateSWNote
            // 
            this.lblUpdateSWNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblUpdateSWNote.Location = new System.Drawing.Point(60, 56);
            this.lblUpdateSWNote.Name = "lblUpdateSWNote";
            this.lblUpdateSWNote.Size = new System.Drawing.Size(540, 45);
            this.lblUpdateSWNote.TabIndex = 3;
            this.lblUpdateSWNote.Text = "Note: the Software can still be downloaded and applied again, for example to repair the installation.";
            // 
            // lblUpdateSWNotification
            // 
            this.lblUpdateSWNotification.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblUpdateSWNotification.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUpdateSWNotification.Location = new System.Drawing.Point(60, 16);
            this.lblUpdateSWNotification.Name = "lblUpdateSWNotification";
            this.lblUpdateSWNotification.Size = new System.Drawing.Size(540, 34);
            this.lblUpdateSWNotification.TabIndex = 2;
            this.lblUpdateSWNotification.Text = "Your Database and Software versions are matching.\nThere is no need to update the Software.";
            // 
            // pictExclamation
            // 
            this.pictExclamation.Image = System.Drawing.SystemIcons.Exclamation.ToBitmap();
            this.pictExclamation.Location = new System.Drawing.Point(16, 16);
            this.pictExclamation.Name = "pictExclamation";
            this.pictExclamation.Size = new System.Drawing.Size(32, 32);
            this.pictExclamation.TabIndex = 1;
            this.pictExclamation.TabStop = false;
            this.pictExclamation.Visible = false;
            // 
            // pictInfo
            // 
            this.pictInfo.Image = System.Drawing.SystemIcons.Information.ToBitmap();
            this.pictInfo.Location = new System.Drawing.Point(16, 16);
            this.pictInfo.Name = "pictInfo";
            this.pictInfo.Size = new System.Drawing.Size(32, 32);
            this.pictInfo.TabIndex = 0;
            this.pictInfo.TabStop = false;
            // 
            // tpDownloadDependency
            // 
            this.tpDownloadDependency.Controls.Add(this.pgrApplyTP);
            this.tpDownloadDependency.Controls.Add(this.lblApplyTP);
            this.tpDownloadDependency.Controls.Add(this.pgrDownloadTP);
            this.tpDownloadDependency.Controls.Add(this.lblTP_xOfy_Text);
            this.tpDownloadDependency.Controls.Add(this.lblDownloadTP);
            this.tpDownloadDependency.Controls.Add(this.dgvTP);
            this.tpDownloadDependency.Location = new System.Drawing.Point(4, 22);
            this.tpDownloadDependency.Name = "tpDownloadDependency";
            this.tpDownloadDependency.Padding = new System.Windows.Forms.Padding(3);
            this.tpDownloadDependency.Size = new System.Drawing.Size(616, 437);
            this.tpDownloadDependency.TabIndex = 2;
            this.tpDownloadDependency.Text = "Dependency Files";
            this.tpDownloadDependency.UseVisualStyleBackColor = true;
            // 
            // pgrApplyTP
            // 
            this.pgrApplyTP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pgrApplyTP.Location = new System.Drawing.Point(6, 402);
            this.pgrApplyTP.Name = "pgrApplyTP";
            this.pgrApplyTP.Size = new System.Drawing.Size(604, 23);
            this.pgrApplyTP.TabIndex = 5;
            // 
            // lblApplyTP
            // 
            this.lblApplyTP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblApplyTP.Location = new System.Drawing.Point(6, 384);
            this.lblApplyTP.Name = "lblApplyTP";
            this.lblApplyTP.Size = new System.Drawing.Size(604, 15);
            this.lblApplyTP.TabIndex = 4;
            this.lblApplyTP.Text = "Apply progress...";
            // 
            // pgrDownloadTP
            // 
            this.pgrDownloadTP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pgrDownloadTP.Location = new System.Drawing.Point(6, 354);
            this.pgrDownloadTP.Name = "pgrDownloadTP";
            this.pgrDownloadTP.Size = new System.Drawing.Size(604, 23);
            this.pgrDownloadTP.TabIndex = 3;
            // 
            // lblTP_xOfy_Text
            // 
            this.lblTP_xOfy_Text.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTP_xOfy_Text.Location = new System.Drawing.Point(440, 336);
            this.lblTP_xOfy_Text.Name = "lblTP_xOfy_Text";
            this.lblTP_xOfy_Text.Size = new System.Drawing.Size(170, 15);
            this.lblTP_xOfy_Text.TabIndex = 2;
            this.lblTP_xOfy_Text.Text = "";
            this.lblTP_xOfy_Text.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblDownloadTP
            // 
            this.lblDownloadTP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblDownloadTP.Location = new System.Drawing.Point(6, 336);
            this.lblDownloadTP.Name = "lblDownloadTP";
            this.lblDownloadTP.Size = new System.Drawing.Size(430, 15);
            this.lblDownloadTP.TabIndex = 1;
            this.lblDownloadTP.Text = "Download progress...";
            // 
            // dgvTP
            // 
            this.dgvTP.AllowUserToAddRows = false;
            this.dgvTP.AllowUserToDeleteRows = false;
            this.dgvTP.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvTP.AutoGenerateColumns = false;
            this.dgvTP.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTP.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.sizeDisplayDataGridViewTextBoxColumn,
            this.Status});
            this.dgvTP.DataSource = this.bsThirdPartyFileList;
            this.dgvTP.Location = new System.Drawing.Point(6, 6);
            this.dgvTP.Name = "dgvTP";
            this.dgvTP.ReadOnly = true;
            this.dgvTP.RowHeadersVisible = false;
            this.dgvTP.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvTP.Size = new System.Drawing.Size(604, 322);
            this.dgvTP.TabIndex = 0;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn1.DataPropertyName = "Name";
            this.dataGridViewTextBoxColumn1.HeaderText = "File Name";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.DataPropertyName = "LastModifiedOn";
            this.dataGridViewTextBoxColumn2.HeaderText = "Last Modified";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Width = 130;
            // 
            // sizeDisplayDataGridViewTextBoxColumn
            // 
            this.sizeDisplayDataGridViewTextBoxColumn.DataPropertyName = "SizeDisplay";
            this.sizeDisplayDataGridViewTextBoxColumn.HeaderText = "Size";
            this.sizeDisplayDataGridViewTextBoxColumn.Name = "sizeDisplayDataGridViewTextBoxColumn";
            this.sizeDisplayDataGridViewTextBoxColumn.ReadOnly = true;
            this.sizeDisplayDataGridViewTextBoxColumn.Width = 80;
            // 
            // Status
            // 
            this.Status.DataPropertyName = "Status";
            this.Status.HeaderText = "Status";
            this.Status.Name = "Status";
            this.Status.ReadOnly = true;
            this.Status.Width = 100;
            // 
            // bsThirdPartyFileList
            // 
            this.bsThirdPartyFileList.DataMember = "ThirdPartyFileList";
            this.bsThirdPartyFileList.DataSource = this.autoUpdateCollection;
            // 
            // tpApplyPatch
            // 
            this.tpApplyPatch.Controls.Add(this.txtPatchDescription);
            this.tpApplyPatch.Controls.Add(this.label13);
            this.tpApplyPatch.Controls.Add(this.dgvPatches);
            this.tpApplyPatch.Location = new System.Drawing.Point(4, 22);
            this.tpApplyPatch.Name = "tpApplyPatch";
            this.tpApplyPatch.Padding = new System.Windows.Forms.Padding(3);
            this.tpApplyPatch.Size = new System.Drawing.Size(616, 437);
            this.tpApplyPatch.TabIndex = 3;
            this.tpApplyPatch.Text = "Custom Patches";
            this.tpApplyPatch.UseVisualStyleBackColor = true;
            // 
            // txtPatchDescription
            // 
            this.txtPatchDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPatchDescription.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bsCustomPatch, "Description", true));
            this.txtPatchDescription.Location = new System.Drawing.Point(6, 322);
            this.txtPatchDescription.Multiline = true;
            this.txtPatchDescription.Name = "txtPatchDescription";
            this.txtPatchDescription.ReadOnly = true;
            this.txtPatchDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtPatchDescription.Size = new System.Drawing.Size(604, 105);
            this.txtPatchDescription.TabIndex = 2;
            // 
            // bsCustomPatch
            // 
            this.bsCustomPatch.DataMember = "CustomPatch";
            this.bsCustomPatch.DataSource = this.autoUpdateCollection;
            // 
            // label13
            // 
            this.label13.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 304);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(71, 13);
            this.label13.TabIndex = 1;
            this.label13.Text = "Description:";
            // 
            // dgvPatches
            // 
            this.dgvPatches.AllowUserToAddRows = false;
            this.dgvPatches.AllowUserToDeleteRows = false;
            this.dgvPatches.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvPatches.AutoGenerateColumns = false;
            this.dgvPatches.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvPatches.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.selectedDataGridViewTextBoxColumn1,
            this.patchNameDataGridViewTextBoxColumn,
            this.mandatoryDataGridViewTextBoxColumn,
            this.UpdateStatus});
            this.dgvPatches.DataSource = this.bsCustomPatch;
            this.dgvPatches.Location = new System.Drawing.Point(6, 6);
            this.dgvPatches.Name = "dgvPatches";
            this.dgvPatches.RowHeadersVisible = false;
            this.dgvPatches.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvPatches.Size = new System.Drawing.Size(604, 290);
            this.dgvPatches.TabIndex = 0;
            // 
            // selectedDataGridViewTextBoxColumn1
            // 
            this.selectedDataGridViewTextBoxColumn1.DataPropertyName = "Selected";
            this.selectedDataGridViewTextBoxColumn1.FalseValue = 0;
            this.selectedDataGridViewTextBoxColumn1.HeaderText = "Select";
            this.selectedDataGridViewTextBoxColumn1.Name = "selectedDataGridViewTextBoxColumn1";
            this.selectedDataGridViewTextBoxColumn1.TrueValue = 1;
            this.selectedDataGridViewTextBoxColumn1.Width = 45;
            // 
            // patchNameDataGridViewTextBoxColumn
            // 
            this.patchNameDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.patchNameDataGridViewTextBoxColumn.DataPropertyName = "PatchName";
            this.patchNameDataGridViewTextBoxColumn.HeaderText = "Patch Name";
            this.patchNameDataGridViewTextBoxColumn.Name = "patchNameDataGridViewTextBoxColumn";
            this.patchNameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // mandatoryDataGridViewTextBoxColumn
            // 
            this.mandatoryDataGridViewTextBoxColumn.DataPropertyName = "Mandatory";
            this.mandatoryDataGridViewTextBoxColumn.FalseValue = 0;
            this.mandatoryDataGridViewTextBoxColumn.HeaderText = "Mandatory";
            this.mandatoryDataGridViewTextBoxColumn.Name = "mandatoryDataGridViewTextBoxColumn";
            this.mandatoryDataGridViewTextBoxColumn.ReadOnly = true;
            this.mandatoryDataGridViewTextBoxColumn.TrueValue = 1;
            this.mandatoryDataGridViewTextBoxColumn.Width = 70;
            // 
            // UpdateStatus
            // 
            this.UpdateStatus.DataPropertyName = "UpdateStatus";
            this.UpdateStatus.HeaderText = "Status";
            this.UpdateStatus.Name = "UpdateStatus";
            this.UpdateStatus.ReadOnly = true;
            this.UpdateStatus.Width = 100;
            // 
            // tpTools
            // 
            this.tpTools.Controls.Add(this.label37);
            this.tpTools.Controls.Add(this.nudTimeout);
            this.tpTools.Controls.Add(this.label36);
            this.tpTools.Controls.Add(this.lblCurrentFTPHostInUse);
            this.tpTools.Controls.Add(this.label24);
            this.tpTools.Controls.Add(this.rbtnFTPIniFile);
            this.tpTools.Controls.Add(this.rbtnFTPMirror3);
            this.tpTools.Controls.Add(this.rbtnFTPMirror2);
            this.tpTools.Controls.Add(this.rbtnFTPMirror1);
            this.tpTools.Controls.Add(this.label23);
            this.tpTools.Controls.Add(this.btnScriptRunOutputPath);
            this.tpTools.Controls.Add(this.txtScriptRunOutputPath);
            this.tpTools.Controls.Add(this.label26);
            this.tpTools.Controls.Add(this.btnTPUpdatePath);
            this.tpTools.Controls.Add(this.txtTPUpdatePath);
            this.tpTools.Controls.Add(this.label20);
            this.tpTools.Controls.Add(this.btnSWUpdatePath);
            this.tpTools.Controls.Add(this.txtSWUpdatePath);
            this.tpTools.Controls.Add(this.label18);
            this.tpTools.Controls.Add(this.btnDBUpdatePath);
            this.tpTools.Controls.Add(this.txtDBUpdatePath);
            this.tpTools.Controls.Add(this.label17);
            this.tpTools.Controls.Add(this.lblSQLCMDAccessibleStatus);
            this.tpTools.Controls.Add(this.label32);
            this.tpTools.Controls.Add(this.lblPowerShellAccessibleStatus);
            this.tpTools.Controls.Add(this.label9);
            this.tpTools.Controls.Add(this.lblPowerShellVersion);
            this.tpTools.Controls.Add(this.label25);
            this.tpTools.Controls.Add(this.lblPowerShellInstallStatus);
            this.tpTools.Controls.Add(this.label22);
            this.tpTools.Controls.Add(this.pnlDatabaseMode);
            this.tpTools.Controls.Add(this.lnkSnapshotIsolationEnable);
            this.tpTools.Controls.Add(this.lblSnapshotIsolationStatus);
            this.tpTools.Controls.Add(this.label39);
            this.tpTools.Controls.Add(this.lnkLicServiceStartStop);
            this.tpTools.Controls.Add(this.lblLICsServiceRunningStatus);
            this.tpTools.Controls.Add(this.lblLicensingService);
            this.tpTools.Controls.Add(this.lnkServiceStartStop);
            this.tpTools.Controls.Add(this.lblServiceStatus);
            this.tpTools.Controls.Add(this.label4);
            this.tpTools.Controls.Add(this.lblDatabase);
            this.tpTools.Controls.Add(this.label15);
            this.tpTools.Location = new System.Drawing.Point(4, 22);
            this.tpTools.Name = "tpTools";
            this.tpTools.Padding = new System.Windows.Forms.Padding(3);
            this.tpTools.Size = new System.Drawing.Size(616, 437);
            this.tpTools.TabIndex = 4;
            this.tpTools.Text = "Tools";
            this.tpTools.UseVisualStyleBackColor = true;
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(221, 310);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(43, 13);
            this.label37.TabIndex = 41;
            this.label37.Text = "seconds";
            // 
            // nudTimeout
            // 
            this.nudTimeout.Location = new System.Drawing.Point(145, 308);
            this.nudTimeout.Maximum = new decimal(new int[] {
            3600,
            0,
            0,
            0});
            this.nudTimeout.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudTimeout.Name = "nudTimeout";
            this.nudTimeout.Size = new System.Drawing.Size(70, 20);
            this.nudTimeout.TabIndex = 40;
            this.nudTimeout.Value = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.nudTimeout.Validated += new System.EventHandler(this.nudTimeout_Validated);
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(10, 310);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(100, 13);
            this.label36.TabIndex = 39;
            this.label36.Text = "Download timeout:";
            // 
            // lblCurrentFTPHostInUse
            // 
            this.lblCurrentFTPHostInUse.AutoSize = true;
            this.lblCurrentFTPHostInUse.Location = new System.Drawing.Point(145, 283);
            this.lblCurrentFTPHostInUse.Name = "lblCurrentFTPHostInUse";
            this.lblCurrentFTPHostInUse.Size = new System.Drawing.Size(9, 13);
            this.lblCurrentFTPHostInUse.TabIndex = 38;
            this.lblCurrentFTPHostInUse.Text = "-";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(10, 283);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(71, 13);
            this.label24.TabIndex = 37;
            this.label24.Text = "Host in use:";
            // 
            // rbtnFTPIniFile
            // 
            this.rbtnFTPIniFile.AutoSize = true;
            this.rbtnFTPIniFile.Location = new System.Drawing.Point(400, 256);
            this.rbtnFTPIniFile.Name = "rbtnFTPIniFile";
            this.rbtnFTPIniFile.Size = new System.Drawing.Size(86, 17);
            this.rbtnFTPIniFile.TabIndex = 36;
            this.rbtnFTPIniFile.Text = "NPOSFTP.ini";
            this.rbtnFTPIniFile.UseVisualStyleBackColor = true;
            this.rbtnFTPIniFile.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // rbtnFTPMirror3
            // 
            this.rbtnFTPMirror3.AutoSize = true;
            this.rbtnFTPMirror3.Location = new System.Drawing.Point(315, 256);
            this.rbtnFTPMirror3.Name = "rbtnFTPMirror3";
            this.rbtnFTPMirror3.Size = new System.Drawing.Size(69, 17);
            this.rbtnFTPMirror3.TabIndex = 35;
            this.rbtnFTPMirror3.Text = "Mirror 3";
            this.rbtnFTPMirror3.UseVisualStyleBackColor = true;
            this.rbtnFTPMirror3.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // rbtnFTPMirror2
            // 
            this.rbtnFTPMirror2.AutoSize = true;
            this.rbtnFTPMirror2.Location = new System.Drawing.Point(230, 256);
            this.rbtnFTPMirror2.Name = "rbtnFTPMirror2";
            this.rbtnFTPMirror2.Size = new System.Drawing.Size(69, 17);
            this.rbtnFTPMirror2.TabIndex = 34;
            this.rbtnFTPMirror2.Text = "Mirror 2";
            this.rbtnFTPMirror2.UseVisualStyleBackColor = true;
            this.rbtnFTPMirror2.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // rbtnFTPMirror1
            // 
            this.rbtnFTPMirror1.AutoSize = true;
            this.rbtnFTPMirror1.Location = new System.Drawing.Point(145, 256);
            this.rbtnFTPMirror1.Name = "rbtnFTPMirror1";
            this.rbtnFTPMirror1.Size = new System.Drawing.Size(69, 17);
            this.rbtnFTPMirror1.TabIndex = 33;
            this.rbtnFTPMirror1.Text = "Mirror 1";
            this.rbtnFTPMirror1.UseVisualStyleBackColor = true;
            this.rbtnFTPMirror1.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(10, 258);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(94, 13);
            this.label23.TabIndex = 32;
            this.label23.Text = "Download source:";
            // 
            // btnScriptRunOutputPath
            // 
            this.btnScriptRunOutputPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnScriptRunOutputPath.Location = new System.Drawing.Point(571, 217);
            this.btnScriptRunOutputPath.Name = "btnScriptRunOutputPath";
            this.btnScriptRunOutputPath.Size = new System.Drawing.Size(30, 22);
            this.btnScriptRunOutputPath.TabIndex = 31;
            this.btnScriptRunOutputPath.Text = "...";
            this.btnScriptRunOutputPath.UseVisualStyleBackColor = true;
            this.btnScriptRunOutputPath.Click += new System.EventHandler(this.btnScriptRunOutputPath_Click);
            // 
            // txtScriptRunOutputPath
            // 
            this.txtScriptRunOutputPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtScriptRunOutputPath.Location = new System.Drawing.Point(145, 218);
            this.txtScriptRunOutputPath.Name = "txtScriptRunOutputPath";
            this.txtScriptRunOutputPath.ReadOnly = true;
            this.txtScriptRunOutputPath.Size = new System.Drawing.Size(420, 20);
            this.txtScriptRunOutputPath.TabIndex = 30;
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(10, 221);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(83, 13);
            this.label26.TabIndex = 29;
            this.label26.Text = "Script output:";
            // 
            // btnTPUpdatePath
            // 
            this.btnTPUpdatePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTPUpdatePath.Location = new System.Drawing.Point(571, 190);
            this.btnTPUpdatePath.Name = "btnTPUpdatePath";
            this.btnTPUpdatePath.Size = new System.Drawing.Size(30, 22);
            this.btnTPUpdatePath.TabIndex = 28;
            this.btnTPUpdatePath.Text = "...";
            this.btnTPUpdatePath.UseVisualStyleBackColor = true;
            this.btnTPUpdatePath.Click += new System.EventHandler(this.btnTPUpdatePath_Click);
            // 
            // txtTPUpdatePath
            // 
            this.txtTPUpdatePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTPUpdatePath.Location = new System.Drawing.Point(145, 191);
            this.txtTPUpdatePath.Name = "txtTPUpdatePath";
            this.txtTPUpdatePath.ReadOnly = true;
            this.txtTPUpdatePath.Size = new System.Drawing.Size(420, 20);
            this.txtTPUpdatePath.TabIndex = 27;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(10, 194);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(100, 13);
            this.label20.TabIndex = 26;
            this.label20.Text = "Dependency files:";
            // 
            // btnSWUpdatePath
            // 
            this.btnSWUpdatePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSWUpdatePath.Location = new System.Drawing.Point(571, 163);
            this.btnSWUpdatePath.Name = "btnSWUpdatePath";
            this.btnSWUpdatePath.Size = new System.Drawing.Size(30, 22);
            this.btnSWUpdatePath.TabIndex = 25;
            this.btnSWUpdatePath.Text = "...";
            this.btnSWUpdatePath.UseVisualStyleBackColor = true;
            this.btnSWUpdatePath.Click += new System.EventHandler(this.btnSWUpdatePath_Click);
            // 
            // txtSWUpdatePath
            // 
            this.txtSWUpdatePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSWUpdatePath.Location = new System.Drawing.Point(145, 164);
            this.txtSWUpdatePath.Name = "txtSWUpdatePath";
            this.txtSWUpdatePath.ReadOnly = true;
            this.txtSWUpdatePath.Size = new System.Drawing.Size(420, 20);
            this.txtSWUpdatePath.TabIndex = 24;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(10, 167);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(100, 13);
            this.label18.TabIndex = 23;
            this.label18.Text = "Software updates:";
            // 
            // btnDBUpdatePath
            // 
            this.btnDBUpdatePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDBUpdatePath.Location = new System.Drawing.Point(571, 136);
            this.btnDBUpdatePath.Name = "btnDBUpdatePath";
            this.btnDBUpdatePath.Size = new System.Drawing.Size(30, 22);
            this.btnDBUpdatePath.TabIndex = 22;
            this.btnDBUpdatePath.Text = "...";
            this.btnDBUpdatePath.UseVisualStyleBackColor = true;
            this.btnDBUpdatePath.Click += new System.EventHandler(this.btnDBUpdatePath_Click);
            // 
            // txtDBUpdatePath
            // 
            this.txtDBUpdatePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDBUpdatePath.Location = new System.Drawing.Point(145, 137);
            this.txtDBUpdatePath.Name = "txtDBUpdatePath";
            this.txtDBUpdatePath.ReadOnly = true;
            this.txtDBUpdatePath.Size = new System.Drawing.Size(420, 20);
            this.txtDBUpdatePath.TabIndex = 21;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(10, 140);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(100, 13);
            this.label17.TabIndex = 20;
            this.label17.Text = "Database updates:";
            // 
            // lblSQLCMDAccessibleStatus
            // 
            this.lblSQLCMDAccessibleStatus.AutoSize = true;
            this.lblSQLCMDAccessibleStatus.Location = new System.Drawing.Point(470, 100);
            this.lblSQLCMDAccessibleStatus.Name = "lblSQLCMDAccessibleStatus";
            this.lblSQLCMDAccessibleStatus.Size = new System.Drawing.Size(9, 13);
            this.lblSQLCMDAccessibleStatus.TabIndex = 19;
            this.lblSQLCMDAccessibleStatus.Text = "-";
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(330, 100);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(106, 13);
            this.label32.TabIndex = 18;
            this.label32.Text = "SQLCMD accessible:";
            // 
            // lblPowerShellAccessibleStatus
            // 
            this.lblPowerShellAccessibleStatus.AutoSize = true;
            this.lblPowerShellAccessibleStatus.Location = new System.Drawing.Point(470, 78);
            this.lblPowerShellAccessibleStatus.Name = "lblPowerShellAccessibleStatus";
            this.lblPowerShellAccessibleStatus.Size = new System.Drawing.Size(9, 13);
            this.lblPowerShellAccessibleStatus.TabIndex = 17;
            this.lblPowerShellAccessibleStatus.Text = "-";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(330, 78);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(128, 13);
            this.label9.TabIndex = 16;
            this.label9.Text = "PowerShell accessible:";
            // 
            // lblPowerShellVersion
            // 
            this.lblPowerShellVersion.AutoSize = true;
            this.lblPowerShellVersion.Location = new System.Drawing.Point(470, 56);
            this.lblPowerShellVersion.Name = "lblPowerShellVersion";
            this.lblPowerShellVersion.Size = new System.Drawing.Size(9, 13);
            this.lblPowerShellVersion.TabIndex = 15;
            this.lblPowerShellVersion.Text = "-";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(330, 56);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(111, 13);
            this.label25.TabIndex = 14;
            this.label25.Text = "PowerShell version:";
            // 
            // lblPowerShellInstallStatus
            // 
            this.lblPowerShellInstallStatus.AutoSize = true;
            this.lblPowerShellInstallStatus.Location = new System.Drawing.Point(470, 34);
            this.lblPowerShellInstallStatus.Name = "lblPowerShellInstallStatus";
            this.lblPowerShellInstallStatus.Size = new System.Drawing.Size(9, 13);
            this.lblPowerShellInstallStatus.TabIndex = 13;
            this.lblPowerShellInstallStatus.Text = "-";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(330, 34);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(123, 13);
            this.label22.TabIndex = 12;
            this.label22.Text = "PowerShell installed:";
            // 
            // pnlDatabaseMode
            // 
            this.pnlDatabaseMode.Controls.Add(this.lnkChangeUserMode);
            this.pnlDatabaseMode.Controls.Add(this.labelUserModeStatus);
            this.pnlDatabaseMode.Controls.Add(this.labelUserMode);
            this.pnlDatabaseMode.Location = new System.Drawing.Point(0, 97);
            this.pnlDatabaseMode.Name = "pnlDatabaseMode";
            this.pnlDatabaseMode.Size = new System.Drawing.Size(320, 22);
            this.pnlDatabaseMode.TabIndex = 11;
            // 
            // lnkChangeUserMode
            // 
            this.lnkChangeUserMode.AutoSize = true;
            this.lnkChangeUserMode.Location = new System.Drawing.Point(242, 3);
            this.lnkChangeUserMode.Name = "lnkChangeUserMode";
            this.lnkChangeUserMode.Size = new System.Drawing.Size(83, 13);
            this.lnkChangeUserMode.TabIndex = 2;
            this.lnkChangeUserMode.TabStop = true;
            this.lnkChangeUserMode.Text = "Set MULTI_USER";
            this.lnkChangeUserMode.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkChangeUserMode_LinkClicked);
            // 
            // labelUserModeStatus
            // 
            this.labelUserModeStatus.AutoSize = true;
            this.labelUserModeStatus.Location = new System.Drawing.Point(145, 3);
            this.labelUserModeStatus.Name = "labelUserModeStatus";
            this.labelUserModeStatus.Size = new System.Drawing.Size(9, 13);
            this.labelUserModeStatus.TabIndex = 1;
            this.labelUserModeStatus.Text = "-";
            // 
            // labelUserMode
            // 
            this.labelUserMode.AutoSize = true;
            this.labelUserMode.Location = new System.Drawing.Point(10, 3);
            this.labelUserMode.Name = "labelUserMode";
            this.labelUserMode.Size = new System.Drawing.Size(60, 13);
            this.labelUserMode.TabIndex = 0;
            this.labelUserMode.Text = "User Mode:";
            // 
            // lnkSnapshotIsolationEnable
            // 
            this.lnkSnapshotIsolationEnable.AutoSize = true;
            this.lnkSnapshotIsolationEnable.Location = new System.Drawing.Point(230, 78);
            this.lnkSnapshotIsolationEnable.Name = "lnkSnapshotIsolationEnable";
            this.lnkSnapshotIsolationEnable.Size = new System.Drawing.Size(14, 13);
            this.lnkSnapshotIsolationEnable.TabIndex = 10;
            this.lnkSnapshotIsolationEnable.TabStop = true;
            this.lnkSnapshotIsolationEnable.Text = "ON";
            this.lnkSnapshotIsolationEnable.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSnapshotIsolationEnable_LinkClicked);
            // 
            // lblSnapshotIsolationStatus
            // 
            this.lblSnapshotIsolationStatus.AutoSize = true;
            this.lblSnapshotIsolationStatus.Location = new System.Drawing.Point(145, 78);
            this.lblSnapshotIsolationStatus.Name = "lblSnapshotIsolationStatus";
            this.lblSnapshotIsolationStatus.Size = new System.Drawing.Size(20, 13);
            this.lblSnapshotIsolationStatus.TabIndex = 9;
            this.lblSnapshotIsolationStatus.Text = "OFF";
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(10, 78);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(111, 13);
            this.label39.TabIndex = 8;
            this.label39.Text = "Snapshot Isolation:";
            // 
            // lnkLicServiceStartStop
            // 
            this.lnkLicServiceStartStop.AutoSize = true;
            this.lnkLicServiceStartStop.Location = new System.Drawing.Point(230, 56);
            this.lnkLicServiceStartStop.Name = "lnkLicServiceStartStop";
            this.lnkLicServiceStartStop.Size = new System.Drawing.Size(31, 13);
            this.lnkLicServiceStartStop.TabIndex = 7;
            this.lnkLicServiceStartStop.TabStop = true;
            this.lnkLicServiceStartStop.Text = "Start";
            this.lnkLicServiceStartStop.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLicServiceStartStop_LinkClicked);
            // 
            // lblLICsServiceRunningStatus
            // 
            this.lblLICsServiceRunningStatus.AutoSize = true;
            this.lblLICsServiceRunningStatus.Location = new System.Drawing.Point(145, 56);
            this.lblLICsServiceRunningStatus.Name = "lblLICsServiceRunningStatus";
            this.lblLICsServiceRunningStatus.Size = new System.Drawing.Size(43, 13);
            this.lblLICsServiceRunningStatus.TabIndex = 6;
            this.lblLICsServiceRunningStatus.Text = "Stopped";
            // 
            // lblLicensingService
            // 
            this.lblLicensingService.AutoSize = true;
            this.lblLicensingService.Location = new System.Drawing.Point(10, 56);
            this.lblLicensingService.Name = "lblLicensingService";
            this.lblLicensingService.Size = new System.Drawing.Size(106, 13);
            this.lblLicensingService.TabIndex = 5;
            this.lblLicensingService.Text = "Licensing Service:";
            // 
            // lnkServiceStartStop
            // 
            this.lnkServiceStartStop.AutoSize = true;
            this.lnkServiceStartStop.Location = new System.Drawing.Point(230, 34);
            this.lnkServiceStartStop.Name = "lnkServiceStartStop";
            this.lnkServiceStartStop.Size = new System.Drawing.Size(31, 13);
            this.lnkServiceStartStop.TabIndex = 4;
            this.lnkServiceStartStop.TabStop = true;
            this.lnkServiceStartStop.Text = "Start";
            this.lnkServiceStartStop.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkServiceStartStop_LinkClicked);
            // 
            // lblServiceStatus
            // 
            this.lblServiceStatus.AutoSize = true;
            this.lblServiceStatus.Location = new System.Drawing.Point(145, 34);
            this.lblServiceStatus.Name = "lblServiceStatus";
            this.lblServiceStatus.Size = new System.Drawing.Size(43, 13);
            this.lblServiceStatus.TabIndex = 3;
            this.lblServiceStatus.Text = "Stopped";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 34);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(106, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Scheduler Service:";
            // 
            // lblDatabase
            // 
            this.lblDatabase.AutoSize = true;
            this.lblDatabase.Location = new System.Drawing.Point(145, 12);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.Size = new System.Drawing.Size(9, 13);
            this.lblDatabase.TabIndex = 1;
            this.lblDatabase.Text = "-";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(10, 12);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(54, 13);
            this.label15.TabIndex = 0;
            this.label15.Text = "Database:";
            // 
            // bsFileList
            // 
            this.bsFileList.DataMember = "FileList";
            this.bsFileList.DataSource = this.autoUpdateCollection;
            // 
            // toolTip1
            // 
            // 
            // SelectOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(854, 561);
            this.Controls.Add(this.pnlMiddleDBUpdates);
            this.Controls.Add(this.pnlLeft);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.pnlTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "SelectOptions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Automatic Updates";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SelectOptions_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dgvUpdates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsUpdates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.autoUpdateCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictExclamation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTP)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsThirdPartyFileList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsCustomPatch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPatches)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTimeout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsFileList)).EndInit();
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.pnlSWMismatch.ResumeLayout(false);
            this.pnlSWMismatch.PerformLayout();
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.pnlLeft.ResumeLayout(false);
            this.pnlDBUpdateDescription.ResumeLayout(false);
            this.pnlDBUpdateDescription.PerformLayout();
            this.pnlSWUpdateDescription.ResumeLayout(false);
            this.pnlSWUpdateDescription.PerformLayout();
            this.pnlThirdPartyDescription.ResumeLayout(false);
            this.pnlThirdPartyDescription.PerformLayout();
            this.pnlApplyPatch.ResumeLayout(false);
            this.pnlApplyPatch.PerformLayout();
            this.pnlToolsDescription.ResumeLayout(false);
            this.pnlToolsDescription.PerformLayout();
            this.pnlMiddleDBUpdates.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tpUpdateDatabase.ResumeLayout(false);
            this.pnlSystemBusy.ResumeLayout(false);
            this.pnlSystemBusy.PerformLayout();
            this.tpUpdateSoftware.ResumeLayout(false);
            this.tpUpdateSoftware.PerformLayout();
            this.tpDownloadDependency.ResumeLayout(false);
            this.tpDownloadDependency.PerformLayout();
            this.tpApplyPatch.ResumeLayout(false);
            this.tpApplyPatch.PerformLayout();
            this.tpTools.ResumeLayout(false);
            this.tpTools.PerformLayout();
            this.pnlDatabaseMode.ResumeLayout(false);
            this.pnlDatabaseMode.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
