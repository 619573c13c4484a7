// Stand-in for Microsoft SQL Server: turns SQLite rows into TDS COLMETADATA/ROW/RETURNVALUE tokens with SQL Server column types.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

internal enum ColumnKind
{
    Int,
    BigInt,
    Bit,
    Float,
    DateTime,
    NVarChar,
    NVarCharMax,
    VarBinaryMax,
}

internal static class Results
{
    private static readonly DateTime BaseDate = new(1900, 1, 1);
    private static readonly string[] DateFormats =
    {
        "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
        "yyyy-MM-dd HH:mm", "yyyyMMdd", "yyyyMMdd HH:mm:ss",
    };

    public static void WriteResultSet(TdsWriter w, string[] names, string[] declTypes, List<object[]> rows)
    {
        var kinds = new ColumnKind[names.Length];
        w.Byte(0x81);
        w.UShort(names.Length);
        for (int c = 0; c < names.Length; c++)
        {
            // Each column's SQL Server type comes from its declared SQLite type and is then
            // widened to fit the row values, so the same column can be reported as int, bigint,
            // float or nvarchar depending on the data, whereas SQL Server's type follows the
            // declaration alone.
            kinds[c] = ChooseKind(declTypes[c], rows.Select(r => r[c]));
            w.Int(0);
            w.UShort(0x0009);
            WriteTypeInfo(w, kinds[c]);
            w.BVarChar(ColumnName(names[c]));
        }
        foreach (var row in rows)
        {
            w.Byte(0xD1);
            for (int c = 0; c < names.Length; c++)
            {
                WriteValue(w, kinds[c], row[c]);
            }
        }
    }

    public static void WriteReturnValue(TdsWriter w, int ordinal, string name, object value)
    {
        // The type comes from the value, not from a declared parameter type, so a bool goes out as
        // int rather than bit and a DateTime as nvarchar text.
        var kind = ChooseKind(null, new[] { Normalize(value) });
        w.Byte(0xAC);
        w.UShort(ordinal);
        w.BVarChar(name);
        w.Byte(0x01);
        w.Int(0);
        w.UShort(0x0001);
        WriteTypeInfo(w, kind);
        WriteValue(w, kind, Normalize(value));
    }

    private static object Normalize(object value) => value switch
    {
        bool b => b ? 1L : 0L,
        int or short or byte => Convert.ToInt64(value),
        float or decimal => Convert.ToDouble(value),
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.FFF", CultureInfo.InvariantCulture),
        _ => value,
    };

    private static ColumnKind? KindFromDecl(string decl)
    {
        if (string.IsNullOrWhiteSpace(decl))
        {
            return null;
        }
        decl = decl.ToLowerInvariant();
        if (decl.Contains("bigint"))
        {
            return ColumnKind.BigInt;
        }
        if (decl.Contains("int"))
        {
            return ColumnKind.Int;
        }
        if (decl.StartsWith("bit") || decl.StartsWith("bool"))
        {
            return ColumnKind.Bit;
        }
        // uniqueidentifier and xml are sent as nvarchar, not as SQL Server's own types for them.
        if (decl.Contains("char") || decl.Contains("text") || decl.Contains("clob") || decl.Contains("uniqueidentifier") || decl.Contains("xml"))
        {
            return ColumnKind.NVarChar;
        }
        if (decl.Contains("date") || decl.Contains("time"))
        {
            return ColumnKind.DateTime;
        }
        if (decl.Contains("binary") || decl.Contains("blob") || decl.Contains("image"))
        {
            return ColumnKind.VarBinaryMax;
        }
        // decimal, numeric and money are sent as 8-byte float, so the exact scale SQL Server would
        // keep is lost.
        if (decl.Contains("float") || decl.Contains("real") || decl.Contains("double") || decl.Contains("dec") || decl.Contains("numeric") || decl.Contains("money"))
        {
            return ColumnKind.Float;
        }
        return null;
    }

    private static ColumnKind ChooseKind(string decl, IEnumerable<object> values)
    {
        var list = values.Where(v => v != null).ToList();
        var kind = KindFromDecl(decl) ?? (list.FirstOrDefault() switch
        {
            long => ColumnKind.Int,
            double => ColumnKind.Float,
            byte[] => ColumnKind.VarBinaryMax,
            _ => ColumnKind.NVarChar,
        });
        if (kind == ColumnKind.Int && list.Any(v => !Fits(ColumnKind.Int, v)))
        {
            kind = ColumnKind.BigInt;
        }
        if (kind == ColumnKind.BigInt && list.Any(v => !Fits(ColumnKind.BigInt, v)))
        {
            kind = ColumnKind.Float;
        }
        if (list.Any(v => !Fits(kind, v)))
        {
            kind = ColumnKind.NVarChar;
        }
        if (kind == ColumnKind.NVarChar && list.Any(v => Encoding.Unicode.GetByteCount(AsString(v)) > 8000))
        {
            kind = ColumnKind.NVarCharMax;
        }
        return kind;
    }

    private static bool Fits(ColumnKind kind, object value) => kind switch
    {
        ColumnKind.Int => value is long l && l >= int.MinValue && l <= int.MaxValue
            || value is double d && d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue,
        ColumnKind.BigInt => value is long || value is double d && d == Math.Floor(d) && Math.Abs(d) < 9e18,
        ColumnKind.Bit => value is long || value is double || value is string s && bool.TryParse(s, out _),
        ColumnKind.Float => value is long || value is double || value is string s && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _),
        ColumnKind.DateTime => value is string s && ParseDate(s) != null,
        ColumnKind.VarBinaryMax => value is byte[] || value is string,
        _ => true,
    };

    private static DateTime? ParseDate(string s)
    {
        if (DateTime.TryParseExact(s.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
        {
            return d;
        }
        return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : null;
    }

    private static string AsString(object value) => value switch
    {
        byte[] b => "0x" + Convert.ToHexString(b),
        double d => d.ToString("R", CultureInfo.InvariantCulture),
        _ => Convert.ToString(value, CultureInfo.InvariantCulture),
    };

    private static string ColumnName(string name)
    {
        // SQLite names an unaliased expression column by its text, whereas SQL Server sends no
        // name; a name with operator or quote characters, or starting with a digit or hyphen, is
        // taken as such and sent empty, so a real alias containing them is lost too.
        if (name == null || Regex.IsMatch(name, @"[()'""*+/,|=<>]|^[\d\-]"))
        {
            return "";
        }
        return name.Length > 128 ? name[..128] : name;
    }

    private static void WriteTypeInfo(TdsWriter w, ColumnKind kind)
    {
        switch (kind)
        {
            case ColumnKind.Int:
                w.Byte(0x26);
                w.Byte(4);
                break;
            case ColumnKind.BigInt:
                w.Byte(0x26);
                w.Byte(8);
                break;
            case ColumnKind.Bit:
                w.Byte(0x68);
                w.Byte(1);
                break;
            case ColumnKind.Float:
                w.Byte(0x6D);
                w.Byte(8);
                break;
            case ColumnKind.DateTime:
                w.Byte(0x6F);
                w.Byte(8);
                break;
            case ColumnKind.NVarChar:
            case ColumnKind.NVarCharMax:
                w.Byte(0xE7);
                w.UShort(kind == ColumnKind.NVarChar ? 8000 : 0xFFFF);
                w.Bytes(TdsWriter.Collation);
                break;
            default:
                w.Byte(0xA5);
                w.UShort(0xFFFF);
                break;
        }
    }

    private static void WriteValue(TdsWriter w, ColumnKind kind, object value)
    {
        if (value == null)
        {
            switch (kind)
            {
                case ColumnKind.NVarChar:
                    w.UShort(0xFFFF);
                    break;
                case ColumnKind.NVarCharMax:
                case ColumnKind.VarBinaryMax:
                    w.Long(-1);
                    break;
                default:
                    w.Byte(0);
                    break;
            }
            return;
        }
        switch (kind)
        {
            case ColumnKind.Int:
                w.Byte(4);
                w.Int((int)Convert.ToInt64(value));
                break;
            case ColumnKind.BigInt:
                w.Byte(8);
                w.Long(Convert.ToInt64(value));
                break;
            case ColumnKind.Bit:
                w.Byte(1);
                w.Byte(value is string s ? (bool.Parse(s) ? 1 : 0) : Convert.ToDouble(value) != 0 ? 1 : 0);
                break;
            case ColumnKind.Float:
                w.Byte(8);
                w.Double(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                break;
            case ColumnKind.DateTime:
                var date = ParseDate((string)value).Value;
                long ticks = (long)Math.Round(date.TimeOfDay.Ticks / (double)TimeSpan.TicksPerSecond * 300);
                int days = (int)Math.Floor((date.Date - BaseDate).TotalDays);
                if (ticks >= 25920000)
                {
                    days++;
                    ticks = 0;
                }
                w.Byte(8);
                w.Int(days);
                w.Int((int)ticks);
                break;
            case ColumnKind.NVarChar:
                var text = Encoding.Unicode.GetBytes(AsString(value));
                w.UShort(text.Length);
                w.Bytes(text);
                break;
            default:
                var data = value as byte[] ?? (kind == ColumnKind.VarBinaryMax ? Encoding.UTF8 : Encoding.Unicode).GetBytes(AsString(value));
                w.Long(data.Length);
                if (data.Length > 0)
                {
                    w.Int(data.Length);
                    w.Bytes(data);
                }
                w.Int(0);
                break;
        }
    }
}
