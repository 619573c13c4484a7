/*
 * Shared helpers for the job tests. Install resets the NPOS and NPOSWeb catalogs from the schema
 * and seed scripts. It then creates a scratch folder through ScratchPos.Create, fills it from
 * stubs/pos with the configured ports, copies in the AWS SDK assemblies and starts both services.
 * Query, Scalar and Execute each build a new non-pooled connection for every call and bind their
 * arguments as @p0, @p1 and so on. Ports and the state folder come from environment variables,
 * with fixed defaults.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text.RegularExpressions;

namespace AutoUpdate2.Tests
{
    /// <summary>
    /// An installed POS for the job tests: the catalogs on the SQL Server stand-in reset to the schema and seed,
    /// a scratch POS folder laid out from stubs/pos with the test ports, and both services running.
    /// </summary>
    public static class Pos
    {
        /// <summary>
        /// These are the service names that SetService and IsRunning pass to ServiceController.
        /// </summary>
        public const string Scheduler = "TORDARIXPOSScheduler";
        public const string Licensing = "TordarixPOSLicensingService";

        /// <summary>
        /// The defaults 14333 and 2121 are also the literal texts that Install and ResetDatabase
        /// replace in the stub files. Stubs are written for the defaults and still work when the
        /// ports are overridden.
        /// </summary>
        public static readonly string SqlPort = Environment.GetEnvironmentVariable("AU2_SQL_PORT") ?? "14333";
        public static readonly string FtpPort = Environment.GetEnvironmentVariable("AU2_FTP_PORT") ?? "2121";
        public static readonly string FtpRoot = Path.Combine(Environment.GetEnvironmentVariable("AU2_STATE") ?? "/tmp/autoupdate2", "ftproot");

        /// <summary>
        /// Walks up from the test binaries' folder until it reaches a directory that contains
        /// stubs/pos. It then resolves relativePath against that directory.
        /// </summary>
        public static string Repo(string relativePath)
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "pos")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, relativePath);
        }

        /// <summary>
        /// Both catalogs are reset before the folder is laid out, and the scratch POS path is
        /// returned.
        /// </summary>
        public static string Install()
        {
            ResetDatabase("NPOS");
            ResetDatabase("NPOSWeb");
            string path = ScratchPos.Create();
            // The .sql files are the seed scripts that ResetDatabase reads, so they are not
            // copied. Every other stub is rewritten as text with its port placeholders replaced.
            foreach (string file in Directory.GetFiles(Repo("stubs/pos"), "*.*").Where(f => !f.EndsWith(".sql")))
                File.WriteAllText(Path.Combine(path, Path.GetFileName(file)), File.ReadAllText(file).Replace("14333", SqlPort).Replace("2121", FtpPort));
            foreach (string dll in new[] { "AWSSDK.Core.dll", "AWSSDK.S3.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll), Path.Combine(path, dll));
            // ServiceController.Start and Stop return without waiting for the service to reach the
            // new state.
            SetService(Scheduler, true);
            SetService(Licensing, true);
            return path;
        }

        public static void SetService(string name, bool running)
        {
            ServiceController service = new ServiceController(name);
            if (running)
                service.Start();
            else
                service.Stop();
        }

        public static bool IsRunning(string name)
        {
            return new ServiceController(name).Status == ServiceControllerStatus.Running;
        }

        public static string ConnectionString(string catalog)
        {
            // Pooling=false makes every connection close for real. No pooled session stays
            // attached to the catalog while DROP or ALTER DATABASE runs.
            return "Data Source=127.0.0.1," + SqlPort + ";Initial Catalog=" + catalog + ";User ID=sa;Password=pos;Pooling=false";
        }

        public static DataTable Query(string catalog, string sql, params object[] parameters)
        {
            using (SqlCommand command = Command(catalog, sql, parameters))
            {
                DataTable table = new DataTable();
                // SqlDataAdapter.Fill opens and closes the connection itself, so Query never opens
                // it.
                new SqlDataAdapter(command).Fill(table);
                return table;
            }
        }

        public static object Scalar(string catalog, string sql, params object[] parameters)
        {
            DataTable table = Query(catalog, sql, parameters);
            // Scalar returns null when there are no rows. A NULL column value comes back as
            // DBNull.Value, which the enforced-version test relies on.
            return table.Rows.Count == 0 ? null : table.Rows[0][0];
        }

        /// <summary>
        /// Runs a statement; parameters are @p0, @p1, ...
        /// </summary>
        public static void Execute(string catalog, string sql, params object[] parameters)
        {
            using (SqlCommand command = Command(catalog, sql, parameters))
            {
                // ExecuteNonQuery needs an open connection, unlike Fill.
                command.Connection.Open();
                command.ExecuteNonQuery();
                command.Connection.Close();
            }
        }

        static SqlCommand Command(string catalog, string sql, object[] parameters)
        {
            SqlCommand command = new SqlCommand(sql, new SqlConnection(ConnectionString(catalog)));
            for (int i = 0; i < parameters.Length; i++)
                command.Parameters.AddWithValue("@p" + i, parameters[i] ?? DBNull.Value);
            return command;
        }

        static void ResetDatabase(string catalog)
        {
            string schema = File.ReadAllText(Repo("src/SQL/" + catalog + ".sql"));
            // Takes every CREATE TABLE or CREATE VIEW name in schema order and drops them in
            // reverse. For example, if a schema creates table A and then view V on A, V is dropped
            // before A.
            foreach (Match match in Regex.Matches(schema, @"CREATE (TABLE|VIEW) (\w+)").Cast<Match>().Reverse())
                Execute(catalog, "DROP " + match.Groups[1].Value + " IF EXISTS " + match.Groups[2].Value);
            // StockTransfer is dropped on its own, whatever the schema file contains.
            Execute(catalog, "DROP TABLE IF EXISTS StockTransfer");
            // The schema runs first, then the seed. Port placeholders are replaced only in the
            // seed.
            foreach (string script in new[] { schema, File.ReadAllText(Repo("stubs/pos/seed-" + catalog + ".sql")).Replace("14333", SqlPort) })
                foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim().Length > 0))
                    Execute(catalog, batch);
            // Puts snapshot isolation back to OFF and the catalog back to MULTI_USER after any
            // test that changed them. The start test expects exactly these labels.
            Execute(catalog, "ALTER DATABASE [" + catalog + "] SET ALLOW_SNAPSHOT_ISOLATION OFF");
            Execute(catalog, "ALTER DATABASE [" + catalog + "] SET MULTI_USER");
        }
    }
}
