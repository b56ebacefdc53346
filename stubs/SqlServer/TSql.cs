// Stands in for SQL Server: a small TDS server on PostgreSQL for the oDoct site, not a general T-SQL engine.
// This file: the T-SQL tokenizer, the statement splitter (SQL Server's keyword-based separation) and the
// rewriting of one statement's tokens into PostgreSQL text.
using System.Globalization;
using System.Text;

namespace OdoctSqlServer;

/// <summary>
/// Splits T-SQL text into tokens, groups them into statements and blocks (IF, WHILE, TRY, DECLARE,
/// SET and plain statements), and rewrites a plain statement's tokens into PostgreSQL text.
/// Lexer.Tokenize feeds Parser.ParseAll. Translator.Translate first strips table hints, then
/// rewrites one parenthesis level at a time from the innermost out. Lexer.Emit turns a token list
/// back into text. CreateTable does the same for a CREATE TABLE statement and records each column's
/// spelling and T-SQL type in the caller's dictionary.
/// </summary>
public enum TokenKind { Word, QIdent, Str, Num, Var, Op, Raw }

public sealed class Tok
{
    public TokenKind K; public string S; public bool AsText;   // AsText: emit a string literal as '...'::text
    public Tok(TokenKind k, string s) { K = k; S = s; }
    public string U => K == TokenKind.Word ? S.ToUpperInvariant() : null;
    public bool Is(string op) => (K == TokenKind.Op && S == op) || (K == TokenKind.Word && string.Equals(S, op, StringComparison.OrdinalIgnoreCase));
    public override string ToString() => S;
}

public sealed class TSqlException : Exception { public TSqlException(string m) : base(m) { } }

public static class Lexer
{
    public static List<Tok> Tokenize(string s)
    {
        var r = new List<Tok>(); int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*')
            {
                int depth = 0;
                do
                {
                    if (i + 1 < n && s[i] == '/' && s[i + 1] == '*') { depth++; i += 2; }
                    else if (i + 1 < n && s[i] == '*' && s[i + 1] == '/') { depth--; i += 2; }
                    else i++;
                } while (i < n && depth > 0);
                continue;
            }
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
            {
                if (c != '\'') i++;
                var sb = new StringBuilder(); i++;
                while (true)
                {
                    if (i >= n) throw new TSqlException("Unclosed quotation mark after the character string '" + sb + "'.");
                    if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                    sb.Append(s[i++]);
                }
                r.Add(new Tok(TokenKind.Str, sb.ToString())); continue;
            }
            if (c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : '"'; var sb = new StringBuilder(); i++;
                while (i < n) { if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } break; } sb.Append(s[i++]); }
                // An identifier with no closing bracket or quote runs to the end of the text and
                // is accepted here without error, while SQL Server rejects the batch.
                i++; r.Add(new Tok(TokenKind.QIdent, sb.ToString())); continue;
            }
            if (c == '@' || c == '#' || char.IsLetter(c) || c == '_')
            {
                int st = i; i++;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                string w = s.Substring(st, i - st);
                r.Add(new Tok(c == '@' ? TokenKind.Var : TokenKind.Word, w)); continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                int st = i;
                if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X')) { i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++; }
                else
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '-' || s[i + 1] == '+') && i + 2 < n && char.IsDigit(s[i + 2]))))
                    { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                }
                r.Add(new Tok(TokenKind.Num, s.Substring(st, i - st))); continue;
            }
            string two = i + 1 < n ? s.Substring(i, 2) : null;
            if (two is "<>" or "!=" or ">=" or "<=" or "!<" or "!>" or "::" or "||" or "+=" or "-=" or "*=" or "/=")
            { r.Add(new Tok(TokenKind.Op, two == "!<" ? ">=" : two == "!>" ? "<=" : two)); i += 2; continue; }
            r.Add(new Tok(TokenKind.Op, c.ToString())); i++;
        }
        return r;
    }

    public static string Emit(List<Tok> t)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            if (i > 0 && !(k.Is(".") || t[i - 1].Is(".") || (k.Is("(") && t[i - 1].K == TokenKind.Word) || k.Is(",") || k.Is(")") || t[i - 1].Is("(") || k.Is("::") || t[i - 1].Is("::"))) sb.Append(' ');
            switch (k.K)
            {
                case TokenKind.Str: sb.Append('\'').Append(k.S.Replace("'", "''")).Append('\''); if (k.AsText) sb.Append("::text"); break;
                case TokenKind.QIdent: sb.Append(QuoteLower(k.S)); break;
                case TokenKind.Word: sb.Append(k.S.StartsWith('#') ? QuoteLower(k.S) : k.S); break;
                case TokenKind.Var: throw new TSqlException("Must declare the scalar variable \"" + k.S + "\".");
                default: sb.Append(k.S); break;
            }
        }
        return sb.ToString();
    }

    public static string QuoteLower(string name)
    {
        var sb = new StringBuilder("\"");
        foreach (char c in name) sb.Append(c >= 'A' && c <= 'Z' ? (char)(c + 32) : c == '"' ? "\"\"" : c.ToString());
        return sb.Append('"').ToString();
    }
    public static string Lit(string s) => "'" + s.Replace("'", "''") + "'";
}

// ---------------------------------------------------------------- statements
public sealed class Stmt
{
    public string Kind;              // BLOCK IF WHILE DECLARE SETVAR SETOPT TRAN PRINT RETURN BREAK CONTINUE SIMPLE TRY
    public List<Stmt> Body = new();  // BLOCK, TRY (Body) 
    public List<Stmt> Catch;         // TRY
    public List<Tok> Toks;           // SIMPLE, SETOPT, conditions, expressions
    public Stmt Then, Else;
    public string Var, Op;           // DECLARE/SETVAR: variable; TRAN: BEGIN/COMMIT/ROLLBACK/SAVE
    public List<Tok> Type, TableDef;
}

public sealed class Parser
{
    static readonly HashSet<string> Starts = new(StringComparer.OrdinalIgnoreCase) {
        "SELECT","INSERT","UPDATE","DELETE","DECLARE","SET","IF","ELSE","BEGIN","END","EXEC","EXECUTE","CREATE","DROP","ALTER",
        "TRUNCATE","WITH","PRINT","RETURN","WHILE","COMMIT","ROLLBACK","SAVE","BREAK","CONTINUE","MERGE","USE","GOTO","RAISERROR","GRANT" };
    readonly List<Tok> t; int p;
    public Parser(List<Tok> toks) { t = toks; }
    Tok At(int i) => i < t.Count ? t[i] : null;
    bool AtWord(int i, params string[] w) { var k = At(i); return k != null && k.K == TokenKind.Word && w.Any(x => string.Equals(x, k.S, StringComparison.OrdinalIgnoreCase)); }

    public List<Stmt> ParseAll()
    {
        var l = new List<Stmt>();
        while (p < t.Count) { if (t[p].Is(";")) { p++; continue; } l.Add(ParseStmt()); }
        return l;
    }

    bool IsStart(int i)
    {
        var k = At(i); if (k == null || k.K != TokenKind.Word || !Starts.Contains(k.S)) return false;
        if (k.Is("WITH")) return At(i + 1)?.K is TokenKind.Word or TokenKind.QIdent && (At(i + 2) != null && (At(i + 2).Is("AS") || At(i + 2).Is("(")));
        return true;
    }

    Stmt ParseStmt()
    {
        while (p < t.Count && t[p].Is(";")) p++;
        if (p >= t.Count) return new Stmt { Kind = "BLOCK" };
        var k = t[p]; string u = k.U;
        switch (u)
        {
            case "BEGIN":
                if (AtWord(p + 1, "TRAN", "TRANSACTION")) { p += 2; SkipName(); return new Stmt { Kind = "TRAN", Op = "BEGIN" }; }
                if (AtWord(p + 1, "TRY"))
                {
                    p += 2; var s = new Stmt { Kind = "TRY" };
                    while (p < t.Count && !(AtWord(p, "END") && AtWord(p + 1, "TRY"))) { if (t[p].Is(";")) { p++; continue; } s.Body.Add(ParseStmt()); }
                    p += 2; while (p < t.Count && t[p].Is(";")) p++;
                    s.Catch = new List<Stmt>();
                    if (AtWord(p, "BEGIN") && AtWord(p + 1, "CATCH"))
                    {
                        p += 2;
                        while (p < t.Count && !(AtWord(p, "END") && AtWord(p + 1, "CATCH"))) { if (t[p].Is(";")) { p++; continue; } s.Catch.Add(ParseStmt()); }
                        p += 2;
                    }
                    return s;
                }
                {
                    p++; var b = new Stmt { Kind = "BLOCK" };
                    while (p < t.Count && !AtWord(p, "END")) { if (t[p].Is(";")) { p++; continue; } b.Body.Add(ParseStmt()); }
                    if (p >= t.Count) throw new TSqlException("Incorrect syntax near the end of the batch: BEGIN without END.");
                    p++; return b;
                }
            case "IF":
            case "WHILE":
                {
                    p++; var s = new Stmt { Kind = u, Toks = ReadExpr(false) };
                    if (s.Toks.Count == 0) throw new TSqlException("Incorrect syntax near '" + u + "'.");
                    s.Then = ParseStmt();
                    int q = p; while (q < t.Count && t[q].Is(";")) q++;
                    if (u == "IF" && AtWord(q, "ELSE")) { p = q + 1; s.Else = ParseStmt(); }
                    return s;
                }
            case "DECLARE":
                {
                    p++; var b = new Stmt { Kind = "BLOCK" };
                    while (true)
                    {
                        var v = At(p); if (v == null || v.K != TokenKind.Var) throw new TSqlException("Incorrect syntax near 'DECLARE'.");
                        p++; if (AtWord(p, "AS")) p++;
                        var d = new Stmt { Kind = "DECLARE", Var = v.S };
                        if (AtWord(p, "TABLE")) { p++; d.TableDef = ReadGroup(); }
                        else
                        {
                            d.Type = new List<Tok> { t[p++] };
                            if (At(p) != null && At(p).Is("(")) d.Type.AddRange(ReadGroup());
                            if (At(p) != null && At(p).Is("=")) { p++; d.Toks = ReadExpr(true); }
                        }
                        b.Body.Add(d);
                        if (At(p) != null && At(p).Is(",")) { p++; continue; }
                        break;
                    }
                    return b.Body.Count == 1 ? b.Body[0] : b;
                }
            case "SET":
                if (At(p + 1)?.K == TokenKind.Var && At(p + 2) != null && At(p + 2).K == TokenKind.Op)
                {
                    var v = t[p + 1].S; string op = t[p + 2].S; p += 3;
                    var e = ReadExpr(false);
                    if (op.Length == 2) { e.Insert(0, new Tok(TokenKind.Op, "(")); e.Insert(0, new Tok(TokenKind.Op, op.Substring(0, 1))); e.Insert(0, new Tok(TokenKind.Var, v)); e.Add(new Tok(TokenKind.Op, ")")); }
                    return new Stmt { Kind = "SETVAR", Var = v, Toks = e };
                }
                p++; return new Stmt { Kind = "SETOPT", Toks = ReadExpr(false) };
            case "COMMIT":
            case "ROLLBACK":
            case "SAVE":
                p++; if (AtWord(p, "TRAN", "TRANSACTION", "WORK")) p++;
                return new Stmt { Kind = "TRAN", Op = u, Var = SkipName() };
            case "PRINT": p++; return new Stmt { Kind = "PRINT", Toks = ReadExpr(false) };
            case "RETURN": p++; return new Stmt { Kind = "RETURN", Toks = IsStart(p) ? new List<Tok>() : ReadExpr(false) };
            case "BREAK": case "CONTINUE": p++; return new Stmt { Kind = u };
            case "ELSE": case "END": throw new TSqlException("Incorrect syntax near the keyword '" + u + "'.");
        }
        return new Stmt { Kind = "SIMPLE", Toks = ReadSimple() };
    }

    string SkipName()
    {
        var k = At(p);
        if (k != null && (k.K == TokenKind.Var || k.K == TokenKind.QIdent || (k.K == TokenKind.Word && !Starts.Contains(k.S)))) { p++; return k.S; }
        return null;
    }

    List<Tok> ReadGroup()
    {
        int st = p, d = 0;
        do { if (t[p].Is("(")) d++; else if (t[p].Is(")")) d--; p++; } while (p < t.Count && d > 0);
        return t.GetRange(st, p - st);
    }

    List<Tok> ReadExpr(bool stopAtComma)
    {
        int st = p, d = 0, cs = 0;
        while (p < t.Count)
        {
            var k = t[p];
            if (d == 0 && (k.Is(";") || (stopAtComma && k.Is(",")))) break;
            if (k.Is("(")) d++; else if (k.Is(")")) { if (d == 0) break; d--; }
            else if (k.Is("CASE")) cs++;
            else if (k.Is("END") && cs > 0) { cs--; p++; continue; }
            else if (d == 0 && cs == 0 && IsStart(p) && p > st) break;
            else if (d == 0 && cs > 0 && k.Is("ELSE")) { p++; continue; }
            p++;
        }
        return t.GetRange(st, p - st);
    }

    List<Tok> ReadSimple()
    {
        int st = p; string k0 = t[p].U; p++;
        bool whole = k0 is "CREATE" or "ALTER" && AtWord(p, "VIEW", "PROCEDURE", "PROC", "FUNCTION", "TRIGGER") ||
                     k0 == "CREATE" && AtWord(p, "OR");
        bool seenSel = false, seenSet = false, seenMain = false; int d = 0, cs = 0;
        while (p < t.Count)
        {
            var k = t[p];
            if (whole) { p++; continue; }
            if (k.Is("(")) { d++; p++; continue; }
            if (k.Is(")")) { d--; p++; continue; }
            if (k.Is("CASE")) { cs++; p++; continue; }
            if (k.Is("END") && cs > 0) { cs--; p++; continue; }
            if (d > 0 || cs > 0) { p++; continue; }
            if (k.Is(";")) break;
            if (k.K == TokenKind.Word && Starts.Contains(k.S))
            {
                string u = k.U, prev = t[p - 1].U;
                bool cont = false;
                if (u == "SELECT")
                {
                    if (prev is "UNION" or "ALL" or "EXCEPT" or "INTERSECT" or "DISTINCT") cont = true;
                    else if (k0 == "INSERT" && !seenSel) { cont = true; seenSel = true; }
                    else if (k0 == "WITH" && !seenMain) { cont = true; seenMain = true; }
                }
                else if (u is "INSERT" or "UPDATE" or "DELETE")
                {
                    if (k0 == "WITH" && !seenMain) { cont = true; seenMain = true; }
                    if (prev == "ON") cont = true;
                }
                else if (u == "SET")
                {
                    if (k0 == "UPDATE" && !seenSet) { cont = true; seenSet = true; }
                    if (prev is "DELETE" or "UPDATE") cont = true;
                }
                else if (u == "WITH") cont = !IsStart(p);
                else if (u == "IF") cont = prev is "TABLE" or "VIEW" or "INDEX";
                if (!cont) break;
            }
            if (k.Is("VALUES")) seenSel = true;
            p++;
        }
        return t.GetRange(st, p - st);
    }
}

// ---------------------------------------------------------------- translation of one statement
public static class Translator
{
    static readonly HashSet<string> NotFunc = new(StringComparer.OrdinalIgnoreCase) {
        "IN","EXISTS","VALUES","AS","ON","FROM","WHERE","AND","OR","NOT","SELECT","JOIN","INTO","TABLE","OVER","HAVING","WHEN","THEN","ELSE","BY","IS","LIKE","SET","ANY","ALL","SOME","USING","RETURNS","KEY","REFERENCES","UNIQUE","CHECK","DEFAULT","INSERT","UPDATE","DELETE","UNION","TOP","OUTPUT","WITH" };
    static readonly HashSet<string> Kw = new(StringComparer.OrdinalIgnoreCase) {
        "SELECT","FROM","WHERE","AND","OR","NOT","THEN","ELSE","WHEN","CASE","AS","ON","IN","IS","LIKE","ILIKE","BY","DISTINCT","TOP","ALL","UNION","INTO","VALUES","SET","RETURN","PRINT","ESCAPE","BETWEEN","EXISTS","NULL","JOIN","LEFT","RIGHT","INNER","OUTER","CROSS","FULL","GROUP","ORDER","HAVING","ASC","DESC","WITH","EXCEPT","INTERSECT","PERCENT","TIES","OVER","PARTITION","COLLATE","LIMIT" };
    static readonly HashSet<string> ListEnd = new(StringComparer.OrdinalIgnoreCase) { "FROM", "INTO", "WHERE", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT", "LIMIT", "FOR", "OPTION" };
    static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase) { "NOLOCK", "READPAST", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "TABLOCK", "TABLOCKX", "READUNCOMMITTED", "READCOMMITTED", "NOWAIT", "XLOCK", "PAGLOCK", "SERIALIZABLE", "REPEATABLEREAD" };

    static readonly HashSet<string> PgReserved = new(StringComparer.OrdinalIgnoreCase) {
        "LIMIT","OFFSET","ONLY","WINDOW","ARRAY","BOTH","LEADING","TRAILING","RETURNING","ANALYSE","ANALYZE","SYMMETRIC","ASYMMETRIC",
        "VERBOSE","LATERAL","VARIADIC","PLACING","DO","SIMILAR","NOTNULL","FREEZE","CONCURRENTLY","OVERLAPS","TABLESAMPLE","LOCALTIME","LOCALTIMESTAMP" };
    static bool IsCmp(Tok t) => t.K == TokenKind.Op && t.S is "=" or "<>" or "!=" or "<" or ">" or "<=" or ">=";
    public static Tok W(string s) => new(TokenKind.Word, s);
    public static Tok O(string s) => new(TokenKind.Op, s);
    public static Tok R(string s) => new(TokenKind.Raw, s);
    static int Match(List<Tok> s, int i) { int d = 0; for (int j = i; j < s.Count; j++) { if (s[j].Is("(")) d++; else if (s[j].Is(")") && --d == 0) return j; } throw new TSqlException("Incorrect syntax: unbalanced parentheses."); }

    /// <summary>Aliases / identifiers as written in the statement (lower name → spelling), for result column names.</summary>
    public static void CollectSpellings(List<Tok> t, Dictionary<string, string> map)
    {
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            if (k.K is not (TokenKind.Word or TokenKind.QIdent or TokenKind.Str) || (k.K == TokenKind.Word && i + 1 < t.Count && t[i + 1].Is("("))) continue;
            var prev = i > 0 ? t[i - 1] : null; var next = i + 1 < t.Count ? t[i + 1] : null;
            bool alias = prev != null && prev.Is("AS")
                || (next != null && next.Is("=") && prev != null && (prev.Is("SELECT") || prev.Is(",") || prev.Is("DISTINCT")))
                || (k.K == TokenKind.Str && prev != null && ExprEnd(prev) && (next == null || next.Is(",") || next.K == TokenKind.Word));
            if (k.K == TokenKind.Str && !alias) continue;
            string l = k.S.ToLowerInvariant();
            if (alias) map[l] = k.S; else map.TryAdd(l, k.S);
        }
    }

    public static List<Tok> Translate(List<Tok> toks, Session ses)
    {
        var s = new List<Tok>();
        // table hints: WITH (NOLOCK) / (NOLOCK)
        for (int i = 0; i < toks.Count; i++)
        {
            int j = i; if (toks[j].Is("WITH") && j + 1 < toks.Count && toks[j + 1].Is("(")) j++;
            // Locking hints such as NOLOCK are removed with nothing put in their place, so reads
            // get PostgreSQL's normal behaviour instead of the hinted locking.
            if (toks[j].Is("(") && j + 1 < toks.Count && toks[j + 1].K == TokenKind.Word && Hints.Contains(toks[j + 1].S))
            {
                int e = Match(toks, j);
                if (toks.GetRange(j + 1, e - j - 1).All(x => x.Is(",") || (x.K == TokenKind.Word && Hints.Contains(x.S)))) { i = e; continue; }
            }
            s.Add(toks[i]);
        }
        return Walk(s, 0, s.Count, ses, true);
    }

    static List<Tok> Walk(List<Tok> s, int a, int b, Session ses, bool top)
    {
        var o = new List<Tok>();
        for (int i = a; i < b; i++)
        {
            var t = s[i];
            if (t.Is("("))
            {
                int j = Match(s, i);
                var inner = Walk(s, i + 1, j, ses, false);
                var f = o.Count > 0 ? o[^1] : null;
                if (f != null && f.K == TokenKind.Word && !NotFunc.Contains(f.S) && !(o.Count > 1 && o[^2].Is(".")))
                {
                    var rep = Func(f.S.ToUpperInvariant(), Split(inner), s, j);
                    if (rep != null) { o.RemoveAt(o.Count - 1); o.AddRange(rep); i = j; continue; }
                }
                o.Add(t); o.AddRange(inner); o.Add(s[j]); i = j; continue;
            }
            if (t.K == TokenKind.Word)
            {
                if (PgReserved.Contains(t.S) && !(i + 1 < b && s[i + 1].Is("("))) { o.Add(new Tok(TokenKind.QIdent, t.S)); continue; }
                switch (t.U)
                {
                    case "LIKE": o.Add(W("ILIKE")); continue;
                    case "CURRENT_TIMESTAMP": o.Add(R("tsql_getdate()")); continue;
                    case "CLUSTERED": case "NONCLUSTERED": continue;
                }
            }
            // '' compared with a column: typed as text, so that an int column compares with 0 as SQL Server does
            if (t.K == TokenKind.Str && t.S.Length == 0 && ((i > a && IsCmp(s[i - 1])) || (i + 1 < b && IsCmp(s[i + 1])))) t.AsText = true;
            o.Add(t);
        }
        return LevelFix(o, ses, top);
    }

    public static List<List<Tok>> Split(List<Tok> s)
    {
        var r = new List<List<Tok>>(); var cur = new List<Tok>(); int d = 0;
        foreach (var k in s)
        {
            if (k.Is("(")) d++; else if (k.Is(")")) d--;
            if (d == 0 && k.Is(",")) { r.Add(cur); cur = new List<Tok>(); continue; }
            cur.Add(k);
        }
        if (cur.Count > 0 || r.Count > 0) r.Add(cur);
        return r;
    }

    static List<Tok> Join(params object[] parts)
    {
        var r = new List<Tok>();
        foreach (var p in parts) { if (p is string str) r.Add(R(str)); else if (p is List<Tok> l) r.AddRange(l); else if (p is Tok t) r.Add(t); }
        return r;
    }
    static List<Tok> Paren(List<Tok> x) => Join(O("("), x, O(")"));
    static string Unit(List<Tok> a) => Lexer.Lit((a.Count == 1 ? a[0].S : string.Concat(a.Select(x => x.S))).ToLowerInvariant());

    static List<Tok> Func(string f, List<List<Tok>> a, List<Tok> s, int close)
    {
        switch (f)
        {
            // GETUTCDATE and SYSDATETIME call the same function as GETDATE here, while SQL Server
            // gives UTC time for GETUTCDATE and datetime2 precision for SYSDATETIME.
            case "GETDATE": case "SYSDATETIME": case "GETUTCDATE": return Join("tsql_getdate()");
            case "NEWID": return Join("gen_random_uuid()");
            // IDENT_CURRENT ignores its table argument and gives the same value as SCOPE_IDENTITY,
            // while SQL Server returns the last identity value made for that table by any session
            // and in any scope.
            case "SCOPE_IDENTITY": case "IDENT_CURRENT": return Join("tsql_identity()");
            case "ISNULL":
                if (a.Count != 2) return null;
                if (a[0].Count == 1 && a[0][0].Is("NULL")) return Paren(a[1]);
                if (a[1].Count == 1 && a[1][0].K is TokenKind.Str or TokenKind.Num || a[1].Count == 2 && a[1][0].Is("-") && a[1][1].K == TokenKind.Num)
                    return Join("tsql_isnull(", a[0], ",", Lexer.Lit(string.Concat(a[1].Select(x => x.S))) + "::text)");
                return Join("COALESCE(", a[0], ",", a[1], ")");
            case "CHARINDEX": return Join("tsql_charindex(", a[0], ",", a[1], a.Count > 2 ? Join(",", a[2]) : null, ")");
            case "LEN": return Join("tsql_len(", a[0], ")");
            // DATALENGTH counts the bytes of the value's PostgreSQL text form. An int 12345 gives
            // 5 here but 4 in SQL Server, and an nvarchar 'abc' gives 3 here but 6 in SQL Server,
            // which stores two bytes per character.
            case "DATALENGTH": return Join("octet_length((", a[0], ")::text)");
            case "DATEDIFF": return Join("tsql_datediff(" + Unit(a[0]) + ",", a[1], ",", a[2], ")");
            case "DATEADD": return Join("tsql_dateadd(" + Unit(a[0]) + ",", a[1], ",", a[2], ")");
            case "DATEPART": return Join("tsql_datepart(" + Unit(a[0]) + ",", a[1], ")");
            case "YEAR": case "MONTH": case "DAY": return Join("tsql_datepart(" + Lexer.Lit(f.ToLowerInvariant()) + ",", a[0], ")");
            case "SUBSTRING": return a.Count == 3 ? Join("substring((", a[0], ")::text,", a[1], ",", a[2], ")") : null;
            case "LEFT": case "RIGHT": return a.Count == 2 ? Join(f.ToLowerInvariant() + "((", a[0], ")::text,", a[1], ")") : null;
            case "REPLICATE": return Join("repeat(", a[0], ",", a[1], ")");
            case "SPACE": return Join("repeat(' ',", a[0], ")");
            case "ISNUMERIC": return Join("tsql_isnumeric((", a[0], ")::text)");
            case "ROUND":
                if (a.Count < 2) return null;
                return Join(a.Count > 2 && !(a[2].Count == 1 && a[2][0].S == "0") ? "trunc((" : "round((", a[0], ")::numeric,", a[1], ")");
            case "IIF": return Join("CASE WHEN", a[0], "THEN", a[1], "ELSE", a[2], "END");
            case "COUNT": case "COUNT_BIG":
                // With OVER, or as COUNT_BIG, the count keeps PostgreSQL's bigint type. SQL
                // Server's COUNT gives int even with OVER.
                if (f == "COUNT_BIG" || (close + 1 < s.Count && s[close + 1].Is("OVER"))) return Join("count(", JoinArgs(a), ")");
                return Join("CAST(count(", JoinArgs(a), ") AS int4)");
            case "CONVERT":
                return Conv(a[0], a[1], a.Count > 2 ? a[2] : null);
            case "CAST":
                {
                    var all = JoinArgs(a); int k = all.FindLastIndex(x => x.Is("AS"));
                    if (k < 0) return null;
                    return Conv(all.GetRange(k + 1, all.Count - k - 1), all.GetRange(0, k), null);
                }
            // DB_NAME always gives one fixed name and ignores any database id argument, while SQL
            // Server returns the current database's name or the name of the database whose id is
            // passed.
            case "DB_NAME": return Join("'HIS'");
            case "OBJECT_ID": return Join("tsql_object_id(", a[0], ")");
        }
        return null;
    }
    static List<Tok> JoinArgs(List<List<Tok>> a) { var r = new List<Tok>(); for (int i = 0; i < a.Count; i++) { if (i > 0) r.Add(O(",")); r.AddRange(a[i]); } return r; }

    static List<Tok> Conv(List<Tok> type, List<Tok> x, List<Tok> style)
    {
        string name = type[0].S.ToUpperInvariant();
        var args = type.Skip(1).Where(k => k.K is TokenKind.Num or TokenKind.Word).Select(k => k.S).ToList();
        if (name is "VARCHAR" or "NVARCHAR" or "CHAR" or "NCHAR" or "SYSNAME" or "TEXT" or "NTEXT")
        {
            var v = Join("tsql_str(", x, ",", style ?? new List<Tok> { R("0") }, ")");
            if (name is "TEXT" or "NTEXT" || args.Count > 0 && args[0].Equals("MAX", StringComparison.OrdinalIgnoreCase)) return v;
            return Join("left(", v, "," + (args.Count > 0 ? args[0] : name == "SYSNAME" ? "128" : "30") + ")");
        }
        return Join("CAST(", x, " AS " + MapType(type) + ")");
    }

    /// <summary>T-SQL type (tokens: name [ ( args ) ]) → PostgreSQL type; names it does not know pass as written.</summary>
    public static string MapType(List<Tok> type)
    {
        string n = type[0].S.ToUpperInvariant();
        var args = type.Skip(1).Where(k => k.K is TokenKind.Num or TokenKind.Word).Select(k => k.S).ToList();
        bool max = args.Count > 0 && args[0].Equals("MAX", StringComparison.OrdinalIgnoreCase);
        switch (n)
        {
            case "INT": case "INTEGER": return "int4";
            case "BIGINT": return "int8";
            // TINYINT and BIT both become plain int2, so values that SQL Server refuses or changes
            // are stored as given here: -1 for tinyint, or 5 for bit, which SQL Server stores as
            // 1.
            case "SMALLINT": case "TINYINT": case "BIT": return "int2";
            case "DECIMAL": case "NUMERIC": return args.Count == 0 ? "numeric(18,0)" : "numeric(" + string.Join(",", args) + ")";
            case "MONEY": return "numeric(19,4)";
            case "SMALLMONEY": return "numeric(10,4)";
            // FLOAT always maps to float8, while SQL Server makes FLOAT(n) with n from 1 to 24 a
            // four-byte real.
            case "FLOAT": case "DOUBLE": return "float8";
            case "REAL": return "float4";
            // Both types keep exactly three decimal places of seconds here. SQL Server rounds
            // DATETIME to steps of about 3.33 ms and holds DATETIME2 by default to 100 ns.
            case "DATETIME": case "DATETIME2": return "timestamp(3)";
            case "SMALLDATETIME": return "timestamp(0)";
            case "DATE": return "date";
            case "TIME": return "time";
            case "CHAR": case "NCHAR": return "char(" + (args.Count > 0 ? args[0] : "1") + ")";
            // A VARCHAR or NVARCHAR with no length becomes unbounded text here, while SQL Server
            // gives a declared variable or column of that type a length of 1.
            case "VARCHAR": case "NVARCHAR": return max || args.Count == 0 ? "text" : "varchar(" + args[0] + ")";
            case "TEXT": case "NTEXT": case "XML": return "text";
            case "SYSNAME": return "varchar(128)";
            case "UNIQUEIDENTIFIER": return "uuid";
            // TIMESTAMP and ROWVERSION become plain bytea that gets no value by itself, while SQL
            // Server fills a rowversion column on every insert and update.
            case "IMAGE": case "VARBINARY": case "BINARY": case "TIMESTAMP": case "ROWVERSION": return "bytea";
        }
        return Lexer.Emit(type);
    }

    // ------------------------------------------------ per-level (one parenthesis level) fixes
    static List<Tok> LevelFix(List<Tok> o, Session ses, bool top)
    {
        if (o.Count == 0) return o;
        // TOP n → LIMIT n
        for (int i = 0, d = 0; i < o.Count; i++)
        {
            if (o[i].Is("(")) d++; else if (o[i].Is(")")) d--;
            if (d != 0 || !o[i].Is("SELECT")) continue;
            int j = i + 1; if (j < o.Count && (o[j].Is("DISTINCT") || o[j].Is("ALL"))) j++;
            if (j >= o.Count || !o[j].Is("TOP")) continue;
            int e = j + 1; List<Tok> n;
            if (o[e].Is("(")) { int m = Match(o, e); n = o.GetRange(e, m - e + 1); e = m + 1; } else { n = new List<Tok> { o[e] }; e++; }
            bool pct = e < o.Count && o[e].Is("PERCENT"); if (pct) e++;
            // WITH TIES is dropped, so rows that tie with the last of the n are cut off, while SQL
            // Server returns them too.
            if (e + 1 < o.Count && o[e].Is("WITH") && o[e + 1].Is("TIES")) e += 2;
            o.RemoveRange(j, e - j);
            // TOP n PERCENT loses its TOP and gets no LIMIT, so every row is returned instead of
            // that share of them.
            if (pct) continue;
            int end = i + 1, dd = 0; bool union = false;
            for (; end < o.Count; end++)
            {
                if (o[end].Is("(")) dd++; else if (o[end].Is(")")) dd--;
                else if (dd == 0 && (o[end].Is("UNION") || o[end].Is("EXCEPT") || o[end].Is("INTERSECT"))) { union = true; break; }
            }
            bool unionBefore = o.Take(i).Any(x => x.Is("UNION") || x.Is("EXCEPT") || x.Is("INTERSECT"));
            var lim = Join(W("LIMIT"), n);
            if (union || unionBefore) { o.Insert(end, O(")")); o.InsertRange(end, lim); o.Insert(i, O("(")); i = end + lim.Count + 1; }
            else o.InsertRange(end, lim);
        }
        var k0 = o[0];
        // DELETE t WHERE → DELETE FROM t
        if (k0.Is("DELETE") && o.Count > 1 && !o[1].Is("FROM") && !o[1].Is("TOP")) o.Insert(1, W("FROM"));
        // SELECT ... INTO #t → INTO TEMP
        for (int i = 0; i + 1 < o.Count; i++)
            if (o[i].Is("INTO") && o[i + 1].K == TokenKind.Word && o[i + 1].S.StartsWith('#') && o.Take(i).Any(x => x.Is("SELECT"))) o.Insert(i + 1, W("TEMP"));
        // select lists: aliases
        for (int i = 0, d = 0; i < o.Count; i++)
        {
            if (o[i].Is("(")) d++; else if (o[i].Is(")")) d--;
            if (d == 0 && o[i].Is("SELECT")) i = FixSelectList(o, i + 1, top && k0.Is("INSERT"));
        }
        if (top && k0.Is("INSERT")) FixInsert(o, ses);
        if (top && k0.Is("UPDATE")) FixUpdate(o);
        return o;
    }

    static bool ExprEnd(Tok t) => t.K is TokenKind.Num or TokenKind.Str or TokenKind.QIdent or TokenKind.Raw || t.Is(")") || t.Is("*") || t.Is("END") || (t.K == TokenKind.Word && !Kw.Contains(t.S));

    static int FixSelectList(List<Tok> o, int st, bool insertSel)
    {
        int i = st; if (i < o.Count && (o[i].Is("DISTINCT") || o[i].Is("ALL"))) i++;
        int end = i, d = 0;
        for (; end < o.Count; end++)
        {
            if (o[end].Is("(")) d++; else if (o[end].Is(")")) { if (d == 0) break; d--; }
            else if (d == 0 && o[end].K == TokenKind.Word && ListEnd.Contains(o[end].S)) break;
        }
        var items = Split(o.GetRange(i, end - i)); var nl = new List<Tok>();
        foreach (var it in items)
        {
            if (nl.Count > 0) nl.Add(O(","));
            if (it.Count >= 3 && it[1].Is("=") && (it[0].K is TokenKind.Str or TokenKind.QIdent || (it[0].K == TokenKind.Word && !Kw.Contains(it[0].S))))
            { nl.AddRange(it.Skip(2)); nl.Add(W("AS")); nl.Add(new Tok(TokenKind.QIdent, it[0].S)); continue; }
            int n = it.Count;
            if (n >= 2 && it[n - 1].K == TokenKind.Str && (it[n - 2].Is("AS") || ExprEnd(it[n - 2])))
            {
                nl.AddRange(it.Take(it[n - 2].Is("AS") ? n - 2 : n - 1)); nl.Add(W("AS")); nl.Add(new Tok(TokenKind.QIdent, it[n - 1].S)); continue;
            }
            if (insertSel && n == 1 && it[0].K == TokenKind.Str) it[0].AsText = true;
            nl.AddRange(it);
        }
        o.RemoveRange(i, end - i); o.InsertRange(i, nl);
        return i + nl.Count - 1;
    }

    static void FixInsert(List<Tok> o, Session ses)
    {
        if (o.Count > 1 && !o[1].Is("INTO")) o.Insert(1, W("INTO"));
        int i = 2;
        if (i >= o.Count) return;
        string table = o[i].S; int after = i + 1;
        while (after + 1 < o.Count && o[after].Is(".")) { table = o[after + 1].S; after += 2; }
        // SQL Server skips identity columns in an INSERT without column list
        if (after < o.Count && !o[after].Is("(") && ses != null)
        {
            var cols = ses.NonIdentityColumns(table);
            if (cols != null) { var l = new List<Tok> { O("(") }; foreach (var c in cols) { if (l.Count > 1) l.Add(O(",")); l.Add(new Tok(TokenKind.QIdent, c)); } l.Add(O(")")); o.InsertRange(after, l); }
        }
        for (int v = after; v < o.Count; v++)
        {
            if (o[v].Is("(")) { v = Match(o, v); continue; }
            if (!o[v].Is("VALUES")) continue;
            for (int g = v + 1; g < o.Count && o[g].Is("("); )
            {
                int m = Match(o, g);
                foreach (var it in Split(o.GetRange(g + 1, m - g - 1))) if (it.Count == 1 && it[0].K == TokenKind.Str) it[0].AsText = true;
                g = m + 1; if (g < o.Count && o[g].Is(",")) g++;
            }
            break;
        }
    }

    static void FixUpdate(List<Tok> o)
    {
        int s = o.FindIndex(x => x.Is("SET")); if (s < 0) return;
        UpdateFrom(o, s);
        s = o.FindIndex(x => x.Is("SET"));
        int e = s + 1, d = 0; bool itemStart = true;
        for (; e < o.Count; e++)
        {
            var k = o[e];
            if (k.Is("(")) d++; else if (k.Is(")")) d--;
            if (d == 0 && (k.Is("FROM") || k.Is("WHERE"))) break;
            if (d == 0 && itemStart)
            {
                // SET t.col = ... → SET col = ...
                if (e + 3 < o.Count && o[e + 1].Is(".") && o[e + 3].Is("=")) { o.RemoveRange(e, 2); }
                if (e + 3 < o.Count && o[e + 1].Is("=") && o[e + 2].K == TokenKind.Str && (o[e + 3].Is(",") || o[e + 3].Is("FROM") || o[e + 3].Is("WHERE"))) o[e + 2].AsText = true;
                if (e + 2 == o.Count - 1 && o[e + 1].Is("=") && o[e + 2].K == TokenKind.Str) o[e + 2].AsText = true;
                itemStart = false;
            }
            if (d == 0 && k.Is(",")) itemStart = true;
        }
    }

    /// <summary>UPDATE a SET ... FROM t a [INNER] JOIN u ON c | FROM t a, u WHERE w → UPDATE t AS a SET ... FROM u WHERE c AND w</summary>
    static void UpdateFrom(List<Tok> o, int set)
    {
        if (set != 2) return;
        string target = o[1].S;
        int from = -1, where = o.Count;
        for (int i = set, d = 0; i < o.Count; i++)
        {
            if (o[i].Is("(")) d++; else if (o[i].Is(")")) d--;
            else if (d == 0 && o[i].Is("FROM") && from < 0) from = i;
            else if (d == 0 && o[i].Is("WHERE") && from >= 0) { where = i; break; }
        }
        if (from < 0) return;
        var fl = o.GetRange(from + 1, where - from - 1);
        // items of the FROM list: split at commas / JOIN keywords (depth 0)
        int start = 0; string table = null, alias = null; int itemEnd = -1;
        {
            int e = 0; while (e < fl.Count && !(fl[e].Is(",") || fl[e].Is("JOIN") || fl[e].Is("INNER") || fl[e].Is("LEFT") || fl[e].Is("RIGHT") || fl[e].Is("CROSS") || fl[e].Is("FULL"))) e++;
            var item = fl.GetRange(start, e).Where(x => !x.Is("AS")).ToList();
            if (item.Count is 1 or 2 && item.All(x => x.K is TokenKind.Word or TokenKind.QIdent) && (item[^1].S.Equals(target, StringComparison.OrdinalIgnoreCase)))
            { table = item[0].S; alias = item.Count == 2 ? item[1].S : null; itemEnd = e; }
        }
        if (table == null) return;
        var rest = fl.Skip(itemEnd).ToList(); List<Tok> cond = null;
        if (rest.Count > 0 && rest[0].Is(",")) rest.RemoveAt(0);
        else if (rest.Count > 0)
        {
            if (!(rest[0].Is("JOIN") || (rest[0].Is("INNER") && rest.Count > 1 && rest[1].Is("JOIN")))) return;
            rest.RemoveRange(0, rest[0].Is("INNER") ? 2 : 1);
            int on = -1, d = 0, ce = rest.Count;
            for (int i = 0; i < rest.Count; i++)
            {
                if (rest[i].Is("(")) d++; else if (rest[i].Is(")")) d--;
                else if (d == 0 && on < 0 && rest[i].Is("ON")) on = i;
                else if (d == 0 && on >= 0 && (rest[i].Is("JOIN") || rest[i].Is("INNER") || rest[i].Is("LEFT") || rest[i].Is("RIGHT") || rest[i].Is("CROSS") || rest[i].Is("FULL") || rest[i].Is(","))) { ce = i; break; }
            }
            if (on < 0) return;
            cond = rest.GetRange(on + 1, ce - on - 1); rest.RemoveRange(on, ce - on);
        }
        var tail = o.Skip(where).ToList();
        var nw = new List<Tok> { o[0], new Tok(TokenKind.Word, table) };
        if (alias != null) { nw.Add(W("AS")); nw.Add(new Tok(TokenKind.Word, alias)); }
        nw.AddRange(o.GetRange(set, from - set));
        if (rest.Count > 0) { nw.Add(W("FROM")); nw.AddRange(rest); }
        if (cond != null)
        {
            nw.Add(W("WHERE")); nw.Add(O("(")); nw.AddRange(cond); nw.Add(O(")"));
            if (tail.Count > 0) { nw.Add(W("AND")); nw.Add(O("(")); nw.AddRange(tail.Skip(1)); nw.Add(O(")")); }
        }
        else nw.AddRange(tail);
        o.Clear(); o.AddRange(nw);
    }

    // ------------------------------------------------ DDL
    public static List<Tok> CreateTable(List<Tok> toks, int nameEnd, Dictionary<string, (string sp, string type)> cols, bool temp)
    {
        // toks: CREATE TABLE name ( defs ) [ON x] [TEXTIMAGE_ON x]
        int open = nameEnd; while (open < toks.Count && !toks[open].Is("(")) open++;
        int close = Match(toks, open);
        var head = toks.GetRange(0, open);
        if (temp) head.Insert(1, W("TEMP"));
        var o = new List<Tok>(head) { O("(") };
        foreach (var it0 in Split(toks.GetRange(open + 1, close - open - 1)))
        {
            var it = new List<Tok>(it0);
            if (o.Count > head.Count + 1) o.Add(O(","));
            bool constraint = it[0].K == TokenKind.Word && (it[0].Is("CONSTRAINT") || it[0].Is("PRIMARY") || it[0].Is("UNIQUE") || it[0].Is("FOREIGN") || it[0].Is("CHECK") || it[0].Is("INDEX"));
            var r = new List<Tok>();
            int j = 0;
            if (!constraint)
            {
                var tl = new List<Tok> { it[1] }; j = 2;
                if (j < it.Count && it[j].Is("(")) { int m = Match(it, j); tl.AddRange(it.GetRange(j, m - j + 1)); j = m + 1; }
                string tsqlType = it[1].S.ToLowerInvariant();
                cols[it[0].S.ToLowerInvariant()] = (it[0].S, tsqlType);
                r.Add(PgReserved.Contains(it[0].S) ? new Tok(TokenKind.QIdent, it[0].S) : it[0]); r.Add(R(MapType(tl)));
            }
            for (; j < it.Count; j++)
            {
                var k = it[j];
                // The seed and increment of IDENTITY are skipped, so the column counts from 1 in
                // steps of 1, and as BY DEFAULT it accepts explicit values. SQL Server uses the
                // given seed and step, and refuses explicit values unless IDENTITY_INSERT is on.
                if (k.Is("IDENTITY")) { r.Add(R("GENERATED BY DEFAULT AS IDENTITY")); if (j + 1 < it.Count && it[j + 1].Is("(")) j = Match(it, j + 1); continue; }
                if (k.Is("CLUSTERED") || k.Is("NONCLUSTERED") || k.Is("ROWGUIDCOL")) continue;
                // COLLATE and its collation name are dropped, so the column uses PostgreSQL's
                // default collation instead of the named one.
                if (k.Is("COLLATE")) { j++; continue; }
                if ((k.Is("ASC") || k.Is("DESC")) && constraint) continue;
                if (k.Is("WITH") && j + 1 < it.Count && it[j + 1].Is("(")) { j = Match(it, j + 1); continue; }
                if (k.Is("ON") && j + 1 < it.Count && (it[j + 1].K == TokenKind.QIdent || it[j + 1].Is("PRIMARY"))) { j++; continue; }
                if (k.Is("DEFAULT"))
                {
                    r.Add(k); int q = j + 1, st = q;
                    if (q < it.Count && it[q].Is("(")) q = Match(it, q) + 1; else q++;
                    var ex = it.GetRange(st, q - st);
                    var core = ex; while (core.Count >= 3 && core[0].Is("(") && Match(core, 0) == core.Count - 1) core = core.GetRange(1, core.Count - 2);
                    if (core.Count == 1 && core[0].K == TokenKind.Str) { core[0].AsText = true; r.Add(O("(")); r.Add(core[0]); r.Add(O(")")); }
                    else r.AddRange(Translate(ex, null));
                    j = q - 1; continue;
                }
                r.Add(k);
            }
            o.AddRange(r);
        }
        o.Add(O(")"));
        return o;
    }
}
