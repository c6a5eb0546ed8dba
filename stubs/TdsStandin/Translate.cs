// SQL Server stand-in: turns one parsed T-SQL fragment into SQLite SQL, and infers the SQL Server
// type of expressions. The original token stream is re-emitted with edits registered on AST nodes;
// an edit may render its children (with their own edits) through E(), so rewrites nest.
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace TdsStandin;

using Cols = List<(string N, SqlType T)>;

sealed class Scope
{
    public Scope Up;
    public readonly List<(string Alias, string Table, Cols Cols)> Tabs = [];
    public Dictionary<string, QueryDerivedTable> Apply;
}

sealed class Tr : TSqlFragmentVisitor
{
    sealed class Edit { public int B; public Func<string> F; public bool Active; }

    readonly Session S;
    readonly Env Env;
    readonly IList<TSqlParserToken> T;
    readonly List<Edit>[] at;
    readonly Stack<Scope> scopes = new();
    public bool HasReturning;   // an OUTPUT clause became RETURNING ...
    public Cols Returning;      // ... with these columns (null for *)
    public string OutputInto;   // OUTPUT ... INTO this table (a table variable's temp table) instead of to the client
    public List<string> OutputIntoCols;

    public Tr(Session s, Env env, TSqlFragment f)
    {
        S = s; Env = env; T = f.ScriptTokenStream; at = new List<Edit>[T.Count];
        f.Accept(this);
    }

    Scope Cur => scopes.Count > 0 ? scopes.Peek() : null;

    void Add(TSqlFragment f, Func<string> fn)
    {
        if (f == null || f.FirstTokenIndex < 0) return;
        (at[f.FirstTokenIndex] ??= []).Add(new Edit { B = f.LastTokenIndex, F = fn });
    }

    public string E(TSqlFragment f) => f == null || f.FirstTokenIndex < 0 ? "" : Emit(f.FirstTokenIndex, f.LastTokenIndex);

    string Emit(int a, int b)
    {
        var sb = new StringBuilder();
        for (int i = a; i <= b;)
        {
            Edit best = null;
            if (at[i] != null) foreach (var e in at[i]) if (!e.Active && e.B <= b && (best == null || e.B > best.B)) best = e;
            if (best != null)
            {
                best.Active = true;
                try { sb.Append(best.F()); } finally { best.Active = false; }
                i = best.B + 1;
                continue;
            }
            var tk = T[i++];
            string x = tk.Text;
            if (tk.TokenType == TSqlTokenType.EndOfFile) continue;
            if (x.Length > 1 && x[0] is 'N' or 'n' && x[1] == '\'') x = x[1..];
            else if (tk.TokenType == TSqlTokenType.HexLiteral) x = "X'" + x[2..] + "'";
            sb.Append(x);
        }
        return sb.ToString();
    }

    // ---- names and types ----

    /// <summary>[dbo].[T] and T become T; a non-dbo schema X.T becomes X$T.</summary>
    public static string Map(SchemaObjectName n)
    {
        string schema = n.SchemaIdentifier?.Value, b = n.BaseIdentifier.Value;
        return schema == null || schema.Equals("dbo", StringComparison.OrdinalIgnoreCase) ? b : schema + "$" + b;
    }
    public static string Map(string dotted)
    {
        var parts = dotted.Split('.').Select(p => p.Trim().Trim('[', ']', '"')).ToArray();
        return parts.Length >= 2 && !parts[^2].Equals("dbo", StringComparison.OrdinalIgnoreCase) && parts[^2] != "" ? parts[^2] + "$" + parts[^1] : parts[^1];
    }

    public static SqlType TypeOf(DataTypeReference dt, int defLen = 1)
    {
        if (dt is SqlDataTypeReference s)
        {
            string name = s.SqlDataTypeOption.ToString();
            if (s.Parameters.Count > 0) name += "(" + string.Join(",", s.Parameters.Select(p => p.Value)) + ")";
            return SqlType.Parse(name, defLen) ?? throw new SqlErr(2715, $"Column, parameter, or variable: Cannot find data type {name}.");
        }
        return dt?.Name == null ? null : SqlType.Parse(dt.Name.BaseIdentifier.Value, defLen)
            ?? throw new SqlErr(2715, $"Column, parameter, or variable: Cannot find data type {dt.Name.BaseIdentifier.Value}.");
    }

    /// <summary>The CONVERT rewrite: the value x (of type src) as SQL Server type t.</summary>
    public static string Conv(SqlType t, string x, SqlType src, string style = "NULL") => t switch
    {
        null => x,
        { IsStr: true } when t.Len > 0 => $"substr(tsql_str({x}, '{src}', {style}), 1, {t.Len})",
        { IsStr: true } => $"tsql_str({x}, '{src}', {style})",
        { Name: "bit" } => $"tsql_bit({x})",
        { IsInt: true } => $"CAST({x} AS INTEGER)",
        { Name: "decimal" } => $"round(tsql_num({x}, 'float'), {t.Scale})",
        { Name: "money" or "smallmoney" } => $"round(tsql_num({x}, 'float'), 4)",
        { Name: "float" or "real" } => $"tsql_num({x}, 'float')",
        { IsDate: true } => $"tsql_dt({x}, '{t}')",
        { Name: "uniqueidentifier" } => $"upper({x})",
        { IsBin: true } => $"CAST({x} AS BLOB)",
        _ => x
    };

    // ---- scopes ----

    public Scope BuildScope(FromClause from, Scope up)
    {
        var s = new Scope { Up = up };
        if (from != null) foreach (var tr in from.TableReferences) AddRef(tr, s);
        return s;
    }

    public void AddRef(TableReference tr, Scope s)
    {
        switch (tr)
        {
            case NamedTableReference n:
                string m = Map(n.SchemaObject);
                s.Tabs.Add((n.Alias?.Value ?? n.SchemaObject.BaseIdentifier.Value, m, S.TableCols(m)));
                break;
            case QueryDerivedTable d:
                var cols = OutputCols(d.QueryExpression, s);
                if (cols != null && d.Columns.Count == cols.Count) cols = cols.Select((c, i) => (d.Columns[i].Value, c.T)).ToList();
                s.Tabs.Add((d.Alias?.Value ?? "", null, cols));
                break;
            case VariableTableReference v:
                s.Tabs.Add((v.Alias?.Value ?? v.Variable.Name, v.Variable.Name, Env.Tables.GetValueOrDefault(v.Variable.Name)));
                break;
            case JoinTableReference j: AddRef(j.FirstTableReference, s); AddRef(j.SecondTableReference, s); break;
            case JoinParenthesisTableReference p: AddRef(p.Join, s); break;
        }
    }

    /// <summary>Output columns (name, SQL Server type or null) of a query; null when a * can't be expanded.</summary>
    public Cols OutputCols(QueryExpression q, Scope up = null)
    {
        switch (q)
        {
            case QueryParenthesisExpression p: return OutputCols(p.QueryExpression, up);
            case BinaryQueryExpression b: return OutputCols(b.FirstQueryExpression, up);
            case QuerySpecification qs:
                var s = BuildScope(qs.FromClause, up);
                var res = new Cols();
                foreach (var el in qs.SelectElements)
                    switch (el)
                    {
                        case SelectScalarExpression se: res.Add((ColName(se), Infer(se.Expression, s))); break;
                        case SelectStarExpression st:
                            string q1 = st.Qualifier?.Identifiers.Last().Value;
                            foreach (var t in s.Tabs.Where(t => q1 == null || q1.Equals(t.Alias, StringComparison.OrdinalIgnoreCase)))
                                if (t.Cols == null) return null; else res.AddRange(t.Cols);
                            break;
                    }
                return res;
        }
        return null;
    }

    static string ColName(SelectScalarExpression se) =>
        se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression c && c.MultiPartIdentifier != null ? c.MultiPartIdentifier.Identifiers.Last().Value : "");

    SqlType Resolve(ColumnReferenceExpression c, Scope s)
    {
        var ids = c.MultiPartIdentifier?.Identifiers;
        if (ids == null || ids.Count == 0) return null;
        string col = ids[^1].Value, tab = ids.Count >= 2 ? ids[^2].Value : null;
        for (; s != null; s = s.Up)
            foreach (var t in s.Tabs)
            {
                if (tab != null && !tab.Equals(t.Alias, StringComparison.OrdinalIgnoreCase) && !tab.Equals(t.Table, StringComparison.OrdinalIgnoreCase)) continue;
                if (t.Cols == null) continue;
                foreach (var (n, ty) in t.Cols) if (n.Equals(col, StringComparison.OrdinalIgnoreCase)) return ty;
            }
        return null;
    }

    // ---- type inference (SQL Server's rules, as far as the project's SQL needs them) ----

    public SqlType Infer(ScalarExpression e) => Infer(e, Cur);

    public SqlType Infer(ScalarExpression e, Scope s)
    {
        switch (e)
        {
            case ColumnReferenceExpression c: return Resolve(c, s);
            case VariableReference v: return Env.Vars.TryGetValue(v.Name, out var var) ? var.T : null;
            case GlobalVariableExpression g:
                return g.Name.ToLowerInvariant() switch { "@@identity" => SqlType.Ident, "@@version" or "@@servername" => new SqlType("nvarchar", 300), "@@spid" => SqlType.SmallInt, _ => SqlType.Int };
            case IntegerLiteral i: return long.TryParse(i.Value, out var iv) && iv > int.MaxValue ? new SqlType("decimal", 0, i.Value.Length, 0) : SqlType.Int;
            case NumericLiteral n:
            {
                string d = n.Value.TrimStart('-', '+'); int dot = d.IndexOf('.'); int sc = dot < 0 ? 0 : d.Length - dot - 1;
                return new SqlType("decimal", 0, Math.Max(d.Replace(".", "").TrimStart('0').Length, sc), sc);
            }
            case RealLiteral: return SqlType.Float;
            case MoneyLiteral: return SqlType.Money;
            case StringLiteral sl: return new SqlType(sl.IsNational ? "nvarchar" : "varchar", Math.Max(sl.Value.Length, 1));
            case BinaryLiteral: return new SqlType("varbinary", -1);
            case ParenthesisExpression p: return Infer(p.Expression, s);
            case UnaryExpression u: return Infer(u.Expression, s);
            case BinaryExpression b: return Arith(b.BinaryExpressionType, Infer(b.FirstExpression, s), Infer(b.SecondExpression, s));
            case ConvertCall cv: return TypeOf(cv.DataType, 30);
            case CastCall ca: return TypeOf(ca.DataType, 30);
            case TryConvertCall tc: return TypeOf(tc.DataType, 30);
            case TryCastCall tca: return TypeOf(tca.DataType, 30);
            case SearchedCaseExpression sc: return Prec(sc.WhenClauses.Select(w => Infer(w.ThenExpression, s)).Append(Infer(sc.ElseExpression, s)));
            case SimpleCaseExpression sc: return Prec(sc.WhenClauses.Select(w => Infer(w.ThenExpression, s)).Append(Infer(sc.ElseExpression, s)));
            case CoalesceExpression co: return Prec(co.Expressions.Select(x => Infer(x, s)));
            case NullIfExpression ni: return Infer(ni.FirstExpression, s);
            case IIfCall ii: return Prec([Infer(ii.ThenExpression, s), Infer(ii.ElseExpression, s)]);
            case ScalarSubquery sq: return OutputCols(sq.QueryExpression, s)?.FirstOrDefault().T;
            case ParameterlessCall pc: return pc.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? SqlType.DateTime : new SqlType("nvarchar", 128);
            case FunctionCall f: return Func(f, s);
            case LeftFunctionCall lf: return StrOf(Infer(lf.Parameters[0], s));
            case RightFunctionCall rf: return StrOf(Infer(rf.Parameters[0], s));
        }
        return null;
    }

    SqlType Func(FunctionCall f, Scope s)
    {
        var ps = f.Parameters;
        SqlType A(int i) => ps.Count > i ? Infer(ps[i], s) : null;
        switch (f.FunctionName.Value.ToLowerInvariant())
        {
            case "count": case "len": case "charindex": case "datalength": case "patindex": case "datediff": case "datepart":
            case "year": case "month": case "day": case "isnumeric": case "object_id": case "db_id": case "ascii": case "unicode":
                return SqlType.Int;
            case "count_big": case "row_number": case "rank": case "dense_rank": case "ntile": return SqlType.BigInt;
            case "sum":
            {
                var t = A(0);
                return t == null ? null : t.Name switch
                {
                    "int" or "smallint" or "tinyint" or "bit" => SqlType.Int, "decimal" => new SqlType("decimal", 0, 38, t.Scale),
                    "money" or "smallmoney" => SqlType.Money, "real" or "float" => SqlType.Float, _ => t
                };
            }
            case "avg":
            {
                var t = A(0);
                return t == null ? null : t.Name switch
                {
                    "int" or "smallint" or "tinyint" or "bit" => SqlType.Int, "decimal" => new SqlType("decimal", 0, 38, Math.Max(t.Scale, 6)),
                    "money" or "smallmoney" => SqlType.Money, "real" or "float" => SqlType.Float, _ => t
                };
            }
            case "max": case "min": case "abs": case "round": case "floor": case "ceiling": case "nullif": return A(0);
            case "isnull": return A(0) ?? A(1);
            case "upper": case "lower": case "ltrim": case "rtrim": case "trim": case "substring":
            case "replace": case "reverse": case "stuff": case "replicate":
                return StrOf(A(0));
            case "space": return new SqlType("varchar", 8000);
            case "getdate": case "getutcdate": return SqlType.DateTime;
            case "sysdatetime": case "sysutcdatetime": return new SqlType("datetime2", 0, 0, 7);
            case "sysdatetimeoffset": case "todatetimeoffset": return new SqlType("datetimeoffset", 0, 0, 7);
            case "dateadd": { var t = A(2); return t != null && t.IsDate ? t : SqlType.DateTime; }
            case "eomonth": return new SqlType("date");
            case "newid": return SqlType.Guid;
            case "scope_identity": case "ident_current": return SqlType.Ident;
            case "power": return A(0)?.IsInt == true ? SqlType.Int : A(0);
            case "sqrt": case "square": case "log": case "log10": case "exp": case "rand": case "pi": return SqlType.Float;
            case "sign": return A(0);
            case "concat": return new SqlType("nvarchar", 4000);
            case "db_name": case "suser_sname": case "user_name": case "host_name": case "app_name": case "object_name":
            case "datename": case "serverproperty":
                return new SqlType("nvarchar", 128);
            default: return null;
        }
    }

    static SqlType StrOf(SqlType t) => t != null && t.IsStr ? (t.Name is "ntext" or "text" ? SqlType.NVarMax : t) : new SqlType("nvarchar", 4000);

    static SqlType Prec(IEnumerable<SqlType> types)
    {
        var ts = types.Where(t => t != null).ToList();
        if (ts.Count == 0) return null;
        if (ts.All(t => t.IsStr))
        {
            bool uni = ts.Any(t => t.IsUni); bool max = ts.Any(t => t.IsMax);
            return new SqlType(uni ? "nvarchar" : "varchar", max ? -1 : ts.Max(t => t.Len));
        }
        var top = ts.OrderByDescending(t => t.Rank).First();
        if (top.Name == "decimal")
        {
            var ds = ts.Where(t => t.IsInt || t.Name is "decimal" or "money" or "smallmoney").Select(t => t.Dec).ToList();
            int sc = ds.Max(d => d.s), ip = ds.Max(d => d.p - d.s);
            return new SqlType("decimal", 0, Math.Min(38, ip + sc), sc);
        }
        return top;
    }

    static SqlType Arith(BinaryExpressionType op, SqlType a, SqlType b)
    {
        if (a == null || b == null) return a ?? b;
        if (a.IsStr && b.IsStr)
        {
            if (op != BinaryExpressionType.Add) return a;
            bool uni = a.IsUni || b.IsUni; int lim = uni ? 4000 : 8000;
            return new SqlType(uni ? "nvarchar" : "varchar", a.IsMax || b.IsMax || a.Len + b.Len > lim ? -1 : a.Len + b.Len);
        }
        if (a.IsDate) return a;
        if (b.IsDate) return b;
        if (a.IsStr) return b;
        if (b.IsStr) return a;
        if (a.Name is "float" or "real" || b.Name is "float" or "real") return SqlType.Float;
        if (a.Name == "decimal" || b.Name == "decimal")
        {
            var (p1, s1) = a.Dec; var (p2, s2) = b.Dec;
            int p, s;
            switch (op)
            {
                case BinaryExpressionType.Multiply: p = p1 + p2 + 1; s = s1 + s2; break;
                case BinaryExpressionType.Divide: s = Math.Max(6, s1 + p2 + 1); p = p1 - s1 + s2 + s; break;
                case BinaryExpressionType.Modulo: s = Math.Max(s1, s2); p = Math.Min(p1 - s1, p2 - s2) + s; break;
                default: s = Math.Max(s1, s2); p = Math.Max(p1 - s1, p2 - s2) + s + 1; break;
            }
            if (p > 38) { s = Math.Max(Math.Min(s, 6), s - (p - 38)); p = 38; }
            return new SqlType("decimal", 0, p, s);
        }
        if (a.Name is "money" or "smallmoney" || b.Name is "money" or "smallmoney") return SqlType.Money;
        var t = a.Rank >= b.Rank ? a : b;
        return t.Name is "bit" or "tinyint" or "smallint" ? SqlType.Int : t;
    }

    // ---- edits ----

    public override void ExplicitVisit(QuerySpecification n)
    {
        scopes.Push(BuildScope(n.FromClause, Cur));
        // Only the row count of TOP is kept, and PERCENT and WITH TIES are never looked at. So TOP
        // (10) PERCENT returns at most 10 rows, where SQL Server would return a share of the rows,
        // or extra tied rows.
        if (n.TopRowFilter is { } top)
        {
            Add(top, () => "");
            Add(n, () => E(n) + " LIMIT " + E(top.Expression));
        }
        if (n.OffsetClause is { } off) Add(off, () => " LIMIT " + E(off.FetchExpression) + " OFFSET " + E(off.OffsetExpression));
        var cross = new List<string>();
        foreach (var j in n.FromClause?.TableReferences ?? []) Apply(j, cross);
        if (cross.Count > 0)
        {
            var ap = Cur.Apply;
            string Exists() => string.Join(" AND ", cross.Select(a => $"EXISTS (SELECT 1 FROM ({E(ap[a].QueryExpression)}) AS [{a}])"));
            if (n.WhereClause != null) Add(n.WhereClause.SearchCondition, () => $"({E(n.WhereClause.SearchCondition)}) AND " + Exists());
            else Add(n.FromClause, () => E(n.FromClause) + " WHERE " + Exists());
        }
        base.ExplicitVisit(n);
        scopes.Pop();
    }

    /// <summary>
    /// SQLite has no APPLY/LATERAL. An APPLY of a query that yields at most one row (TOP (1), or
    /// aggregates only) is dropped from FROM, and each reference to its columns becomes a correlated
    /// scalar subquery; CROSS APPLY also adds EXISTS(...) to WHERE.
    /// </summary>
    void Apply(TableReference t, List<string> cross)
    {
        if (t is UnqualifiedJoin u && u.UnqualifiedJoinType is UnqualifiedJoinType.CrossApply or UnqualifiedJoinType.OuterApply)
        {
            if (u.SecondTableReference is not QueryDerivedTable { QueryExpression: QuerySpecification qs } d || !(
                qs.TopRowFilter?.Expression is IntegerLiteral { Value: "1" } or ParenthesisExpression { Expression: IntegerLiteral { Value: "1" } }
                || qs.GroupByClause == null && qs.SelectElements.All(e => e is SelectScalarExpression { Expression: FunctionCall f }
                    && f.FunctionName.Value.ToLowerInvariant() is "count" or "count_big" or "sum" or "min" or "max" or "avg")))
                throw new SqlErr(40000, "The SQL Server stand-in supports CROSS/OUTER APPLY only of a query that returns one row (TOP (1) or aggregates).");
            (Cur.Apply ??= new(StringComparer.OrdinalIgnoreCase))[d.Alias.Value] = d;
            if (u.UnqualifiedJoinType == UnqualifiedJoinType.CrossApply) cross.Add(d.Alias.Value);
            Add(u, () => E(u.FirstTableReference));
            Apply(u.FirstTableReference, cross);
        }
        else if (t is JoinTableReference j) { Apply(j.FirstTableReference, cross); Apply(j.SecondTableReference, cross); }
        else if (t is JoinParenthesisTableReference p) Apply(p.Join, cross);
    }

    public override void Visit(ColumnReferenceExpression c)
    {
        var ids = c.MultiPartIdentifier?.Identifiers;
        if (ids == null || ids.Count < 2) return;
        string alias = ids[^2].Value;
        for (var s = Cur; s != null; s = s.Up)
            if (s.Apply != null && s.Apply.TryGetValue(alias, out var d))
            {
                Add(c, () => $"(SELECT [{alias}].[{ids[^1].Value}] FROM ({E(d.QueryExpression)}) AS [{alias}])");
                return;
            }
    }

    public override void ExplicitVisit(UpdateSpecification n)
    {
        var s = BuildScope(n.FromClause, Cur); AddRef(n.Target, s); scopes.Push(s);
        foreach (var sc in n.SetClauses.OfType<AssignmentSetClause>())
            if (sc.Column != null) Coerce(sc.NewValue, Resolve(sc.Column, s));
        Output(n, n.OutputClause, n.OutputIntoClause, s);
        base.ExplicitVisit(n); scopes.Pop();
    }

    public override void ExplicitVisit(DeleteSpecification n)
    {
        var s = BuildScope(n.FromClause, Cur); AddRef(n.Target, s); scopes.Push(s);
        Output(n, n.OutputClause, n.OutputIntoClause, s);
        int k = n.Target.FirstTokenIndex - 1;   // T-SQL allows DELETE t WHERE ..., SQLite needs FROM
        while (k > n.FirstTokenIndex && T[k].TokenType == TSqlTokenType.WhiteSpace) k--;
        if (T[k].TokenType != TSqlTokenType.From) Add(n.Target, () => "FROM " + E(n.Target));
        base.ExplicitVisit(n); scopes.Pop();
    }

    public override void ExplicitVisit(InsertSpecification n)
    {
        var s = new Scope { Up = Cur }; AddRef(n.Target, s);
        var cols = s.Tabs.FirstOrDefault().Cols;
        if (cols != null && n.InsertSource is ValuesInsertSource v && n.Columns.Count > 0)
            foreach (var row in v.RowValues)
                for (int i = 0; i < Math.Min(row.ColumnValues.Count, n.Columns.Count); i++)
                    Coerce(row.ColumnValues[i], Resolve(n.Columns[i], s));
        Output(n, n.OutputClause, n.OutputIntoClause, s);
        base.ExplicitVisit(n);
    }

    void Output(TSqlFragment spec, OutputClause oc, OutputIntoClause into, Scope s)
    {
        if (oc == null && into == null) return;
        var names = new List<string>(); Returning = []; HasReturning = true;
        if (into != null)
        {
            OutputInto = into.IntoTable switch
            {
                VariableTableReference v => v.Variable.Name, NamedTableReference t => Map(t.SchemaObject),
                _ => throw new SqlErr(40000, "The SQL Server stand-in supports OUTPUT INTO a table or table variable only.")
            };
            OutputIntoCols = into.IntoTableColumns.Select(c => c.MultiPartIdentifier.Identifiers.Last().Value).ToList();
            if (oc != null) throw new SqlErr(40000, "The SQL Server stand-in does not support OUTPUT together with OUTPUT INTO.");
            Add(into, () => "");
        }
        foreach (var el in (oc?.SelectColumns ?? into.SelectColumns))
            switch (el)
            {
                case SelectScalarExpression { Expression: ColumnReferenceExpression c } se:
                    // The inserted/deleted prefix is dropped and the bare column name goes to
                    // SQLite's RETURNING, which gives the row as it stands after the statement.
                    // For an UPDATE, deleted.X therefore yields the new value, where SQL Server
                    // yields the old one.
                    string col = c.MultiPartIdentifier.Identifiers.Last().Value, alias = se.ColumnName?.Value ?? col;
                    names.Add($"[{col}] AS [{alias}]"); Returning.Add((alias, Resolve(c, s)));
                    break;
                case SelectStarExpression:
                    names.Add("*"); Returning = null;
                    break;
                default: throw new SqlErr(40000, "The SQL Server stand-in supports only columns in OUTPUT.");
            }
        if (oc != null) Add(oc, () => "");
        Add(spec, () => E(spec) + " RETURNING " + string.Join(", ", names));
    }

    void Coerce(ScalarExpression x, SqlType t)
    {
        // Only date/time, uniqueidentifier and bit targets get a conversion. A value for any other
        // column type reaches SQLite unconverted, whereas SQL Server converts every assigned value
        // to the column's type.
        if (t == null || x is NullLiteral || !(t.IsDate || t.Name is "uniqueidentifier" or "bit")) return;
        var src = Infer(x);
        if (src != null && (src.IsDate && t.IsDate || src.Name == t.Name)) return;
        Add(x, () => Conv(t, E(x), src));
    }

    public override void Visit(NamedTableReference n)
    {
        string m = Map(n.SchemaObject);
        if (m.Equals("sys$databases", StringComparison.OrdinalIgnoreCase)) S.RefreshSysDatabases();
        Add(n, () => "[" + m + "]" + (n.Alias != null ? " AS [" + n.Alias.Value + "]" : ""));
    }

    /// <summary>A table variable is a temporary table of the session named like the variable (DECLARE @t TABLE).</summary>
    public override void Visit(VariableTableReference v)
    {
        if (!Env.Tables.ContainsKey(v.Variable.Name)) throw new SqlErr(1087, $"Must declare the table variable \"{v.Variable.Name}\".");
        Add(v, () => "[" + v.Variable.Name + "]" + (v.Alias != null ? " AS [" + v.Alias.Value + "]" : ""));
    }

    public override void Visit(SelectScalarExpression s)
    {
        if (s.ColumnName != null && s.ColumnName.FirstTokenIndex >= 0 && s.ColumnName.FirstTokenIndex < s.Expression.FirstTokenIndex)
            Add(s, () => E(s.Expression) + " AS [" + s.ColumnName.Value + "]");
    }

    public override void Visit(SelectSetVariable s) => Add(s, () => E(s.Expression));

    public override void Visit(FunctionCall f)
    {
        if (f.CallTarget != null) return;
        var ps = f.Parameters;
        switch (f.FunctionName.Value.ToLowerInvariant())
        {
            case "isnull": Add(f, () => $"ifnull({E(ps[0])}, {E(ps[1])})"); break;
            case "count_big": Add(f.FunctionName, () => "count"); break;
            // The table argument of IDENT_CURRENT is dropped, so it gives this session's last
            // inserted rowid from any table. SQL Server gives the last identity value of the named
            // table, from any session.
            case "scope_identity": case "ident_current": Add(f, () => "last_insert_rowid()"); break;
            case "datalength": { int uni = Infer(ps[0])?.IsUni == true ? 1 : 0; Add(f, () => $"tsql_datalength({E(ps[0])}, {uni})"); break; }
            case "object_id":
                // The rewrite yields 1 when a SQLite object or a stored procedure of that name
                // exists, and NULL otherwise, not the object's id as SQL Server does. So only
                // tests against NULL behave alike, and an argument that is not a string literal is
                // emitted unchanged.
                if (ps.Count > 0 && ps[0] is StringLiteral sl)
                {
                    string m = Map(sl.Value).Replace("'", "''");
                    Add(f, () => $"(SELECT 1 WHERE EXISTS(SELECT 1 FROM sqlite_master WHERE name = '{m}' COLLATE NOCASE) OR EXISTS(SELECT 1 FROM __tds_procs WHERE name = '{m}'))");
                }
                break;
        }
    }

    // LEFT and RIGHT are keywords: ScriptDom gives them their own nodes, not FunctionCall.
    public override void Visit(LeftFunctionCall f) => Add(f, () => $"substr({E(f.Parameters[0])}, 1, {E(f.Parameters[1])})");
    public override void Visit(RightFunctionCall f) => Add(f, () => $"tsql_right({E(f.Parameters[0])}, {E(f.Parameters[1])})");

    /// <summary>The datepart of DATEPART/DATEADD/DATEDIFF becomes a string for the SQLite functions.</summary>
    public override void Visit(IdentifierLiteral i) => Add(i, () => "'" + i.Value + "'");

    // ScriptDom leaves the EXISTS keyword outside the predicate's tokens: it is moved inside.
    public override void Visit(ExistsPredicate e)
    {
        int k = e.FirstTokenIndex - 1;
        while (k >= 0 && T[k].TokenType is TSqlTokenType.WhiteSpace or TSqlTokenType.MultilineComment or TSqlTokenType.SingleLineComment) k--;
        if (k < 0 || !T[k].Text.Equals("EXISTS", StringComparison.OrdinalIgnoreCase)) return;
        (at[k] ??= []).Add(new Edit { B = k, F = () => "" });
        Add(e, () => "EXISTS " + E(e.Subquery));
    }

    public override void Visit(ConvertCall c) => AddConv(c, c.DataType, c.Parameter, c.Style);
    public override void Visit(CastCall c) => AddConv(c, c.DataType, c.Parameter, null);
    public override void Visit(TryConvertCall c) => AddConv(c, c.DataType, c.Parameter, c.Style);
    public override void Visit(TryCastCall c) => AddConv(c, c.DataType, c.Parameter, null);

    void AddConv(TSqlFragment node, DataTypeReference dt, ScalarExpression x, ScalarExpression style)
    {
        // CAST/CONVERT to decimal or money ends in SQLite's round(), which yields a double. Digits
        // beyond double precision are lost, and a value too large for the declared precision
        // raises no error, while SQL Server keeps exact decimals and reports an arithmetic
        // overflow.
        SqlType t = TypeOf(dt, 30), src = Infer(x);
        Add(node, () => Conv(t, E(x), src, style == null ? "NULL" : E(style)));
    }

    public override void Visit(BinaryExpression b)
    {
        if (b.BinaryExpressionType == BinaryExpressionType.Add && Infer(b)?.IsStr == true)
            Add(b, () => $"({E(b.FirstExpression)}) || ({E(b.SecondExpression)})");
    }

    public override void Visit(BooleanComparisonExpression b)
    {
        DateLit(b.FirstExpression, b.SecondExpression); DateLit(b.SecondExpression, b.FirstExpression);
        Utc(b.FirstExpression, b.SecondExpression);
    }
    public override void Visit(BooleanTernaryExpression b)
    {
        DateLit(b.SecondExpression, b.FirstExpression); DateLit(b.ThirdExpression, b.FirstExpression);
        Utc(b.FirstExpression, b.SecondExpression, b.ThirdExpression);
    }

    /// <summary>datetimeoffset values compare as instants (SQL Server compares them in UTC), not as their text.</summary>
    void Utc(params ScalarExpression[] xs)
    {
        if (!xs.Any(x => Infer(x)?.Name == "datetimeoffset")) return;
        foreach (var x in xs) Add(x, () => $"tsql_utc({E(x)})");
    }

    void DateLit(ScalarExpression lit, ScalarExpression other)
    {
        if (lit is StringLiteral && Infer(other) is { IsDate: true } t) Add(lit, () => $"tsql_dt({E(lit)}, '{t}')");
    }

    public override void Visit(GlobalVariableExpression g)
    {
        // @@ERROR is always 0, @@SPID always 51 and @@FETCH_STATUS always -1, whatever happened in
        // the session; SQL Server reports the last error number, the session's id and the result
        // of the last FETCH.
        string r = g.Name.ToLowerInvariant() switch
        {
            "@@identity" => "last_insert_rowid()", "@@rowcount" => "@__rowcount", "@@trancount" => "@__trancount",
            "@@error" => "0", "@@spid" => "51", "@@version" => "'" + Session.Version + "'", "@@servername" => "'STANDIN'",
            "@@fetch_status" => "-1", _ => null
        };
        if (r != null) Add(g, () => r);
    }

    /// <summary>
    /// SYSTEM_USER is always 'sa' and every other parameterless call except CURRENT_TIMESTAMP is
    /// always 'dbo', whatever login the session used, while SQL Server returns the session's own
    /// names.
    /// </summary>
    public override void Visit(ParameterlessCall p) => Add(p, () => p.ParameterlessCallType switch
    {
        ParameterlessCallType.CurrentTimestamp => "getdate()", ParameterlessCallType.SystemUser => "'sa'", _ => "'dbo'"
    });
}
