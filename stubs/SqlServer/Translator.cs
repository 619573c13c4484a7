// Stand-in for Microsoft SQL Server: splits T-SQL batches into statements and rewrites the T-SQL forms AutoUpdate2 uses into SQLite SQL.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

/// <summary>
/// Rewrites a T-SQL batch into statements for SQLite. Translate masks literals and comments, and
/// Split cuts the text at semicolons or at lines opening with a known keyword outside parentheses.
/// Classify then picks out PRINT, ALTER DATABASE, CREATE DATABASE and USE, rewrites the rest with
/// regex substitutions and puts the literals back.
/// </summary>
internal enum StatementKind
{
    Sql,
    Print,
    AlterDatabase,
    CreateDatabase,
    Use,
}

internal sealed record Statement(StatementKind Kind, string Sql, string Name = null, string Option = null, bool UsesSystemTables = false);

internal static class Translator
{
    private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
    private const string SetOptions = @"SET\s+(?:NOCOUNT|ANSI_\w+|QUOTED_IDENTIFIER|ARITHABORT|CONCAT_NULL_YIELDS_NULL|NUMERIC_ROUNDABORT|XACT_ABORT|TRANSACTION\s+ISOLATION|DATEFORMAT|DATEFIRST|LANGUAGE|LOCK_TIMEOUT|DEADLOCK_PRIORITY|IMPLICIT_TRANSACTIONS|TEXTSIZE|ROWCOUNT|FMTONLY|NO_BROWSETABLE|IDENTITY_INSERT|STATISTICS|CURSOR_CLOSE_ON_COMMIT)\b";
    private const string Name = @"(\[(?:[^\]]|\]\])+\]|[\w$#@]+)";

    private static readonly Regex StatementStart = new(@"\G(?:CREATE|ALTER|DROP|INSERT|UPDATE|DELETE|PRINT|USE|TRUNCATE|EXEC|EXECUTE|DECLARE|COMMIT|ROLLBACK|BEGIN\s+TRAN|" + SetOptions + @")\b", Options);
    private static readonly Regex IgnoredSet = new("^" + SetOptions, Options);
    private static readonly Regex Print = new(@"^PRINT\s+(.+)$", Options | RegexOptions.Singleline);
    private static readonly Regex AlterDatabase = new(@"^ALTER\s+DATABASE\s+" + Name + @"\s+SET\s+(.+)$", Options | RegexOptions.Singleline);
    private static readonly Regex CreateDatabase = new(@"^CREATE\s+DATABASE\s+" + Name + @"\s*$", Options);
    private static readonly Regex Use = new(@"^USE\s+" + Name + @"\s*$", Options);
    private static readonly Regex Placeholder = new("\u0001(\\d+)\u0002");
    private static readonly Regex SystemTables = new(@"\b(?:master|sys)\s*\.", Options);

    public static List<Statement> Translate(string batch)
    {
        var literals = new List<string>();
        var result = new List<Statement>();
        foreach (string part in Split(Mask(batch, literals)))
        {
            var statement = Classify(part.Trim(), literals);
            if (statement != null)
            {
                result.Add(statement);
            }
        }
        return result;
    }

    public static string Unbracket(string name) =>
        name.StartsWith('[') && name.EndsWith(']') ? name[1..^1].Replace("]]", "]") : name;

    private static Statement Classify(string text, List<string> literals)
    {
        // SET NOCOUNT and the other options in SetOptions are dropped with no effect, whereas SQL
        // Server applies them to the session.
        if (text.Length == 0 || IgnoredSet.IsMatch(text))
        {
            return null;
        }
        Match m;
        if ((m = Print.Match(text)).Success)
        {
            return new Statement(StatementKind.Print, "SELECT " + Unmask(Rewrite(m.Groups[1].Value, literals), literals));
        }
        if ((m = AlterDatabase.Match(text)).Success)
        {
            string option = Regex.Replace(m.Groups[2].Value.Trim().ToUpperInvariant(), @"\s+", " ");
            option = Regex.Replace(option, @"\s+WITH\s+(ROLLBACK\s+IMMEDIATE|ROLLBACK\s+AFTER\s+\d+(\s+SECONDS)?|NO_WAIT)$", "");
            return new Statement(StatementKind.AlterDatabase, text, Unbracket(m.Groups[1].Value), option);
        }
        if ((m = CreateDatabase.Match(text)).Success)
        {
            return new Statement(StatementKind.CreateDatabase, text, Unbracket(m.Groups[1].Value));
        }
        if ((m = Use.Match(text)).Success)
        {
            return new Statement(StatementKind.Use, text, Unbracket(m.Groups[1].Value));
        }
        string rewritten = Rewrite(text, literals);
        return new Statement(StatementKind.Sql, Unmask(rewritten, literals), UsesSystemTables: SystemTables.IsMatch(rewritten));
    }

    private static string Rewrite(string s, List<string> literals)
    {
        // Table hints such as NOLOCK are deleted, so the locking SQL Server would apply for them
        // has no counterpart here.
        s = Regex.Replace(s, @"\bWITH\s*\(\s*(?:NOLOCK|READPAST|ROWLOCK|UPDLOCK|HOLDLOCK|TABLOCKX?|XLOCK|PAGLOCK|NOWAIT|READCOMMITTED|READUNCOMMITTED|SERIALIZABLE|REPEATABLEREAD)(?:\s*,\s*\w+)*\s*\)", "", Options);
        s = RewriteConvert(s, literals);
        // SQLite datetime gives text with whole seconds, while SQL Server GETDATE returns a
        // datetime with milliseconds.
        s = Regex.Replace(s, @"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')", Options);
        s = Regex.Replace(s, @"\bISNULL\s*\(", "ifnull(", Options);
        s = Regex.Replace(s, @"\[?\bmaster\b\]?\s*\.\s*\[?\bsys\b\]?\s*\.", "sys.", Options);
        s = Regex.Replace(s, @"\[?\bmaster\b\]?\s*\.\s*(?:\[?\bdbo\b\]?)?\s*\.", "master.", Options);
        s = Regex.Replace(s, @"(?<![\w\].])\[?\bdbo\b\]?\s*\.", "", Options);
        s = Regex.Replace(s, @"(\[?\b(?:n?varchar|varbinary|n?char|binary)\b\]?)\s*\(\s*max\s*\)", "$1", Options);
        // CLUSTERED, NONCLUSTERED and ON [PRIMARY] are removed, so index kind and filegroup
        // placement are not kept as SQL Server keeps them.
        s = Regex.Replace(s, @"\b(?:NON)?CLUSTERED\b|\b(?:TEXTIMAGE_)?ON\s+\[PRIMARY\]", "", Options);
        s = Regex.Replace(s, @"^BEGIN\s+TRAN(?:SACTION)?\b.*$", "BEGIN TRANSACTION", Options | RegexOptions.Singleline);
        s = Regex.Replace(s, @"^(COMMIT|ROLLBACK)(?:\s+TRAN(?:SACTION)?\b.*)?$", "$1", Options | RegexOptions.Singleline);
        if (Regex.IsMatch(s, @"^CREATE\s+TABLE\b", Options))
        {
            bool hasKey = Regex.IsMatch(s, @"\bPRIMARY\s+KEY\b", Options);
            s = Regex.Replace(s, @"\[?\b(?:big|small|tiny)?int(?:eger)?\b\]?\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", hasKey ? "INTEGER" : "INTEGER PRIMARY KEY AUTOINCREMENT", Options);
            s = Regex.Replace(s, @"\bIDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "", Options);
        }
        return s;
    }

    private static string RewriteConvert(string s, List<string> literals)
    {
        var call = new Regex(@"\bCONVERT\s*\(", Options | RegexOptions.RightToLeft);
        Match m;
        while ((m = call.Match(s)).Success)
        {
            var args = new List<string>();
            int depth = 0;
            int start = m.Index + m.Length;
            int end = start;
            for (; end < s.Length; end++)
            {
                char c = s[end];
                if (c == '(')
                {
                    depth++;
                }
                else if (c == ')' && depth-- == 0)
                {
                    break;
                }
                else if (c == ',' && depth == 0)
                {
                    args.Add(s[start..end]);
                    start = end + 1;
                }
            }
            if (end >= s.Length)
            {
                throw new SqlFault(102, "Incorrect syntax near 'CONVERT'.");
            }
            args.Add(s[start..end]);
            if (args.Count < 2)
            {
                throw new SqlFault(102, "Incorrect syntax near 'CONVERT'.");
            }
            s = s[..m.Index] + Convert(args[0].Trim().ToLowerInvariant(), args[1].Trim(), literals) + s[(end + 1)..];
        }
        return s;
    }

    /// <summary>
    /// Only the type and value are used. A style argument, which SQL Server uses to format dates,
    /// is ignored, and types not matched below pass the value through unconverted.
    /// </summary>
    private static string Convert(string type, string value, List<string> literals)
    {
        var literal = Placeholder.Match(value);
        if (literal.Success && literal.Length == value.Length)
        {
            string text = literals[int.Parse(literal.Groups[1].Value)].Trim('\'');
            if (Regex.IsMatch(text, @"^\d{8}$"))
            {
                value = $"'{text[..4]}-{text[4..6]}-{text[6..]}'";
            }
        }
        if (type == "date")
        {
            return $"date({value})";
        }
        if (Regex.IsMatch(type, @"^(big|small|tiny)?int$"))
        {
            return $"CAST({value} AS INTEGER)";
        }
        if (Regex.IsMatch(type, @"^(float|real|decimal|numeric)"))
        {
            return $"CAST({value} AS REAL)";
        }
        if (Regex.IsMatch(type, @"^n?(var)?char"))
        {
            return $"CAST({value} AS TEXT)";
        }
        return value;
    }

    private static string Mask(string sql, List<string> literals)
    {
        var sb = new StringBuilder(sql.Length);
        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];
            char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
            bool national = (c == 'N' || c == 'n') && next == '\'' && (i == 0 || !(char.IsLetterOrDigit(sql[i - 1]) || sql[i - 1] == '_'));
            if (c == '\'' || c == '"' || national)
            {
                int start = national ? i + 1 : i;
                char quote = sql[start];
                int j = start + 1;
                while (j < sql.Length && !(sql[j] == quote && (j + 1 >= sql.Length || sql[j + 1] != quote)))
                {
                    j += sql[j] == quote ? 2 : 1;
                }
                literals.Add(sql[start..Math.Min(j + 1, sql.Length)]);
                sb.Append('\u0001').Append(literals.Count - 1).Append('\u0002');
                i = j + 1;
            }
            else if (c == '-' && next == '-')
            {
                while (i < sql.Length && sql[i] != '\n')
                {
                    i++;
                }
            }
            else if (c == '/' && next == '*')
            {
                int close = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                i = close < 0 ? sql.Length : close + 2;
                sb.Append(' ');
            }
            else
            {
                sb.Append(c);
                i++;
            }
        }
        return sb.ToString();
    }

    private static string Unmask(string s, List<string> literals) =>
        Placeholder.Replace(s, m => literals[int.Parse(m.Groups[1].Value)]);

    private static List<string> Split(string masked)
    {
        var parts = new List<string>();
        var current = new StringBuilder();
        int depth = 0;
        bool lineStart = true;
        for (int i = 0; i < masked.Length; i++)
        {
            char c = masked[i];
            if (lineStart && !char.IsWhiteSpace(c))
            {
                lineStart = false;
                string sofar = current.ToString().Trim();
                if (depth == 0 && sofar.Length > 0 && (StatementStart.IsMatch(masked, i) || Print.IsMatch(sofar)))
                {
                    parts.Add(current.ToString());
                    current.Clear();
                }
            }
            if (c == ';' && depth == 0)
            {
                parts.Add(current.ToString());
                current.Clear();
                continue;
            }
            depth += c == '(' ? 1 : c == ')' && depth > 0 ? -1 : 0;
            lineStart |= c == '\n';
            current.Append(c);
        }
        parts.Add(current.ToString());
        return parts;
    }
}
