// Stands in for SQL Server: a small TDS server on PostgreSQL for the oDoct site, not a general T-SQL engine.
// This file: one client connection's state (its own PostgreSQL connection, transaction, options) and the
// small interpreter that runs a batch: variables, IF/ELSE, WHILE, BEGIN/END, transactions; each plain
// statement is rewritten (TSql.cs) and run on PostgreSQL, and its results go back as TDS tokens.
using System.Globalization;
using System.Text.RegularExpressions;
using Npgsql;

namespace OdoctSqlServer;

public sealed class Var { public string PgType; public object Value; public string Table; }

public sealed class Session : IDisposable
{
    public static string ConnString;
    readonly NpgsqlConnection pg;
    readonly int spid;
    int tranDepth; long tranId; static long tranSeq;
    bool noCount, fmtOnly;
    long rowCount;
    readonly HashSet<string> identityInsert = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, List<string>> nonIdCols = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, (string sp, string type)> ddl = new();

    // per batch
    Dictionary<string, Var> vars;
    Dictionary<string, string> spell;
    TdsWriter w;
    bool returned, brk, cont;

    public Session(int spid)
    {
        this.spid = spid;
        pg = new NpgsqlConnection(ConnString); pg.Open();
        using var c = new NpgsqlCommand("SELECT lname, spelling, dtype FROM tsql_names", pg);
        using var r = c.ExecuteReader();
        while (r.Read()) ddl[r.GetString(0)] = (r.GetString(1), r.IsDBNull(2) ? null : r.GetString(2));
    }
    public void Dispose() { try { pg.Dispose(); } catch { } }

    public static string Msg(Exception e) => e is PostgresException pe ? pe.MessageText : e.Message;

    public void Reset()
    {
        if (tranDepth > 0) { try { Exec("ROLLBACK"); } catch { } tranDepth = 0; }
        try { Exec("DISCARD TEMP"); } catch { }
        noCount = fmtOnly = false; identityInsert.Clear();
    }

    void Exec(string sql) { using var c = new NpgsqlCommand(sql, pg); c.ExecuteNonQuery(); }

    /// <summary>Runs sql on PostgreSQL; inside a transaction a failed statement is rolled back alone (as SQL Server does).</summary>
    static readonly bool trace = Environment.GetEnvironmentVariable("ODOCT_TDS_TRACE") == "1";
    T Run<T>(string sql, Func<NpgsqlCommand, T> f)
    {
        for (int n = 0; ; n++)
        {
            try { return RunOnce(sql, f); }
            catch (PostgresException e) when (n < 16 && UnionFix(ref sql, e)) { }
        }
    }

    // UNION of a string and a number column: SQL Server converts to the type of higher precedence; PostgreSQL refuses.
    // The item PostgreSQL points at is cast to the earlier branches' kind (number → text, string → numeric) and the statement retried.
    static readonly Regex ItemEnd = new(@"\G\s(AS|FROM|UNION|WHERE|ORDER|GROUP)\b", RegexOptions.IgnoreCase);
    static bool UnionFix(ref string sql, PostgresException e)
    {
        var m = Regex.Match(e.MessageText, "^UNION types (.+) and (.+) cannot be matched$");
        if (e.SqlState != "42804" || !m.Success || e.Position <= 0 || e.Position > sql.Length) return false;
        static bool Str(string t) => t is "text" or "character varying" or "character" or "unknown";
        static bool Num(string t) => t is "integer" or "smallint" or "bigint" or "numeric" or "real" or "double precision";
        string a = m.Groups[1].Value, b = m.Groups[2].Value, to;
        if (Str(a) && Num(b)) to = "text"; else if (Num(a) && Str(b)) to = "numeric"; else return false;
        int start = e.Position - 1, i = start, depth = 0;
        for (; i < sql.Length; i++)
        {
            char c = sql[i];
            if (c == '"' && depth == 0 && i > start) break; // alias without AS
            if (c == '\'' || c == '"') { int j = sql.IndexOf(c, i + 1); while (j > 0 && j + 1 < sql.Length && sql[j + 1] == c) j = sql.IndexOf(c, j + 2); if (j < 0) return false; i = j; continue; }
            if (c == '(') depth++;
            else if (c == ')') { if (depth-- == 0) break; }
            else if (depth == 0 && (c == ',' || ItemEnd.IsMatch(sql, i))) break;
        }
        sql = sql.Substring(0, start) + "CAST((" + sql.Substring(start, i - start) + ") AS " + to + ")" + sql.Substring(i);
        return true;
    }

    T RunOnce<T>(string sql, Func<NpgsqlCommand, T> f)
    {
        if (pg.FullState != System.Data.ConnectionState.Open) { pg.Close(); pg.Open(); tranDepth = 0; }
        if (trace) Console.Error.WriteLine("[" + spid + "] " + sql);
        bool sp = tranDepth > 0;
        if (sp) Exec("SAVEPOINT tsql_stmt");
        try
        {
            using var c = new NpgsqlCommand(sql, pg);
            var r = f(c);
            if (sp) Exec("RELEASE SAVEPOINT tsql_stmt");
            return r;
        }
        catch (PostgresException)
        {
            if (sp) { try { Exec("ROLLBACK TO SAVEPOINT tsql_stmt"); Exec("RELEASE SAVEPOINT tsql_stmt"); } catch { } }
            throw;
        }
    }
    object Scalar(string sql) { var v = Run(sql, c => c.ExecuteScalar()); return v is DBNull ? null : v; }

    // ------------------------------------------------ batch
    public void Batch(string text, Dictionary<string, Var> preset, TdsWriter writer)
    {
        w = writer; vars = preset ?? new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
        spell = new Dictionary<string, string>(); returned = brk = cont = false;
        try
        {
            var toks = Lexer.Tokenize(text);
            Translator.CollectSpellings(toks, spell);
            foreach (var s in new Parser(toks).ParseAll()) { Run(s); if (returned) break; }
            if (!w.InProc) w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e)
        {
            if (e is not (PostgresException or TSqlException)) Console.Error.WriteLine("[" + spid + "] " + e);
            LastError = Msg(e);
            // Every PostgreSQL failure goes out as number 50000 and every interpreter error as
            // 102, whatever the cause, and the whole batch stops at the first one; SQL Server
            // sends each error's own number and continues the batch after most statement-level
            // errors.
            w.Message(true, e is PostgresException ? 50000 : e is TSqlException ? 102 : 50000, LastError);
            w.Done(w.InProc ? (byte)0xFF : (byte)0xFD, (ushort)(TdsWriter.ERROR | (w.InProc ? TdsWriter.MORE : 0)), 0, 0);
        }
        finally
        {
            foreach (var v in vars.Values) if (v.Table != null) try { Run("DROP TABLE IF EXISTS " + Lexer.QuoteLower(v.Table), c => c.ExecuteNonQuery()); } catch { }
        }
    }

    /// <summary>--load: runs a piece of a script; throws on failure.</summary>
    public void Load(string text)
    {
        LastError = null; Batch(text, null, new TdsWriter());
        if (LastError != null) throw new TSqlException(LastError);
    }
    string LastError;
    public object LoadScalar(string sql) => Scalar(sql);

    void RunList(List<Stmt> l) { foreach (var s in l) { Run(s); if (returned || brk || cont) return; } }

    void Run(Stmt s)
    {
        switch (s.Kind)
        {
            case "BLOCK": RunList(s.Body); break;
            case "IF":
                if (Cond(s.Toks)) Run(s.Then); else if (s.Else != null) Run(s.Else);
                break;
            case "WHILE":
                // The loop stops silently after 1,000,000 passes, even while its condition still
                // holds; SQL Server puts no cap on WHILE.
                for (int guard = 0; guard < 1000000 && !returned && Cond(s.Toks); guard++)
                {
                    Run(s.Then); cont = false;
                    if (brk) { brk = false; break; }
                }
                break;
            case "TRY":
                try { RunList(s.Body); }
                catch (Exception e) when (e is PostgresException or TSqlException) { RunList(s.Catch); }
                break;
            case "DECLARE":
                if (s.TableDef != null)
                {
                    string name = s.Var;
                    Run("DROP TABLE IF EXISTS " + Lexer.QuoteLower(name), c => c.ExecuteNonQuery());
                    var def = new List<Tok> { Translator.W("CREATE"), Translator.W("TABLE"), new Tok(TokenKind.QIdent, name) }; def.AddRange(s.TableDef);
                    Run(Lexer.Emit(Translator.CreateTable(def, 3, new Dictionary<string, (string, string)>(), true)), c => c.ExecuteNonQuery());
                    vars[name] = new Var { Table = name };
                }
                else
                {
                    var v = new Var { PgType = Translator.MapType(s.Type) }; vars[s.Var] = v;
                    if (s.Toks != null) Assign(v, s.Toks);
                }
                break;
            case "SETVAR": Assign(GetVar(s.Var), s.Toks); break;
            case "SETOPT": SetOption(s.Toks); break;
            case "TRAN": Tran(s.Op, s.Var, w); break;
            case "PRINT":
                w.Message(false, 0, Scalar("SELECT CAST((" + Sql(s.Toks) + ") AS text)")?.ToString() ?? "", 0);
                break;
            // RETURN here takes no value: any expression after it is not evaluated, and no return
            // status is sent, unlike SQL Server's RETURN with an integer.
            case "RETURN": returned = true; break;
            case "BREAK": brk = true; break;
            case "CONTINUE": cont = true; break;
            case "SIMPLE": Simple(s.Toks); break;
        }
    }

    Var GetVar(string name) => vars.TryGetValue(name, out var v) ? v : throw new TSqlException("Must declare the scalar variable \"" + name + "\".");

    string Sql(List<Tok> toks) => Lexer.Emit(Translator.Translate(Subst(toks), this));

    bool Cond(List<Tok> toks) => Convert.ToInt32(Scalar("SELECT CASE WHEN (" + Sql(toks) + ") THEN 1 ELSE 0 END")) == 1;

    void Assign(Var v, List<Tok> expr) => v.Value = Scalar("SELECT CAST((" + Sql(expr) + ") AS " + v.PgType + ")");

    List<Tok> Subst(List<Tok> toks)
    {
        var o = new List<Tok>(toks.Count);
        for (int i = 0; i < toks.Count; i++)
        {
            var t = toks[i];
            // [db].[dbo].name, db..name, dbo.name → name
            if (t.K is TokenKind.Word or TokenKind.QIdent && t.S.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i + 1 < toks.Count && toks[i + 1].Is("."))
            { if (o.Count >= 2 && o[^1].Is(".") && o[^2].K is TokenKind.Word or TokenKind.QIdent) o.RemoveRange(o.Count - 2, 2); i++; continue; }
            if (t.Is(".") && i + 1 < toks.Count && toks[i + 1].Is(".") && o.Count > 0 && o[^1].K is TokenKind.Word or TokenKind.QIdent) { o.RemoveAt(o.Count - 1); i++; continue; }
            if (t.K != TokenKind.Var) { o.Add(t); continue; }
            if (t.S.StartsWith("@@"))
            {
                string g = t.S[2..].ToUpperInvariant();
                // @@ERROR is always 0 and @@VERSION and @@SERVERNAME are fixed strings; in SQL
                // Server @@ERROR holds the number of the last statement's error, or 0 after
                // success. Any other @@ name throws here, though SQL Server knows more of them.
                o.Add(Translator.R(g switch
                {
                    "ROWCOUNT" => rowCount.ToString(CultureInfo.InvariantCulture),
                    "IDENTITY" => "tsql_identity()",
                    "ERROR" => "0",
                    "TRANCOUNT" => tranDepth.ToString(CultureInfo.InvariantCulture),
                    "SPID" => spid.ToString(CultureInfo.InvariantCulture),
                    "VERSION" => "'Microsoft SQL Server stand-in (oDoct) on PostgreSQL'",
                    "SERVERNAME" => "'ODOCT'",
                    _ => throw new TSqlException("Unsupported global variable " + t.S)
                }));
                continue;
            }
            var v = GetVar(t.S);
            o.Add(v.Table != null ? new Tok(TokenKind.QIdent, v.Table) : Translator.R(Literal(v.Value, v.PgType)));
        }
        return o;
    }

    static string Literal(object v, string type)
    {
        string s = v switch
        {
            null => "NULL",
            string str => Lexer.Lit(str) + "::text",
            DateTime d => "'" + d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'",
            DateOnly d => "'" + d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'",
            bool b => b ? "1" : "0",
            Guid g => "'" + g + "'",
            TimeSpan ts => "'" + ts + "'",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => Lexer.Lit(v.ToString())
        };
        return "(" + s + "::" + type + ")";
    }

    void SetOption(List<Tok> t)
    {
        if (t.Count < 2) return;
        bool on = t[^1].Is("ON");
        switch (t[0].U)
        {
            case "NOCOUNT": noCount = on; break;
            case "FMTONLY": fmtOnly = on; break;
            case "IDENTITY_INSERT":
                {
                    string table = t[^2].S;
                    if (on) identityInsert.Add(table);
                    else { identityInsert.Remove(table); Scalar("SELECT tsql_sync_identity(" + Lexer.Lit(table.ToLowerInvariant()) + ")"); }
                    break;
                }
        }
    }

    public void Tran(string op, string name, TdsWriter wr)
    {
        switch (op)
        {
            case "BEGIN":
                if (tranDepth++ == 0) { Exec("BEGIN"); tranId = Interlocked.Increment(ref tranSeq); wr.EnvTran(8, tranId); }
                break;
            case "COMMIT":
                if (tranDepth == 0) throw new TSqlException("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                if (--tranDepth == 0) { Exec("COMMIT"); wr.EnvTran(9, tranId); }
                break;
            case "ROLLBACK":
                if (name != null && tranDepth > 0 && !name.StartsWith('@')) { Exec("ROLLBACK TO SAVEPOINT " + Lexer.QuoteLower(name)); break; }
                if (tranDepth == 0) throw new TSqlException("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                tranDepth = 0; Exec("ROLLBACK"); wr.EnvTran(10, tranId);
                break;
            case "SAVE":
                // SAVE outside a transaction or without a name does nothing here; SQL Server
                // raises an error when there is no active transaction.
                if (tranDepth > 0 && name != null) Exec("SAVEPOINT " + Lexer.QuoteLower(name));
                break;
        }
    }

    /// <summary>
    /// INSERT [INTO] t [(cols)] SELECT … UNION [ALL] SELECT …: SQL Server converts each UNION column by type precedence
    /// (a varchar column united with an int becomes int); PostgreSQL refuses mixed types. Each branch's select item is
    /// cast to the type of its target column, which is what the insert would make of it. Null when not such a statement.
    /// </summary>
    List<Tok> UnionInsert(List<Tok> st)
    {
        int i = st.Count > 1 && st[1].Is("INTO") ? 2 : 1, d = 0;
        if (st.Count <= i || st[i].K is not (TokenKind.Word or TokenKind.QIdent)) return null;
        string table = st[i].S; i++;
        List<string> cols = null;
        if (i < st.Count && st[i].Is("("))
        {
            int close = st.FindIndex(i, x => x.Is(")"));
            cols = Translator.Split(st.GetRange(i + 1, close - i - 1)).Select(c => c[^1].S.ToLowerInvariant()).ToList();
            i = close + 1;
        }
        if (i >= st.Count || !st[i].Is("SELECT")) return null;
        var branches = new List<List<Tok>> { new() }; var seps = new List<List<Tok>>();
        for (int j = i; j < st.Count; j++)
        {
            if (st[j].Is("(")) d++; else if (st[j].Is(")")) d--;
            if (d == 0 && st[j].Is("UNION"))
            {
                var sep = new List<Tok> { st[j] };
                if (j + 1 < st.Count && st[j + 1].Is("ALL")) sep.Add(st[++j]);
                seps.Add(sep); branches.Add(new List<Tok>()); continue;
            }
            branches[^1].Add(st[j]);
        }
        if (seps.Count == 0) return null;
        var types = new Dictionary<string, string>(); var order = new List<string>();
        Run("SELECT attname, format_type(atttypid, atttypmod) FROM pg_attribute WHERE attrelid = " + Lexer.Lit(Lexer.QuoteLower(table)) + "::regclass AND attnum > 0 AND NOT attisdropped ORDER BY attnum", c =>
        {
            using var r = c.ExecuteReader();
            while (r.Read()) { types[r.GetString(0)] = r.GetString(1); order.Add(r.GetString(0)); }
            return 0;
        });
        cols ??= order;
        var o = st.GetRange(0, i);
        for (int b = 0; b < branches.Count; b++)
        {
            var br = branches[b]; int end = 1; d = 0;
            for (; end < br.Count; end++)
            {
                if (br[end].Is("(")) d++; else if (br[end].Is(")")) d--;
                if (d == 0 && br[end].K == TokenKind.Word && (br[end].Is("FROM") || br[end].Is("WHERE") || br[end].Is("GROUP") || br[end].Is("ORDER") || br[end].Is("HAVING"))) break;
            }
            var items = Translator.Split(br.GetRange(1, end - 1));
            o.Add(br[0]);
            for (int k = 0; k < items.Count; k++)
            {
                var it = items[k]; int a = it.FindLastIndex(x => x.Is("AS"));
                var expr = a > 0 ? it.GetRange(0, a) : it;
                if (k > 0) o.Add(Translator.O(","));
                if (k < cols.Count && types.TryGetValue(cols[k], out var ty))
                { o.Add(Translator.W("CAST")); o.Add(Translator.O("(")); o.Add(Translator.O("(")); o.AddRange(expr); o.Add(Translator.O(")")); o.Add(Translator.W("AS")); o.Add(Translator.R(ty)); o.Add(Translator.O(")")); }
                else o.AddRange(expr);
            }
            o.AddRange(br.Skip(end));
            if (b < seps.Count) o.AddRange(seps[b]);
        }
        return o;
    }

    // ------------------------------------------------ one plain statement
    void Simple(List<Tok> toks)
    {
        string k0 = toks[0].U, k1 = toks.Count > 1 ? toks[1].U ?? toks[1].S : null;
        // USE, GRANT and DBCC are accepted and do nothing: no database switch, no permission
        // change, no check; SQL Server carries each of them out.
        if (k0 is "USE" or "GRANT" or "DBCC") return;
        if (k0 is "EXEC" or "EXECUTE" && k1 == "(")
        {
            // The dynamic batch shares this batch's variable dictionary, so it reads and can
            // declare the caller's variables; in SQL Server, EXEC of a string runs in its own
            // scope and cannot see the caller's variables.
            var inner = Scalar("SELECT CAST((" + Sql(toks.GetRange(2, toks.Count - 3)) + ") AS text)")?.ToString() ?? "";
            var itoks = Lexer.Tokenize(inner); Translator.CollectSpellings(itoks, spell);
            foreach (var s in new Parser(itoks).ParseAll()) { Run(s); if (returned) break; }
            returned = false; return;
        }
        if (k0 is "EXEC" or "EXECUTE")
            throw new TSqlException("Could not find stored procedure '" + (toks.Count > 1 ? toks[1].S : "") + "'.");
        if (k0 == "RAISERROR")
        {
            var a = Translator.Split(toks.Skip(2).Take(toks.Count - 3).ToList());
            // Only the message argument is evaluated: severity, state and any substitution
            // arguments are ignored, and the batch always stops with an error. In SQL Server,
            // severity 10 or lower is only informational and does not stop the batch.
            throw new TSqlException(Scalar("SELECT CAST((" + Sql(a[0]) + ") AS text)")?.ToString());
        }
        if (k0 == "SELECT" && IsAssignSelect(toks)) { AssignSelect(toks); return; }
        if (fmtOnly && k0 != "SELECT") return;
        var st = Subst(toks);
        string sql; ushort cmd = k0 switch { "SELECT" => 0xC1, "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
        Dictionary<string, (string sp, string type)> created = null;
        if (k0 == "CREATE" && k1 == "TABLE")
        {
            created = new();
            bool temp = toks[2].S.StartsWith('#');
            sql = Lexer.Emit(Translator.CreateTable(st, 3, created, temp));
            if (temp) created = null;
        }
        else if (k0 == "CREATE" && toks.Take(4).Any(x => x.Is("INDEX")))
        {
            int ix = st.FindIndex(x => x.Is("INDEX")), on = st.FindIndex(x => x.Is("ON"));
            var o = st.Where(x => !x.Is("CLUSTERED") && !x.Is("NONCLUSTERED")).ToList();
            ix = o.FindIndex(x => x.Is("INDEX")); on = o.FindIndex(x => x.Is("ON"));
            o[ix + 1] = new Tok(TokenKind.QIdent, o[on + 1].S + "_" + o[ix + 1].S);
            int close = o.FindIndex(on, x => x.Is(")"));
            int inc = o.FindIndex(close, x => x.Is("INCLUDE"));
            int end = inc >= 0 ? o.FindIndex(inc + 2, x => x.Is(")")) + 1 : close + 1;
            sql = Lexer.Emit(o.Take(end).ToList());
        }
        else if (k0 == "CREATE" && k1 == "VIEW")
        {
            int a = st.FindIndex(x => x.Is("AS"));
            sql = Lexer.Emit(st.Take(a + 1).ToList()) + " " + Lexer.Emit(Translator.Translate(st.Skip(a + 1).ToList(), this));
            created = new();
            foreach (var kv in spell) created[kv.Key] = (kv.Value, null);
        }
        else if (k0 == "ALTER" && k1 == "TABLE" && toks.Count > 4 && toks[3].Is("ADD") && !toks[4].Is("CONSTRAINT") && !toks[4].Is("PRIMARY"))
        {
            // ALTER TABLE t ADD col type ..., col2 type ... → the column definitions as CREATE TABLE maps them
            var def = new List<Tok> { Translator.W("CREATE"), Translator.W("TABLE"), st[2], Translator.O("(") }; def.AddRange(st.Skip(toks[4].Is("COLUMN") ? 5 : 4)); def.Add(Translator.O(")"));
            created = new();
            var ct = Translator.CreateTable(def, 3, created, false);
            sql = "ALTER TABLE " + Lexer.Emit(new List<Tok> { st[2] }) + " " + string.Join(", ", Translator.Split(ct.GetRange(4, ct.Count - 5)).Select(c => "ADD COLUMN " + Lexer.Emit(c)));
        }
        else if (k0 == "TRUNCATE") sql = Lexer.Emit(st) + " RESTART IDENTITY";
        else if (k0 == "INSERT" && UnionInsert(st) is { } ui) sql = Lexer.Emit(Translator.Translate(ui, this));
        else sql = Lexer.Emit(Translator.Translate(st, this));

        long count = 0; bool hasResult = false;
        Run(sql, c =>
        {
            using var r = c.ExecuteReader();
            do
            {
                if (r.FieldCount == 0) continue;
                hasResult = true;
                int n = r.FieldCount; var names = new string[n]; var types = new Type[n]; var dt = new string[n];
                for (int i = 0; i < n; i++)
                {
                    string pn = r.GetName(i); types[i] = r.GetFieldType(i);
                    names[i] = pn == "?column?" ? "" : spell.TryGetValue(pn, out var sp) ? sp : ddl.TryGetValue(pn, out var d) ? d.sp : pn;
                    dt[i] = ddl.TryGetValue(pn, out var d2) ? d2.type : null;
                }
                var rows = new List<object[]>();
                while (r.Read())
                {
                    var row = new object[n];
                    for (int i = 0; i < n; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                    // Under FMTONLY the SELECT is still run on PostgreSQL and its rows are
                    // dropped; SQL Server returns the column metadata without executing the query.
                    if (!fmtOnly) rows.Add(row);
                }
                w.Result(names, types, dt, rows);
                count += rows.Count;
            } while (r.NextResult());
            if (!hasResult) count = Math.Max(0, r.RecordsAffected);
            return 0;
        });
        rowCount = count;
        if (created != null) Remember(created, k1 == "TABLE");
        w.StmtDone((ushort)(noCount || (cmd == 0 && !hasResult) ? 0 : TdsWriter.COUNT), hasResult ? (ushort)0xC1 : cmd, count);
        if (k0 is "CREATE" or "DROP" or "ALTER") nonIdCols.Clear();
    }

    void Remember(Dictionary<string, (string sp, string type)> names, bool table)
    {
        foreach (var kv in names)
        {
            string sql = "INSERT INTO tsql_names(lname, spelling, dtype) VALUES (" + Lexer.Lit(kv.Key) + "," + Lexer.Lit(kv.Value.sp) + "," + (kv.Value.type == null ? "NULL" : Lexer.Lit(kv.Value.type)) + ") " +
                (table ? "ON CONFLICT (lname) DO UPDATE SET dtype = CASE WHEN tsql_names.dtype IS NULL OR tsql_names.dtype = excluded.dtype THEN excluded.dtype ELSE 'mixed' END"
                       : "ON CONFLICT (lname) DO NOTHING");
            Run(sql, c => c.ExecuteNonQuery());
            if (!ddl.ContainsKey(kv.Key) || table) ddl[kv.Key] = (ddl.TryGetValue(kv.Key, out var old) ? old.sp : kv.Value.sp,
                ddl.TryGetValue(kv.Key, out var o2) && o2.type != null && o2.type != kv.Value.type ? "mixed" : kv.Value.type);
        }
    }

    static bool IsAssignSelect(List<Tok> t)
    {
        int i = 1; if (i < t.Count && t[i].Is("DISTINCT")) i++;
        if (i < t.Count && t[i].Is("TOP")) i += t[i + 1].Is("(") ? 4 : 2;
        return i + 1 < t.Count && t[i].K == TokenKind.Var && !t[i].S.StartsWith("@@") && t[i + 1].Is("=");
    }

    void AssignSelect(List<Tok> t)
    {
        int i = 1; var head = new List<Tok> { t[0] };
        if (t[i].Is("DISTINCT")) head.Add(t[i++]);
        if (t[i].Is("TOP")) { int n = t[i + 1].Is("(") ? 4 : 2; head.AddRange(t.GetRange(i, n)); i += n; }
        int end = i, d = 0;
        for (; end < t.Count; end++)
        {
            if (t[end].Is("(")) d++; else if (t[end].Is(")")) d--;
            else if (d == 0 && (t[end].Is("FROM") || t[end].Is("WHERE") || t[end].Is("GROUP") || t[end].Is("ORDER") || t[end].Is("HAVING") || t[end].Is("UNION"))) break;
        }
        var targets = new List<Var>(); var q = new List<Tok>(head);
        foreach (var it in Translator.Split(t.GetRange(i, end - i)))
        {
            if (it.Count < 3 || it[0].K != TokenKind.Var || !it[1].Is("=")) throw new TSqlException("A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
            var v = GetVar(it[0].S); targets.Add(v);
            if (q.Count > head.Count) q.Add(Translator.O(","));
            q.Add(Translator.R("CAST((")); q.AddRange(it.Skip(2)); q.Add(Translator.R(") AS " + v.PgType + ")"));
        }
        q.AddRange(t.Skip(end));
        string sql = Sql(q); long rows = 0;
        Run(sql, c =>
        {
            using var r = c.ExecuteReader();
            while (r.Read()) { rows++; for (int k = 0; k < targets.Count; k++) targets[k].Value = r.IsDBNull(k) ? null : r.GetValue(k); }
            return 0;
        });
        rowCount = rows;
    }

    /// <summary>Columns of a table without its identity columns (SQL Server skips them in INSERT without column list), or null.</summary>
    public List<string> NonIdentityColumns(string table)
    {
        if (table.StartsWith('#') || table.StartsWith('@') || identityInsert.Contains(table)) return null;
        if (nonIdCols.TryGetValue(table, out var l)) return l;
        var all = new List<(string, bool)>();
        using (var c = new NpgsqlCommand("SELECT column_name, is_identity FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = @t ORDER BY ordinal_position", pg))
        {
            c.Parameters.AddWithValue("t", table.ToLowerInvariant());
            using var r = c.ExecuteReader();
            while (r.Read()) all.Add((r.GetString(0), r.GetString(1) == "YES"));
        }
        l = all.Any(x => x.Item2) ? all.Where(x => !x.Item2).Select(x => x.Item1).ToList() : null;
        nonIdCols[table] = l;
        return l;
    }
}
