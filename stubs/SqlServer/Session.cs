// Stand-in for Microsoft SQL Server: one client session (PRELOGIN, LOGIN7, SQL batches, sp_executesql, attention) run against SQLite.
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn;

internal sealed class Session
{
    private const string ServerName = "SQLSTANDIN";

    private readonly Server _server;
    private readonly TcpClient _client;
    private readonly TdsConnection _tds;
    private readonly BlockingCollection<TdsMessage> _inbox = new();
    private SqliteConnection _sqlite;
    private int _attention;
    private int _answeredAttentions;
    private string _loginCatalog;

    public Session(Server server, TcpClient client)
    {
        _server = server;
        _client = client;
        _tds = new TdsConnection(client.GetStream());
        Spid = server.Add(this);
        _tds.Spid = Spid;
    }

    public int Spid { get; }

    public string HostName { get; private set; } = "";

    public int ClientPid { get; private set; }

    public string UserName { get; private set; } = "";

    public string AppName { get; private set; } = "";

    public string Catalog { get; private set; }

    public void Run()
    {
        new Thread(ReadLoop) { IsBackground = true, Name = "reader " + Spid }.Start();
        try
        {
            foreach (var message in _inbox.GetConsumingEnumerable())
            {
                if ((message.Status & 0x18) != 0)
                {
                    ResetConnection();
                }
                switch (message.Type)
                {
                    case 0x12:
                        _tds.Send(TdsConnection.Reply, PreLoginResponse());
                        break;
                    case 0x10:
                        if (!Login(message.Payload))
                        {
                            return;
                        }
                        break;
                    case 0x01:
                        Batch(message.Payload);
                        break;
                    case 0x03:
                        Rpc(message.Payload);
                        break;
                    case 0x06:
                        if (_answeredAttentions > 0)
                        {
                            _answeredAttentions--;
                            break;
                        }
                        Volatile.Write(ref _attention, 0);
                        SendAttentionAck();
                        break;
                    default:
                        var w = new TdsWriter();
                        w.Message(true, 50000, 16, $"TDS message type {message.Type} is not supported by this server.", ServerName);
                        w.Done(0xFD, TdsWriter.DoneError, 0, 0);
                        _tds.Send(TdsConnection.Reply, w.ToArray());
                        break;
                }
            }
        }
        catch (Exception ex) when (ex is IOException or SocketException or ObjectDisposedException)
        {
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"[{Spid}] session failed: {ex}");
        }
        finally
        {
            _server.Remove(this);
            _client.Dispose();
            _sqlite?.Dispose();
        }
    }

    private void ReadLoop()
    {
        try
        {
            TdsMessage message;
            while ((message = _tds.Read()) != null)
            {
                if (message.Type == 0x06)
                {
                    Console.Error.WriteLine($"[{Spid}] attention");
                    Volatile.Write(ref _attention, 1);
                    try
                    {
                        raw.sqlite3_interrupt(_sqlite?.Handle);
                    }
                    catch (Exception)
                    {
                    }
                }
                _inbox.Add(message);
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            _inbox.CompleteAdding();
        }
    }

    private void Reply(TdsWriter w)
    {
        if (Interlocked.Exchange(ref _attention, 0) == 1)
        {
            _answeredAttentions++;
            SendAttentionAck();
            return;
        }
        _tds.Send(TdsConnection.Reply, w.ToArray());
    }

    private void SendAttentionAck()
    {
        var w = new TdsWriter();
        w.Done(0xFD, TdsWriter.DoneAttention, 0, 0);
        _tds.Send(TdsConnection.Reply, w.ToArray());
    }

    private static byte[] PreLoginResponse()
    {
        var options = new (byte Token, byte[] Data)[]
        {
            (0, new byte[] { 13, 0, 0x0F, 0xA0, 0, 0 }),
            (1, new byte[] { 2 }),
            (2, new byte[] { 0 }),
            (3, Array.Empty<byte>()),
            (4, new byte[] { 0 }),
        };
        var w = new TdsWriter();
        int offset = options.Length * 5 + 1;
        foreach (var (token, data) in options)
        {
            w.Byte(token);
            w.Byte(offset >> 8);
            w.Byte(offset);
            w.Byte(data.Length >> 8);
            w.Byte(data.Length);
            offset += data.Length;
        }
        w.Byte(0xFF);
        foreach (var (_, data) in options)
        {
            w.Bytes(data);
        }
        return w.ToArray();
    }

    private bool Login(byte[] p)
    {
        string Field(int at) =>
            Encoding.Unicode.GetString(p, BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at)), BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at + 2)) * 2);

        int packetSize = BinaryPrimitives.ReadInt32LittleEndian(p.AsSpan(8));
        ClientPid = LoopbackPeerPid() ?? BinaryPrimitives.ReadInt32LittleEndian(p.AsSpan(16));
        HostName = Field(36);
        UserName = Field(40);
        AppName = Field(48);
        string database = Field(68);
        var w = new TdsWriter();
        try
        {
            Open(string.IsNullOrEmpty(database) ? "master" : database);
        }
        catch (SqlFault fault)
        {
            w.Message(true, fault.Number, fault.Severity, fault.Message, ServerName);
            w.Done(0xFD, TdsWriter.DoneError, 0, 0);
            _tds.Send(TdsConnection.Reply, w.ToArray());
            return false;
        }
        _loginCatalog = Catalog;
        int negotiated = packetSize is >= 512 and <= 32767 ? packetSize : 4096;
        w.EnvChange(1, Catalog, "master");
        w.EnvChange(7, TdsWriter.Collation, Array.Empty<byte>());
        w.LoginAck();
        w.EnvChange(4, negotiated.ToString(CultureInfo.InvariantCulture), "4096");
        w.Done(0xFD, 0, 0, 0);
        _tds.Send(TdsConnection.Reply, w.ToArray());
        _tds.PacketSize = negotiated;
        Console.Error.WriteLine($"[{Spid}] login {UserName}@{Catalog} from {HostName} pid {ClientPid} ({AppName})");
        return true;
    }

    private int? LoopbackPeerPid()
    {
        try
        {
            var remote = (IPEndPoint)_client.Client.RemoteEndPoint;
            var local = (IPEndPoint)_client.Client.LocalEndPoint;
            string peer = $":{remote.Port:X4} ";
            string server = $":{local.Port:X4} ";
            var line = File.ReadLines("/proc/net/tcp").Skip(1)
                .Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .FirstOrDefault(f => (f[1] + " ").EndsWith(peer) && (f[2] + " ").EndsWith(server));
            if (line == null)
            {
                return null;
            }
            string socket = $"socket:[{line[9]}]";
            foreach (var process in Directory.EnumerateDirectories("/proc"))
            {
                if (!int.TryParse(Path.GetFileName(process), out int pid) || pid == Environment.ProcessId)
                {
                    continue;
                }
                try
                {
                    if (Directory.EnumerateFileSystemEntries(Path.Combine(process, "fd")).Any(fd => new FileInfo(fd).LinkTarget == socket))
                    {
                        return pid;
                    }
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                }
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or SocketException)
        {
        }
        return null;
    }

    private void Open(string catalog)
    {
        var database = _server.Ensure(catalog);
        var connection = new SqliteConnection($"Data Source={_server.PathOf(database.Name)};Pooling=False");
        try
        {
            connection.Open();
            Exec(connection.Handle, "PRAGMA busy_timeout=30000");
            Exec(connection.Handle, "PRAGMA journal_mode=WAL");
            Exec(connection.Handle, "ATTACH DATABASE ':memory:' AS master");
            Exec(connection.Handle, "ATTACH DATABASE ':memory:' AS sys");
            Exec(connection.Handle, "CREATE TABLE master.sysprocesses (spid int, hostname nvarchar(128), hostprocess nvarchar(10), uid int, dbid int, "
                + "loginame nvarchar(128), program_name nvarchar(128))");
            Exec(connection.Handle, "CREATE TABLE master.sysdatabases (dbid int, name nvarchar(128) COLLATE NOCASE)");
            Exec(connection.Handle, "CREATE TABLE sys.databases (name nvarchar(128) COLLATE NOCASE, database_id int, snapshot_isolation_state_desc nvarchar(60), "
                + "is_read_committed_snapshot_on bit, user_access_desc nvarchar(60))");
        }
        catch (Exception ex) when (ex is not SqlFault)
        {
            connection.Dispose();
            throw new SqlFault(4060, $"Cannot open database \"{catalog}\" requested by the login. The login failed. {ex.Message}", 11);
        }
        _sqlite?.Dispose();
        _sqlite = connection;
        Catalog = database.Name;
    }

    private void ResetConnection()
    {
        if (_sqlite == null)
        {
            return;
        }
        if (raw.sqlite3_get_autocommit(_sqlite.Handle) == 0)
        {
            Exec(_sqlite.Handle, "ROLLBACK");
        }
        if (!string.Equals(Catalog, _loginCatalog, StringComparison.OrdinalIgnoreCase))
        {
            Open(_loginCatalog);
        }
    }

    private void Batch(byte[] payload)
    {
        int start = TdsReader.HeadersLength(payload);
        string sql = Encoding.Unicode.GetString(payload, start, payload.Length - start);
        var w = new TdsWriter();
        Execute(sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), w, 0xFD);
        w.FinishBatch();
        Reply(w);
    }

    private void Rpc(byte[] payload)
    {
        var r = new TdsReader(payload, TdsReader.HeadersLength(payload));
        var w = new TdsWriter();
        while (!r.AtEnd)
        {
            int nameLength = r.UShort();
            string proc = nameLength == 0xFFFF ? (r.UShort() is var id && id == 10 ? "sp_executesql" : "ProcID " + id) : r.Unicode(nameLength);
            r.UShort();
            var args = new List<(string Name, byte Status, object Value)>();
            bool ok = true;
            try
            {
                while (!r.AtEnd && r.Peek() != 0x80 && r.Peek() != 0xFF && r.Peek() != 0xFE)
                {
                    string name = r.Unicode(r.Byte());
                    byte status = r.Byte();
                    args.Add((name, status, r.TypedValue()));
                }
            }
            catch (SqlFault fault)
            {
                w.Message(true, fault.Number, fault.Severity, fault.Message, ServerName);
                r.Position = payload.Length;
                ok = false;
            }
            bool more = !r.AtEnd;
            if (more)
            {
                r.Byte();
            }
            if (ok && (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || proc.EndsWith(".sp_executesql", StringComparison.OrdinalIgnoreCase)))
            {
                var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (var arg in args.Skip(2).Where(a => a.Name.Length > 0))
                {
                    parameters[arg.Name.StartsWith('@') ? arg.Name : "@" + arg.Name] = arg.Value;
                }
                ok = Execute(args.Count > 0 ? args[0].Value as string ?? "" : "", parameters, w, 0xFF);
            }
            else if (ok)
            {
                w.Message(true, 2812, 16, $"Could not find stored procedure '{proc}'.", ServerName);
                ok = false;
            }
            w.Byte(0x79);
            w.Int(ok ? 0 : -6);
            for (int i = 0; i < args.Count; i++)
            {
                if ((args[i].Status & 0x01) != 0)
                {
                    Results.WriteReturnValue(w, i, args[i].Name, args[i].Value);
                }
            }
            w.Done(0xFE, (ok ? 0 : TdsWriter.DoneError) | (more ? TdsWriter.DoneMore : 0), 0, 0);
        }
        Reply(w);
    }

    private bool Execute(string sql, Dictionary<string, object> parameters, TdsWriter w, byte doneToken)
    {
        Console.Error.WriteLine($"[{Spid}] {Shorten(sql)}");
        try
        {
            foreach (var statement in Translator.Translate(sql))
            {
                Execute(statement, parameters, w, doneToken);
            }
            return true;
        }
        catch (Exception ex)
        {
            var fault = ex as SqlFault ?? new SqlFault(50000, ex.Message);
            Console.Error.WriteLine($"[{Spid}] error {fault.Number}: {fault.Message}");
            w.Message(true, fault.Number, fault.Severity, fault.Message, ServerName);
            w.Done(doneToken, TdsWriter.DoneError | TdsWriter.DoneMore, 0, 0);
            return false;
        }
    }

    private void Execute(Statement statement, Dictionary<string, object> parameters, TdsWriter w, byte doneToken)
    {
        switch (statement.Kind)
        {
            case StatementKind.Print:
                var row = Query(statement.Sql, parameters).FirstOrDefault();
                w.Message(false, 0, 0, Convert.ToString(row?[0], CultureInfo.InvariantCulture) ?? "", ServerName);
                return;
            case StatementKind.AlterDatabase:
                _server.Alter(statement.Name, statement.Option);
                break;
            case StatementKind.CreateDatabase:
                if (_server.Find(statement.Name) != null)
                {
                    throw new SqlFault(1801, $"Database '{statement.Name}' already exists. Choose a different database name.");
                }
                var created = _server.Ensure(statement.Name);
                using (var file = new SqliteConnection($"Data Source={_server.PathOf(created.Name)};Pooling=False"))
                {
                    file.Open();
                }
                break;
            case StatementKind.Use:
                string old = Catalog;
                if (_server.Find(statement.Name) == null)
                {
                    throw new SqlFault(911, $"Database '{statement.Name}' does not exist. Make sure that the name is entered correctly.");
                }
                Open(statement.Name);
                w.EnvChange(1, Catalog, old);
                break;
            default:
                if (statement.UsesSystemTables)
                {
                    RefreshSystemTables();
                }
                RunSqlite(statement.Sql, parameters, w, doneToken);
                return;
        }
        w.Done(doneToken, TdsWriter.DoneMore, 0, 0);
    }

    private void RunSqlite(string sql, Dictionary<string, object> parameters, TdsWriter w, byte doneToken)
    {
        var db = _sqlite.Handle;
        string remaining = sql;
        while (!string.IsNullOrWhiteSpace(remaining))
        {
            Check(db, raw.sqlite3_prepare_v2(db, remaining, out sqlite3_stmt stmt, out string tail));
            remaining = tail;
            using (stmt)
            {
                if (stmt == null || stmt.IsInvalid)
                {
                    continue;
                }
                Bind(stmt, parameters);
                int columns = raw.sqlite3_column_count(stmt);
                var rows = new List<object[]>();
                while (Step(db, stmt))
                {
                    rows.Add(ReadRow(stmt, columns));
                }
                if (columns > 0)
                {
                    var names = Enumerable.Range(0, columns).Select(i => raw.sqlite3_column_name(stmt, i).utf8_to_string()).ToArray();
                    var declTypes = Enumerable.Range(0, columns).Select(i => raw.sqlite3_column_decltype(stmt, i).utf8_to_string() ?? ConstantType(raw.sqlite3_sql(stmt).utf8_to_string(), names[i])).ToArray();
                    Results.WriteResultSet(w, names, declTypes, rows);
                    w.Done(doneToken, TdsWriter.DoneMore | TdsWriter.DoneCount, 0xC1, rows.Count);
                    continue;
                }
                string verb = raw.sqlite3_sql(stmt).utf8_to_string().TrimStart().Split(' ', '\t', '\r', '\n', '(')[0].ToUpperInvariant();
                int curCmd = verb switch { "INSERT" or "REPLACE" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
                if (curCmd != 0)
                {
                    w.Done(doneToken, TdsWriter.DoneMore | TdsWriter.DoneCount, curCmd, raw.sqlite3_changes(db));
                }
                else
                {
                    w.Done(doneToken, TdsWriter.DoneMore, 0, 0);
                }
            }
        }
    }

    private List<object[]> Query(string sql, Dictionary<string, object> parameters)
    {
        var db = _sqlite.Handle;
        Check(db, raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt stmt, out string _));
        using (stmt)
        {
            Bind(stmt, parameters);
            var rows = new List<object[]>();
            while (Step(db, stmt))
            {
                rows.Add(ReadRow(stmt, raw.sqlite3_column_count(stmt)));
            }
            return rows;
        }
    }

    private void RefreshSystemTables()
    {
        var db = _sqlite.Handle;
        var databases = _server.Databases();
        Exec(db, "DELETE FROM master.sysprocesses");
        Exec(db, "DELETE FROM master.sysdatabases");
        Exec(db, "DELETE FROM sys.databases");
        foreach (var s in _server.Sessions())
        {
            int dbid = databases.FirstOrDefault(d => d.Name.Equals(s.Catalog, StringComparison.OrdinalIgnoreCase))?.Id ?? 0;
            Exec(db, "INSERT INTO master.sysprocesses VALUES (?1, ?2, ?3, 1, ?4, ?5, ?6)",
                s.Spid, s.HostName, s.ClientPid.ToString(CultureInfo.InvariantCulture), dbid, s.UserName, s.AppName);
        }
        foreach (var d in databases)
        {
            Exec(db, "INSERT INTO master.sysdatabases VALUES (?1, ?2)", d.Id, d.Name);
            Exec(db, "INSERT INTO sys.databases VALUES (?1, ?2, ?3, ?4, ?5)",
                d.Name, d.Id, d.SnapshotIsolation ? "ON" : "OFF", d.ReadCommittedSnapshot ? 1 : 0, d.UserAccess);
        }
    }

    // An expression column has no declared type, and a result without rows has no value to type it by: an integer
    // constant ("0 as Selected") is int, as SQL Server types it.
    private static string ConstantType(string sql, string name) =>
        Regex.IsMatch(sql, @"(?<![\w.'])-?\d+\s+as\s+\[?" + Regex.Escape(name) + @"\]?(?!\w)",
            RegexOptions.IgnoreCase) ? "int" : null;

    private static void Exec(sqlite3 db, string sql, params object[] args)
    {
        Check(db, raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt stmt, out string _));
        using (stmt)
        {
            for (int i = 0; i < args.Length; i++)
            {
                BindValue(stmt, i + 1, args[i]);
            }
            while (Step(db, stmt))
            {
            }
        }
    }

    private static void Bind(sqlite3_stmt stmt, Dictionary<string, object> parameters)
    {
        int count = raw.sqlite3_bind_parameter_count(stmt);
        for (int i = 1; i <= count; i++)
        {
            string name = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string();
            if (name == null || !parameters.TryGetValue(name, out object value))
            {
                throw new SqlFault(137, $"Must declare the scalar variable \"{name}\".", 15);
            }
            BindValue(stmt, i, value);
        }
    }

    private static void BindValue(sqlite3_stmt stmt, int index, object value)
    {
        switch (value)
        {
            case null:
                raw.sqlite3_bind_null(stmt, index);
                break;
            case string s:
                raw.sqlite3_bind_text(stmt, index, s);
                break;
            case bool b:
                raw.sqlite3_bind_int64(stmt, index, b ? 1 : 0);
                break;
            case byte or short or int or long:
                raw.sqlite3_bind_int64(stmt, index, Convert.ToInt64(value));
                break;
            case float or double or decimal:
                raw.sqlite3_bind_double(stmt, index, Convert.ToDouble(value));
                break;
            case DateTime d:
                raw.sqlite3_bind_text(stmt, index, d.ToString(d.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
                break;
            case byte[] bytes when bytes.Length == 0:
                raw.sqlite3_bind_zeroblob(stmt, index, 0);
                break;
            case byte[] bytes:
                raw.sqlite3_bind_blob(stmt, index, bytes);
                break;
            default:
                raw.sqlite3_bind_text(stmt, index, Convert.ToString(value, CultureInfo.InvariantCulture));
                break;
        }
    }

    private static object[] ReadRow(sqlite3_stmt stmt, int columns)
    {
        var row = new object[columns];
        for (int i = 0; i < columns; i++)
        {
            row[i] = raw.sqlite3_column_type(stmt, i) switch
            {
                raw.SQLITE_INTEGER => raw.sqlite3_column_int64(stmt, i),
                raw.SQLITE_FLOAT => raw.sqlite3_column_double(stmt, i),
                raw.SQLITE_TEXT => raw.sqlite3_column_text(stmt, i).utf8_to_string(),
                raw.SQLITE_BLOB => raw.sqlite3_column_blob(stmt, i).ToArray(),
                _ => null,
            };
        }
        return row;
    }

    private static bool Step(sqlite3 db, sqlite3_stmt stmt)
    {
        int rc = raw.sqlite3_step(stmt);
        if (rc == raw.SQLITE_ROW)
        {
            return true;
        }
        if (rc != raw.SQLITE_DONE)
        {
            Check(db, rc);
        }
        return false;
    }

    private static void Check(sqlite3 db, int rc)
    {
        if (rc == raw.SQLITE_OK || rc == raw.SQLITE_ROW || rc == raw.SQLITE_DONE)
        {
            return;
        }
        string message = raw.sqlite3_errmsg(db).utf8_to_string();
        if (message.StartsWith("no such table: ", StringComparison.Ordinal))
        {
            throw new SqlFault(208, $"Invalid object name '{message[15..]}'.");
        }
        throw new SqlFault(50000, message);
    }

    private static string Shorten(string sql)
    {
        string line = string.Join(' ', sql.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        return line.Length > 160 ? line[..160] + "..." : line;
    }
}
