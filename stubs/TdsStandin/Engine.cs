// SQL Server stand-in: runs parsed T-SQL statements on the session's SQLite connection: queries and
// DML through Tr, DDL and catalog bookkeeping, a small interpreter for procedure bodies
// (DECLARE/SET/IF/WHILE/RETURN/EXEC; table variables as temporary tables), databases as files (CREATE/DROP/USE/BACKUP/RESTORE) and
// transactions.
using System.Collections.Concurrent;
using System.Data;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace TdsStandin;

using Cols = List<(string N, SqlType T)>;

sealed class Var { public SqlType T; public object V; }
sealed class Env
{
    public readonly Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, Cols> Tables = new(StringComparer.OrdinalIgnoreCase);   // table variables
    public bool InProc;
    public int? Ret;
}
sealed record Arg(string Name, object Value, string OutVar);
sealed class ReturnSignal : Exception;
sealed class BreakSignal : Exception;

sealed partial class Session
{
    public SqliteConnection Db;
    string CurDb = "master", DbPath, LoginDb = "master";
    int gen;
    bool InTran, NoCount, dirty;
    int TranDepth;
    long tranId, rowCount;
    Dictionary<string, Cols> cat;
    long catVer = -1;
    bool catChecked;
    static readonly ConcurrentDictionary<string, ProcedureStatementBody> procCache = new();
    static readonly string[] MemoryDbs = ["", "master", "tempdb", "model", "msdb"];

    // ---- databases ----

    static string FindDb(string name)
    {
        name = name.Trim();
        if (name.IndexOfAny(['/', '\\', '\0']) >= 0 || name is "" or "." or "..") return null;
        return Directory.EnumerateFiles(Server.DataDir, "*.db")
            .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase));
    }

    void OpenDb(string name)
    {
        name = (name ?? "").Trim();
        bool mem = MemoryDbs.Contains(name.ToLowerInvariant());
        string path = mem ? null : FindDb(name) ?? throw new SqlErr(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
        Db?.Dispose();
        Db = Connect(path);
        CurDb = mem ? (name == "" ? "master" : name.ToLowerInvariant()) : Path.GetFileNameWithoutExtension(path);
        DbPath = path;
        gen = path == null ? 0 : Server.Gens.GetValueOrDefault(path);
        cat = null;
    }

    SqliteConnection Connect(string path)
    {
        var c = new SqliteConnection(path == null ? "Data Source=:memory:" : new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        c.Open();
        Udf.Register(c, () => CurDb);
        Exec(c, (path == null ? "" : "PRAGMA journal_mode=WAL; ") + "PRAGMA synchronous=OFF; PRAGMA busy_timeout=10000; " +
            "CREATE TABLE IF NOT EXISTS __tds_columns(tbl TEXT COLLATE NOCASE, col TEXT COLLATE NOCASE, type TEXT, ident INTEGER, nullable INTEGER, ord INTEGER);" +
            "CREATE TABLE IF NOT EXISTS __tds_procs(name TEXT PRIMARY KEY COLLATE NOCASE, def TEXT);");
        return c;
    }

    static void Exec(SqliteConnection c, string sql, params object[] args)
    {
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@a" + i, args[i] ?? DBNull.Value);
        cmd.ExecuteNonQuery();
    }
    void Exec(string sql, params object[] args) => Exec(Db, sql, args);
    object Scalar(string sql, params object[] args)
    {
        using var cmd = Db.CreateCommand();
        cmd.CommandText = sql;
        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@a" + i, args[i] ?? DBNull.Value);
        var v = cmd.ExecuteScalar();
        return v is DBNull ? null : v;
    }

    /// <summary>Before each request: reopen when the catalog file was replaced or dropped meanwhile.</summary>
    void Refresh()
    {
        if (DbPath == null || InTran || Server.Gens.GetValueOrDefault(DbPath) == gen) return;
        try { OpenDb(CurDb); } catch (SqlErr) { OpenDb("master"); }
    }

    void ResetSession(bool keepTran)
    {
        NoCount = false;
        if (!keepTran && InTran) { InTran = false; TranDepth = 0; if (!AutoCommit) Exec("ROLLBACK"); }
        if (!InTran && !CurDb.Equals(LoginDb, StringComparison.OrdinalIgnoreCase))
            try { OpenDb(LoginDb); } catch (SqlErr) { OpenDb("master"); }
    }

    bool AutoCommit => SQLitePCL.raw.sqlite3_get_autocommit(Db.Handle) != 0;

    void Checkpoint()
    {
        // Keeps the .db file complete after each write, so it can be copied as a file.
        if (dirty && !InTran && DbPath != null && AutoCommit) { Exec("PRAGMA wal_checkpoint(PASSIVE)"); dirty = false; }
    }

    static void Bump(string path)
    {
        Server.Gens.AddOrUpdate(path, 1, (_, g) => g + 1);
        SqliteConnection.ClearAllPools();
    }
    static void DeleteDbFiles(string path)
    {
        foreach (var f in new[] { path, path + "-wal", path + "-shm", path + "-journal" }) if (File.Exists(f)) File.Delete(f);
    }

    // ---- catalog ----

    public Cols TableCols(string table)
    {
        if (!catChecked)
        {
            long v = (long)Scalar("PRAGMA schema_version");
            if (cat == null || v != catVer)
            {
                cat = new(StringComparer.OrdinalIgnoreCase);
                using var cmd = Db.CreateCommand();
                cmd.CommandText = "SELECT tbl, col, type FROM __tds_columns ORDER BY tbl, ord";
                using var r = cmd.ExecuteReader();
                while (r.Read())
                {
                    if (!cat.TryGetValue(r.GetString(0), out var cols)) cat[r.GetString(0)] = cols = [];
                    cols.Add((r.GetString(1), SqlType.Parse(r.GetString(2))));
                }
                catVer = v;
            }
            catChecked = true;
        }
        return cat.GetValueOrDefault(table);
    }

    void SaveCols(string table, IEnumerable<(string N, SqlType T, bool Ident, bool Nullable)> cols, bool append = false)
    {
        if (!append) Exec("DELETE FROM __tds_columns WHERE tbl = @a0", table);
        int ord = Convert.ToInt32(Scalar("SELECT count(*) FROM __tds_columns WHERE tbl = @a0", table));
        foreach (var c in cols)
            if (c.T != null) Exec("INSERT INTO __tds_columns VALUES (@a0, @a1, @a2, @a3, @a4, @a5)", table, c.N, c.T.ToString(), c.Ident ? 1 : 0, c.Nullable ? 1 : 0, ord++);
        cat = null; catChecked = false;
    }

    // ---- running T-SQL ----

    static TSqlScript Parse(string sql)
    {
        var f = new TSql160Parser(true).Parse(new StringReader(sql), out var errs);
        if (errs.Count > 0)
        {
            var e = errs[0];
            throw new SqlErr(102, e.Message.StartsWith("Incorrect syntax") ? e.Message : $"Incorrect syntax near line {e.Line}: {e.Message}");
        }
        return (TSqlScript)f;
    }

    void RunText(string sql, Env env)
    {
        foreach (var b in Parse(sql).Batches) RunList(b.Statements, env);
    }

    void RunList(IEnumerable<TSqlStatement> list, Env env)
    {
        foreach (var st in list) Run(st, env);
    }

    void Done(Env env, int curcmd, long? count) =>
        O.Done(env.InProc ? 0xFF : 0xFD, 1 | (count.HasValue && !NoCount ? 0x10 : 0), curcmd, count ?? 0);

    string lastSql;   // for the log when a statement fails

    SqliteCommand Cmd(string sql, Env env)
    {
        lastSql = sql;
        var c = Db.CreateCommand();
        c.CommandText = sql;
        foreach (var (k, v) in env.Vars) c.Parameters.AddWithValue(k, v.V ?? DBNull.Value);
        c.Parameters.AddWithValue("@__rowcount", rowCount);
        c.Parameters.AddWithValue("@__trancount", InTran ? TranDepth : 0);
        return c;
    }

    void Run(TSqlStatement st, Env env)
    {
        catChecked = false;
        if (st is not SelectStatement) dirty = true;
        switch (st)
        {
            case SelectStatement { QueryExpression: QuerySpecification q } when q.SelectElements.Any(e => e is SelectSetVariable):
                AssignSelect(q, env); break;
            case SelectStatement s:
                if (s.Into != null) throw new SqlErr(40000, "The SQL Server stand-in does not support SELECT INTO.");
                var tr = new Tr(this, env, s);
                Query(tr.E(s), env, tr.OutputCols(s.QueryExpression), 0xC1);
                break;
            case InsertStatement or UpdateStatement or DeleteStatement:
            {
                var t = new Tr(this, env, st);
                int curcmd = st is InsertStatement ? 0xC3 : st is DeleteStatement ? 0xC4 : 0xC5;
                if (t.OutputInto != null) OutputInto(t, t.E(st), env, curcmd);
                else if (t.HasReturning) Query(t.E(st), env, t.Returning, curcmd);
                else
                {
                    using var c = Cmd(t.E(st), env);
                    rowCount = c.ExecuteNonQuery();
                    Log($"  {rowCount} row(s)");
                    Done(env, curcmd, rowCount);
                }
                break;
            }
            case TruncateTableStatement t:
            {
                string n = Tr.Map(t.TableName);
                Exec($"DELETE FROM [{n}]");
                if (Scalar("SELECT 1 FROM sqlite_master WHERE name = 'sqlite_sequence'") != null) Exec("DELETE FROM sqlite_sequence WHERE name = @a0 COLLATE NOCASE", n);
                Done(env, 0, null);
                break;
            }
            case UseStatement u:
            {
                string old = CurDb;
                if (InTran) throw new SqlErr(40000, "The SQL Server stand-in cannot change database inside a transaction.");
                OpenDb(u.DatabaseName.Value);
                O.EnvChange(1, CurDb, old);
                O.Message(false, 5701, 0, $"Changed database context to '{CurDb}'.");
                Done(env, 0, null);
                break;
            }
            case CreateDatabaseStatement c:
            {
                string n = c.DatabaseName.Value;
                if (FindDb(n) != null || MemoryDbs.Contains(n.ToLowerInvariant())) throw new SqlErr(1801, $"Database '{n}' already exists. Choose a different database name.");
                if (n.IndexOfAny(['/', '\\', '\0']) >= 0) throw new SqlErr(40000, $"Invalid database name '{n}'.");
                string path = Path.Combine(Server.DataDir, n + ".db");
                Bump(path);
                Connect(path).Dispose();
                Done(env, 0, null);
                break;
            }
            case DropDatabaseStatement d:
                foreach (var n in d.Databases)
                {
                    string path = FindDb(n.Value);
                    if (path == null) { if (d.IsIfExists) continue; throw new SqlErr(3701, $"Cannot drop the database '{n.Value}', because it does not exist or you do not have permission."); }
                    // Only this session's own database counts as in use here. SQL Server raises
                    // 3702 when any connection is using the database.
                    if (path == DbPath) throw new SqlErr(3702, $"Cannot drop database \"{n.Value}\" because it is currently in use.");
                    Bump(path); DeleteDbFiles(path);
                }
                Done(env, 0, null);
                break;
            case BackupDatabaseStatement b: Backup(b, env); break;
            case RestoreStatement r: Restore(r, env); break;
            case CreateTableStatement ct: CreateTable(ct, env); Done(env, 0, null); break;
            case AlterTableAddTableElementStatement a:
            {
                string n = Tr.Map(a.SchemaObjectName);
                foreach (var col in a.Definition.ColumnDefinitions)
                {
                    var (sql, info) = ColumnSql(col, env, false, false);
                    Exec($"ALTER TABLE [{n}] ADD COLUMN {sql}");
                    SaveCols(n, [info], true);
                }
                foreach (var dc in a.Definition.TableConstraints.OfType<DefaultConstraintDefinition>()) AddDefault(n, dc, env);
                Done(env, 0, null);   // other constraints (keys, foreign keys, checks) are not kept
                break;
            }
            case DropTableStatement d:
                foreach (var o in d.Objects)
                {
                    string n = Tr.Map(o);
                    if (d.IsIfExists) Exec($"DROP TABLE IF EXISTS [{n}]"); else Exec($"DROP TABLE [{n}]");
                    Exec("DELETE FROM __tds_columns WHERE tbl = @a0", n);
                }
                Done(env, 0, null);
                break;
            case ViewStatementBody v: CreateView(v, env); Done(env, 0, null); break;
            case DropViewStatement d:
                foreach (var o in d.Objects)
                {
                    string n = Tr.Map(o);
                    Exec($"DROP VIEW {(d.IsIfExists ? "IF EXISTS " : "")}[{n}]");
                    Exec("DELETE FROM __tds_columns WHERE tbl = @a0", n);
                }
                Done(env, 0, null);
                break;
            case ProcedureStatementBody p:
            {
                string n = Tr.Map(p.ProcedureReference.Name);
                if (p is CreateProcedureStatement && Scalar("SELECT 1 FROM __tds_procs WHERE name = @a0", n) != null)
                    throw new SqlErr(2714, $"There is already an object named '{n}' in the database.");
                var toks = p.ScriptTokenStream;
                string def = string.Concat(Enumerable.Range(p.FirstTokenIndex, p.LastTokenIndex - p.FirstTokenIndex + 1).Select(i => toks[i].Text));
                // ALTER PROCEDURE on a missing procedure creates it here through INSERT OR
                // REPLACE. SQL Server raises an error for an unknown procedure instead.
                Exec("INSERT OR REPLACE INTO __tds_procs(name, def) VALUES (@a0, @a1)", n, def);
                Done(env, 0, null);
                break;
            }
            case DropProcedureStatement d:
                // A procedure that does not exist is skipped without error, with or without IF
                // EXISTS. SQL Server raises error 3701 unless IF EXISTS is given.
                foreach (var o in d.Objects) Exec("DELETE FROM __tds_procs WHERE name = @a0", Tr.Map(o));
                Done(env, 0, null);
                break;
            case CreateIndexStatement ci:
            {
                string t = Tr.Map(ci.OnName);
                string cols = string.Join(", ", ci.Columns.Select(c => "[" + c.Column.MultiPartIdentifier.Identifiers.Last().Value + "]"));
                // SQL Server raises an error when an index of that name already exists on the
                // table, but IF NOT EXISTS makes a repeated CREATE INDEX do nothing here. The name
                // is prefixed with the table because SQLite index names must be unique across the
                // whole database, not per table.
                Exec($"CREATE {(ci.Unique ? "UNIQUE " : "")}INDEX IF NOT EXISTS [{t}${ci.Name.Value}] ON [{t}] ({cols})");
                Done(env, 0, null);
                break;
            }
            case ExecuteStatement e: Execute(e, env); break;
            case DeclareVariableStatement d:
                foreach (var v in d.Declarations)
                {
                    var t = Tr.TypeOf(v.DataType, 1);
                    // Declaring a variable a second time replaces it here, whereas SQL Server
                    // rejects a name already declared in the batch.
                    env.Vars[v.VariableName.Value] = new Var { T = t, V = v.Value == null ? null : SqlType.ToStore(t, Eval(v.Value, env)) };
                }
                break;
            case DeclareTableVariableStatement dt:
            {
                // a temporary table of the session, made again by each DECLARE (so once per batch)
                string n = dt.Body.VariableName.Value;
                var cols = dt.Body.Definition.ColumnDefinitions.Select(c => ColumnSql(c, env, false, false)).ToList();
                Exec($"DROP TABLE IF EXISTS temp.[{n}]");
                Exec($"CREATE TEMP TABLE [{n}] ({string.Join(", ", cols.Select(c => c.Sql))})");
                env.Tables[n] = cols.Select(c => (c.Info.N, c.Info.T)).ToList();
                break;
            }
            case SetVariableStatement s:
            {
                var v = env.Vars.GetValueOrDefault(s.Variable.Name) ?? throw new SqlErr(137, $"Must declare the scalar variable \"{s.Variable.Name}\".");
                object x = Eval(s.Expression, env);
                if (s.AssignmentKind == AssignmentKind.AddEquals)
                    x = v.V is string || x is string ? string.Concat(v.V, x) : v.V == null || x == null ? null : Convert.ToDouble(v.V) + Convert.ToDouble(x);
                else if (s.AssignmentKind == AssignmentKind.SubtractEquals)
                    x = v.V == null || x == null ? null : Convert.ToDouble(v.V) - Convert.ToDouble(x);
                v.V = SqlType.ToStore(v.T, x);
                break;
            }
            case IfStatement i:
                if (Cond(i.Predicate, env)) Run(i.ThenStatement, env);
                else if (i.ElseStatement != null) Run(i.ElseStatement, env);
                break;
            case WhileStatement w:
                for (int guard = 0; Cond(w.Predicate, env); guard++)
                {
                    // After a million iterations the loop fails with error 40000; SQL Server sets
                    // no such cap.
                    if (guard > 1_000_000) throw new SqlErr(40000, "WHILE loop ran away.");
                    try { Run(w.Statement, env); } catch (BreakSignal) { break; }
                }
                break;
            case BreakStatement: throw new BreakSignal();
            case BeginEndBlockStatement b: RunList(b.StatementList.Statements, env); break;
            case ReturnStatement r:
                if (r.Expression != null) env.Ret = Convert.ToInt32(Eval(r.Expression, env) ?? 0L);
                throw new ReturnSignal();
            case TryCatchStatement tc:
                try { RunList(tc.TryStatements.Statements, env); }
                catch (Exception e) when (e is not ReturnSignal and not BreakSignal) { MapErr(e); RunList(tc.CatchStatements.Statements, env); }
                break;
            case RaiseErrorStatement re:
            {
                string msg = Convert.ToString(Eval(re.FirstParameter, env));
                int sev = Convert.ToInt32(Eval(re.SecondParameter, env) ?? 16L);
                // The message is used as given: printf-style arguments, the state and a numeric
                // message id are not applied. The error number is always 50000, and severities
                // above 16 are lowered to 16. SQL Server formats the text and keeps the given
                // severity.
                if (sev <= 10) O.Message(false, 50000, sev, msg); else throw new SqlErr(50000, msg, (byte)Math.Min(sev, 16));
                break;
            }
            case ThrowStatement th:
                // A THROW without arguments raises error 50000 with the text "error" here. In SQL
                // Server it rethrows the error caught by the enclosing CATCH block.
                throw new SqlErr(th.ErrorNumber == null ? 50000 : Convert.ToInt32(Eval(th.ErrorNumber, env)), th.Message == null ? "error" : Convert.ToString(Eval(th.Message, env)));
            case PrintStatement p: O.Message(false, 0, 0, Convert.ToString(Eval(p.Expression, env))); break;
            case BeginTransactionStatement: BeginTran(); break;
            case CommitTransactionStatement: CommitTran(); break;
            case RollbackTransactionStatement:
                if (!InTran) throw new SqlErr(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                RollbackTran(); break;
            case PredicateSetStatement ps:
                if (ps.Options.HasFlag(SetOptions.NoCount)) NoCount = ps.IsOn;
                break;
            // These SET statements change nothing here. SET ROWCOUNT does not limit rows. SET
            // IDENTITY_INSERT is not needed, since an explicit value for an INTEGER PRIMARY KEY
            // column is accepted anyway, whereas SQL Server rejects one while IDENTITY_INSERT is
            // OFF.
            case SetTransactionIsolationLevelStatement or SetIdentityInsertStatement or SetRowCountStatement or SetCommandStatement
                or SetStatisticsStatement or SetUserStatement:
                break;
            case AlterTableStatement or AlterDatabaseStatement or CreateLoginStatement or AlterLoginStatement or DropLoginStatement or UserStatement or DropUserStatement
                or GrantStatement or DenyStatement or RevokeStatement or CreateSchemaStatement or AlterSchemaStatement or DropSchemaStatement
                or AlterAuthorizationStatement or RoleStatement or DropRoleStatement or DbccStatement or CheckpointStatement
                or CreateStatisticsStatement or UpdateStatisticsStatement or DropStatisticsStatement or DropIndexStatement
                or AlterIndexStatement or DropFunctionStatement:
                Done(env, 0, null); break;   // accepted as no-ops (constraints, logins, users, rights, options)
            default:
                throw new SqlErr(40000, $"The SQL Server stand-in does not support {st.GetType().Name}.");
        }
    }

    object Eval(ScalarExpression e, Env env)
    {
        if (e is VariableReference v)
            return (env.Vars.GetValueOrDefault(v.Name) ?? throw new SqlErr(137, $"Must declare the scalar variable \"{v.Name}\".")).V;
        var tr = new Tr(this, env, e);
        using var c = Cmd("SELECT " + tr.E(e), env);
        var r = c.ExecuteScalar();
        return r is DBNull ? null : r;
    }

    bool Cond(BooleanExpression b, Env env)
    {
        var tr = new Tr(this, env, b);
        using var c = Cmd("SELECT CASE WHEN " + tr.E(b) + " THEN 1 ELSE 0 END", env);
        return Convert.ToInt64(c.ExecuteScalar()) == 1;
    }

    void AssignSelect(QuerySpecification q, Env env)
    {
        var tr = new Tr(this, env, q);
        using var c = Cmd(tr.E(q), env);
        using var r = c.ExecuteReader();
        var vars = q.SelectElements.Select(e => e is SelectSetVariable s ? s.Variable.Name : null).ToList();
        rowCount = 0;
        while (r.Read())
        {
            rowCount++;
            for (int i = 0; i < vars.Count; i++)
                if (vars[i] != null)
                {
                    var v = env.Vars.GetValueOrDefault(vars[i]) ?? throw new SqlErr(137, $"Must declare the scalar variable \"{vars[i]}\".");
                    v.V = SqlType.ToStore(v.T, r.IsDBNull(i) ? null : r.GetValue(i));
                }
        }
    }

    /// <summary>Runs a query and sends its rows with the SQL Server types of its columns.</summary>
    void Query(string sql, Env env, Cols cols, int curcmd)
    {
        using var c = Cmd(sql, env);
        using var r = c.ExecuteReader();
        int n = r.FieldCount;
        var types = new SqlType[n];
        var names = new string[n];
        DataTable schema = null;
        bool mapped = cols != null && cols.Count == n;
        for (int i = 0; i < n; i++)
        {
            names[i] = mapped ? cols[i].N : r.GetName(i);
            types[i] = mapped ? cols[i].T : null;
            if (types[i] != null) continue;
            try
            {
                schema ??= r.GetSchemaTable();
                if (schema.Rows[i]["BaseTableName"] is string bt && schema.Rows[i]["BaseColumnName"] is string bc)
                    types[i] = TableCols(bt)?.FirstOrDefault(x => x.N.Equals(bc, StringComparison.OrdinalIgnoreCase)).T;
            }
            catch (Exception) { }
            types[i] ??= SqlType.Parse(r.GetDataTypeName(i) is var dn && dn is "INTEGER" or "REAL" or "TEXT" or "BLOB" ? "" : dn);
            if (names[i].StartsWith("COUNT(", StringComparison.OrdinalIgnoreCase) && !mapped) names[i] = "";
        }
        var rows = new List<object[]>();
        while (r.Read())
        {
            var a = new object[n];
            r.GetValues(a);
            rows.Add(a);
        }
        for (int i = 0; i < n; i++)
        {
            if (types[i] != null) continue;
            var v = rows.Select(x => x[i]).FirstOrDefault(x => x is not DBNull);
            types[i] = v switch
            {
                long l => l is >= int.MinValue and <= int.MaxValue ? SqlType.Int : SqlType.BigInt,
                double => SqlType.Float, byte[] => new SqlType("varbinary", -1), null => SqlType.Int, _ => SqlType.NVarMax
            };
        }
        O.U8(0x81); O.U16(n);
        // Each column's flags word has the nullable bit (0x01) set, so every column is announced
        // as nullable, even one defined NOT NULL, which SQL Server would report as non-nullable.
        for (int i = 0; i < n; i++) { O.I32(0); O.U16(0x09); O.TypeInfo(types[i]); O.BVar(names[i]); }
        foreach (var row in rows)
        {
            O.U8(0xD1);
            for (int i = 0; i < n; i++) O.Value(types[i], SqlType.FromStore(types[i], row[i]));
        }
        rowCount = rows.Count;
        Log($"  {rows.Count} row(s) of {string.Join(", ", types.Select(t => t.ToString()))}");
        Done(env, curcmd, rows.Count);
    }

    /// <summary>INSERT/UPDATE/DELETE ... OUTPUT ... INTO table: the RETURNING rows go into that table.</summary>
    void OutputInto(Tr t, string sql, Env env, int curcmd)
    {
        var rows = new List<object[]>();
        using (var c = Cmd(sql, env))
        using (var r = c.ExecuteReader())
            while (r.Read()) { var a = new object[r.FieldCount]; r.GetValues(a); rows.Add(a); }
        var into = t.OutputIntoCols.Count > 0 ? t.OutputIntoCols
            : (env.Tables.GetValueOrDefault(t.OutputInto) ?? TableCols(t.OutputInto) ?? throw new SqlErr(208, $"Invalid object name '{t.OutputInto}'.")).Select(x => x.N).ToList();
        int k = Math.Min(into.Count, rows.FirstOrDefault()?.Length ?? 0);
        foreach (var row in rows)
            Exec($"INSERT INTO [{t.OutputInto}] ({string.Join(", ", into.Take(k).Select(x => $"[{x}]"))}) VALUES ({string.Join(", ", Enumerable.Range(0, k).Select(i => "@a" + i))})",
                row.Take(k).Select(x => x is DBNull ? null : x).ToArray());
        rowCount = rows.Count;
        Log($"  {rows.Count} row(s) into {t.OutputInto}");
        Done(env, curcmd, rows.Count);
    }

    public void RefreshSysDatabases()
    {
        Exec("CREATE TEMP TABLE IF NOT EXISTS [sys$databases](name TEXT COLLATE NOCASE, database_id INTEGER, state INTEGER DEFAULT 0); DELETE FROM temp.[sys$databases];");
        var names = new List<string> { "master", "tempdb", "model", "msdb" };
        names.AddRange(Directory.EnumerateFiles(Server.DataDir, "*.db").Select(Path.GetFileNameWithoutExtension).Order());
        for (int i = 0; i < names.Count; i++) Exec("INSERT INTO temp.[sys$databases](name, database_id) VALUES (@a0, @a1)", names[i], i + 1);
    }

    // ---- DDL ----

    (string Sql, (string N, SqlType T, bool Ident, bool Nullable) Info) ColumnSql(ColumnDefinition col, Env env, bool rowid, bool inPk, bool auto = false)
    {
        string name = col.ColumnIdentifier.Value;
        var t = Tr.TypeOf(col.DataType, 1);
        bool ident = col.IdentityOptions != null;
        bool notNull = inPk || ident || col.Constraints.OfType<NullableConstraintDefinition>().Any(n => !n.Nullable)
                       || col.Constraints.OfType<UniqueConstraintDefinition>().Any(u => u.IsPrimaryKey);
        var sb = new StringBuilder($"[{name}] ");
        if (rowid) sb.Append(auto ? "INTEGER PRIMARY KEY AUTOINCREMENT" : "INTEGER PRIMARY KEY");
        else
        {
            sb.Append(t.IsMax && !t.IsBin ? "nvarchar" : t.ToString().Replace("(max)", ""));
            if (notNull) sb.Append(" NOT NULL");
        }
        var def = col.DefaultConstraint?.Expression ?? col.Constraints.OfType<DefaultConstraintDefinition>().FirstOrDefault()?.Expression;
        if (def != null) sb.Append(" DEFAULT (").Append(Tr.Conv(t, new Tr(this, env, def).E(def), null)).Append(')');
        else if (t.Name == "uniqueidentifier" && notNull) sb.Append(" DEFAULT (newid())");   // models mark such columns IsDbGenerated
        if (t.IsStr) sb.Append(" COLLATE NOCASE");
        if (!rowid && col.Constraints.OfType<UniqueConstraintDefinition>().Any(u => !u.IsPrimaryKey)) sb.Append(" UNIQUE");
        if (col.ComputedColumnExpression != null) throw new SqlErr(40000, "The SQL Server stand-in does not support computed columns.");
        return (sb.ToString(), (name, t, ident, !notNull));
    }

    void CreateTable(CreateTableStatement ct, Env env)
    {
        string name = Tr.Map(ct.SchemaObjectName);
        if (Scalar("SELECT 1 FROM sqlite_master WHERE name = @a0 COLLATE NOCASE", name) != null)
            throw new SqlErr(2714, $"There is already an object named '{name}' in the database.");
        var def = ct.Definition;
        var pk = def.TableConstraints.OfType<UniqueConstraintDefinition>().FirstOrDefault(u => u.IsPrimaryKey)?.Columns
            .Select(c => c.Column.MultiPartIdentifier.Identifiers.Last().Value).ToList()
            ?? def.ColumnDefinitions.Where(c => c.Constraints.OfType<UniqueConstraintDefinition>().Any(u => u.IsPrimaryKey)).Select(c => c.ColumnIdentifier.Value).ToList();
        // An IDENTITY column becomes SQLite's INTEGER PRIMARY KEY AUTOINCREMENT; a primary key on
        // other columns is kept as UNIQUE. A lone integer primary key without IDENTITY becomes a
        // plain INTEGER PRIMARY KEY: explicit values work as before, and an omitted value is
        // generated instead of failing (LINQ models here often say IsDbGenerated where the DbType
        // that CreateDatabase uses lacks IDENTITY).
        var identCol = def.ColumnDefinitions.FirstOrDefault(c => c.IdentityOptions != null);
        var rowidCol = identCol == null && pk.Count == 1 ? def.ColumnDefinitions.FirstOrDefault(c =>
            c.ColumnIdentifier.Value.Equals(pk[0], StringComparison.OrdinalIgnoreCase) && Tr.TypeOf(c.DataType) is { } t
            && (t.IsInt && t.Name != "bit" || t.Name == "decimal" && t.Scale == 0)) : null;
        var parts = new List<string>();
        var infos = new List<(string, SqlType, bool, bool)>();
        foreach (var col in def.ColumnDefinitions)
        {
            bool inPk = pk.Contains(col.ColumnIdentifier.Value, StringComparer.OrdinalIgnoreCase);
            var (sql, info) = ColumnSql(col, env, col == identCol || col == rowidCol, inPk, col == identCol);
            parts.Add(sql); infos.Add(info);
        }
        var keyCol = identCol ?? rowidCol;
        var keyCols = pk.Where(c => keyCol == null || pk.Count > 1 || !c.Equals(keyCol.ColumnIdentifier.Value, StringComparison.OrdinalIgnoreCase)).ToList();
        if (keyCols.Count > 0) parts.Add((keyCol == null ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", keyCols.Select(c => $"[{c}]")) + ")");
        foreach (var u in def.TableConstraints.OfType<UniqueConstraintDefinition>().Where(u => !u.IsPrimaryKey))
            parts.Add("UNIQUE (" + string.Join(", ", u.Columns.Select(c => $"[{c.Column.MultiPartIdentifier.Identifiers.Last().Value}]")) + ")");
        string temp = name.StartsWith('#') ? "TEMP " : "";
        Exec($"CREATE {temp}TABLE [{name}] (\n  {string.Join(",\n  ", parts)}\n)");
        SaveCols(name, infos);
    }

    /// <summary>
    /// ALTER TABLE t ADD [CONSTRAINT c] DEFAULT (x) FOR col: SQLite can't alter a column, but a
    /// default may be changed by editing the table's CREATE text (a documented writable_schema use).
    /// </summary>
    void AddDefault(string table, DefaultConstraintDefinition dc, Env env)
    {
        string col = dc.Column?.Value ?? throw new SqlErr(40000, "DEFAULT constraint without FOR column.");
        string sql = (string)Scalar("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @a0 COLLATE NOCASE", table)
            ?? throw new SqlErr(4902, $"Cannot find the object \"{table}\" because it does not exist or you do not have permissions.");
        var t = TableCols(table)?.FirstOrDefault(c => c.N.Equals(col, StringComparison.OrdinalIgnoreCase)).T;
        string def = Tr.Conv(t, new Tr(this, env, dc.Expression).E(dc.Expression), null);
        var m = System.Text.RegularExpressions.Regex.Match(sql, @"\[" + System.Text.RegularExpressions.Regex.Escape(col) + @"\] [A-Za-z0-9_]+(\([^)]*\))?", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        if (!m.Success) throw new SqlErr(1752, $"Column '{col}' in table '{table}' is invalid for creating a default constraint.");
        // the rest of this column's definition: up to a ',' or ')' outside parentheses and quotes
        int end = m.Index + m.Length, depth = 0;
        for (bool q = false; end < sql.Length && (q || depth > 0 || sql[end] is not (',' or ')')); end++)
            if (sql[end] == '\'') q = !q; else if (!q && sql[end] == '(') depth++; else if (!q && sql[end] == ')') depth--;
        string rest = sql[(m.Index + m.Length)..end];
        int d0 = rest.IndexOf(" DEFAULT (", StringComparison.Ordinal);
        if (d0 >= 0)   // replace the old default: its parenthesised expression ends where depth returns to 0
        {
            int i = d0 + 10, dd = 1;
            for (bool q = false; i < rest.Length && dd > 0; i++)
                if (rest[i] == '\'') q = !q; else if (!q && rest[i] == '(') dd++; else if (!q && rest[i] == ')') dd--;
            rest = rest.Remove(d0, i - d0);
        }
        sql = sql[..(m.Index + m.Length)] + " DEFAULT (" + def + ")" + rest + sql[end..];
        long v = (long)Scalar("PRAGMA schema_version");
        Exec("PRAGMA writable_schema = ON; UPDATE sqlite_master SET sql = @a0 WHERE type = 'table' AND name = @a1 COLLATE NOCASE; PRAGMA writable_schema = OFF;", sql, table);
        Exec($"PRAGMA schema_version = {v + 1}");
        cat = null;
    }

    void CreateView(ViewStatementBody v, Env env)
    {
        string name = Tr.Map(v.SchemaObjectName);
        var tr = new Tr(this, env, v.SelectStatement);
        string sel = tr.E(v.SelectStatement).Trim().TrimEnd(';');
        var cols = tr.OutputCols(v.SelectStatement.QueryExpression);
        // ALTER VIEW of a view that does not exist creates it here, since the drop uses IF EXISTS.
        // SQL Server reports an invalid object name.
        if (v is not CreateViewStatement) Exec($"DROP VIEW IF EXISTS [{name}]");
        string colList = v.Columns.Count > 0 ? "(" + string.Join(", ", v.Columns.Select(c => $"[{c.Value}]")) + ")" : "";
        Exec($"CREATE VIEW [{name}]{colList} AS {sel}");
        if (cols != null)
        {
            if (v.Columns.Count == cols.Count) cols = cols.Select((c, i) => (v.Columns[i].Value, c.T)).ToList();
            SaveCols(name, cols.Select(c => (c.N, c.T, false, true)));
        }
    }

    // ---- procedures ----

    void Execute(ExecuteStatement es, Env env)
    {
        var spec = es.ExecuteSpecification;
        if (spec.ExecutableEntity is ExecutableStringList sl)
        {
            RunText(string.Concat(sl.Strings.Select(s => Convert.ToString(Eval(s, env)))), new Env { InProc = env.InProc });
            return;
        }
        var pr = (ExecutableProcedureReference)spec.ExecutableEntity;
        string name = Tr.Map(pr.ProcedureReference.ProcedureReference.Name);
        var args = pr.Parameters.Select(p => new Arg(p.Variable?.Name, p.ParameterValue is DefaultLiteral ? null : Eval(p.ParameterValue, env),
            p.IsOutput ? (p.ParameterValue as VariableReference)?.Name : null)).ToList();
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var inner = new Env { InProc = true };
            var decl = args.Count > 1 ? Convert.ToString(args[1].Value) : null;
            var types = System.Text.RegularExpressions.Regex.Matches(decl ?? "", @"(@\w+)\s+(\w+(\s*\([^)]*\))?)").ToDictionary(m => m.Groups[1].Value, m => SqlType.Parse(m.Groups[2].Value), StringComparer.OrdinalIgnoreCase);
            // Only named values become variables. Positional values after the declaration string,
            // which SQL Server accepts, are dropped, and OUTPUT parameters are never copied back
            // to the caller's variables.
            foreach (var a in args.Skip(2).Where(a => a.Name != null))
                inner.Vars[a.Name] = new Var { T = types.GetValueOrDefault(a.Name), V = a.Value };
            RunText(Convert.ToString(args[0].Value), inner);
        }
        else
        {
            int rc = CallProc(name, args, env);
            if (spec.Variable != null && env.Vars.TryGetValue(spec.Variable.Name, out var rv)) rv.V = (long)rc;
        }
        Done(env, 0xE0, null);
    }

    int CallProc(string name, List<Arg> args, Env caller)
    {
        var def = (string)Scalar("SELECT def FROM __tds_procs WHERE name = @a0", name);
        if (def == null)
        {
            // An unknown procedure named sp_ or xp_ returns 0 without running anything. SQL Server
            // raises error 2812 for it, as for any other missing procedure.
            if (name.StartsWith("sp_", StringComparison.OrdinalIgnoreCase) || name.StartsWith("xp_", StringComparison.OrdinalIgnoreCase)) return 0;
            throw new SqlErr(2812, $"Could not find stored procedure '{name}'.");
        }
        var body = procCache.GetOrAdd(def, d => (ProcedureStatementBody)Parse(d).Batches[0].Statements[0]);
        var env = new Env { InProc = true };
        var positional = args.Where(a => a.Name == null).ToList();
        var bound = new List<(Arg A, string P)>();
        for (int i = 0; i < body.Parameters.Count; i++)
        {
            var p = body.Parameters[i];
            string pn = p.VariableName.Value;
            var t = Tr.TypeOf(p.DataType, 1);
            var a = args.FirstOrDefault(x => pn.Equals(x.Name, StringComparison.OrdinalIgnoreCase)) ?? (i < positional.Count ? positional[i] : null);
            object v = a != null ? a.Value
                : p.Value != null ? Eval(p.Value, env)
                : p.Modifier == ParameterModifier.Output ? null
                : throw new SqlErr(201, $"Procedure or function '{name}' expects parameter '{pn}', which was not supplied.");
            env.Vars[pn] = new Var { T = t, V = SqlType.ToStore(t, v) };
            if (a?.OutVar != null) bound.Add((a, pn));
        }
        bool noCount = NoCount;   // SET NOCOUNT inside a procedure ends with it
        try { RunList(body.StatementList?.Statements ?? [], env); }
        catch (ReturnSignal) { }
        finally { NoCount = noCount; }
        foreach (var (a, pn) in bound)
            if (caller.Vars.TryGetValue(a.OutVar, out var cv)) cv.V = SqlType.ToStore(cv.T, env.Vars[pn].V);
        return env.Ret ?? 0;
    }

    // ---- BACKUP / RESTORE: copies of the catalog's .db file ----

    string DevicePath(IList<DeviceInfo> devices, Env env) =>
        Convert.ToString(Eval(devices.FirstOrDefault()?.PhysicalDevice ?? throw new SqlErr(3206, "No backup device given."), env));

    void Backup(BackupDatabaseStatement b, Env env)
    {
        string db = b.DatabaseName.Value, path = DevicePath(b.Devices, env);
        string src = FindDb(db) ?? throw new SqlErr(911, $"Database '{db}' does not exist. Make sure that the name is entered correctly.");
        if (Path.GetDirectoryName(Path.GetFullPath(path)) is { } dir) Directory.CreateDirectory(dir);
        if (File.Exists(path)) File.Delete(path);
        // The backup file is a SQLite copy made by VACUUM INTO, not a SQL Server backup set, and
        // an existing file is replaced. Options such as INIT or DIFFERENTIAL are not read, whereas
        // SQL Server appends a backup set to an existing file unless INIT or FORMAT is given.
        using (var c = Connect(src)) Exec(c, "VACUUM INTO @a0", path);
        Log($"backup {db} -> {path}");
        O.Message(false, 3014, 0, $"BACKUP DATABASE successfully processed (stand-in copy of {db}).");
        Done(env, 0, null);
    }

    void Restore(RestoreStatement r, Env env)
    {
        string db = r.DatabaseName.Value, path = DevicePath(r.Devices, env);
        if (!File.Exists(path)) throw new SqlErr(3201, $"Cannot open backup device '{path}'. Operating system error 2(The system cannot find the file specified.).");
        string target = FindDb(db) ?? Path.Combine(Server.DataDir, db + ".db");
        if (target == DbPath) throw new SqlErr(3101, "Exclusive access could not be obtained because the database is in use.");
        Bump(target);
        // No REPLACE option is checked, so an existing database file of that name is always
        // overwritten. SQL Server refuses to restore over a database from a different backup
        // without WITH REPLACE. The backup must be a .db copy such as BACKUP above makes.
        File.Copy(path, target + ".restoring", true);
        DeleteDbFiles(target);
        File.Move(target + ".restoring", target);
        Log($"restore {db} <- {path}");
        O.Message(false, 3014, 0, $"RESTORE DATABASE successfully processed (stand-in copy into {db}).");
        Done(env, 0, null);
    }

    // ---- transactions ----

    /// <summary>
    /// Read-uncommitted transactions (the app's no-lock scopes) start DEFERRED, so they never wait
    /// for a writer; others take SQLite's write lock at once (IMMEDIATE), so concurrent
    /// read-then-write transactions queue up instead of failing on a stale snapshot.
    /// </summary>
    void BeginTran(int iso = 2)
    {
        if (InTran) { TranDepth++; return; }
        Exec(iso == 1 ? "BEGIN" : "BEGIN IMMEDIATE");
        InTran = true; TranDepth = 1;
        tranId = Interlocked.Increment(ref Server.TranSeq);
        O.EnvChangeBytes(8, BitConverter.GetBytes(tranId), []);
    }

    void CommitTran()
    {
        if (!InTran) throw new SqlErr(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--TranDepth > 0) return;
        EndTran("COMMIT", 9);
    }

    void RollbackTran() => EndTran("ROLLBACK", 10);

    void EndTran(string sql, int envType)
    {
        InTran = false; TranDepth = 0;
        try { if (!AutoCommit) Exec(sql); }
        finally { O.EnvChangeBytes(envType, [], BitConverter.GetBytes(tranId)); }
        dirty = true;   // a commit from the client (TM request) runs no statement
    }

    // ---- errors ----

    static SqlErr MapErr(Exception e)
    {
        if (e is SqlErr s) return s;
        string m = e.Message;
        if (e is SqliteException se)
        {
            string detail = m.Contains(": '") ? m[(m.IndexOf(": '", StringComparison.Ordinal) + 3)..].TrimEnd('.').TrimEnd('\'') : m;
            string after = detail.Split("failed: ").Last().Trim();
            string tbl = after.Split('.')[0], col = after.Contains('.') ? after.Split('.')[1] : after;
            switch (se.SqliteExtendedErrorCode)
            {
                // Constraint names are made up from the table (PK_table, UQ_table) because
                // SQLite's message names only columns. SQL Server names the real constraint and
                // appends the duplicate key value.
                case 1555: return new SqlErr(2627, $"Violation of PRIMARY KEY constraint 'PK_{tbl}'. Cannot insert duplicate key in object 'dbo.{tbl}'.", 14);
                case 2067: return new SqlErr(2627, $"Violation of UNIQUE KEY constraint 'UQ_{tbl}'. Cannot insert duplicate key in object 'dbo.{tbl}'.", 14);
                case 1299: return new SqlErr(515, $"Cannot insert the value NULL into column '{col}', table 'dbo.{tbl}'; column does not allow nulls. INSERT fails.");
                case 787: case 275: return new SqlErr(547, $"The statement conflicted with a constraint on table 'dbo.{tbl}'.");
            }
            if (se.SqliteErrorCode is 5 or 6) return new SqlErr(1205, "Transaction was deadlocked on lock resources with another process (SQLite busy). Rerun the transaction.", 13);
            if (m.Contains("no such table")) return new SqlErr(208, $"Invalid object name '{detail.Split(' ').Last().Replace("main.", "")}'.");
            if (m.Contains("no such column")) return new SqlErr(207, $"Invalid column name '{detail.Split(' ').Last()}'.");
            if (m.Contains("no such function")) return new SqlErr(195, $"'{detail.Split(' ').Last()}' is not a recognized built-in function name.");
            if (m.Contains("already exists")) return new SqlErr(2714, $"There is already an object named '{detail.Split(' ')[1].Trim('[', ']')}' in the database.");
            if (m.Contains("syntax error")) return new SqlErr(102, "Incorrect syntax (SQLite: " + detail + ").");
            if (e.InnerException is SqlErr inner) return inner;
            return new SqlErr(50000, "SQLite: " + detail);
        }
        if (m.StartsWith("Must add values for the following parameters"))
            return new SqlErr(137, $"Must declare the scalar variable \"{m.Split(':').Last().Trim().Split(',')[0]}\".");
        if (e.InnerException is SqlErr ie) return ie;
        return new SqlErr(50000, e.GetType().Name + ": " + m);
    }
}
