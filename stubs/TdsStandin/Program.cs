// A stand-in for SQL Server, for this project's tests and local runs (SQL Server can't be installed
// here). It is a small TDS 7.4 server on 127.0.0.1 that speaks what Mono 6.8's SqlClient sends
// (PRELOGIN without encryption, LOGIN7, SQL batches, RPC sp_executesql and procedure calls by name,
// transaction manager requests) and runs the statements on SQLite, one file per catalog:
// <datadir>/<name>.db; master/tempdb live in memory. T-SQL is parsed with ScriptDom and rewritten for
// SQLite (Translate.cs); result columns carry the types SQL Server would give (a catalog of exact
// column types is kept in __tds_columns, procedures in __tds_procs). Not a SQL Server: only what the
// project's code sends is handled. Protocol notes: shared/notes/tds-standin.md.
//
// usage: dotnet stubs/TdsStandin/bin/TdsStandin.dll <port> <datadir> [logfile]
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace TdsStandin;

static class Server
{
    public static string DataDir;
    static StreamWriter log;
    public static long TranSeq;
    static int sessionSeq;
    /// <summary>Bumped when a catalog file is dropped or replaced, so sessions on it reopen.</summary>
    public static readonly ConcurrentDictionary<string, int> Gens = new();

    public static void Log(string s)
    {
        if (log == null) return;
        lock (log) { log.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {s}"); log.Flush(); }
    }

    static int Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("usage: TdsStandin <port> <datadir> [logfile]");
            return 2;
        }
        DataDir = Path.GetFullPath(args[1]);
        Directory.CreateDirectory(DataDir);
        if (args.Length > 2) log = new StreamWriter(File.Open(args[2], FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"TdsStandin listening on 127.0.0.1:{port}, data in {DataDir}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            int id = Interlocked.Increment(ref sessionSeq);
            new Thread(() => new Session(client, id).Run()) { IsBackground = true }.Start();
        }
    }
}

sealed partial class Session(TcpClient client, int id)
{
    public const string Version = "Microsoft SQL Server 2008 R2 (RTM) - 10.50.1600.1 (TdsStandin on SQLite)";
    readonly NetworkStream net = client.GetStream();
    int packetSize = 4096;
    Tds O = new();

    void Log(string s) => Server.Log($"[{id}] {s}");

    public void Run()
    {
        client.NoDelay = true;
        try
        {
            while (true)
            {
                var (type, status, payload) = ReadMessage();
                if (type < 0) break;
                if (!Handle(type, status, payload)) break;
            }
        }
        catch (IOException) { }
        catch (Exception e) { Log("session failed: " + e); }
        finally { Db?.Dispose(); client.Close(); }
    }

    (int type, int status, byte[] payload) ReadMessage()
    {
        var ms = new MemoryStream();
        var hdr = new byte[8];
        int type = -1, status = 0;
        for (bool first = true; ; first = false)
        {
            if (!ReadFull(hdr, 8)) return (-1, 0, null);
            if (first) { type = hdr[0]; status = hdr[1]; }
            int len = hdr[2] << 8 | hdr[3];
            var body = new byte[len - 8];
            if (!ReadFull(body, body.Length)) return (-1, 0, null);
            ms.Write(body);
            if ((hdr[1] & 1) != 0) return (type, status, ms.ToArray());
        }
    }

    bool ReadFull(byte[] b, int n)
    {
        for (int o = 0; o < n;)
        {
            int k = net.Read(b, o, n - o);
            if (k <= 0) return false;
            o += k;
        }
        return true;
    }

    void Send()
    {
        var data = O.Ms.ToArray();
        int max = packetSize - 8, id = 1;
        for (int o = 0; o < data.Length || o == 0; o += max)
        {
            int n = Math.Min(max, data.Length - o);
            bool last = o + n >= data.Length;
            var p = new byte[n + 8];
            p[0] = 4; p[1] = (byte)(last ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = (byte)id++;
            Array.Copy(data, o, p, 8, n);
            net.Write(p);
            if (last) break;
        }
        O = new Tds();
    }

    bool Handle(int type, int status, byte[] payload)
    {
        switch (type)
        {
            case 0x12: Prelogin(); return true;
            case 0x10: return Login(payload);
            case 0x01: Request(status, () => Batch(payload)); return true;
            case 0x03: Request(status, () => Rpc(payload)); return true;
            case 0x0E: Request(status, () => Tm(payload)); return true;
            // Attention is answered with a DONE carrying the attention flag (0x20), and nothing is
            // cancelled. Each request has already been answered before the next message is read,
            // whereas SQL Server stops the request that is running.
            case 0x06: O.Done(0xFD, 0x20, 0, 0); Send(); return true;
            default: Log($"unknown message type {type}"); return false;
        }
    }

    /// <summary>
    /// The client's PRELOGIN options are never read; every client gets the same reply, whereas SQL
    /// Server answers according to the options the client sent.
    /// </summary>
    void Prelogin()
    {
        // VERSION 10.50.1600, ENCRYPTION = NOT_SUP, INSTOPT, THREADID (empty), MARS off.
        byte[][] data = [[0x0A, 0x32, 0x06, 0x40, 0, 0], [2], [0], [], [0]];
        int off = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++) { O.U8(i); O.U8(off >> 8); O.U8(off); O.U8(0); O.U8(data[i].Length); off += data[i].Length; }
        O.U8(0xFF);
        foreach (var d in data) O.W.Write(d);
        Send();
    }

    bool Login(byte[] p)
    {
        packetSize = Math.Clamp(BitConverter.ToInt32(p, 8), 512, 32767);
        string Str(int at) => Encoding.Unicode.GetString(p, BitConverter.ToUInt16(p, at), BitConverter.ToUInt16(p, at + 2) * 2);
        // Only the user name and the database are taken from LOGIN7. The password is never read or
        // checked, so every login succeeds unless the database cannot be opened, whereas SQL
        // Server authenticates the user.
        string user = Str(40), db = Str(68);
        try { OpenDb(db); LoginDb = CurDb; }
        catch (Exception e)
        {
            Log($"login to '{db}' failed: {e.Message}");
            O.Message(true, 4060, 11, $"Cannot open database \"{db}\" requested by the login. The login failed.");
            O.Message(true, 18456, 14, $"Login failed for user '{user}'.");
            O.Done(0xFD, 2, 0, 0);
            int saved = packetSize; packetSize = 4096; Send(); packetSize = saved;
            return false;
        }
        Log($"login {user} db={CurDb}");
        O.EnvChange(1, CurDb, "master");
        O.Message(false, 5701, 0, $"Changed database context to '{CurDb}'.");
        O.EnvChangeBytes(7, Tds.Collation, []);
        O.EnvChange(2, "us_english", "");
        O.Message(false, 5703, 0, "Changed language setting to us_english.");
        O.Sized(0xAD, () => { O.U8(1); O.W.Write(new byte[] { 0x74, 0, 0, 4 }); O.BVar("Microsoft SQL Server"); O.W.Write(new byte[] { 10, 50, 6, 64 }); });
        O.EnvChange(4, packetSize.ToString(), "4096");
        O.Done(0xFD, 0, 0, 0);
        int ps = packetSize; packetSize = 4096; Send(); packetSize = ps;
        return true;
    }

    /// <summary>
    /// Only the total length of ALL_HEADERS is used, to skip past them. Their content, such as the
    /// transaction descriptor that SQL Server reads, is ignored.
    /// </summary>
    static int HeaderLength(byte[] p) => p.Length >= 4 ? BitConverter.ToInt32(p, 0) : 0;

    void Request(int status, Action body)
    {
        try
        {
            Refresh();
            if ((status & 0x08) != 0) ResetSession(false);
            else if ((status & 0x10) != 0) ResetSession(true);
            body();
            Checkpoint();
        }
        catch (Exception e)
        {
            var se = MapErr(e);
            Log($"error {se.Number}: {se.Message}");
            O.Message(true, se.Number, se.Class, se.Message);
            O.Done(0xFD, 2, 0, 0);
        }
        Send();
    }

    void Fail(Exception e, int doneToken)
    {
        var se = MapErr(e);
        Log($"error {se.Number}: {se.Message}" + (lastSql != null ? "\n  SQLite SQL: " + lastSql : "") + (se == e || e is SqliteException ? "" : "\n  " + e));
        O.Message(true, se.Number, se.Class, se.Message);
        O.Done(doneToken, 2, 0, 0);
    }

    void Batch(byte[] p)
    {
        lastSql = null;
        int h = HeaderLength(p);
        string sql = Encoding.Unicode.GetString(p, h, p.Length - h);
        Log("batch: " + sql);
        try { RunText(sql, new Env()); }
        catch (ReturnSignal) { }
        catch (Exception e) { Fail(e, 0xFD); return; }
        if (O.EndsWithDone()) O.ClearMore(); else O.Done(0xFD, 0, 0, 0);
    }

    void Rpc(byte[] p)
    {
        var r = new BinaryReader(new MemoryStream(p));
        r.BaseStream.Position = HeaderLength(p);
        int nameLen = r.ReadUInt16();
        // A procedure given by number is run only when the number is 10 (sp_executesql); any other
        // number becomes "#unsupported", whereas SQL Server also accepts its other numbered
        // procedures, such as sp_prepare.
        string proc = nameLen == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "#unsupported") : Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
        r.ReadUInt16();
        var ps = new List<(string Name, bool Out, SqlType T, object V)>();
        while (r.BaseStream.Position < p.Length)
        {
            int nl = r.ReadByte();
            string name = Encoding.Unicode.GetString(r.ReadBytes(nl * 2));
            bool output = (r.ReadByte() & 1) != 0;
            var (t, v) = TdsRead.Param(r);
            ps.Add((name, output, t, v));
        }
        var env = new Env { InProc = true };
        int rc = 0;
        lastSql = null;
        try
        {
            if (proc == "sp_executesql")
            {
                var decl = ParseDecl(ps.Count > 1 ? ps[1].V as string : null);
                foreach (var x in ps.Skip(2))
                {
                    var t = decl.GetValueOrDefault(x.Name) ?? x.T;
                    env.Vars[x.Name] = new Var { T = t, V = SqlType.ToStore(t, x.V) };
                }
                Log("rpc: " + ps[0].V + "  -- " + string.Join(", ", env.Vars.Select(v => $"{v.Key}={v.Value.V}")));
                try { RunText((string)ps[0].V, env); } catch (ReturnSignal) { }
            }
            else
            {
                Log("rpc proc: " + proc + " " + string.Join(", ", ps.Select(x => $"{x.Name}={x.V}")));
                var args = new List<Arg>();
                foreach (var x in ps)
                {
                    string n = x.Name == "" ? null : x.Name.StartsWith('@') ? x.Name : "@" + x.Name;
                    if (n != null) env.Vars[n] = new Var { T = x.T, V = SqlType.ToStore(x.T, x.V) };
                    args.Add(new Arg(n, SqlType.ToStore(x.T, x.V), x.Out ? n : null));
                }
                rc = CallProc(Tr.Map(proc), args, env);
            }
        }
        catch (Exception e) { Fail(e, 0xFE); return; }
        O.U8(0x79); O.I32(rc);
        for (int i = 0; i < ps.Count; i++)
        {
            if (!ps[i].Out) continue;
            string n = ps[i].Name.StartsWith('@') ? ps[i].Name : "@" + ps[i].Name;
            var v = env.Vars.GetValueOrDefault(n) ?? new Var { T = ps[i].T };
            O.U8(0xAC); O.U16(i); O.BVar(n); O.U8(1); O.I32(0); O.U16(1);
            O.TypeInfo(v.T); O.Value(v.T, SqlType.FromStore(v.T, v.V));
        }
        O.Done(0xFE, 0, 0, 0);
    }

    /// <summary>"@p0 int,@p1 nvarchar(4000),@RETURN_VALUE int output" to name -> type.</summary>
    static Dictionary<string, SqlType> ParseDecl(string decl)
    {
        var d = new Dictionary<string, SqlType>(StringComparer.OrdinalIgnoreCase);
        if (decl == null) return d;
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(decl, @"(@[\w@#$]+)\s+(\w+(\s*\([^)]*\))?)"))
            if (SqlType.Parse(m.Groups[2].Value) is { } t) d[m.Groups[1].Value] = t;
        return d;
    }

    void Tm(byte[] p)
    {
        var r = new BinaryReader(new MemoryStream(p));
        r.BaseStream.Position = HeaderLength(p);
        int req = r.ReadUInt16();
        Log($"tm request {req}");
        switch (req)
        {
            case 5: BeginTran(r.ReadByte()); break;
            case 7: case 8:
            {
                int nl = r.ReadByte(); r.ReadBytes(nl * 2);
                int flags = r.BaseStream.Position < p.Length ? r.ReadByte() : 0;
                if (InTran) { TranDepth = 1; if (req == 7) CommitTran(); else RollbackTran(); }
                if ((flags & 1) != 0) BeginTran();
                break;
            }
            default: throw new SqlErr(8509, "Distributed transactions are not supported by the SQL Server stand-in.");
        }
        O.Done(0xFD, 0, 0, 0);
    }
}
