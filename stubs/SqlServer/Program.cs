// Stands in for SQL Server: a small TDS server on PostgreSQL for the oDoct site, not a general T-SQL engine.
// This file: settings, the two modes (serve / --load scripts) and the PostgreSQL helper objects
// (functions, casts, operators) that let rewritten T-SQL behave as SQL Server does.
//   ODOCT_TDS_PORT  (1433)  port on 127.0.0.1
//   ODOCT_PG        ("Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=his")
//   dotnet SqlServer.dll                      serve
//   dotnet SqlServer.dll --load a.sql [b.sql] run scripts (pieces split on lines that are just GO)
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace OdoctSqlServer;

/// <summary>
/// Prepares PostgreSQL so that rewritten T-SQL behaves like SQL Server, then either loads scripts
/// or serves TDS clients. Setup runs first in both modes: it builds one script that takes a
/// transaction-level advisory lock, runs SetupSql, and creates the conversion functions, casts and
/// operators only where no such cast or operator exists yet. In --load mode, one Session runs each
/// GO-separated piece and stops with exit code 1 at the first failure. In both modes,
/// tsql_sync_identity(NULL) then advances every identity sequence in the current schema to its
/// column's maximum value.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string port = Environment.GetEnvironmentVariable("ODOCT_TDS_PORT");
        Session.ConnString = Environment.GetEnvironmentVariable("ODOCT_PG") is { Length: > 0 } cs ? cs
            : "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=his";
        try { Setup(); }
        catch (Exception e) { Console.Error.WriteLine("PostgreSQL setup failed: " + Session.Msg(e)); return 1; }

        if (args.Length > 0 && args[0] == "--load")
        {
            using var ses = new Session(1);
            foreach (var file in args.Skip(1))
            {
                var pieces = Regex.Split(File.ReadAllText(file, Encoding.UTF8), @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                foreach (var piece in pieces)
                {
                    if (piece.Trim().Length == 0) continue;
                    try { ses.Load(piece); }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(file + ": " + Session.Msg(e) + "\n--- in:\n" + piece.Trim());
                        return 1;
                    }
                }
            }
            ses.LoadScalar("SELECT tsql_sync_identity(NULL)");
            return 0;
        }
        using (var c = new NpgsqlConnection(Session.ConnString)) { c.Open(); using var cmd = new NpgsqlCommand("SELECT tsql_sync_identity(NULL)", c); cmd.ExecuteNonQuery(); }
        TdsConnection.Serve(int.TryParse(port, out var p) ? p : 1433);
        return 0;
    }

    static void Setup()
    {
        using var c = new NpgsqlConnection(Session.ConnString); c.Open();
        var sb = new StringBuilder("BEGIN;\nSELECT pg_advisory_xact_lock(14337001);\n" + SetupSql);
        // text → number / date conversions as SQL Server makes them ('' → 0, '' → 1900-01-01), as assignment casts
        foreach (var (tgt, body) in new[] {
            ("int2", "trunc(tsql_t2num($1))::int2"), ("int4", "trunc(tsql_t2num($1))::int4"), ("int8", "trunc(tsql_t2num($1))::int8"),
            ("numeric", "tsql_t2num($1)"), ("float4", "CASE WHEN btrim($1) = '' THEN 0 ELSE float4in(textout(btrim($1))) END"),
            ("float8", "CASE WHEN btrim($1) = '' THEN 0 ELSE float8in(textout(btrim($1))) END"),
            ("timestamp", "CASE WHEN btrim($1) = '' THEN '1900-01-01'::timestamp ELSE timestamp_in(textout(btrim($1)), 0, -1) END"),
            ("date", "CASE WHEN btrim($1) = '' THEN '1900-01-01'::date ELSE date_in(textout(btrim($1))) END") })
        {
            // Unlike SQL Server, where CAST('' AS decimal) and CAST('1.5' AS int) fail, these
            // casts give 0 for a blank numeric string and truncate a decimal string to an integer,
            // so '1.9' becomes 1.
            sb.Append($"CREATE OR REPLACE FUNCTION tsql_t2{tgt}(text) RETURNS {tgt} LANGUAGE sql STABLE STRICT AS $f$ SELECT {body} $f$;\n");
            sb.Append($"CREATE OR REPLACE FUNCTION tsql_t2{tgt}(bpchar) RETURNS {tgt} LANGUAGE sql STABLE STRICT AS $f$ SELECT tsql_t2{tgt}($1::text) $f$;\n");
            foreach (var src in new[] { "text", "varchar", "bpchar" })
                sb.Append($"DO $d$ BEGIN IF NOT EXISTS (SELECT 1 FROM pg_cast WHERE castsource = '{src}'::regtype AND casttarget = '{tgt}'::regtype) THEN " +
                          $"CREATE CAST ({src} AS {tgt}) WITH FUNCTION tsql_t2{tgt}({(src == "bpchar" ? "bpchar" : "text")}) AS ASSIGNMENT; END IF; END $d$;\n");
        }
        // varchar compared with / added to a number: the string is converted to a number
        foreach (var op in new[] { "=", "<>", "<", ">", "<=", ">=", "+", "-" })
        {
            string nm = op switch { "=" => "eq", "<>" => "ne", "<" => "lt", ">" => "gt", "<=" => "le", ">=" => "ge", "+" => "add", _ => "sub" };
            string rt = op is "+" or "-" ? "numeric" : "boolean";
            sb.Append($"CREATE OR REPLACE FUNCTION tsql_tn_{nm}(text, numeric) RETURNS {rt} LANGUAGE sql STABLE AS $f$ SELECT tsql_t2num($1) {op} $2 $f$;\n");
            sb.Append($"CREATE OR REPLACE FUNCTION tsql_nt_{nm}(numeric, text) RETURNS {rt} LANGUAGE sql STABLE AS $f$ SELECT $1 {op} tsql_t2num($2) $f$;\n");
            sb.Append(Op(op, "text", "numeric", "tsql_tn_" + nm)).Append(Op(op, "numeric", "text", "tsql_nt_" + nm));
        }
        // datetime compared with a string: the string is converted to datetime ('' → 1900-01-01)
        foreach (var op in new[] { "=", "<>", "<", ">", "<=", ">=" })
        {
            string nm = op switch { "=" => "eq", "<>" => "ne", "<" => "lt", ">" => "gt", "<=" => "le", _ => "ge" };
            sb.Append($"CREATE OR REPLACE FUNCTION tsql_dt_{nm}(timestamp, text) RETURNS boolean LANGUAGE sql STABLE AS $f$ SELECT $1 {op} tsql_t2timestamp($2) $f$;\n");
            sb.Append($"CREATE OR REPLACE FUNCTION tsql_td_{nm}(text, timestamp) RETURNS boolean LANGUAGE sql STABLE AS $f$ SELECT tsql_t2timestamp($1) {op} $2 $f$;\n");
            sb.Append(Op(op, "timestamp", "text", "tsql_dt_" + nm)).Append(Op(op, "text", "timestamp", "tsql_td_" + nm));
        }
        sb.Append(Op("+", "text", "text", "tsql_concat"));
        sb.Append(Op("+", "timestamp", "numeric", "tsql_ts_add")).Append(Op("-", "timestamp", "numeric", "tsql_ts_sub"));
        sb.Append("COMMIT;\n");
        using var cmd = new NpgsqlCommand(sb.ToString(), c);
        cmd.ExecuteNonQuery();
    }

    static string Op(string op, string l, string r, string fn) =>
        $"DO $d$ BEGIN IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '{op}' AND oprleft = '{l}'::regtype AND oprright = '{r}'::regtype) THEN " +
        $"CREATE OPERATOR {op} (LEFTARG = {l}, RIGHTARG = {r}, FUNCTION = {fn}); END IF; END $d$;\n";

    /// <summary>
    /// These functions differ from SQL Server in several places. tsql_isnumeric gives 0 for strings
    /// such as '$' or '-', which ISNUMERIC counts as numeric. In tsql_datepart, week is the ISO
    /// week, while SQL Server numbers weeks from 1 on January 1 with weeks starting on Sunday;
    /// weekday always counts Sunday as 1 and ignores SET DATEFIRST. tsql_str uses the style 0
    /// format for unlisted styles such as 1 or 3. tsql_object_id finds only relations through
    /// to_regclass, so procedures and functions, which OBJECT_ID finds, give NULL.
    /// </summary>
    const string SetupSql = """
CREATE TABLE IF NOT EXISTS tsql_names (lname text PRIMARY KEY, spelling text NOT NULL, dtype text);
CREATE OR REPLACE FUNCTION tsql_getdate() RETURNS timestamp(3) LANGUAGE sql VOLATILE AS $f$ SELECT clock_timestamp()::timestamp(3) $f$;
CREATE OR REPLACE FUNCTION tsql_t2num(text) RETURNS numeric LANGUAGE sql STABLE STRICT AS $f$
  SELECT CASE WHEN btrim($1) = '' THEN 0 ELSE numeric_in(textout(btrim($1)), 0, -1) END $f$;
CREATE OR REPLACE FUNCTION tsql_concat(text, text) RETURNS text LANGUAGE sql IMMUTABLE AS $f$ SELECT $1 || $2 $f$;
CREATE OR REPLACE FUNCTION tsql_ts_add(timestamp, numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $f$ SELECT $1 + $2::float8 * interval '1 day' $f$;
CREATE OR REPLACE FUNCTION tsql_ts_sub(timestamp, numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $f$ SELECT $1 - $2::float8 * interval '1 day' $f$;
CREATE OR REPLACE FUNCTION tsql_isnull(a anyelement, b text) RETURNS anyelement LANGUAGE plpgsql STABLE AS $f$
  DECLARE r a%TYPE; BEGIN IF a IS NOT NULL THEN RETURN a; END IF; r := b; RETURN r; END $f$;
CREATE OR REPLACE FUNCTION tsql_charindex(a text, b text, s int DEFAULT 1) RETURNS int LANGUAGE sql IMMUTABLE AS $f$
  SELECT CASE WHEN coalesce(s, 1) <= 1 THEN strpos(lower(b), lower(a))
              WHEN strpos(lower(substr(b, s)), lower(a)) = 0 THEN 0 ELSE strpos(lower(substr(b, s)), lower(a)) + s - 1 END $f$;
CREATE OR REPLACE FUNCTION tsql_len(text) RETURNS int LANGUAGE sql IMMUTABLE AS $f$ SELECT length(rtrim($1)) $f$;
CREATE OR REPLACE FUNCTION tsql_isnumeric(text) RETURNS int LANGUAGE sql IMMUTABLE AS $f$
  SELECT CASE WHEN $1 ~ '^\s*[-+]?([0-9]+\.?[0-9]*|\.[0-9]+)([eE][-+]?[0-9]+)?\s*$' THEN 1 ELSE 0 END $f$;
CREATE OR REPLACE FUNCTION tsql_str(timestamp, int) RETURNS text LANGUAGE sql STABLE AS $f$
  SELECT CASE WHEN $2 IN (120, 20) THEN to_char($1, 'YYYY-MM-DD HH24:MI:SS')
              WHEN $2 IN (121, 21, 25) THEN to_char($1, 'YYYY-MM-DD HH24:MI:SS.MS')
              WHEN $2 = 126 THEN to_char($1, 'YYYY-MM-DD"T"HH24:MI:SS.MS')
              WHEN $2 = 23 THEN to_char($1, 'YYYY-MM-DD')
              WHEN $2 IN (108, 8, 24) THEN to_char($1, 'HH24:MI:SS')
              WHEN $2 = 114 THEN to_char($1, 'HH24:MI:SS:MS')
              WHEN $2 = 112 THEN to_char($1, 'YYYYMMDD')
              WHEN $2 = 12 THEN to_char($1, 'YYMMDD')
              WHEN $2 = 102 THEN to_char($1, 'YYYY.MM.DD')
              WHEN $2 = 111 THEN to_char($1, 'YYYY/MM/DD')
              WHEN $2 = 101 THEN to_char($1, 'MM/DD/YYYY')
              WHEN $2 = 103 THEN to_char($1, 'DD/MM/YYYY')
              WHEN $2 = 110 THEN to_char($1, 'MM-DD-YYYY')
              ELSE to_char($1, 'Mon ') || lpad(to_char($1, 'FMDD'), 2, ' ') || to_char($1, ' YYYY ') || lpad(to_char($1, 'FMHH12:MI'), 5, ' ') || to_char($1, 'AM') END $f$;
CREATE OR REPLACE FUNCTION tsql_str(date, int) RETURNS text LANGUAGE sql STABLE AS $f$ SELECT tsql_str($1::timestamp, $2) $f$;
CREATE OR REPLACE FUNCTION tsql_str(text, int) RETURNS text LANGUAGE sql IMMUTABLE AS $f$ SELECT $1 $f$;
CREATE OR REPLACE FUNCTION tsql_str(numeric, int) RETURNS text LANGUAGE sql IMMUTABLE AS $f$ SELECT $1::text $f$;
CREATE OR REPLACE FUNCTION tsql_str(float8, int) RETURNS text LANGUAGE sql IMMUTABLE AS $f$ SELECT $1::text $f$;
CREATE OR REPLACE FUNCTION tsql_str(boolean, int) RETURNS text LANGUAGE sql IMMUTABLE AS $f$ SELECT CASE WHEN $1 THEN '1' ELSE '0' END $f$;
CREATE OR REPLACE FUNCTION tsql_str(uuid, int) RETURNS text LANGUAGE sql IMMUTABLE AS $f$ SELECT upper($1::text) $f$;
CREATE OR REPLACE FUNCTION tsql_datediff(u text, a timestamp, b timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $f$
  SELECT CASE
    WHEN u IN ('year','yy','yyyy') THEN (extract(year from b) - extract(year from a))::int
    WHEN u IN ('quarter','qq','q') THEN ((extract(year from b) - extract(year from a)) * 4 + extract(quarter from b) - extract(quarter from a))::int
    WHEN u IN ('month','mm','m') THEN ((extract(year from b) - extract(year from a)) * 12 + extract(month from b) - extract(month from a))::int
    WHEN u IN ('day','dd','d','dayofyear','dy','y') THEN b::date - a::date
    WHEN u IN ('week','wk','ww') THEN ((b::date - extract(dow from b)::int) - (a::date - extract(dow from a)::int)) / 7
    WHEN u IN ('hour','hh') THEN ((extract(epoch from date_trunc('hour', b)) - extract(epoch from date_trunc('hour', a))) / 3600)::int
    WHEN u IN ('minute','mi','n') THEN ((extract(epoch from date_trunc('minute', b)) - extract(epoch from date_trunc('minute', a))) / 60)::int
    WHEN u IN ('second','ss','s') THEN (extract(epoch from date_trunc('second', b)) - extract(epoch from date_trunc('second', a)))::int
    WHEN u IN ('millisecond','ms') THEN (extract(epoch from (b - a)) * 1000)::int END $f$;
CREATE OR REPLACE FUNCTION tsql_datediff(u text, a text, b timestamp) RETURNS int LANGUAGE sql STABLE AS $f$ SELECT tsql_datediff(u, a::timestamp, b) $f$;
CREATE OR REPLACE FUNCTION tsql_datediff(u text, a timestamp, b text) RETURNS int LANGUAGE sql STABLE AS $f$ SELECT tsql_datediff(u, a, b::timestamp) $f$;
CREATE OR REPLACE FUNCTION tsql_datediff(u text, a text, b text) RETURNS int LANGUAGE sql STABLE AS $f$ SELECT tsql_datediff(u, a::timestamp, b::timestamp) $f$;
CREATE OR REPLACE FUNCTION tsql_dateadd(u text, n numeric, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $f$
  SELECT CASE
    WHEN u IN ('year','yy','yyyy') THEN d + make_interval(years => trunc(n)::int)
    WHEN u IN ('quarter','qq','q') THEN d + make_interval(months => 3 * trunc(n)::int)
    WHEN u IN ('month','mm','m') THEN d + make_interval(months => trunc(n)::int)
    WHEN u IN ('week','wk','ww') THEN d + make_interval(days => 7 * trunc(n)::int)
    WHEN u IN ('day','dd','d','dayofyear','dy','y','weekday','dw') THEN d + make_interval(days => trunc(n)::int)
    WHEN u IN ('hour','hh') THEN d + make_interval(hours => trunc(n)::int)
    WHEN u IN ('minute','mi','n') THEN d + make_interval(mins => trunc(n)::int)
    WHEN u IN ('second','ss','s') THEN d + make_interval(secs => trunc(n)::float8)
    WHEN u IN ('millisecond','ms') THEN d + make_interval(secs => trunc(n)::float8 / 1000) END $f$;
CREATE OR REPLACE FUNCTION tsql_dateadd(u text, n numeric, d text) RETURNS timestamp LANGUAGE sql STABLE AS $f$ SELECT tsql_dateadd(u, n, d::timestamp) $f$;
CREATE OR REPLACE FUNCTION tsql_datepart(u text, d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $f$
  SELECT CASE
    WHEN u IN ('year','yy','yyyy') THEN extract(year from d)::int
    WHEN u IN ('quarter','qq','q') THEN extract(quarter from d)::int
    WHEN u IN ('month','mm','m') THEN extract(month from d)::int
    WHEN u IN ('dayofyear','dy','y') THEN extract(doy from d)::int
    WHEN u IN ('day','dd','d') THEN extract(day from d)::int
    WHEN u IN ('week','wk','ww') THEN extract(week from d)::int
    WHEN u IN ('weekday','dw') THEN extract(dow from d)::int + 1
    WHEN u IN ('hour','hh') THEN extract(hour from d)::int
    WHEN u IN ('minute','mi','n') THEN extract(minute from d)::int
    WHEN u IN ('second','ss','s') THEN floor(extract(second from d))::int
    WHEN u IN ('millisecond','ms') THEN (extract(milliseconds from d)::int % 1000) END $f$;
CREATE OR REPLACE FUNCTION tsql_datepart(u text, d text) RETURNS int LANGUAGE sql STABLE AS $f$ SELECT tsql_datepart(u, d::timestamp) $f$;
CREATE OR REPLACE FUNCTION tsql_identity() RETURNS numeric LANGUAGE plpgsql VOLATILE AS $f$
  BEGIN RETURN lastval(); EXCEPTION WHEN others THEN RETURN NULL; END $f$;
CREATE OR REPLACE FUNCTION tsql_object_id(t text) RETURNS int LANGUAGE sql STABLE AS $f$
  SELECT (CASE WHEN n LIKE '#%' THEN to_regclass(quote_ident(n)) ELSE to_regclass(n) END)::oid::int
  FROM (SELECT regexp_replace(lower(t), '^(tempdb\.[a-z0-9_]*\.|dbo\.)', '') AS n) x $f$;
CREATE OR REPLACE FUNCTION tsql_sync_identity(t text) RETURNS int LANGUAGE plpgsql VOLATILE AS $f$
  DECLARE r record; m bigint; k int := 0;
  BEGIN
    FOR r IN SELECT c.table_name, c.column_name FROM information_schema.columns c
             WHERE c.is_identity = 'YES' AND c.table_schema = current_schema() AND (t IS NULL OR c.table_name = t) LOOP
      EXECUTE format('SELECT max(%I) FROM %I', r.column_name, r.table_name) INTO m;
      IF m IS NOT NULL THEN PERFORM setval(pg_get_serial_sequence(quote_ident(r.table_name), r.column_name), m); k := k + 1; END IF;
    END LOOP;
    RETURN k;
  END $f$;

""";
}
