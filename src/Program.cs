using System;
using System.Windows.Forms;
using System.IO;
using System.Data.SqlClient;
using System.Threading;
using System.Net.NetworkInformation;

namespace AutoUpdate2
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        [LoaderOptimization(LoaderOptimization.MultiDomainHost)]
        static void Main(string[] args)
        {
            // Visual styles and text rendering must be set before any window is created.
            // SetCompatibleTextRenderingDefault throws once a form exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The handler is registered before the first form so that exceptions on the UI thread
            // go to a message box instead of the default error dialog.
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            // CatchException sends UI thread exceptions to the ThreadException handler above. This
            // call must come before any control is created, or it throws
            // InvalidOperationException.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            // This catches exceptions from non-UI threads, which ThreadException never sees. The
            // process still ends after this handler returns.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            //Check if there is another instance of AutoUpdate. We do not want to double 
            //execute some application executes.
            bool isNewSession;
            // The name "AutoUpdate" is shared by every process on the machine. isNewSession is
            // false when another process already owns a mutex of that name.
            Mutex mutex = new Mutex(true, "AutoUpdate", out isNewSession);

            // A second copy exits here before touching files or folders.
            if (!isNewSession)
            {
                ShowMessage("Another instance of AutoUpdate is already running.",
                    MessageBoxIcon.Warning);
                return;
            }

            // These are relative paths, so they resolve against the current working directory, not
            // the executable's folder.
            if (!File.Exists("VeldeBex.Config"))
            {
                ShowMessage("VeldeBex.config file is missing. AutoUpdate cannot proceed.",
                    MessageBoxIcon.Warning, MessageBoxButtons.OK); return;
            }

            if (!File.Exists("NPOS.version"))
            {
                ShowMessage("NPOS.version file is missing. AutoUpdate cannot proceed.",
                    MessageBoxIcon.Warning, MessageBoxButtons.OK); return;
            }

            // Captions are assigned only after the checks above, so the earlier warnings use
            // whatever captions AppContext held before these lines.
            AppContext.ApplicationName = "Automatic Updates";
            AppContext.WinFormErrorMessageCaption = "Automatic Updates - Error";
            AppContext.WinFormWarningMessageCaption = "Automatic Updates - Warning";
            AppContext.WinFormDefaultMessageCaption = "Automatic Updates";
            AppContext.ShortDateFormat = "dd/MM/yyyy";
            AppContext.ShortDateTimeFormat = "dd/MM/yyyy hh:mm:ss tt";
            AppContext.ApplicationLogFileName = "AutomaticUpdates";

            // Only an empty or null string is rejected. Whether the connection actually works is
            // not tested here.
            if (string.IsNullOrEmpty(AppContext.CurrentConfiguration.ConnectionStrings.ConnectionStrings["POSLiteSQL"]?.ConnectionString))
            {
                MessageBox.Show("Local database connection configuration is not found. Cannot proceed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (string.IsNullOrEmpty(AppContext.WebConnectionString))
            {
                MessageBox.Show("Web database connection configuration is not found. Cannot proceed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The admin check comes before any folder is created under the shared data folder.
            if (!AppContext.IsAdminUser())
            {
                ShowMessage("Autoupdate requires administrative privilege. The logged in user is not Administrator, can't proceed.",
                    MessageBoxIcon.Warning, MessageBoxButtons.OK);
                return;
            }

            // CommonApplicationData is machine-wide rather than per user (for example
            // C:\ProgramData). The temp and log folders are then shared by all users, e.g.
            // C:\ProgramData\TORDARIX\AutoUpdate2.
            string commonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            AppContext.ApplicationTempPath = Path.Combine(
                commonAppDataPath,
                "TORDARIX\\AutoUpdate2");

            AppContext.ApplicationLogPath = Path.Combine(
                commonAppDataPath,
                "TORDARIX\\Logs");

            AppContext.DownloadedDBUpdatesPath = Path.Combine(
                AppContext.ApplicationTempPath,
                "DBUpdates");

            AppContext.DownloadedSWUpdatesPath = Path.Combine(
               AppContext.ApplicationTempPath,
               "SWUpdates");

            AppContext.DownloadedThirdPartyAssembliesPathLoose = Path.Combine(
                AppContext.ApplicationTempPath,
                "ThirdPartyAssembliesLoose");

            AppContext.DownloadedThirdPartyAssembliesPathFull = Path.Combine(
               AppContext.ApplicationTempPath,
               "ThirdPartyAssembliesFull");

            // The extract folder sits inside SWUpdates, e.g. ...\AutoUpdate2\SWUpdates\Extract.
            AppContext.SWExtractPath = Path.Combine(
                AppContext.ApplicationTempPath,
                "SWUpdates\\Extract");

            AppContext.ScriptRunOutputPath = Path.Combine(
                AppContext.ApplicationTempPath,
                "ScriptOutput");

            AppContext.DownloadedReleaseNotesPath = Path.Combine(
                AppContext.ApplicationTempPath,
                "ReleaseNotes");

            // Remote paths are kept relative with a leading backslash and are not combined with
            // any root here.
            AppContext.RemoteAutoUpdatePath = "\\Updates\\AutoUpdate";
            AppContext.RemoteDBUpdatesPath = "\\Updates\\DBUpdates";
            AppContext.RemoteSWUpdatesPath = "\\Updates\\SWUpdates";
            AppContext.RemoteThirdPartyAssembliesPathLoose = "\\Updates\\ThirdPartyLoose";
            AppContext.RemoteThirdPartyAssembliesPathFull = "\\Updates\\ThirdPartyFull";
            AppContext.RemoteReleaseNotesPath = "\\Updates\\ReleaseNotes";

            // Directory.CreateDirectory also creates missing parent folders and does nothing if
            // the folder exists. The Exists checks and the order of these calls are therefore not
            // required for correctness.
            if (!Directory.Exists(AppContext.ApplicationTempPath))
                Directory.CreateDirectory(AppContext.ApplicationTempPath);

            if (!Directory.Exists(AppContext.ApplicationLogPath))
                Directory.CreateDirectory(AppContext.ApplicationLogPath);

            if (!Directory.Exists(AppContext.DownloadedDBUpdatesPath))
                Directory.CreateDirectory(AppContext.DownloadedDBUpdatesPath);

            if (!Directory.Exists(AppContext.DownloadedSWUpdatesPath))
                Directory.CreateDirectory(AppContext.DownloadedSWUpdatesPath);

            if (!Directory.Exists(AppContext.DownloadedThirdPartyAssembliesPathLoose))
                Directory.CreateDirectory(AppContext.DownloadedThirdPartyAssembliesPathLoose);

            if (!Directory.Exists(AppContext.DownloadedThirdPartyAssembliesPathFull))
                Directory.CreateDirectory(AppContext.DownloadedThirdPartyAssembliesPathFull);

            if (!Directory.Exists(AppContext.SWExtractPath))
                Directory.CreateDirectory(AppContext.SWExtractPath);

            if (!Directory.Exists(AppContext.ScriptRunOutputPath))
                Directory.CreateDirectory(AppContext.ScriptRunOutputPath);

            if (!Directory.Exists(AppContext.DownloadedReleaseNotesPath))
                Directory.CreateDirectory(AppContext.DownloadedReleaseNotesPath);

            // Logging starts only after ApplicationLogPath has been created.
            Logger.LogSeparator();
            Logger.LogToFile("New AutoUpdate session started...");
            Logger.LogSeparator();

            SelectOptions so = new SelectOptions();
            // ShowDialog blocks until the options dialog closes. Main then returns and the process
            // ends, which releases the mutex; after a new AutoUpdate was downloaded it starts first.
            so.ShowDialog();

            if (AppDomain.CurrentDomain.GetData("RESTART") is bool restart && restart)
            {
                mutex.ReleaseMutex();
                System.Diagnostics.Process.Start(Path.Combine(AppContext.ApplicationPath, "AutoUpdate2.exe"));
            }

            GC.KeepAlive(mutex);
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Only the innermost exception's message is shown here, with no stack trace.
            string msg = "Application error!\n\n" + e.Exception.GetBaseException().Message;

            ShowMessage(msg, MessageBoxIcon.Error);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ToString includes the exception type and stack trace, unlike the UI thread handler.
            string msg = "Application error!\n\n" + e.ExceptionObject.ToString();
            ShowMessage(msg, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Check the message box icon. If equals, then the title of the message box
        /// will be change accorting to the icon
        /// Sample Usage: ShowMessage("Please specify a valid host ip.", MessageBoxIcon.Exclamation);
        /// </summary>
        /// <param name="msg">The message to show to the user</param>
        /// <param name="msgBoxIcon">MessageBox icon</param>
        /// <returns>A System.Windows.Forms.DialogResult</returns>
        public static DialogResult ShowMessage(string msg, MessageBoxIcon msgBoxIcon)
        {
            return ShowMessage(msg, msgBoxIcon, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Check the message box icon. If equals, then the title of the message box
        /// will be change accorting to the icon
        /// Sample Usage: ShowMessage("Please specify a valid host ip.", MessageBoxIcon.Exclamation);
        /// </summary>
        /// <param name="msg">The message to show to the user</param>
        /// <param name="msgBoxIcon">MessageBox icon</param>
        /// <param name="msgBoxButtons">MessageBox buttons</param>
        /// <returns>A System.Windows.Forms.DialogResult</returns>
        public static DialogResult ShowMessage(string msg, MessageBoxIcon msgBoxIcon, MessageBoxButtons msgBoxButtons)
        {
            return ShowMessage(msg, msgBoxIcon, msgBoxButtons, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Check the message box icon. If equals, then the title of the message box
        /// will be change accorting to the icon
        /// Sample Usage: ShowMessage("Please specify a valid host ip.", MessageBoxIcon.Exclamation);
        /// </summary>
        /// <param name="msg">The message to show to the user</param>
        /// <param name="msgBoxIcon">MessageBox icon</param>
        /// <param name="msgBoxButtons">MessageBox buttons</param>
        /// <param name="defaultButton">Default button</param>
        /// <returns>A System.Windows.Forms.DialogResult</returns>
        public static DialogResult ShowMessage(string msg, MessageBoxIcon msgBoxIcon, MessageBoxButtons msgBoxButtons, MessageBoxDefaultButton defaultButton)
        {
            // The caption is chosen by icon: Warning and Error get their own captions, and every
            // other icon uses the default caption.
            DialogResult result = System.Windows.Forms.DialogResult.None;

            if (msgBoxIcon == MessageBoxIcon.Warning)
            {
                result = MessageBox.Show(msg, AppContext.WinFormWarningMessageCaption, msgBoxButtons, msgBoxIcon, defaultButton);
            }
            else if (msgBoxIcon == MessageBoxIcon.Error)
            {
                result = MessageBox.Show(msg, AppContext.WinFormErrorMessageCaption, msgBoxButtons, msgBoxIcon, defaultButton);
            }
            else
            {
                result = MessageBox.Show(msg, AppContext.WinFormDefaultMessageCaption, msgBoxButtons, msgBoxIcon, defaultButton);
            }

            return result;
        }

        public static void ShowException(Exception ex)
        {
            string msg = "An error has occured.\n\n";

            msg += ex.Message + "\n\n";

            // For an exception without an inner one, GetBaseException returns the exception
            // itself, whose message is already shown.
            if (ex.GetBaseException() != ex)
            {
                msg += ex.GetBaseException().Message;
            }

            ShowMessage(msg, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Displays a custom message box with error icon
        /// </summary>
        /// <param name="customMessage"></param>
        /// <param name="ex"></param>
        public static void ShowException(string customMessage, Exception ex)
        {
            string msg = customMessage + "\n\n";

            msg += ex.Message + "\n\n";

            if (ex.GetBaseException() != null)
            {
                // The innermost message is added only when its type differs from the outer
                // exception's type. A chain whose innermost exception has the same type as the
                // outer one shows only the outer message.
                if (ex.GetBaseException().GetType() != ex.GetType())
                    msg += ex.GetBaseException().Message;
            }

            ShowMessage(msg, MessageBoxIcon.Error);
        }
    }
}
