/*
 * Wraps two Enterprise Library SqlDatabase objects, the local POS database and the web database,
 * behind methods that each run one fixed query, update or stored procedure. Public methods build
 * their SQL text or a parameterized DbCommand and hand it to private helpers. The helpers apply
 * the shared command timeout, log the statement, and on failure log it with the exception before
 * rethrowing. The web helpers refuse to run unless the constructor found this machine to be the
 * server, which is also the only case where either database object is created. Logger.IndentLevel
 * is raised and lowered around each write and each web read, so nested log lines indent; the
 * constructor resets it to zero.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.ServiceProcess;
using System.Transactions;

namespace AutoUpdate2.SQL
{
    /// <summary>
    /// One instance holds both database objects and the cached server check; nothing here is
    /// static, so each new instance repeats the service scan.
    /// </summary>
    public class AutoUpdateDataAccess
    {
        /// <summary>
        /// Web database; created only when the service check in the constructor succeeds, otherwise
        /// null.
        /// </summary>
        SqlDatabase WebDB;
        /// <summary>
        /// Local POS database built from the POSLiteSQL connection string; also null on non-server
        /// machines.
        /// </summary>
        SqlDatabase POSDB;
        int _commandTimeout;
        /// <summary>
        /// Set once IsServerMachine has scanned the services, so later calls reuse _isServerMachine
        /// instead of scanning again.
        /// </summary>
        bool _serverMachineResolutionDone;
        bool _isServerMachine;
        /// <summary>
        /// Catalog name taken from the POSLiteSQL connection string; used by the sys.databases
        /// lookups and the ALTER DATABASE statements.
        /// </summary>
        string _dbName;
        /// <summary>
        /// Last version read by GetVersion; it is kept when a later read finds no row.
        /// </summary>
        string _version;

        /// <summary>
        /// Initializes the AutoUpdateDataAccess class instance.
        /// </summary>
        public AutoUpdateDataAccess()
        {
            // A missing or empty CommandTimeout key means 300 seconds, as in WebConfiguration.
            string commandTime = AppContext.AppSettings.Settings["CommandTimeout"]?.Value;
            if (!string.IsNullOrEmpty(commandTime))
                _commandTimeout = Convert.ToInt32(commandTime);
            else
                _commandTimeout = 300;

            // Starts logging at zero indent; every helper below raises and lowers the level in
            // pairs.
            Logger.IndentLevel = 0;
            // IsServerMachine also stores its result in _isServerMachine, so this assignment
            // writes the same value.
            _isServerMachine = IsServerMachine();
            // Only on the server are the databases created; on any other machine POSDB, WebDB and
            // _dbName stay null.
            if (_isServerMachine)
            {
                string conStr = AppContext.CurrentConfiguration.ConnectionStrings.ConnectionStrings["POSLiteSQL"].ConnectionString;
                POSDB = new SqlDatabase(conStr);
                SqlConnectionStringBuilder cb = new SqlConnectionStringBuilder(conStr);
                // InitialCatalog holds the Database or Initial Catalog keyword, which names the
                // database for the snapshot and user-mode methods below.
                _dbName = cb.InitialCatalog;
                WebDB = new SqlDatabase(AppContext.WebConnectionString);
            }
        }

        public DataSet GetParentInfo_Local()
        {
            DataSet ds = LoggedGetDataSet_Local("Select * From v_StoreParent");
            return ds;
        }

        public DataSet GetParentInfo_Web()
        {
            // READPAST skips rows locked by other transactions, so this read doesn't wait on them
            // but may return fewer rows than exist.
            DataSet ds = LoggedGetDataSet_Web("Select * From v_SiteParent WITH (READPAST)");
            return ds;
        }

        public DataSet GetSysInfo_Local()
        {
            DataSet ds = LoggedGetDataSet_Local("Select * From v_SysInfo");
            return ds;
        }

        /// <summary>
        /// Runs on POSDB directly, without the configured timeout and without the logging the
        /// Logged helpers add; the command keeps its default timeout.
        /// </summary>
        public DataSet GetDataSet(string query)
        {
            DbCommand cmdText = POSDB.GetSqlStringCommand(query);
            cmdText.CommandType = CommandType.Text;
            return POSDB.ExecuteDataSet(cmdText);
        }

        public DataTable GetSiteInfo_Local()
        {
            // Tables[0] is the single result set of the SELECT.
            DataTable dt = LoggedGetDataSet_Local("Select * From v_store").Tables[0];
            return dt;
        }

        public string GetSiteCUID_Local()
        {
            DataSet ds = LoggedGetDataSet_Local("Select * FRom v_store");
            // Reads CUID from the first row; an empty v_store makes Rows[0] throw instead of
            // returning a default.
            return Convert.ToString(ds.Tables[0].Rows[0]["CUID"]);
        }

        public int GetDBPatchRunStatus_Local()
        {
            string query = "Select UpdStatus from DBUpdateStatus";
            DataSet ds = LoggedGetDataSet_Local(query);
            // No row counts as status 0, the same value ResetDBPatchRunStatus_Local writes.
            if (ds.Tables[0].Rows.Count > 0)
                return Convert.ToInt32(ds.Tables[0].Rows[0]["UpdStatus"]);
            else
                return 0;
        }

        public DataSet GetUninstalledCustomPatchData_Local(int patchId)
        {
            // patchId is an int appended with its default formatting, so 7 gives "Patchid =7".
            DataSet ds = LoggedGetDataSet_Local("Select * From v_CustomPatchData Where Patchid =" + patchId.ToString());
            return ds;
        }

        public int GetTerminalCount_Local()
        {
            // Counts terminals by fetching every v_terminal row and taking the row count.
            DataSet ds = LoggedGetDataSet_Local("Select * From v_terminal");
            return ds.Tables[0].Rows.Count;
        }

        public DataSet GetUninstalledCustomPatches_Local()
        {
            // Adds constant columns to every row: Selected (0) before the view's own columns and
            // UpdateStatus ('') after them.
            DataSet ds = LoggedGetDataSet_Local("Select 0 as Selected, *, '' as UpdateStatus From v_CustomPatchCirculation Where STATUS = 20 and CustomDataGatherer != 1");
            return ds;
        }

        public void ResetDBPatchRunStatus_Local()
        {
            string query;
            // COUNT(1) comes back as an int, so the cast holds; a row is inserted only when the
            // table is empty, and otherwise every existing row is set to 0.
            int rows = (int)POSDB.ExecuteScalar(System.Data.CommandType.Text, "SELECT COUNT(1) FROM DBUpdateStatus");
            if (rows == 0)
            {
                // Values lists no column names, so the table must have exactly one insertable
                // column for this insert to succeed.
                RunLoggedExecuteNonQuery_Local("Insert Into DBUpdateStatus Values (0)");
            }
            else
            {
                query = "UPDATE DBUpdateStatus SET UpdStatus = 0";
                RunLoggedExecuteNonQuery_Local(query);
            }
        }

        public void UpdatePatchCirculationStatus_Local(DateTime executedOn, int status, int patchId)
        {
            // The date goes in as a CONVERT(datetime, ..., 20) expression built by
            // CreateSQLDateString, not as a parameter; status and patchId are ints written with
            // their default formatting.
            string query = "UPDATE CustomPatchCirculation SET Status = " + status + " , executedOn = " + CreateSQLDateString(executedOn, true) + " where "
                            + " Patchid = " + patchId;
            RunLoggedExecuteNonQuery_Local(query);
        }

        public void UpdateParentVersion_Local(string version, string parentCP)
        {
            // No WHERE clause: every StoreParent row gets the version and CP. Null arguments are
            // stored as empty strings, not NULL.
            string updateSQL = "UPDATE StoreParent SET Version = @Version, CP = @CP";
            DbCommand cmd = POSDB.GetSqlStringCommand(updateSQL);
            POSDB.AddInParameter(cmd, "Version", DbType.String, version ?? string.Empty);
            POSDB.AddInParameter(cmd, "CP", DbType.String, parentCP ?? string.Empty);
            RunLoggedExecuteNonQuery_Local(cmd);
        }

        public void UpdateSelfVersion_Web(string CUID, string selfCP, string selfVersion)
        {
            // Touches only the web SITE row whose CUID matches and sets its VersionUpdated to 1; a
            // CUID with no match updates nothing and raises no error.
            string updateSQL = "UPDATE SITE SET Version = @Version, CP = @CP, VersionUpdated = 1 where CUID = @CUID";
            DbCommand cmd = WebDB.GetSqlStringCommand(updateSQL);
            WebDB.AddInParameter(cmd, "Version", DbType.String, selfVersion ?? string.Empty);
            WebDB.AddInParameter(cmd, "CP", DbType.String, selfCP ?? string.Empty);
            WebDB.AddInParameter(cmd, "CUID", DbType.String, CUID ?? string.Empty);
            RunLoggedExecuteNonQuery_Web(cmd);
        }

        public void SetVersionUpdatedFlagOff()
        {
            // Clears the local flag that the UpdateStoreDataVersion_Local overloads set to 1;
            // PublishSelfVersion calls this only after the web update has gone through.
            string updateSql = "UPDATE SYSINFO SET VersionUpdated = 0";
            RunLoggedExecuteNonQuery_Local(updateSql);
        }

        public void UpdateStoreDataVersion_Local(string version, string localCP)
        {
            // Updates every SysInfo row and marks it with VersionUpdated = 1.
            string updateSQL = "UPDATE SysInfo SET Version = @Version, CP = @CP, VersionUpdated = 1";
            DbCommand cmd = POSDB.GetSqlStringCommand(updateSQL);
            POSDB.AddInParameter(cmd, "Version", DbType.String, version ?? string.Empty);
            POSDB.AddInParameter(cmd, "CP", DbType.String, localCP ?? string.Empty);
            RunLoggedExecuteNonQuery_Local(cmd);
        }

        public void UpdateStoreDataVersion_Local(string version, string localCP, string webCP)
        {
            // Same as the two-argument overload, plus the WebCP column.
            string updateSQL = "UPDATE SysInfo SET Version = @Version, CP = @CP, VersionUpdated = 1, WebCP = @WebCP";
            DbCommand cmd = POSDB.GetSqlStringCommand(updateSQL);
            POSDB.AddInParameter(cmd, "Version", DbType.String, version ?? string.Empty);
            POSDB.AddInParameter(cmd, "CP", DbType.String, localCP ?? string.Empty);
            POSDB.AddInParameter(cmd, "WebCP", DbType.String, webCP ?? string.Empty);
            RunLoggedExecuteNonQuery_Local(cmd);
        }

        public void UpdateEventTrack_Local(string eventType, string refCode)
        {
            string query = "spEventTrackIns";
            DbCommand dBCommand = POSDB.GetStoredProcCommand(query);
            POSDB.AddInParameter(dBCommand, "EventType", DbType.String, eventType);
            POSDB.AddInParameter(dBCommand, "RefCode", DbType.String, refCode);
            // EventTime comes from this machine's local clock, not from the database server's.
            POSDB.AddInParameter(dBCommand, "EventTime", DbType.DateTime, DateTime.Now);
            POSDB.AddOutParameter(dBCommand, "NewId", DbType.Int32, 10);
            RunLoggedExecuteNonQuery_Local(dBCommand);
        }

        public void SyncParentVersions()
        {
            // Reads the web view, so on a terminal this throws from the server check before
            // anything is written locally.
            DataSet dsParent = GetParentInfo_Web();
            // Rows[0] needs the web view to return a row; only an empty Version is rejected, while
            // an empty CP is copied as is.
            string version = Convert.ToString(dsParent.Tables[0].Rows[0]["Version"]);
            string cp = Convert.ToString(dsParent.Tables[0].Rows[0]["CP"]);
            if (string.IsNullOrEmpty(version))
                throw new Exception("Parent version information not found in web database.");

            UpdateParentVersion_Local(version, cp);
        }

        public void UpdateSharedUpdatesLocationAppSetting_Local(string shareName)
        {
            // Builds a UNC path from this machine's name: on host POS01 with share Updates it is
            // \\POS01\Updates.
            string updatePath = @"\\" + Environment.MachineName + "\\" + shareName;
            // Only the MDAppSetting row with that short code changes; if that row is missing,
            // nothing is written and no error is raised.
            string query = "Update MDAppSetting set value = @UpdatePath where Sys_ShortCode = 'NPOSUpdatePath'";
            DbCommand cmd = POSDB.GetSqlStringCommand(query);
            POSDB.AddInParameter(cmd, "UpdatePath", DbType.String, updatePath);
            RunLoggedExecuteNonQuery_Local(cmd);
        }

        public string GetEnforcedVersion_Web(string storeId)
        {
            string enforcedVersion = "";

            string query = "Select EnforcedVersion from v_Site where storeId = @StoreId";
            DbCommand cmd = WebDB.GetSqlStringCommand(query);
            WebDB.AddInParameter(cmd, "StoreId", DbType.String, storeId ?? string.Empty);
            DataSet ds = LoggedGetDataSet_Web(cmd);
            // Returns an empty string when no site has that storeId; a NULL EnforcedVersion also
            // becomes empty through Convert.ToString.
            if (ds.Tables[0].Rows.Count > 0)
                enforcedVersion = Convert.ToString(ds.Tables[0].Rows[0]["EnforcedVersion"]);
            return enforcedVersion;
        }

        public string GetEnforcedVersion_Local()
        {
            string enforcedVersion = "";
            string query = "Select EnforcedVersion from v_SysInfo";
            DataSet ds = LoggedGetDataSet_Local(query);
            if (ds.Tables[0].Rows.Count > 0)
                enforcedVersion = Convert.ToString(ds.Tables[0].Rows[0]["EnforcedVersion"]);
            return enforcedVersion;
        }

        public void UpdateEnforcedVersion_Local(string enforcedVersion)
        {
            DbCommand cmd;
            // Null or empty is written as SQL NULL; GetEnforcedVersion_Local reads that back as an
            // empty string, so empty stays empty across the round trip.
            if (!string.IsNullOrEmpty(enforcedVersion))
            {
                cmd = POSDB.GetSqlStringCommand("UPDATE SYSINFO SET EnforcedVersion = @EnforcedVersion");
                POSDB.AddInParameter(cmd, "EnforcedVersion", DbType.String, enforcedVersion);
            }
            else
                cmd = POSDB.GetSqlStringCommand("UPDATE SYSINFO SET EnforcedVersion = null");

            RunLoggedExecuteNonQuery_Local(cmd);
        }

        public DataSet GetOpenGoodsReturns()
        {
            DataSet ds = LoggedGetDataSet_Local("Select * From v_GRTDoc Where Status = 'O'");
            return ds;
        }

        public DataSet GetErrorList()
        {
            DataSet ds = LoggedGetDataSet_Local("Select vErrorNumber,vErrorMsg,dErrorDate From ErrorTracer Where IsMailed = 0");
            return ds;
        }

        public void UpdateMailStatus()
        {
            // Sets IsMailed on every ErrorTracer row, not only the rows GetErrorList returned;
            // rows added in between are marked too.
            string updateSQL = "UPDATE ErrorTracer SET IsMailed = 1";
            RunLoggedExecuteNonQuery_Local(updateSQL);
        }

        public void GetSiteName(out string parentName, out string siteName)
        {
            // Both outs start empty, so callers get empty strings when v_store has no row.
            parentName = "";
            siteName = "";
            string query = "Select ParentName,StoreName from v_store";
            DataSet ds = LoggedGetDataSet_Local(query);
            if (ds.Tables[0].Rows.Count > 0)
            {
                parentName = Convert.ToString(ds.Tables[0].Rows[0]["ParentName"]);
                siteName = Convert.ToString(ds.Tables[0].Rows[0]["StoreName"]);
            }
        }

        public string GetVersion()
        {
            string query = "Select Version from v_SYSInfo";
            DataSet ds = LoggedGetDataSet_Local(query);
            // With no row, _version keeps its earlier value, which is null until a read has found
            // one.
            if (ds.Tables[0].Rows.Count > 0)
                _version = Convert.ToString(ds.Tables[0].Rows[0]["Version"]);
            return _version;
        }

        /// <summary>
        /// Runs any caller-supplied SQL text through the logged non-query helper.
        /// </summary>
        public void Execute_Local(string query)
        {
            RunLoggedExecuteNonQuery_Local(query);
        }

        public string GetCurrentDBConnectionString()
        {
            return POSDB.ConnectionString;
        }

        #region Private members

        #region Local DataAccess

        /// <summary>
        /// Local reads log only on failure and leave the indent alone, unlike the web reads, which
        /// log every query.
        /// </summary>
        private DataSet LoggedGetDataSet_Local(string query)
        {
            try
            {
                DbCommand cmd = POSDB.GetSqlStringCommand(query);
                cmd.CommandTimeout = _commandTimeout;
                return POSDB.ExecuteDataSet(cmd);
            }
            catch (Exception ex)
            {
                Logger.LogToFile(query);
                Logger.LogError(ex);
                // throw; rethrows the same exception with its original stack trace after the log
                // entries are written.
                throw;
            }
            finally
            {
            }
        }

        private DataSet LoggedGetDataSet_Local(DbCommand command)
        {
            try
            {
                command.CommandTimeout = _commandTimeout;
                return POSDB.ExecuteDataSet(command);
            }
            catch (Exception ex)
            {
                Logger.LogToFile(command.CommandText);
                Logger.LogError(ex);
                throw;
            }
        }

        private void RunLoggedExecuteNonQuery_Local(string sqlText)
        {
            try
            {
                // The inner try logs the failing SQL and exception; the outer finally lowers the
                // indent whether or not execution failed, matching the increment that follows.
                try
                {
                    Logger.IndentLevel++;
                    // The statement is logged before it runs, so a failure shows it twice: once
                    // here and once in the catch.
                    Logger.LogToFile(sqlText);
                    DbCommand cmd = POSDB.GetSqlStringCommand(sqlText);
                    cmd.CommandTimeout = _commandTimeout;
                    POSDB.ExecuteNonQuery(cmd);
                }
                catch (Exception ex)
                {
                    Logger.LogToFile(sqlText);
                    Logger.LogError(ex);
                    throw;
                }
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        private void RunLoggedExecuteNonQuery_Local(DbCommand command)
        {
            try
            {
                try
                {
                    Logger.IndentLevel++;
                    Logger.LogToFile(string.Format("Running command: {0}", command.CommandText));
                    command.CommandTimeout = _commandTimeout;
                    // A command that already has a Connection runs on it directly, so the caller's
                    // connection is used; otherwise POSDB opens a connection of its own for the
                    // call.
                    if (command.Connection != null)
                        command.ExecuteNonQuery();
                    else
                        POSDB.ExecuteNonQuery(command);
                }
                catch (Exception ex)
                {
                    // On failure each parameter's name, DbType and value is logged; the command
                    // text was already logged before it ran.
                    string param = "Parameter collection state: " + Environment.NewLine;
                    foreach (DbParameter i in command.Parameters)
                    {
                        param += "Name: " + i.ParameterName + " Type: " + i.DbType + " Value: " + i.Value + Environment.NewLine;
                    }
                    Logger.LogToFile(param);
                    Logger.LogError(ex);
                    throw;
                }
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        #endregion

        #region Server DataAccess

        private DataSet LoggedGetDataSet_Web(string query)
        {
            // The server check comes before the try, so a refused call leaves the indent
            // unchanged.
            if (!_isServerMachine)
                throw new Exception("The caller module has tried to access the Web database while running from a Terminal. This operation is not supported. Web database can be accessed from Application Server only.");

            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile(query);
                DbCommand cmd = WebDB.GetSqlStringCommand(query);
                cmd.CommandTimeout = _commandTimeout;
                return WebDB.ExecuteDataSet(cmd);
            }
            catch (Exception ex)
            {
                Logger.LogToFile(query);
                Logger.LogError(ex);
                throw;
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        /// <summary>
        /// Same flow as the string overload, but it logs CommandText; parameter values are not
        /// written to the log here.
        /// </summary>
        private DataSet LoggedGetDataSet_Web(DbCommand command)
        {
            if (!_isServerMachine)
                throw new Exception("The caller module has tried to access the Web database while running from a Terminal. This operation is not supported. Web database can be accessed from Application Server only.");

            try
            {
                Logger.IndentLevel++;
                Logger.LogToFile(command.CommandText);
                command.CommandTimeout = _commandTimeout;
                return WebDB.ExecuteDataSet(command);
            }
            catch (Exception ex)
            {
                Logger.LogToFile(command.CommandText);
                Logger.LogError(ex);
                throw;
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        /// <summary>
        /// Web writes follow the local write pattern, with the server check in front.
        /// </summary>
        private void RunLoggedExecuteNonQuery_Web(string sqlText)
        {
            if (!_isServerMachine)
                throw new Exception("The caller module has tried to access the Web database while running from a Terminal. This operation is not supported. Web database can be accessed from Application Server only.");

            try
            {
                try
                {
                    Logger.IndentLevel++;
                    Logger.LogToFile(sqlText);
                    DbCommand cmd = WebDB.GetSqlStringCommand(sqlText);
                    cmd.CommandTimeout = _commandTimeout;
                    WebDB.ExecuteNonQuery(cmd);
                }
                catch (Exception ex)
                {
                    Logger.LogToFile(sqlText);
                    Logger.LogError(ex);
                    throw;
                }
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        private void RunLoggedExecuteNonQuery_Web(DbCommand command)
        {
            if (!_isServerMachine)
                throw new Exception("The caller module has tried to access the Web database while running from a Terminal. This operation is not supported. Web database can be accessed from Application Server only.");

            try
            {
                try
                {
                    Logger.IndentLevel++;
                    Logger.LogToFile(command.CommandText);
                    command.CommandTimeout = _commandTimeout;
                    WebDB.ExecuteNonQuery(command);
                }
                catch (Exception ex)
                {
                    Logger.LogToFile(command.CommandText);
                    Logger.LogError(ex);
                    throw;
                }
            }
            finally
            {
                Logger.IndentLevel--;
            }
        }

        #endregion

        #region Common functions

        private string BuildNewDatabaseConnectionStringOnSameServer(string targetDatabaseName)
        {
            // Copies server, login and password from AppContext.ConnectionString and replaces only
            // the catalog; other keywords, such as timeouts or integrated security, are not
            // carried over.
            SqlConnectionStringBuilder sourceConnectionStringBuilder = new SqlConnectionStringBuilder(AppContext.ConnectionString);

            SqlConnectionStringBuilder targetConnectionStringBuilder = new SqlConnectionStringBuilder();
            targetConnectionStringBuilder.DataSource = sourceConnectionStringBuilder.DataSource;
            targetConnectionStringBuilder.UserID = sourceConnectionStringBuilder.UserID;
            targetConnectionStringBuilder.Password = sourceConnectionStringBuilder.Password;
            targetConnectionStringBuilder.InitialCatalog = targetDatabaseName;

            return targetConnectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// Computed once per instance; a machine counts as the server when any installed service is
        /// named TORDARIXPOSScheduler, compared with exact, case-sensitive equality.
        /// </summary>
        private bool IsServerMachine()
        {
            if (!_serverMachineResolutionDone)
            {
                bool isServerMachine = false;
                string posSchedulerServiceName = "TORDARIXPOSScheduler";
                ServiceController[] AllServices = ServiceController.GetServices();
                foreach (ServiceController service in AllServices)
                {
                    if (service.ServiceName == posSchedulerServiceName)
                        isServerMachine = true;
                }

                _isServerMachine = isServerMachine;
                _serverMachineResolutionDone = true;
            }

            return _isServerMachine;
        }

        private string QuoteSqlIdentifier(string name)
        {
            // Wraps the name in brackets and doubles any ], so a]b becomes [a]]b]; null gives [].
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        #endregion

        /// <summary>
        /// The dates are formatted with the invariant culture, so the separators do not depend on the
        /// machine's culture. Without the time part, style 112 expects yyyyMMdd, for example 20240131.
        /// </summary>
        private string CreateSQLDateString(DateTime dateToConvert, bool considerTimePart)
        {
            // Style 20 reads yyyy-mm-dd hh:mi:ss in 24-hour form, the layout the format string
            // produces; seconds are kept and fractions are dropped.
            if (considerTimePart)
                return "CONVERT(datetime, '" + dateToConvert.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "', 20)";
            else
                return "CONVERT(date, '" + dateToConvert.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "', 112)";
        }

        #region Concurrent Scheduler Stuff

        public bool IsDBSnapshotIsolationEnabled()
        {
            string query = string.Empty;
            string result = string.Empty;
            // The name is passed as a parameter; a null _dbName becomes an empty string, which
            // matches no database and so reads as disabled.
            query = "SELECT snapshot_isolation_state_desc from sys.databases where name = @DbName";
            DbCommand cmd = POSDB.GetSqlStringCommand(query);
            POSDB.AddInParameter(cmd, "DbName", DbType.String, _dbName ?? string.Empty);
            DataSet ds = LoggedGetDataSet_Local(cmd);
            if (ds.Tables[0].Rows.Count > 0)
                result = Convert.ToString(ds.Tables[0].Rows[0]["snapshot_isolation_state_desc"]);

            if (string.IsNullOrEmpty(result))
                return false;
            else
            {
                // Any value other than OFF counts as enabled, so the states IN_TRANSITION_TO_ON
                // and IN_TRANSITION_TO_OFF both return true.
                if (result == "OFF")
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// The order matters. ALLOW_SNAPSHOT_ISOLATION can be set while others are connected, but
        /// setting READ_COMMITTED_SNAPSHOT needs the caller to be the only connection. So the
        /// database is switched to SINGLE_USER first and back to MULTI_USER afterwards. Each step
        /// rethrows, so a failure stops the sequence, and a failure in the third step returns with
        /// the database still in SINGLE_USER.
        /// </summary>
        public void EnableSnapshotIsolationWithReadcommited()
        {
            string query = string.Empty;
            try
            {
                // query is set before each step, so the catch logs the statement that failed.
                query = string.Format("ALTER DATABASE {0} SET ALLOW_SNAPSHOT_ISOLATION ON", QuoteSqlIdentifier(_dbName));
                RunLoggedExecuteNonQuery_Local(query);
            }
            catch (Exception ex)
            {
                Logger.LogToFile("Problem occured while executing the statement : '" + query + "'. Reason : " + ex.Message);
                Logger.LogError(ex);
                throw;
            }
            try
            {
                query = string.Format("ALTER DATABASE {0} SET SINGLE_USER WITH ROLLBACK IMMEDIATE", QuoteSqlIdentifier(_dbName));
                RunLoggedExecuteNonQuery_Local(query);
            }
            catch (Exception ex)
            {
                Logger.LogToFile("Problem occured while executing the statement : '" + query + "'. Reason : " + ex.Message);
                Logger.LogError(ex);
                throw;
            }
            try
            {
                query = string.Format("ALTER DATABASE {0} SET READ_COMMITTED_SNAPSHOT ON", QuoteSqlIdentifier(_dbName));
                RunLoggedExecuteNonQuery_Local(query);
            }
            catch (Exception ex)
            {
                Logger.LogToFile("Problem occured while executing the statement : '" + query + "'. Reason : " + ex.Message);
                Logger.LogError(ex);
                throw;
            }
            try
            {
                query = string.Format("ALTER DATABASE {0} SET MULTI_USER WITH ROLLBACK IMMEDIATE", QuoteSqlIdentifier(_dbName));
                RunLoggedExecuteNonQuery_Local(query);
            }
            catch (Exception ex)
            {
                Logger.LogToFile("Problem occured while executing the statement : '" + query + "'. Reason : " + ex.Message);
                Logger.LogError(ex);
                throw;
            }
        }

        public void TakeDBToSingleUserMode()
        {
            // ROLLBACK IMMEDIATE rolls back the other sessions' open transactions and disconnects
            // them instead of waiting for them.
            RunLoggedExecuteNonQuery_Local(string.Format("ALTER DATABASE {0} SET SINGLE_USER WITH ROLLBACK IMMEDIATE", QuoteSqlIdentifier(_dbName)));
        }

        public void TakeDBToMultiUserMode()
        {
            RunLoggedExecuteNonQuery_Local(string.Format("ALTER DATABASE {0} SET MULTI_USER WITH ROLLBACK IMMEDIATE", QuoteSqlIdentifier(_dbName)));
        }

        /// <summary>
        /// Returns user_access_desc, such as MULTI_USER or SINGLE_USER, or an empty string when no
        /// database has that name.
        /// </summary>
        public string GetDatabaseUserMode()
        {
            string query = string.Empty;
            string result = string.Empty;
            query = "SELECT user_access_desc FROM SYS.databases WHERE name = @DbName";
            DbCommand cmd = POSDB.GetSqlStringCommand(query);
            POSDB.AddInParameter(cmd, "DbName", DbType.String, _dbName ?? string.Empty);
            DataSet ds = LoggedGetDataSet_Local(cmd);
            if (ds.Tables[0].Rows.Count > 0)
            {
                result = Convert.ToString(ds.Tables[0].Rows[0]["user_access_desc"]);
            }
            return result;
        }

        private TransactionScope CreateTransactionScope()
        {
            TransactionOptions transactionOptions;
            transactionOptions = new TransactionOptions();
            transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
            // The timeout is the machine-wide maximum, so the scope sets no shorter limit of its
            // own; Required joins an ambient transaction when one exists, and that transaction's
            // isolation level must then be ReadCommitted too.
            transactionOptions.Timeout = TransactionManager.MaximumTimeout;
            return new TransactionScope(TransactionScopeOption.Required, transactionOptions);
        }

        #endregion

        #region Code Optimize
        #endregion
        #endregion
    }
}
