// SQL Server stand-in: SQL Server data types, how their values are stored in SQLite, how they
// travel in TDS, and the T-SQL built-ins registered as SQLite functions.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace TdsStandin;

/// <summary>An error reported to the client as an ERROR token with SQL Server's number.</summary>
sealed class SqlErr(int number, string message, byte cls = 16) : Exception(message)
{
    public readonly int Number = number;
    public readonly byte Class = cls;
}

/// <summary>A SQL Server type: name (lower case), length (-1 = max), precision and scale.</summary>
sealed record SqlType(string Name, int Len = 0, int Prec = 0, int Scale = 0)
{
    public static readonly SqlType Int = new("int"), BigInt = new("bigint"), SmallInt = new("smallint"),
        TinyInt = new("tinyint"), Bit = new("bit"), Money = new("money"), Float = new("float"),
        DateTime = new("datetime"), Guid = new("uniqueidentifier"), NVarMax = new("nvarchar", -1),
        Ident = new("decimal", 0, 38, 0);

    // Data type precedence, lowest first (strings and binaries below numbers, as in SQL Server).
    static readonly string[] Order = ["binary", "varbinary", "char", "varchar", "nchar", "nvarchar",
        "uniqueidentifier", "image", "text", "ntext", "bit", "tinyint", "smallint", "int", "bigint",
        "smallmoney", "money", "decimal", "real", "float", "time", "date", "smalldatetime", "datetime",
        "datetime2", "datetimeoffset"];

    public int Rank => Array.IndexOf(Order, Name);
    public bool IsStr => Name is "nvarchar" or "varchar" or "nchar" or "char" or "ntext" or "text";
    public bool IsUni => Name is "nvarchar" or "nchar" or "ntext";
    public bool IsInt => Name is "int" or "bigint" or "smallint" or "tinyint" or "bit";
    public bool IsDate => Name is "datetime" or "smalldatetime" or "datetime2" or "date" or "time" or "datetimeoffset";
    public bool IsBin => Name is "binary" or "varbinary" or "image";
    public bool IsMax => Len == -1 || Name is "ntext" or "text" or "image";

    /// <summary>Precision and scale when used in decimal arithmetic.</summary>
    public (int p, int s) Dec => Name switch
    {
        "decimal" => (Prec, Scale), "money" => (19, 4), "smallmoney" => (10, 4), "bigint" => (19, 0),
        "int" => (10, 0), "smallint" => (5, 0), "tinyint" => (3, 0), "bit" => (1, 0), _ => (38, 10)
    };

    public override string ToString() => Name switch
    {
        "decimal" => $"decimal({Prec},{Scale})",
        "datetime2" or "time" or "datetimeoffset" => $"{Name}({Scale})",
        _ when IsStr && !IsMax || Name is "binary" or "varbinary" => Len == -1 ? Name + "(max)" : $"{Name}({Len})",
        _ when Len == -1 => Name + "(max)",
        _ => Name
    };

    /// <summary>Parses "nvarchar(50)", "NVarChar(MAX)", "decimal(18, 2)", "sysname", ...</summary>
    public static SqlType Parse(string text, int defaultLen = 1)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        text = text.Trim().ToLowerInvariant();
        int i = text.IndexOf('(');
        string name = (i < 0 ? text : text[..i]).Trim();
        string[] args = i < 0 ? [] : text[(i + 1)..].TrimEnd(')', ' ').Split(',', StringSplitOptions.TrimEntries);
        int A(int k, int d) => args.Length > k && int.TryParse(args[k], out var v) ? v : (args.Length > k && args[k] == "max" ? -1 : d);
        // xml is parsed as nvarchar(max) here, so XML values stay plain text with no
        // well-formedness check, while SQL Server has a distinct xml type that rejects malformed
        // XML.
        return name switch
        {
            "numeric" or "decimal" or "dec" => new("decimal", 0, A(0, 18), A(1, 0)),
            "integer" => Int,
            "sysname" => new("nvarchar", 128),
            "rowversion" or "timestamp" => new("binary", 8),
            "double precision" => Float,
            "float" => A(0, 53) <= 24 ? new("real") : Float,
            "xml" => NVarMax,
            "smallmoney" => new("smallmoney"),
            "datetime2" or "time" or "datetimeoffset" => new(name, 0, 0, A(0, 7)),
            "nvarchar" or "varchar" or "nchar" or "char" or "binary" or "varbinary" => new(name, A(0, defaultLen)),
            "ntext" or "text" or "image" => new(name, -1),
            "int" or "bigint" or "smallint" or "tinyint" or "bit" or "money" or "real" or "datetime"
                or "smalldatetime" or "date" or "uniqueidentifier" => new(name),
            _ => null
        };
    }

    // ---- values: .NET value <-> SQLite storage (long, double, canonical text, byte[]) ----

    public const string DateFmt = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly DateTime Base1900 = new(1900, 1, 1);
    static readonly string[] DateFormats = [DateFmt, "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm",
        "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "dd MMM yyyy HH:mm:ss", "dd MMM yyyy",
        "MMM d yyyy h:mmtt", "MMM d yyyy"];
    static readonly string[] OffsetFormats = ["yyyy-MM-dd HH:mm:ss.FFFFFFF zzz", "yyyy-MM-ddTHH:mm:ss.FFFFFFFzzz"];

    public static bool TryDate(object v, out DateTime d)
    {
        d = default;
        switch (v)
        {
            case System.DateTime x: d = x; return true;
            case DateTimeOffset o: d = o.DateTime; return true;
            case long or int or double: d = Base1900.AddDays(Convert.ToDouble(v)); return true;
            case string s:
                s = s.Trim();
                if (s == "") { d = Base1900; return true; }
                // a datetimeoffset keeps its own clock time (as DATEPART and CONVERT to datetime read it)
                if (DateTimeOffset.TryParseExact(s, OffsetFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var o1)) { d = o1.DateTime; return true; }
                if (System.DateTime.TryParseExact(s, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d)) return true;
                if (DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var o2) && s.Length > 20 && (s.Contains('+') || s.LastIndexOf('-') > 10)) { d = o2.DateTime; return true; }
                return System.DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d);
        }
        return false;
    }

    /// <summary>
    /// Every type except datetime, smalldatetime, date and time is written with DateFmt, so
    /// datetime2 keeps only milliseconds and time also drops everything below a millisecond. SQL
    /// Server's datetime2 and time hold 100-nanosecond steps at their default scale of 7.
    /// </summary>
    static string DateText(SqlType t, DateTime d) => t?.Name switch
    {
        "date" => d.Date.ToString(DateFmt, CultureInfo.InvariantCulture),
        "smalldatetime" => new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0).AddMinutes(d.Second >= 30 ? 1 : 0).ToString(DateFmt, CultureInfo.InvariantCulture),
        "time" => "1900-01-01 " + d.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture),
        // datetime keeps 1/300 s, as SQL Server does, so a value read back compares equal
        "datetime" => d.Date.AddTicks((long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond) * TimeSpan.TicksPerSecond / 300).ToString(DateFmt, CultureInfo.InvariantCulture),
        _ => d.ToString(DateFmt, CultureInfo.InvariantCulture)
    };

    /// <summary>Converts a value (from the client or from SQLite) to the form stored in SQLite.</summary>
    public static object ToStore(SqlType t, object v)
    {
        if (v is null or DBNull) return null;
        if (t == null)
            return v switch
            {
                bool b => b ? 1L : 0L, byte or short or int or long or sbyte or ushort or uint => Convert.ToInt64(v),
                decimal or float or double => Convert.ToDouble(v), System.Guid g => g.ToString().ToUpperInvariant(),
                System.DateTime d => d.ToString(DateFmt, CultureInfo.InvariantCulture),
                DateTimeOffset o => o.ToString(DateFmt + " zzz", CultureInfo.InvariantCulture),
                TimeSpan ts => "1900-01-01 " + new System.DateTime(ts.Ticks).ToString("HH:mm:ss.fff"),
                _ => v
            };
        try
        {
            if (t.Name == "bit")
                return v switch
                {
                    bool b => b ? 1L : 0L, string s => s.Trim() is "" or "0" or "false" or "False" ? 0L : s.Trim() is "1" or "true" or "True" ? 1L : Convert.ToInt64(s.Trim()) != 0 ? 1L : 0L,
                    _ => Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0 ? 1L : 0L
                };
            // Every integer type is kept as a 64-bit long with no check against its own range, so
            // 300 stored as tinyint stays 300. SQL Server raises an arithmetic overflow error for
            // that.
            if (t.IsInt) return v switch
            {
                bool b => b ? 1L : 0L, double d => (long)Math.Truncate(d), decimal m => (long)decimal.Truncate(m),
                string s => s.Trim() == "" ? 0L : long.Parse(s.Trim(), CultureInfo.InvariantCulture),
                _ => Convert.ToInt64(v, CultureInfo.InvariantCulture)
            };
            // decimal, money and smallmoney are stored as double here, so digits beyond double
            // precision are lost. SQL Server keeps decimal exact up to 38 digits and money exact
            // to four decimal places.
            if (t.Name is "decimal" or "money" or "smallmoney" or "float" or "real")
                return v switch { bool b => b ? 1.0 : 0.0, string s => s.Trim() == "" ? 0.0 : double.Parse(s.Trim(), CultureInfo.InvariantCulture), _ => Convert.ToDouble(v, CultureInfo.InvariantCulture) };
            if (t.Name == "datetimeoffset")
                return v is DateTimeOffset o ? o.ToString(DateFmt + " zzz", CultureInfo.InvariantCulture)
                    : v is string s2 && DateTimeOffset.TryParse(s2, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var o2) ? o2.ToString(DateFmt + " zzz", CultureInfo.InvariantCulture)
                    : TryDate(v, out var d0) ? new DateTimeOffset(d0, TimeSpan.Zero).ToString(DateFmt + " zzz", CultureInfo.InvariantCulture) : v;
            if (t.IsDate)
                return v is TimeSpan ts ? "1900-01-01 " + new System.DateTime(ts.Ticks).ToString("HH:mm:ss.fff")
                    : TryDate(v, out var d) ? DateText(t, d) : throw new SqlErr(241, "Conversion failed when converting date and/or time from character string.");
            if (t.Name == "uniqueidentifier")
                return v switch { System.Guid g => g.ToString().ToUpperInvariant(), byte[] b when b.Length == 16 => new System.Guid(b).ToString().ToUpperInvariant(), _ => v.ToString().ToUpperInvariant() };
            // Strings are stored whole, with no check against the declared length, so a
            // 10-character value goes into nvarchar(5) unchanged. SQL Server raises a "String or
            // binary data would be truncated" error on such an insert.
            if (t.IsStr)
                return v switch
                {
                    string s => s, bool b => b ? "1" : "0", double d => d.ToString("R", CultureInfo.InvariantCulture),
                    System.Guid g => g.ToString().ToUpperInvariant(), System.DateTime d => d.ToString(DateFmt, CultureInfo.InvariantCulture),
                    byte[] b => Encoding.UTF8.GetString(b), IFormattable f => f.ToString(null, CultureInfo.InvariantCulture), _ => v.ToString()
                };
            if (t.IsBin) return v is string s3 ? Encoding.UTF8.GetBytes(s3) : v;
        }
        catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException)
        {
            throw new SqlErr(245, $"Conversion failed when converting the value '{v}' to data type {t.Name}.");
        }
        return v;
    }

    /// <summary>Converts a stored value to the .NET value sent for type t.</summary>
    public static object FromStore(SqlType t, object v)
    {
        if (v is null or DBNull) return null;
        v = ToStore(t, v);
        if (v == null) return null;
        return t.Name switch
        {
            "bit" => (long)v != 0,
            "int" or "bigint" or "smallint" or "tinyint" => (long)v,
            "decimal" => Math.Round((decimal)(double)v, Math.Min(t.Scale, 28)),
            "money" or "smallmoney" => Math.Round((decimal)(double)v, 4),
            "float" or "real" => (double)v,
            "datetimeoffset" => DateTimeOffset.TryParse((string)v, CultureInfo.InvariantCulture, DateTimeStyles.None, out var o) ? o : new DateTimeOffset(TryDate(v, out var d1) ? d1 : default, TimeSpan.Zero),
            "uniqueidentifier" => System.Guid.TryParse((string)v, out var g) ? g : throw new SqlErr(8169, "Conversion failed when converting from a character string to uniqueidentifier."),
            _ when t.IsDate => TryDate(v, out var d) ? d : throw new SqlErr(241, "Conversion failed when converting date and/or time from character string."),
            _ => v
        };
    }
}

/// <summary>Writes TDS tokens into a growing buffer.</summary>
sealed class Tds
{
    public readonly MemoryStream Ms = new();
    public readonly BinaryWriter W;
    public Tds() { W = new BinaryWriter(Ms, Encoding.Unicode); }
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    public int LastDone = -1;

    public void U8(int v) => W.Write((byte)v);
    public void U16(int v) => W.Write((ushort)v);
    public void I32(int v) => W.Write(v);
    public void BVar(string s) { s ??= ""; U8(s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }
    public void UsVar(string s) { s ??= ""; U16(s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }

    /// <summary>A token with a UInt16 length, filled in after the body.</summary>
    public void Sized(int token, Action body)
    {
        U8(token); long at = Ms.Position; U16(0); body();
        long end = Ms.Position; Ms.Position = at; U16((int)(end - at - 2)); Ms.Position = end;
    }

    public void EnvChange(int type, string nv, string ov) => Sized(0xE3, () => { U8(type); BVar(nv); BVar(ov); });
    public void EnvChangeBytes(int type, byte[] nv, byte[] ov) => Sized(0xE3, () => { U8(type); U8(nv.Length); W.Write(nv); U8(ov.Length); W.Write(ov); });
    public void Message(bool error, int number, int cls, string msg, int line = 1) => Sized(error ? 0xAA : 0xAB, () =>
    {
        // The state is always 1, the server name is always STANDIN and the procedure name is
        // always empty. SQL Server sends the error's own state, its instance name and the name of
        // the procedure that raised the error.
        I32(number); U8(1); U8(cls); UsVar(msg); BVar("STANDIN"); BVar(""); I32(line);
    });
    public void Done(int token, int status, int curcmd, long count)
    {
        LastDone = (int)Ms.Position;
        U8(token); U16(status); U16(curcmd); W.Write(count);
    }

    /// <summary>Clears DONE_MORE on the last DONE token when it ends the response.</summary>
    public bool EndsWithDone() => LastDone >= 0 && LastDone == Ms.Position - 13;
    public void ClearMore()
    {
        long end = Ms.Position; Ms.Position = LastDone + 1;
        var buf = Ms.GetBuffer(); int st = buf[LastDone + 1] | buf[LastDone + 2] << 8;
        U16(st & ~1); Ms.Position = end;
    }

    // ---- TYPE_INFO and values ----

    static bool Plp(SqlType t) => t.IsMax || (t.IsStr && t.Len * 2 > 8000) || (t.IsBin && t.Len > 8000);

    public void TypeInfo(SqlType t)
    {
        switch (t.Name)
        {
            case "tinyint": U8(0x26); U8(1); break;
            case "smallint": U8(0x26); U8(2); break;
            case "int": U8(0x26); U8(4); break;
            case "bigint": U8(0x26); U8(8); break;
            case "bit": U8(0x68); U8(1); break;
            case "money": U8(0x6E); U8(8); break;
            case "smallmoney": U8(0x6E); U8(4); break;
            case "decimal": U8(0x6A); U8(17); U8(t.Prec); U8(t.Scale); break;
            case "float": U8(0x6D); U8(8); break;
            case "real": U8(0x6D); U8(4); break;
            case "datetime": U8(0x6F); U8(8); break;
            case "smalldatetime": U8(0x6F); U8(4); break;
            case "date": U8(0x28); break;
            case "time": U8(0x29); U8(t.Scale); break;
            case "datetime2": U8(0x2A); U8(t.Scale); break;
            case "datetimeoffset": U8(0x2B); U8(t.Scale); break;
            case "uniqueidentifier": U8(0x24); U8(16); break;
            default:
                if (t.IsBin) { U8(0xA5); U16(Plp(t) ? 0xFFFF : Math.Max(t.Len, 1)); }
                else { U8(0xE7); U16(Plp(t) ? 0xFFFF : Math.Max(t.Len, 1) * 2); W.Write(Collation); }
                break;
        }
    }

    static readonly DateTime B1900 = new(1900, 1, 1);

    static void TimeBytes(BinaryWriter w, TimeSpan tod, int scale)
    {
        long v = tod.Ticks / (long)Math.Pow(10, 7 - scale);
        int n = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
        for (int i = 0; i < n; i++) { w.Write((byte)(v & 0xFF)); v >>= 8; }
    }
    static void DateBytes(BinaryWriter w, DateTime d)
    {
        int days = (int)(d.Date - DateTime.MinValue).TotalDays;
        w.Write((byte)days); w.Write((byte)(days >> 8)); w.Write((byte)(days >> 16));
    }

    /// <summary>Writes a value (as produced by SqlType.FromStore) in the encoding of type t.</summary>
    public void Value(SqlType t, object v)
    {
        if (Plp(t))
        {
            if (v == null) { W.Write(ulong.MaxValue); return; }
            byte[] b = t.IsBin ? (byte[])v : Encoding.Unicode.GetBytes(v.ToString());
            W.Write((ulong)b.Length);
            if (b.Length > 0) { I32(b.Length); W.Write(b); }
            I32(0);
            return;
        }
        if (t.IsStr || t.IsBin)
        {
            if (v == null) { U16(0xFFFF); return; }
            byte[] b = t.IsBin ? (byte[])v : Encoding.Unicode.GetBytes(v.ToString());
            U16(b.Length); W.Write(b);
            return;
        }
        if (v == null) { U8(0); return; }
        switch (t.Name)
        {
            case "tinyint": U8(1); U8((byte)(long)v); break;
            case "smallint": U8(2); W.Write((short)(long)v); break;
            case "int": U8(4); W.Write(unchecked((int)(long)v)); break;
            case "bigint": U8(8); W.Write((long)v); break;
            case "bit": U8(1); U8((bool)v ? 1 : 0); break;
            case "money": { U8(8); long m = (long)decimal.Round((decimal)v * 10000m); I32((int)(m >> 32)); W.Write((uint)m); break; }
            case "smallmoney": U8(4); I32((int)decimal.Round((decimal)v * 10000m)); break;
            case "decimal":
            {
                decimal d = Math.Round((decimal)v, Math.Min(t.Scale, 28));
                int[] bits = decimal.GetBits(d);
                var bi = new System.Numerics.BigInteger((uint)bits[0]) | new System.Numerics.BigInteger((uint)bits[1]) << 32 | new System.Numerics.BigInteger((uint)bits[2]) << 64;
                bi *= System.Numerics.BigInteger.Pow(10, Math.Max(0, t.Scale - (bits[3] >> 16 & 0xFF)));
                byte[] mag = bi.ToByteArray(); U8(17); U8(d < 0 ? 0 : 1);
                var full = new byte[16]; Array.Copy(mag, full, Math.Min(mag.Length, 16)); W.Write(full);
                break;
            }
            case "float": U8(8); W.Write((double)v); break;
            case "real": U8(4); W.Write((float)(double)v); break;
            case "datetime":
            {
                // datetime values before 1900 are raised to 1900-01-01 before they are sent. SQL
                // Server's datetime reaches back to 1753 and sends earlier dates as a negative day
                // count.
                var d = (DateTime)v; if (d < B1900) d = B1900;
                U8(8); I32((int)(d.Date - B1900).TotalDays); W.Write((uint)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                break;
            }
            case "smalldatetime":
            {
                var d = (DateTime)v; if (d < B1900) d = B1900;
                U8(4); U16((int)(d.Date - B1900).TotalDays); U16((int)d.TimeOfDay.TotalMinutes); break;
            }
            case "date": U8(3); DateBytes(W, (DateTime)v); break;
            case "time": U8(t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5); TimeBytes(W, ((DateTime)v).TimeOfDay, t.Scale); break;
            case "datetime2":
                U8((t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5) + 3); TimeBytes(W, ((DateTime)v).TimeOfDay, t.Scale); DateBytes(W, (DateTime)v); break;
            case "datetimeoffset":
            {
                var o = (DateTimeOffset)v; var u = o.UtcDateTime;
                U8((t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5) + 5); TimeBytes(W, u.TimeOfDay, t.Scale); DateBytes(W, u); W.Write((short)o.Offset.TotalMinutes);
                break;
            }
            case "uniqueidentifier": U8(16); W.Write(((Guid)v).ToByteArray()); break;
            default: throw new SqlErr(50000, "cannot send type " + t);
        }
    }
}

/// <summary>Reads typed values from TDS (RPC parameters).</summary>
static class TdsRead
{
    static readonly DateTime B1900 = new(1900, 1, 1);

    static byte[] ReadPlp(BinaryReader r)
    {
        ulong total = r.ReadUInt64();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (uint n; (n = r.ReadUInt32()) != 0;) ms.Write(r.ReadBytes((int)n));
        return ms.ToArray();
    }
    static long Le(byte[] b) { long v = 0; for (int i = b.Length - 1; i >= 0; i--) v = v << 8 | b[i]; return v; }

    public static (SqlType t, object v) Param(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0x26: { int len = r.ReadByte(); var t = len switch { 1 => SqlType.TinyInt, 2 => SqlType.SmallInt, 4 => SqlType.Int, _ => SqlType.BigInt };
                int n = r.ReadByte(); return (t, n switch { 0 => null, 1 => (object)(long)r.ReadByte(), 2 => (long)r.ReadInt16(), 4 => (long)r.ReadInt32(), _ => r.ReadInt64() }); }
            case 0x68: { r.ReadByte(); int n = r.ReadByte(); return (SqlType.Bit, n == 0 ? null : r.ReadByte() != 0); }
            case 0x6E: { int len = r.ReadByte(); int n = r.ReadByte(); var t = len == 4 ? new SqlType("smallmoney") : SqlType.Money;
                if (n == 0) return (t, null);
                if (n == 4) return (t, r.ReadInt32() / 10000m);
                long hi = r.ReadInt32(); long lo = r.ReadUInt32(); return (t, (hi << 32 | lo) / 10000m); }
            case 0x6A: case 0x6C:
            {
                r.ReadByte(); int p = r.ReadByte(), s = r.ReadByte(); int n = r.ReadByte(); var t = new SqlType("decimal", 0, p, s);
                if (n == 0) return (t, null);
                bool pos = r.ReadByte() == 1; var mag = r.ReadBytes(n - 1);
                var bi = new System.Numerics.BigInteger(mag.Concat(new byte[] { 0 }).ToArray());
                decimal d = (decimal)bi;
                for (int i = 0; i < s; i++) d /= 10;
                return (t, pos ? d : -d);
            }
            case 0x6D: { int len = r.ReadByte(); int n = r.ReadByte(); var t = len == 4 ? new SqlType("real") : SqlType.Float;
                return (t, n == 0 ? null : n == 4 ? (double)r.ReadSingle() : r.ReadDouble()); }
            case 0x6F:
            {
                int len = r.ReadByte(); int n = r.ReadByte(); var t = len == 4 ? new SqlType("smalldatetime") : SqlType.DateTime;
                if (n == 0) return (t, null);
                if (n == 4) { int days = r.ReadUInt16(), mins = r.ReadUInt16(); return (t, B1900.AddDays(days).AddMinutes(mins)); }
                int dd = r.ReadInt32(); uint ticks = r.ReadUInt32();
                return (t, B1900.AddDays(dd).AddTicks((long)Math.Round(ticks * (double)TimeSpan.TicksPerSecond / 300)));
            }
            case 0x24: { r.ReadByte(); int n = r.ReadByte(); return (SqlType.Guid, n == 0 ? null : new Guid(r.ReadBytes(16))); }
            case 0x28: { int n = r.ReadByte(); return (new SqlType("date"), n == 0 ? null : DateTime.MinValue.AddDays(Le(r.ReadBytes(3)))); }
            case 0x29: case 0x2A: case 0x2B:
            {
                int scale = r.ReadByte(); int n = r.ReadByte();
                var t = new SqlType(type == 0x29 ? "time" : type == 0x2A ? "datetime2" : "datetimeoffset", 0, 0, scale);
                if (n == 0) return (t, null);
                int tl = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                var tod = new TimeSpan(Le(r.ReadBytes(tl)) * (long)Math.Pow(10, 7 - scale));
                if (type == 0x29) return (t, tod);
                var d = DateTime.MinValue.AddDays(Le(r.ReadBytes(3))) + tod;
                if (type == 0x2A) return (t, d);
                short off = r.ReadInt16();
                return (t, new DateTimeOffset(d.AddMinutes(off), TimeSpan.FromMinutes(off)));
            }
            case 0xE7: case 0xA7: case 0xEF: case 0xAF:
            {
                // The five collation bytes are read and dropped, and varchar and char text is
                // always decoded as Latin-1. SQL Server decodes non-Unicode text with the code
                // page of the collation it is given.
                int max = r.ReadUInt16(); r.ReadBytes(5);
                bool uni = type is 0xE7 or 0xEF;
                var t = new SqlType(type switch { 0xE7 => "nvarchar", 0xA7 => "varchar", 0xEF => "nchar", _ => "char" }, max == 0xFFFF ? -1 : uni ? max / 2 : max);
                byte[] b;
                if (max == 0xFFFF) b = ReadPlp(r);
                else { int n = r.ReadUInt16(); b = n == 0xFFFF ? null : r.ReadBytes(n); }
                return (t, b == null ? null : uni ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b));
            }
            case 0xA5: case 0xAD:
            {
                int max = r.ReadUInt16(); var t = new SqlType(type == 0xA5 ? "varbinary" : "binary", max == 0xFFFF ? -1 : max);
                if (max == 0xFFFF) return (t, ReadPlp(r));
                int n = r.ReadUInt16(); return (t, n == 0xFFFF ? null : r.ReadBytes(n));
            }
            case 0x63: case 0x23: case 0x22:
            {
                r.ReadInt32(); if (type != 0x22) r.ReadBytes(5);
                int n = r.ReadInt32(); var b = n < 0 ? null : r.ReadBytes(n);
                var t = new SqlType(type == 0x63 ? "ntext" : type == 0x23 ? "text" : "image", -1);
                return (t, b == null ? null : type == 0x63 ? Encoding.Unicode.GetString(b) : type == 0x23 ? Encoding.Latin1.GetString(b) : b);
            }
            case 0xF1: { r.ReadByte(); var b = ReadPlp(r); return (SqlType.NVarMax, b == null ? null : Encoding.Unicode.GetString(b)); }
            default: throw new SqlErr(8016, $"The incoming RPC has a parameter of TDS type 0x{type:X2} that the stand-in does not read.");
        }
    }
}

/// <summary>T-SQL built-ins that SQLite lacks, registered as SQLite functions on every connection.</summary>
static class Udf
{
    static object N(object v) => v is DBNull ? null : v;
    static string S(object v) => v switch { null or DBNull => null, double d => d.ToString("R", CultureInfo.InvariantCulture), byte[] b => Encoding.UTF8.GetString(b), _ => Convert.ToString(v, CultureInfo.InvariantCulture) };
    static DateTime D(object v) => SqlType.TryDate(N(v), out var d) ? d : throw new SqlErr(241, "Conversion failed when converting date and/or time from character string.");
    static string Dt(DateTime d) => d.ToString(SqlType.DateFmt, CultureInfo.InvariantCulture);

    static string Part(string p) => p.ToLowerInvariant() switch
    {
        "yy" or "yyyy" or "year" => "year", "qq" or "q" or "quarter" => "quarter", "mm" or "m" or "month" => "month",
        "dy" or "y" or "dayofyear" => "dayofyear", "dd" or "d" or "day" => "day", "wk" or "ww" or "week" => "week",
        "dw" or "w" or "weekday" => "weekday", "hh" or "hour" => "hour", "mi" or "n" or "minute" => "minute",
        "ss" or "s" or "second" => "second", "ms" or "millisecond" => "millisecond", var x => x
    };

    static long DatePart(string part, DateTime d) => Part(part) switch
    {
        "year" => d.Year, "quarter" => (d.Month + 2) / 3, "month" => d.Month, "dayofyear" => d.DayOfYear, "day" => d.Day,
        "week" => (d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1, "weekday" => (int)d.DayOfWeek + 1,
        "hour" => d.Hour, "minute" => d.Minute, "second" => d.Second, "millisecond" => d.Millisecond,
        _ => throw new SqlErr(155, $"'{part}' is not a recognized datepart option.")
    };

    static DateTime DateAdd(string part, double n, DateTime d)
    {
        int k = (int)Math.Truncate(n);
        return Part(part) switch
        {
            "year" => d.AddYears(k), "quarter" => d.AddMonths(3 * k), "month" => d.AddMonths(k), "dayofyear" or "day" or "weekday" => d.AddDays(k),
            "week" => d.AddDays(7 * k), "hour" => d.AddHours(k), "minute" => d.AddMinutes(k), "second" => d.AddSeconds(k),
            "millisecond" => d.AddMilliseconds(k), _ => throw new SqlErr(155, $"'{part}' is not a recognized dateadd option.")
        };
    }

    static long DateDiff(string part, DateTime a, DateTime b) => Part(part) switch
    {
        "year" => b.Year - a.Year, "quarter" => (b.Year - a.Year) * 4 + (b.Month + 2) / 3 - (a.Month + 2) / 3,
        "month" => (b.Year - a.Year) * 12 + b.Month - a.Month, "dayofyear" or "day" or "weekday" => (long)(b.Date - a.Date).TotalDays,
        "week" => (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7),
        "hour" => (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour,
        "minute" => (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute,
        "second" => (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond,
        "millisecond" => (long)(b - a).TotalMilliseconds, _ => throw new SqlErr(155, $"'{part}' is not a recognized datediff option.")
    };
    static long Trunc(DateTime d, long unit) => d.Ticks / unit * unit;

    static readonly string[] Mon = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames;

    /// <summary>CONVERT(string type, x, style): dates by style, numbers as SQL Server prints them.</summary>
    static string Str(object v, string src, object style)
    {
        v = N(v);
        if (v == null) return null;
        var t = SqlType.Parse(src ?? "");
        int st = style is null or DBNull ? 0 : Convert.ToInt32(style);
        if (t != null && t.IsDate && SqlType.TryDate(v, out var d))
        {
            var ic = CultureInfo.InvariantCulture;
            string hm = d.ToString("h:mm", ic).PadLeft(5) + (d.Hour < 12 ? "AM" : "PM");
            return st switch
            {
                0 or 100 => $"{Mon[d.Month - 1]} {d.Day,2} {d.Year} {hm}",
                1 => d.ToString("MM/dd/yy", ic), 101 => d.ToString("MM/dd/yyyy", ic), 3 => d.ToString("dd/MM/yy", ic),
                103 => d.ToString("dd/MM/yyyy", ic), 4 => d.ToString("dd.MM.yy", ic), 104 => d.ToString("dd.MM.yyyy", ic),
                5 => d.ToString("dd-MM-yy", ic), 105 => d.ToString("dd-MM-yyyy", ic), 6 => d.ToString("dd MMM yy", ic),
                106 => d.ToString("dd MMM yyyy", ic), 7 => d.ToString("MMM dd, yy", ic), 107 => d.ToString("MMM dd, yyyy", ic),
                8 or 108 => d.ToString("HH:mm:ss", ic), 10 => d.ToString("MM-dd-yy", ic), 110 => d.ToString("MM-dd-yyyy", ic),
                11 => d.ToString("yy/MM/dd", ic), 111 => d.ToString("yyyy/MM/dd", ic), 12 => d.ToString("yyMMdd", ic),
                112 => d.ToString("yyyyMMdd", ic), 20 or 120 => d.ToString("yyyy-MM-dd HH:mm:ss", ic),
                21 or 121 => d.ToString("yyyy-MM-dd HH:mm:ss.fff", ic), 126 or 127 => d.ToString("yyyy-MM-ddTHH:mm:ss.fff", ic),
                9 or 109 => $"{Mon[d.Month - 1]} {d.Day,2} {d.Year} {d.ToString("h:mm:ss:fff", ic)}{(d.Hour < 12 ? "AM" : "PM")}",
                13 or 113 => d.ToString("dd MMM yyyy HH:mm:ss:fff", ic), 14 or 114 => d.ToString("HH:mm:ss:fff", ic),
                _ => Dt(d)
            };
        }
        if (t != null && v is double or long)
        {
            double x = Convert.ToDouble(v);
            if (t.Name is "money" or "smallmoney") return x.ToString(st == 1 ? "#,0.00" : "0.00", CultureInfo.InvariantCulture);
            if (t.Name == "decimal") return ((decimal)x).ToString("F" + t.Scale, CultureInfo.InvariantCulture);
            if (t.Name == "bit") return x != 0 ? "1" : "0";
        }
        return S(v);
    }

    public static void Register(SqliteConnection c, Func<string> dbName)
    {
        c.CreateFunction("getdate", () => Dt(DateTime.Now), false);
        // sysdatetime gives the same millisecond text as getdate here. SQL Server's SYSDATETIME
        // returns a datetime2(7) with 100-nanosecond precision.
        c.CreateFunction("sysdatetime", () => Dt(DateTime.Now), false);
        c.CreateFunction("getutcdate", () => Dt(DateTime.UtcNow), false);
        c.CreateFunction("sysutcdatetime", () => Dt(DateTime.UtcNow), false);
        c.CreateFunction("sysdatetimeoffset", () => DateTimeOffset.Now.ToString(SqlType.DateFmt + " zzz", CultureInfo.InvariantCulture), false);
        c.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant(), false);
        c.CreateFunction("len", (object s) => S(s) is string x ? (object)(long)x.TrimEnd(' ').Length : null, true);
        c.CreateFunction("tsql_datalength", (object s, long uni) => N(s) switch { null => null, byte[] b => (object)(long)b.Length, var x => (long)S(x).Length * (uni != 0 ? 2 : 1) }, true);
        c.CreateFunction("charindex", (object f, object s) => S(f) is string a && S(s) is string b ? (object)(long)(b.IndexOf(a, StringComparison.OrdinalIgnoreCase) + 1) : null, true);
        c.CreateFunction("charindex", (object f, object s, long start) => S(f) is string a && S(s) is string b
            ? (object)(long)(start > b.Length ? 0 : b.IndexOf(a, (int)Math.Max(start - 1, 0), StringComparison.OrdinalIgnoreCase) + 1) : null, true);
        c.CreateFunction("tsql_right", (object s, long n) => S(s) is string x ? x[Math.Max(0, x.Length - (int)n)..] : null, true);
        c.CreateFunction("replicate", (object s, long n) => S(s) is string x ? string.Concat(Enumerable.Repeat(x, (int)Math.Max(n, 0))) : null, true);
        c.CreateFunction("space", (long n) => new string(' ', (int)Math.Max(n, 0)), true);
        c.CreateFunction("reverse", (object s) => S(s) is string x ? new string(x.Reverse().ToArray()) : null, true);
        c.CreateFunction("stuff", (object s, long st, long n, object ins) => S(s) is string x && st >= 1 && st <= x.Length
            ? x.Remove((int)st - 1, (int)Math.Min(n, x.Length - st + 1)).Insert((int)st - 1, S(ins) ?? "") : null, true);
        c.CreateFunction("isnumeric", (object s) => N(s) switch { null => 0L, long or double => 1L, var x => double.TryParse(S(x), NumberStyles.Any, CultureInfo.InvariantCulture, out _) ? 1L : 0L }, true);
        c.CreateFunction("floor", (object x) => N(x) switch { null => null, long l => l, var v => (object)Math.Floor(Convert.ToDouble(v)) }, true);
        c.CreateFunction("ceiling", (object x) => N(x) switch { null => null, long l => l, var v => (object)Math.Ceiling(Convert.ToDouble(v)) }, true);
        c.CreateFunction("power", (object x, object y) => N(x) == null || N(y) == null ? null : (object)Math.Pow(Convert.ToDouble(x), Convert.ToDouble(y)), true);
        c.CreateFunction("sqrt", (object x) => N(x) == null ? null : (object)Math.Sqrt(Convert.ToDouble(x)), true);
        c.CreateFunction("square", (object x) => N(x) == null ? null : (object)Math.Pow(Convert.ToDouble(x), 2), true);
        c.CreateFunction("datepart", (string p, object d) => N(d) == null ? null : (object)DatePart(p, D(d)), true);
        c.CreateFunction("datename", (string p, object d) => N(d) == null ? null : Part(p) == "month" ? D(d).ToString("MMMM", CultureInfo.InvariantCulture)
            : Part(p) == "weekday" ? D(d).DayOfWeek.ToString() : DatePart(p, D(d)).ToString(), true);
        c.CreateFunction("year", (object d) => N(d) == null ? null : (object)(long)D(d).Year, true);
        c.CreateFunction("month", (object d) => N(d) == null ? null : (object)(long)D(d).Month, true);
        c.CreateFunction("day", (object d) => N(d) == null ? null : (object)(long)D(d).Day, true);
        c.CreateFunction("dateadd", (string p, object n, object d) => N(d) == null || N(n) == null ? null : Dt(DateAdd(p, Convert.ToDouble(n), D(d))), true);
        c.CreateFunction("datediff", (string p, object a, object b) => N(a) == null || N(b) == null ? null : (object)DateDiff(p, D(a), D(b)), true);
        c.CreateFunction("eomonth", (object d) => N(d) == null ? null : Dt(new DateTime(D(d).Year, D(d).Month, 1).AddMonths(1).AddDays(-1)), true);
        c.CreateFunction("todatetimeoffset", (object v, object m) => N(v) == null || N(m) == null ? null
            : new DateTimeOffset(DateTime.SpecifyKind(D(v), DateTimeKind.Unspecified), TimeSpan.FromMinutes(Convert.ToDouble(m))).ToString(SqlType.DateFmt + " zzz", CultureInfo.InvariantCulture), true);
        c.CreateFunction("tsql_utc", (object v) => N(v) == null ? null
            : ((DateTimeOffset)SqlType.FromStore(new SqlType("datetimeoffset", 0, 0, 7), v)).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture), true);
        c.CreateFunction("tsql_dt", (object v, string type) => N(v) == null ? null : SqlType.ToStore(SqlType.Parse(type), v), true);
        c.CreateFunction("tsql_str", (object v, string src, object style) => Str(v, src, style), true);
        c.CreateFunction("tsql_bit", (object v) => N(v) == null ? null : SqlType.ToStore(SqlType.Bit, v), true);
        c.CreateFunction("tsql_num", (object v, string type) => N(v) == null ? null : SqlType.ToStore(SqlType.Parse(type), v), true);
        c.CreateFunction("db_name", () => dbName(), false);
        // Always 5, whichever database is current. SQL Server's DB_ID returns the id of the
        // current database.
        c.CreateFunction("db_id", () => 5L, true);
        // suser_sname always gives "sa" here, and user_name on the next line always gives "dbo",
        // whoever is logged in. SQL Server returns the actual login and database user.
        c.CreateFunction("suser_sname", () => "sa", true);
        c.CreateFunction("user_name", () => "dbo", true);
        c.CreateFunction("host_name", () => Environment.MachineName, true);
        // Always an empty string here. SQL Server's APP_NAME returns the application name the
        // client sent at login.
        c.CreateFunction("app_name", () => "", true);
        c.CreateFunction("serverproperty", (string p) => p.ToLowerInvariant() switch
        {
            "productversion" => "10.50.1600.1", "edition" => "Developer Edition (64-bit)", "engineedition" => "3",
            "servername" or "machinename" => "STANDIN", "productlevel" => "RTM", _ => null
        }, true);
    }
}
