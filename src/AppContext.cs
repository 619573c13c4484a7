/*
 * Holds process-wide settings in static properties that any part of the program can read or
 * replace: message captions, date formats, log and temp locations, and matching local and remote
 * folders for downloaded database, software, third-party and release-note files. The application
 * folder and the configuration object are worked out on first read and cached in private fields,
 * so later reads reuse the same values. Connection strings come from that cached configuration, or
 * from WebConfiguration for the web one.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.Principal;

namespace AutoUpdate2
{
    /// <summary>
    /// Names, captions, paths and the POS configuration (VeldeBex.Config) shared by the whole application.
    /// </summary>
    public static class AppContext
    {
        /// <summary>
        /// Caches for the two lazy getters below; null means the value has not been worked out yet.
        /// </summary>
        private static Configuration _currentConfiguration;
        private static string _applicationPath;

        public static string ApplicationName { get; set; }
        public static string WinFormErrorMessageCaption { get; set; }
        public static string WinFormWarningMessageCaption { get; set; }
        public static string WinFormDefaultMessageCaption { get; set; }
        public static string ShortDateFormat { get; set; }
        public static string ShortDateTimeFormat { get; set; }
        public static string ApplicationLogFileName { get; set; }
        public static string ApplicationLogPath { get; set; }
        public static string ApplicationTempPath { get; set; }

        public static string DownloadedDBUpdatesPath { get; set; }
        public static string DownloadedSWUpdatesPath { get; set; }
        public static string DownloadedThirdPartyAssembliesPathLoose { get; set; }
        public static string DownloadedThirdPartyAssembliesPathFull { get; set; }
        public static string DownloadedReleaseNotesPath { get; set; }
        public static string SWExtractPath { get; set; }
        public static string ScriptRunOutputPath { get; set; }

        public static string RemoteAutoUpdatePath { get; set; }
        public static string RemoteDBUpdatesPath { get; set; }
        public static string RemoteSWUpdatesPath { get; set; }
        public static string RemoteThirdPartyAssembliesPathLoose { get; set; }
        public static string RemoteThirdPartyAssembliesPathFull { get; set; }
        public static string RemoteReleaseNotesPath { get; set; }

        /// <summary>
        /// The POS installation folder, where this executable runs.
        /// </summary>
        public static string ApplicationPath
        {
            get
            {
                // Falls back to the folder of the assembly that holds this class; a value given
                // through the setter wins, and assigning null makes the next read compute it
                // again.
                if (_applicationPath == null)
                    _applicationPath = Path.GetDirectoryName(typeof(AppContext).Assembly.Location);
                return _applicationPath;
            }
            set { _applicationPath = value; }
        }

        /// <summary>
        /// VeldeBex.Config of the working folder, opened once so that changes can be saved back.
        /// </summary>
        public static Configuration CurrentConfiguration
        {
            get
            {
                // Opened once and kept, so edits made through AppSettings or ConnectionStrings
                // stay in memory on this one object until Save is called on it, and every later
                // read sees them.
                if (_currentConfiguration == null)
                {
                    ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                    // GetFullPath resolves the file name against the process's current directory,
                    // not ApplicationPath, so which file is opened depends on where the process
                    // was started.
                    fileMap.ExeConfigFilename = Path.GetFullPath("VeldeBex.Config");
                    _currentConfiguration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                }
                return _currentConfiguration;
            }
        }

        public static AppSettingsSection AppSettings
        {
            get { return CurrentConfiguration.AppSettings; }
        }

        public static string ConnectionString
        {
            // If the named entry is missing, the collection returns null and reading
            // ConnectionString on it throws NullReferenceException.
            get { return CurrentConfiguration.ConnectionStrings.ConnectionStrings["POSLiteSQL"].ConnectionString; }
        }

        public static string WebConnectionString
        {
            get { return WebConfiguration.GetWebConnectionString(); }
        }

        public static bool IsAdminUser()
        {
            // True only when the current Windows token is in the built-in Administrators role;
            // under UAC a process that is not elevated gets false even for an administrator
            // account.
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
