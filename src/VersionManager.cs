/*
 * Reads and writes the version data the updater works with, through one AutoUpdateDataAccess
 * instance made in the constructor. Parent version and CP come from the local v_StoreParent view,
 * and the local CP, database version and installed version from v_SysInfo. The software version is
 * the first line of a text file in the application folder. Writes go back to SysInfo, to that file
 * and to the web SITE row, and the enforced version is copied from the web database into SysInfo.
 * Most methods raise Logger.IndentLevel on entry and lower it in finally, so their log lines nest
 * under the caller's.
 */
using System;
using AutoUpdate2.SQL;
using System.Data;
using System.IO;

namespace AutoUpdate2
{
    public class VersionManager
    {
        AutoUpdateDataAccess _DAL;
        string _logPath;

        public VersionManager()
        {
            // Creating the data access object scans the installed services and, on the server,
            // builds both database objects, so each VersionManager pays that cost once.
            _DAL = new AutoUpdateDataAccess();
        }

        public string GetParentVersion()
        {
            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile("Reading parent version...");
                DataSet ds = _DAL.GetParentInfo_Local();
                // An empty view throws with a message naming what is missing; otherwise the first
                // row's column is returned as a string, empty for NULL.
                if (ds.Tables[0].Rows.Count == 0)
                    throw new Exception("Parent version information not found.");

                string version = Convert.ToString(ds.Tables[0].Rows[0]["Version"]);
                return version;
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        public string GetParentCP()
        {
            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile("Reading parent CP...");
                DataSet ds = _DAL.GetParentInfo_Local();
                if (ds.Tables[0].Rows.Count == 0)
                    throw new Exception("Parent CP information not found.");

                string sCp = Convert.ToString(ds.Tables[0].Rows[0]["CP"]);
                return sCp;
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        public string GetLocalCP()
        {
            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile("Reading local CP...");
                DataSet ds = _DAL.GetSysInfo_Local();
                if (ds.Tables[0].Rows.Count == 0)
                    throw new Exception("Local database version information not found.");

                string cp = Convert.ToString(ds.Tables[0].Rows[0]["CP"]);
                return cp;
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        public string GetDBVersion()
        {
            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile("Reading DB version...");
                DataSet ds = _DAL.GetSysInfo_Local();
                if (ds.Tables[0].Rows.Count == 0)
                    throw new Exception("Local database version information not found.");

                string version = Convert.ToString(ds.Tables[0].Rows[0]["Version"]);
                return version;
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        public string GetInstalledVersion()
        {
            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile("Reading Installed version...");
                DataSet ds = _DAL.GetSysInfo_Local();
                if (ds.Tables[0].Rows.Count == 0)
                    throw new Exception("Local database version information not found.");

                // InstalledVersion is a separate SysInfo column from Version, which GetDBVersion
                // reads.
                string version = Convert.ToString(ds.Tables[0].Rows[0]["InstalledVersion"]);
                return version;
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        public string GetSoftwareVersion()
        {
            try
            {
                Logger.IndentLevel++;
                string versionFile = Path.Combine(AppContext.ApplicationPath, "NPOS.version");
                // A missing file throws; only the file's first line is read as the version.
                if (!File.Exists(versionFile))
                    throw new Exception("TORDARIX POS software version information not found.");

                StreamReader sr = File.OpenText(versionFile);
                string version = sr.ReadLine();
                sr.Close();

                // ReadLine returns null for an empty file, and both that case and an empty first
                // line throw.
                if (string.IsNullOrEmpty(version))
                    throw new Exception("TORDARIX POS software version information is damaged.");

                return version;
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }
        public string GetEnforcedVersion()
        {
            // Unlike its neighbours this logs without changing the indent; no row or a NULL value
            // gives an empty string.
            Logger.LogToFile("Reading Enforced version...");
            return _DAL.GetEnforcedVersion_Local();
        }

        public void WriteDBVersion(string version, string CP)
        {
            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile(string.Format("Writing DB version {0} to SysInfo...", version));
                _DAL.UpdateStoreDataVersion_Local(version, CP);
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        public void WriteDBVersion(string version, string CP, string webCP)
        {
            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile(string.Format("Writing DB version {0} to SysInfo...", version));
                _DAL.UpdateStoreDataVersion_Local(version, CP, webCP);
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        public void WriteSWVersion(string version)
        {
            try
            {
                Logger.IndentLevel++;
                string versionFile = Path.Combine(AppContext.ApplicationPath, "NPOS.version");

                // The file must already exist; the StreamWriter then overwrites it, leaving the
                // version as its only line.
                if (!File.Exists(versionFile))
                {
                    Logger.LogToFile(string.Format("TORDARIX POS software version information not found."));
                    throw new Exception("TORDARIX POS software version information not found.");
                }
                Logger.LogToFile(string.Format("Writing version {0} into file {1}...", version, versionFile));
                using (StreamWriter sw = new StreamWriter(versionFile))
                {
                    sw.WriteLine(version);
                }
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        public void WriteSWVersion(string version, string versionFilePath)
        {
            try
            {
                Logger.IndentLevel++;
                // Unlike the other overload, this creates the file when it is missing; the delete
                // beforehand means no old content survives.
                if (File.Exists(versionFilePath))
                {
                    Logger.LogToFile(string.Format("Deleting existing version file at {0}...", versionFilePath));
                    File.Delete(versionFilePath);
                }

                Logger.LogToFile(string.Format("Writing version {0} into file {1}...", version, versionFilePath));
                using (StreamWriter sw = new StreamWriter(versionFilePath))
                {
                    sw.WriteLine(version);
                }
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        /// <summary>
        /// Pushes the local CUID, CP and version to the web SITE row. Any exception in these four
        /// calls is caught and ends the method without rethrowing or logging here. Only when all
        /// four succeed is the local VersionUpdated flag cleared; after a failure it stays as it
        /// was.
        /// </summary>
        public void PublishSelfVersion()
        {
            bool success = false;
            try
            {
                string storeCUID = _DAL.GetSiteCUID_Local();
                string cp = GetLocalCP();
                string version = GetDBVersion();
                _DAL.UpdateSelfVersion_Web(storeCUID, cp, version);
                success = true;
            }
            catch (Exception)
            {
                success = false;
            }

            if (success)
                _DAL.SetVersionUpdatedFlagOff();
        }

        public void WriteEnforcedVersion()
        {
            string enforcedVersion = "";
            try
            {
                Logger.IndentLevel++;
                // With no local site row, the enforced version stays empty and
                // SysInfo.EnforcedVersion is set to NULL.
                DataTable siteInfo = _DAL.GetSiteInfo_Local();
                if (siteInfo.Rows.Count > 0)
                {
                    // The web lookup throws on a terminal; the finally still restores the indent.
                    enforcedVersion = _DAL.GetEnforcedVersion_Web(Convert.ToString(siteInfo.Rows[0]["StoreId"]));
                }
                Logger.LogToFile(string.Format("Writing Enforced version {0} to SysInfo...", enforcedVersion));
                _DAL.UpdateEnforcedVersion_Local(enforcedVersion);
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        /// <summary>
        /// Turns a zero-padded string into dotted form: 002010005 gives 2.10.5, and a six-character
        /// 002010 gives 2.10.0. It needs at least six digit characters, or Substring or int.Parse
        /// throws.
        /// </summary>
        private string GetUnpaddedVersion(string version)
        {
            string major = int.Parse(version.Substring(0, 3)).ToString();
            string minor = int.Parse(version.Substring(3, 3)).ToString();
            string build;
            if (version.Length > 6)
                build = int.Parse(version.Substring(6, 3)).ToString();
            else
                build = "0";

            return major + "." + minor + "." + build;
        }

        /// <summary>
        /// The inverse of GetUnpaddedVersion: 2.10.5 gives 002010005 and 2.10 gives 002010000. It
        /// needs at least two dotted parts, and PadLeft never shortens a part longer than three
        /// digits.
        /// </summary>
        private string GetPaddedVersion(string version)
        {
            string[] parts = version.Split('.');
            string major = parts[0].PadLeft(3, '0');
            string minor = parts[1].PadLeft(3, '0');
            string build;
            if (parts.Length > 2)
                build = parts[2].PadLeft(3, '0');
            else
                build = "000";

            return major + minor + build;
        }

        // Decrypt
        private string Decrypt(string encryptedString)
        {
            // Obsoleted function definition for Encrypt & Decrypt
            return "";
        }

        // Encypt
        private string Encrypt(string rawString)
        {
            // Obsoleted function definition for Encrypt & Decrypt
            return "";
        }
    }
}
