// Stand-in for Microsoft's sqlcmd utility: runs a GO-separated T-SQL script (-i) against SQL Server through System.Data.SqlClient.
// Takes the flags AutoUpdate2's RunSQLScript passes: -S host,port -U user [-P password | env SQLCMDPASSWORD] -d db -i file -e -b -t 0
// (also -Q query, -o outfile, -l login timeout; -I, -E accepted). Prints result sets, "(N rows affected)", server messages and
// "Msg N, Level L, State S, Server X, Line L" errors like sqlcmd. Exit code: 0 ok; 1 on connection failure, or (with -b) at the first error.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlCmdStandIn
{
    /// <summary>
    /// Parses sqlcmd-style flags and gathers batches from -Q and the input files, split on GO
    /// lines. It opens one unpooled SqlConnection and runs each batch through RunBatch, which
    /// prints result sets through PrintResultSet and reports errors. The static deferred list holds
    /// messages raised while rows are buffered, so they print after the table.
    /// </summary>
    internal static class Program
    {
        private const string Usage = "usage: sqlcmd [-S server[,port]] [-U login] [-P password] [-d database] [-i inputfile] [-Q query] [-o outputfile] [-e] [-b] [-t querytimeout] [-l logintimeout] [-I] [-E]";

        // While a result set is being read (rows are buffered to size the columns), messages and row counts wait here.
        private static List<string> deferred;

        private static void Emit(string line)
        {
            if (deferred != null) deferred.Add(line); else Console.WriteLine(line);
        }

        private static readonly Regex GoLine = new Regex(@"^\s*GO(?:\s+(\d+))?\s*$", RegexOptions.IgnoreCase);

        private static int Main(string[] args)
        {
            if (args.Length == 0 || args.Contains("-?") || args.Contains("/?"))
            {
                Console.WriteLine(Usage);
                return 0;
            }

            string server = "localhost", user = null, password = null, database = null, query = null, outputFile = null;
            var inputs = new List<string>();
            bool echo = false, exitOnError = false, trusted = false;
            int queryTimeout = 0, loginTimeout = 8;

            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string a = args[i];
                    if (a.Length < 2 || (a[0] != '-' && a[0] != '/'))
                        throw new ArgumentException("Sqlcmd: '" + a + "': Unexpected argument. Enter '-?' for help.");
                    string flag = a.Substring(1, 1);
                    // A flag's value may be attached ("-Sserver") or the next argument ("-S server").
                    Func<string> value = () =>
                    {
                        if (a.Length > 2) return a.Substring(2);
                        if (i + 1 >= args.Length) throw new ArgumentException("Sqlcmd: '-" + flag + "': Missing argument. Enter '-?' for help.");
                        return args[++i];
                    };
                    switch (flag)
                    {
                        case "S": server = value(); break;
                        case "U": user = value(); break;
                        case "P": password = value(); break;
                        case "d": database = value(); break;
                        case "i":
                            string files = value(); // sqlcmd takes a comma-separated list; a path that exists is taken whole.
                            inputs.AddRange(File.Exists(files) ? new[] { files } : files.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
                            break;
                        case "Q": case "q": query = value(); break;
                        case "o": outputFile = value(); break;
                        case "t": queryTimeout = int.Parse(value()); break;
                        case "l": loginTimeout = int.Parse(value()); break;
                        case "e": echo = true; break;
                        case "b": exitOnError = true; break;
                        case "E": trusted = true; break;
                        case "I": break; // QUOTED_IDENTIFIER ON: left to the server's default.
                        // Real sqlcmd accepts many more options, such as -v, -h, -s, -W and -r;
                        // here any flag not listed ends the run with exit code 1.
                        default: throw new ArgumentException("Sqlcmd: '" + a + "': Unknown Option. Enter '-?' for help.");
                    }
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException)
            {
                Console.Error.WriteLine(ex is FormatException ? "Sqlcmd: invalid numeric argument." : ex.Message);
                return 1;
            }

            if (outputFile != null)
                Console.SetOut(new StreamWriter(outputFile, false, new UTF8Encoding(false)) { AutoFlush = true });

            // Batches: the -Q query, else the input files in order, split on lines that are just GO (optionally "GO n").
            var batches = new List<string>();
            if (query != null)
                batches.Add(query);
            foreach (string file in inputs)
            {
                string[] lines;
                try { lines = File.ReadAllLines(file); }
                catch (Exception ex)
                {
                    Console.WriteLine("Sqlcmd: '" + file + "': Invalid filename. (" + ex.Message + ")");
                    return 1;
                }
                batches.AddRange(SplitBatches(lines));
            }

            if (password == null)
                password = Environment.GetEnvironmentVariable("SQLCMDPASSWORD");
            var csb = new SqlConnectionStringBuilder
            {
                DataSource = server,
                ConnectTimeout = loginTimeout,
                Pooling = false,
                ApplicationName = "SQLCMD"
            };
            if (database != null) csb.InitialCatalog = database;
            if (user != null && !trusted)
            {
                csb.UserID = user;
                csb.Password = password ?? "";
            }
            else
                csb.IntegratedSecurity = true;

            using (var connection = new SqlConnection(csb.ConnectionString))
            {
                connection.InfoMessage += (s, e) =>
                {
                    foreach (SqlError info in e.Errors)
                        Emit(info.Message);
                };
                try
                {
                    connection.Open();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Sqlcmd: Error: Microsoft SqlClient Data Provider for SQL Server : " + ex.Message);
                    return 1;
                }

                bool hadError = false;
                foreach (string batch in batches)
                {
                    if (batch.Trim().Length == 0)
                        continue;
                    if (echo)
                        Console.Write(batch.EndsWith("\n") ? batch : batch + Environment.NewLine);
                    if (!RunBatch(connection, batch, queryTimeout))
                    {
                        hadError = true;
                        if (exitOnError)
                            return 1;
                    }
                }
                return hadError && exitOnError ? 1 : 0;
            }
        }

        /// <summary>Splits script lines into batches on lines that are just GO (any case, optionally "GO n" to repeat the batch n times).</summary>
        private static List<string> SplitBatches(IEnumerable<string> lines)
        {
            // Only GO lines are interpreted here. sqlcmd commands such as :r and :setvar, and
            // $(name) scripting variables, reach the server as plain text, whereas sqlcmd acts on
            // them before sending.
            var batches = new List<string>();
            var current = new StringBuilder();
            foreach (string line in lines)
            {
                Match go = GoLine.Match(line);
                if (!go.Success)
                {
                    current.AppendLine(line);
                    continue;
                }
                int count = go.Groups[1].Success ? int.Parse(go.Groups[1].Value) : 1;
                for (int n = 0; n < count; n++)
                    batches.Add(current.ToString());
                current.Clear();
            }
            batches.Add(current.ToString());
            return batches;
        }

        /// <summary>Runs one batch, printing its result sets, row counts and errors. Returns false when the server reported an error.</summary>
        private static bool RunBatch(SqlConnection connection, string batch, int timeout)
        {
            using (var command = new SqlCommand(batch, connection) { CommandTimeout = timeout })
            {
                command.StatementCompleted += (s, e) =>
                    Emit(e.RecordCount == 1 ? "(1 row affected)" : "(" + e.RecordCount + " rows affected)");
                try
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0)
                                PrintResultSet(reader);
                        } while (reader.NextResult());
                    }
                    return true;
                }
                catch (SqlException ex)
                {
                    bool error = false;
                    foreach (SqlError err in ex.Errors)
                    {
                        if (err.Class <= 10)
                        {
                            Console.WriteLine(err.Message);
                            continue;
                        }
                        error = true;
                        string procedure = string.IsNullOrEmpty(err.Procedure) ? "" : ", Procedure " + err.Procedure;
                        Console.WriteLine("Msg {0}, Level {1}, State {2}, Server {3}{4}, Line {5}", err.Number, err.Class, err.State, err.Server, procedure, err.LineNumber);
                        Console.WriteLine(err.Message);
                    }
                    return !error;
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine("Sqlcmd: Error: " + ex.Message);
                    return false;
                }
            }
        }

        private static void PrintResultSet(SqlDataReader reader)
        {
            int columns = reader.FieldCount;
            var rows = new List<string[]>();
            deferred = new List<string>();
            // sqlcmd sizes each column from its declared display width. Here a column is only as
            // wide as its longest name or value, so the layout can differ.
            var widths = new int[columns];
            var header = new string[columns];
            for (int c = 0; c < columns; c++)
            {
                header[c] = reader.GetName(c);
                widths[c] = header[c].Length;
            }
            try
            {
                while (reader.Read())
                {
                    var row = new string[columns];
                    for (int c = 0; c < columns; c++)
                    {
                        row[c] = Format(reader.GetValue(c));
                        widths[c] = Math.Max(widths[c], row[c].Length);
                    }
                    rows.Add(row);
                }
            }
            finally
            {
                // Printed even when a later error ends the read, as sqlcmd shows the rows it got.
                List<string> pending = deferred;
                deferred = null;
                Console.WriteLine(string.Join(" ", header.Select((h, c) => h.PadRight(widths[c]))).TrimEnd());
                Console.WriteLine(string.Join(" ", widths.Select(w => new string('-', Math.Max(w, 1)))));
                foreach (string[] row in rows)
                    Console.WriteLine(string.Join(" ", row.Select((v, c) => v.PadRight(widths[c]))).TrimEnd());
                Console.WriteLine();
                pending.ForEach(Console.WriteLine);
            }
        }

        private static string Format(object value)
        {
            if (value == null || value is DBNull) return "NULL";
            // datetime2 values lose the digits past the millisecond here, while sqlcmd prints them
            // to the column's scale.
            if (value is DateTime dt) return dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
            if (value is byte[] bytes) return "0x" + BitConverter.ToString(bytes).Replace("-", "");
            if (value is bool b) return b ? "1" : "0";
            if (value is IFormattable f) return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
            return value.ToString();
        }
    }
}
