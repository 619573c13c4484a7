// Stand-in for Microsoft SQL Server: server-wide state (catalogs, their ALTER DATABASE options kept in master.db, live sessions).
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

internal sealed record DatabaseInfo(string Name, int Id, bool SnapshotIsolation, bool ReadCommittedSnapshot, string UserAccess);

internal sealed class Server
{
    private readonly object _lock = new();
    private readonly SqliteConnection _state;
    private readonly Dictionary<int, Session> _sessions = new();
    private int _nextSpid = 51;

    public Server(string dataFolder)
    {
        DataFolder = dataFolder;
        Directory.CreateDirectory(dataFolder);
        _state = new SqliteConnection($"Data Source={Path.Combine(dataFolder, "master.db")};Pooling=False");
        _state.Open();
        Execute("PRAGMA busy_timeout=30000");
        Execute("PRAGMA journal_mode=WAL");
        Execute("CREATE TABLE IF NOT EXISTS server_databases (name TEXT PRIMARY KEY COLLATE NOCASE, database_id INTEGER NOT NULL, "
            + "snapshot_isolation INTEGER NOT NULL DEFAULT 0, read_committed_snapshot INTEGER NOT NULL DEFAULT 0, user_access TEXT NOT NULL DEFAULT 'MULTI_USER')");
        Register("master", 1);
        Databases();
    }

    public string DataFolder { get; }

    public string PathOf(string catalog) => Path.Combine(DataFolder, catalog + ".db");

    public int Add(Session session)
    {
        lock (_lock)
        {
            int spid = _nextSpid++;
            _sessions[spid] = session;
            return spid;
        }
    }

    public void Remove(Session session)
    {
        lock (_lock)
        {
            _sessions.Remove(session.Spid);
        }
    }

    public List<Session> Sessions()
    {
        lock (_lock)
        {
            return _sessions.Values.Where(s => s.Catalog != null).OrderBy(s => s.Spid).ToList();
        }
    }

    public DatabaseInfo Find(string name)
    {
        lock (_lock)
        {
            using var command = _state.CreateCommand();
            command.CommandText = "SELECT name, database_id, snapshot_isolation, read_committed_snapshot, user_access FROM server_databases WHERE name = $name";
            command.Parameters.AddWithValue("$name", name);
            using var reader = command.ExecuteReader();
            return reader.Read() ? Read(reader) : null;
        }
    }

    public DatabaseInfo Ensure(string name)
    {
        if (!Regex.IsMatch(name, @"^[A-Za-z0-9_][A-Za-z0-9_ .$#@-]{0,127}$") || name.EndsWith('.'))
        {
            throw new SqlFault(4060, $"Cannot open database \"{name}\" requested by the login. The login failed.", 11);
        }
        lock (_lock)
        {
            return Find(name) ?? Register(name, 0);
        }
    }

    public List<DatabaseInfo> Databases()
    {
        lock (_lock)
        {
            foreach (var file in Directory.GetFiles(DataFolder, "*.db"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (Find(name) == null && Regex.IsMatch(name, @"^[A-Za-z0-9_][A-Za-z0-9_ .$#@-]*$"))
                {
                    Register(name, 0);
                }
            }
            using var command = _state.CreateCommand();
            command.CommandText = "SELECT name, database_id, snapshot_isolation, read_committed_snapshot, user_access FROM server_databases ORDER BY database_id";
            using var reader = command.ExecuteReader();
            var list = new List<DatabaseInfo>();
            while (reader.Read())
            {
                list.Add(Read(reader));
            }
            return list;
        }
    }

    public void Alter(string name, string option)
    {
        var database = Find(name) ?? throw new SqlFault(5011,
            $"User does not have permission to alter database '{name}', the database does not exist, or the database is not in a state that allows access checks.", 14);
        var m = Regex.Match(option, @"^(ALLOW_SNAPSHOT_ISOLATION|READ_COMMITTED_SNAPSHOT) (ON|OFF)$|^(SINGLE_USER|MULTI_USER|RESTRICTED_USER)$");
        if (!m.Success)
        {
            throw new SqlFault(5058, $"Option '{option}' cannot be set in database '{database.Name}'.");
        }
        string sql = m.Groups[1].Value switch
        {
            "ALLOW_SNAPSHOT_ISOLATION" => "UPDATE server_databases SET snapshot_isolation = $value WHERE name = $name",
            "READ_COMMITTED_SNAPSHOT" => "UPDATE server_databases SET read_committed_snapshot = $value WHERE name = $name",
            _ => "UPDATE server_databases SET user_access = $value WHERE name = $name",
        };
        object value = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[2].Value == "ON" ? 1 : 0;
        lock (_lock)
        {
            Execute(sql, ("$value", value), ("$name", database.Name));
        }
    }

    private DatabaseInfo Register(string name, int id)
    {
        if (id == 0)
        {
            using var next = _state.CreateCommand();
            next.CommandText = "SELECT max(4, ifnull(max(database_id), 0)) + 1 FROM server_databases";
            id = Convert.ToInt32(next.ExecuteScalar());
        }
        Execute("INSERT OR IGNORE INTO server_databases (name, database_id) VALUES ($name, $id)", ("$name", name), ("$id", id));
        return Find(name);
    }

    private static DatabaseInfo Read(SqliteDataReader reader) =>
        new(reader.GetString(0), reader.GetInt32(1), reader.GetInt32(2) != 0, reader.GetInt32(3) != 0, reader.GetString(4));

    private void Execute(string sql, params (string Name, object Value)[] parameters)
    {
        using var command = _state.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
        {
            command.Parameters.AddWithValue(name, value);
        }
        command.ExecuteNonQuery();
    }
}
