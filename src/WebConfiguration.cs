/*
 * Chooses the web database connection string using data in the local POS database. It first reads
 * the software version from sysinfo; when that version is below the threshold, or the read fails,
 * the WEBDB entry in the configuration is used. Otherwise the newest effective row of
 * WebDBConfiguration is turned into a SQL Server connection string, with the same configuration
 * entry as the fallback when no row is found. Both reads open their own connection from POSLiteSQL
 * and return empty results on any error instead of throwing.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;

namespace AutoUpdate2
{
    static class WebConfiguration
    {
        public static string GetWebConnectionString()
        {
            string webDBConnectionString;
            string cSWVersion = GetCurrentSWVersion();
            // Compares as text, ignoring case; for equal-length zero-padded digit strings this
            // matches numeric order, so 001046999 is below the threshold. The empty string
            // returned after a failed read sorts first, so it also takes the configuration path.
            int checkSWVersion = string.Compare(cSWVersion, "001047000", true, CultureInfo.InvariantCulture);
            if (checkSWVersion < 0)
            {
                // ?. yields null when the entry is absent, and that null is returned as is.
                webDBConnectionString = AppContext.CurrentConfiguration.ConnectionStrings.ConnectionStrings["WEBDB"]?.ToString();
            }
            else
            {
                DataSet ds = GetWEBConnFromDB();

                // A failed read leaves the DataSet with no tables, hence the table count check
                // before the row check.
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    // A Port value is appended to the host as "host,port".
                    SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
                    csb.DataSource = dr["HostName"].ToString();
                    if (!string.IsNullOrEmpty(dr["Port"].ToString()))
                        csb.DataSource += "," + dr["Port"].ToString();
                    csb.UserID = dr["UserName"].ToString();
                    csb.Password = dr["Password"].ToString();
                    csb.InitialCatalog = dr["Database"].ToString();
                    webDBConnectionString = csb.ConnectionString;
                }
                else
                {
                    webDBConnectionString = AppContext.CurrentConfiguration.ConnectionStrings.ConnectionStrings["WEBDB"]?.ToString();
                }
            }
            return webDBConnectionString;
        }
        private static DataSet GetWEBConnFromDB()
        {
            DataSet ds = new DataSet();
            int commandTimeout = 0;
            string commandTime = "";

            try
            {
                // Same timeout rule as AutoUpdateDataAccess: a missing or empty setting means 300
                // seconds.
                if (AppContext.AppSettings.Settings.AllKeys.Contains("CommandTimeout"))
                {
                    commandTime = AppContext.AppSettings.Settings["CommandTimeout"].Value;
                }
                if (!string.IsNullOrEmpty(commandTime))
                    commandTimeout = Convert.ToInt32(commandTime);
                else
                    commandTimeout = 300;

                // Keeps only configurations effective today or earlier, collapses duplicate rows
                // per connection and sorts by their latest date, so Rows[0] is the most recently
                // effective one. The column names differ in case from those read above, and
                // DataRow lookup falls back to a case-insensitive match.
                string strSysCmd = "SELECT hostname,Port, Username,[Password], [Database], Max(EffectiveDate) FROM WebDBConfiguration where EffectiveDate <= Convert(date,GetDate()) group by hostname, Port, Username,[Password], [Database]  order by Max(EffectiveDate) desc";

                SqlCommand cmdSys = new SqlCommand(strSysCmd);
                cmdSys.Connection = new SqlConnection(AppContext.CurrentConfiguration.ConnectionStrings.ConnectionStrings["POSLiteSQL"].ConnectionString);
                cmdSys.CommandTimeout = commandTimeout;
                SqlDataAdapter dap = new SqlDataAdapter(cmdSys);
                // Fill opens the closed connection itself and closes it again when done.
                dap.Fill(ds);
            }
            catch (Exception ex)
            {
            }
            return ds;
        }

        private static string GetCurrentSWVersion()
        {
            string version = "";
            DataSet ds = new DataSet();
            int commandTimeout = 0;
            string commandTime = "";
            try
            {
                if (AppContext.AppSettings.Settings.AllKeys.Contains("CommandTimeout"))
                {
                    commandTime = AppContext.AppSettings.Settings["CommandTimeout"].Value;
                }
                if (!string.IsNullOrEmpty(commandTime))
                    commandTimeout = Convert.ToInt32(commandTime);
                else
                    commandTimeout = 300;

                string strSysCmd = "SELECT version from sysinfo";

                SqlCommand cmdSys = new SqlCommand(strSysCmd);
                cmdSys.Connection = new SqlConnection(AppContext.CurrentConfiguration.ConnectionStrings.ConnectionStrings["POSLiteSQL"].ConnectionString);
                cmdSys.CommandTimeout = commandTimeout;
                SqlDataAdapter dap = new SqlDataAdapter(cmdSys);
                dap.Fill(ds);
                // Takes the first sysinfo row; no row or any other error ends in the empty catch,
                // and an empty string is returned.
                version = Convert.ToString(ds.Tables[0].Rows[0]["version"]);
            }
            catch (Exception ex)
            {
            }
            return version;
        }
    }
}
