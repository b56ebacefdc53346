// Stands in for SQL Server: a small TDS server on PostgreSQL for the oDoct site, not a general T-SQL engine.
// This file: the TDS 7.4 side — packets, PRELOGIN, LOGIN7, SQL batch, RPC sp_executesql, transaction
// manager requests, attention, and the tokens of the answers (COLMETADATA, ROW, DONE, ERROR, ENVCHANGE).
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace OdoctSqlServer;

public sealed class TdsWriter
{
    public readonly MemoryStream Ms = new();
    readonly BinaryWriter b;
    public TdsWriter() { b = new BinaryWriter(Ms, Encoding.Unicode); }
    public bool InProc;   // inside an RPC: statements end with DONEINPROC

    public const ushort MORE = 1, ERROR = 2, COUNT = 0x10, ATTN = 0x20;
    public void Done(byte token, ushort status, ushort cmd, long count) { b.Write(token); b.Write(status); b.Write(cmd); b.Write(count); }
    public void StmtDone(ushort status, ushort cmd, long count) => Done(InProc ? (byte)0xFF : (byte)0xFD, (ushort)(status | MORE), cmd, count);

    void BVarchar(string s) { s ??= ""; if (s.Length > 255) s = s[..255]; b.Write((byte)s.Length); b.Write(Encoding.Unicode.GetBytes(s)); }
    void UsVarchar(string s) { s ??= ""; if (s.Length > 8000) s = s[..8000]; b.Write((ushort)s.Length); b.Write(Encoding.Unicode.GetBytes(s)); }

    public void Message(bool error, int number, string msg, byte cls = 16)
    {
        var body = new TdsWriter();
        body.b.Write(number); body.b.Write((byte)1); body.b.Write(cls);
        body.UsVarchar(msg); body.BVarchar("ODOCT"); body.BVarchar(""); body.b.Write(1);
        b.Write(error ? (byte)0xAA : (byte)0xAB); b.Write((ushort)body.Ms.Length); b.Write(body.Ms.ToArray());
    }

    public void EnvString(byte type, string nv, string ov)
    {
        var body = new TdsWriter(); body.b.Write(type); body.BVarchar(nv); body.BVarchar(ov);
        b.Write((byte)0xE3); b.Write((ushort)body.Ms.Length); b.Write(body.Ms.ToArray());
    }
    public void EnvBytes(byte type, byte[] nv, byte[] ov)
    {
        b.Write((byte)0xE3); b.Write((ushort)(3 + nv.Length + ov.Length)); b.Write(type);
        b.Write((byte)nv.Length); b.Write(nv); b.Write((byte)ov.Length); b.Write(ov);
    }
    public void EnvTran(byte type, long id)   // 8 begin, 9 commit, 10 rollback
    {
        var d = BitConverter.GetBytes(id);
        if (type == 8) EnvBytes(8, d, Array.Empty<byte>()); else EnvBytes(type, Array.Empty<byte>(), d);
    }
    public void LoginAck()
    {
        var body = new TdsWriter(); body.b.Write((byte)1); body.b.Write(new byte[] { 0x74, 0, 0, 4 });
        body.BVarchar("Microsoft SQL Server"); body.b.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        b.Write((byte)0xAD); b.Write((ushort)body.Ms.Length); b.Write(body.Ms.ToArray());
    }
    public void ReturnStatus(int v) { b.Write((byte)0x79); b.Write(v); }

    // ------------------------------------------------ result sets
    enum ColumnKind { Int, Bit, Flt, Dt, Dec, Str, StrMax }
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly DateTime Base = new(1900, 1, 1);

    /// <summary>
    /// Column types come from the .NET values and not from a catalog: integers are sent as INTN
    /// sized partly by the values, decimals as DECIMAL(38, s), every date or time as 8-byte
    /// DATETIME, and all other values as NVARCHAR(4000) or NVARCHAR(MAX). SQL Server instead
    /// reports each column's declared type, precision and scale.
    /// </summary>
    public void Result(string[] names, Type[] types, string[] ddlTypes, List<object[]> rows)
    {
        int n = names.Length; var kind = new ColumnKind[n]; var size = new byte[n];
        for (int c = 0; c < n; c++)
        {
            var t = types[c];
            if (t == typeof(short)) { if (ddlTypes[c] == "bit") kind[c] = ColumnKind.Bit; else { kind[c] = ColumnKind.Int; size[c] = (byte)(ddlTypes[c] == "tinyint" && rows.All(r => r[c] is not short s || (s >= 0 && s <= 255)) ? 1 : 2); } }
            else if (t == typeof(int)) { kind[c] = ColumnKind.Int; size[c] = 4; }
            else if (t == typeof(long)) { kind[c] = ColumnKind.Int; size[c] = (byte)(ddlTypes[c] != "bigint" && rows.All(r => r[c] is not long v || (v >= int.MinValue && v <= int.MaxValue)) ? 4 : 8); }
            else if (t == typeof(byte)) { kind[c] = ColumnKind.Int; size[c] = 1; }
            else if (t == typeof(decimal))
            {
                // DECIMAL(38, s): s = the largest scale among the values, as far as 38 digits allow
                kind[c] = ColumnKind.Dec;
                int sc = rows.Select(r => r[c] is decimal d ? (int)d.Scale : 0).DefaultIfEmpty(0).Max();
                int ig = rows.Select(r => r[c] is decimal d ? decimal.Truncate(Math.Abs(d)).ToString(System.Globalization.CultureInfo.InvariantCulture).Length : 1).DefaultIfEmpty(1).Max();
                size[c] = (byte)Math.Max(0, Math.Min(sc, 38 - ig));
            }
            else if (t == typeof(double)) { kind[c] = ColumnKind.Flt; size[c] = 8; }
            else if (t == typeof(float)) { kind[c] = ColumnKind.Flt; size[c] = 4; }
            else if (t == typeof(bool)) kind[c] = ColumnKind.Bit;
            else if (t == typeof(DateTime) || t == typeof(DateOnly) || t == typeof(DateTimeOffset)) kind[c] = ColumnKind.Dt;
            else
            {
                foreach (var r in rows) if (r[c] != null && r[c] is not string) r[c] = AsString(r[c]);
                kind[c] = rows.Any(r => r[c] is string s && s.Length > 4000) ? ColumnKind.StrMax : ColumnKind.Str;
            }
        }
        b.Write((byte)0x81); b.Write((ushort)n);
        for (int c = 0; c < n; c++)
        {
            b.Write(0); b.Write((ushort)0x0009);
            switch (kind[c])
            {
                case ColumnKind.Int: b.Write((byte)0x26); b.Write(size[c]); break;
                case ColumnKind.Bit: b.Write((byte)0x68); b.Write((byte)1); break;
                case ColumnKind.Flt: b.Write((byte)0x6D); b.Write(size[c]); break;
                case ColumnKind.Dt: b.Write((byte)0x6F); b.Write((byte)8); break;
                case ColumnKind.Dec: b.Write((byte)0x6A); b.Write((byte)17); b.Write((byte)38); b.Write(size[c]); break;
                case ColumnKind.Str: b.Write((byte)0xE7); b.Write((ushort)8000); b.Write(Collation); break;
                case ColumnKind.StrMax: b.Write((byte)0xE7); b.Write((ushort)0xFFFF); b.Write(Collation); break;
            }
            BVarchar(names[c]);
        }
        foreach (var r in rows)
        {
            b.Write((byte)0xD1);
            for (int c = 0; c < n; c++)
            {
                object v = r[c];
                if (v == null)
                {
                    if (kind[c] == ColumnKind.Str) b.Write((ushort)0xFFFF);
                    else if (kind[c] == ColumnKind.StrMax) b.Write(ulong.MaxValue);
                    else b.Write((byte)0);
                    continue;
                }
                switch (kind[c])
                {
                    case ColumnKind.Int:
                        long l = Convert.ToInt64(v); b.Write(size[c]);
                        if (size[c] == 1) b.Write((byte)l); else if (size[c] == 2) b.Write((short)l); else if (size[c] == 4) b.Write((int)l); else b.Write(l);
                        break;
                    case ColumnKind.Bit: b.Write((byte)1); b.Write((byte)(Convert.ToBoolean(v) ? 1 : 0)); break;
                    case ColumnKind.Flt: b.Write(size[c]); if (size[c] == 4) b.Write(Convert.ToSingle(v)); else b.Write(Convert.ToDouble(v)); break;
                    case ColumnKind.Dt:
                        {
                            // A DateTimeOffset is turned into local time and loses its offset, and
                            // a DateOnly gets midnight, because only DATETIME is written here. SQL
                            // Server would send DATETIMEOFFSET and DATE columns as those types.
                            DateTime dt = v is DateOnly d ? d.ToDateTime(TimeOnly.MinValue) : v is DateTimeOffset o ? o.LocalDateTime : (DateTime)v;
                            int days = (int)Math.Floor((dt.Date - Base).TotalDays);
                            long ticks = (long)Math.Round(dt.TimeOfDay.Ticks / 10000.0 * 0.3);
                            if (ticks >= 25920000) { days++; ticks = 0; }
                            b.Write((byte)8); b.Write(days); b.Write((uint)ticks);
                            break;
                        }
                    case ColumnKind.Dec:
                        {
                            decimal d = (decimal)v; if (d.Scale > size[c]) d = Math.Round(d, size[c]);
                            int[] bits = decimal.GetBits(d);
                            var m = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
                            int sc = (bits[3] >> 16) & 0xFF;
                            if (size[c] > sc) m *= BigInteger.Pow(10, size[c] - sc);
                            var mb = m.ToByteArray(); var buf = new byte[16]; Array.Copy(mb, buf, Math.Min(16, mb.Length));
                            b.Write((byte)17); b.Write((byte)(d < 0 ? 0 : 1)); b.Write(buf);
                            break;
                        }
                    case ColumnKind.Str:
                        { var bytes = Encoding.Unicode.GetBytes((string)v); b.Write((ushort)bytes.Length); b.Write(bytes); break; }
                    case ColumnKind.StrMax:
                        {
                            var bytes = Encoding.Unicode.GetBytes((string)v); b.Write((ulong)bytes.Length);
                            if (bytes.Length > 0) { b.Write(bytes.Length); b.Write(bytes); }
                            b.Write(0);
                            break;
                        }
                }
            }
        }
    }

    static string AsString(object v) => v switch
    {
        byte[] bytes => "0x" + Convert.ToHexString(bytes),
        TimeSpan ts => ts.ToString(),
        IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
        _ => v.ToString()
    };
}

public sealed class TdsConnection
{
    readonly Socket sock; readonly NetworkStream ns; int packetSize = 4096; byte packetId;
    Session ses; readonly int spid;
    static int nextSpid = 51;

    public TdsConnection(Socket s) { sock = s; ns = new NetworkStream(s, true); spid = Interlocked.Increment(ref nextSpid); }

    void ReadFull(byte[] buf, int n) { int o = 0; while (o < n) { int r = ns.Read(buf, o, n - o); if (r <= 0) throw new EndOfStreamException(); o += r; } }

    (byte type, byte status, byte[] data) ReadMessage()
    {
        var ms = new MemoryStream(); byte type = 0, status0 = 0; var h = new byte[8]; bool first = true;
        while (true)
        {
            ReadFull(h, 8);
            if (first) { type = h[0]; status0 = h[1]; first = false; }
            int len = (h[2] << 8) | h[3];
            var body = new byte[len - 8]; ReadFull(body, body.Length); ms.Write(body);
            if ((h[1] & 1) != 0 || h[0] == 0x06) break;
        }
        return (type, status0, ms.ToArray());
    }

    void Send(byte[] payload)
    {
        int max = packetSize - 8, off = 0;
        do
        {
            int n = Math.Min(max, payload.Length - off); bool last = off + n >= payload.Length;
            var pk = new byte[n + 8];
            pk[0] = 0x04; pk[1] = (byte)(last ? 1 : 0); pk[2] = (byte)((n + 8) >> 8); pk[3] = (byte)(n + 8);
            pk[4] = (byte)(spid >> 8); pk[5] = (byte)spid; pk[6] = ++packetId; pk[7] = 0;
            Array.Copy(payload, off, pk, 8, n); ns.Write(pk); off += n;
        } while (off < payload.Length);
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, status, data) = ReadMessage();
                var w = new TdsWriter(); int newSize = 0;
                switch (type)
                {
                    case 0x12: Send(PreloginAnswer()); continue;
                    case 0x10: newSize = Login(data, w); break;
                    case 0x06: w.Done(0xFD, TdsWriter.ATTN, 0, 0); break;
                    default:
                        if (ses == null) return;
                        if ((status & 0x18) != 0) { ses.Reset(); w.EnvBytes(18, Array.Empty<byte>(), Array.Empty<byte>()); }
                        int hl = data.Length >= 4 ? BitConverter.ToInt32(data, 0) : 0;
                        if (hl < 4 || hl > data.Length) hl = 0;
                        if (type == 0x01) ses.Batch(Encoding.Unicode.GetString(data, hl, data.Length - hl), null, w);
                        else if (type == 0x0E) Tm(data, hl, w);
                        else if (type == 0x03) Rpc(data, hl, w);
                        else { w.Message(true, 50000, "Unsupported TDS message type " + type); w.Done(0xFD, TdsWriter.ERROR, 0, 0); }
                        break;
                }
                Send(w.Ms.ToArray());
                if (newSize < 0) return;
                if (newSize > 0) packetSize = newSize;
            }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine("connection " + spid + ": " + e); }
        finally { ses?.Dispose(); try { ns.Dispose(); } catch { } }
    }

    static byte[] PreloginAnswer()
    {
        var ms = new MemoryStream();
        byte[][] vals = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, Array.Empty<byte>(), new byte[] { 0 } };
        int off = vals.Length * 5 + 1;
        for (int i = 0; i < vals.Length; i++) { ms.WriteByte((byte)i); ms.WriteByte((byte)(off >> 8)); ms.WriteByte((byte)off); ms.WriteByte(0); ms.WriteByte((byte)vals[i].Length); off += vals[i].Length; }
        ms.WriteByte(0xFF);
        foreach (var v in vals) ms.Write(v);
        return ms.ToArray();
    }

    /// <summary>
    /// No user name or password is read: login succeeds whenever a PostgreSQL session opens. The
    /// requested database name is echoed back unchecked, or HIS when absent. SQL Server
    /// authenticates the login and rejects a database it does not have.
    /// </summary>
    int Login(byte[] d, TdsWriter w)
    {
        int req = BitConverter.ToInt32(d, 8);
        string db = "HIS";
        int ib = BitConverter.ToUInt16(d, 68), cch = BitConverter.ToUInt16(d, 70);
        if (cch > 0 && ib + cch * 2 <= d.Length) db = Encoding.Unicode.GetString(d, ib, cch * 2);
        try { ses = new Session(spid); }
        catch (Exception e)
        {
            w.Message(true, 18456, "Login failed: PostgreSQL connection: " + e.Message, 14); w.Done(0xFD, TdsWriter.ERROR, 0, 0);
            return -1;
        }
        int newSize = req >= 512 && req <= 32767 ? req : 4096;
        w.EnvString(1, db, "master");
        w.EnvBytes(7, new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }, Array.Empty<byte>());
        w.EnvString(4, newSize.ToString(), packetSize.ToString());
        w.LoginAck();
        w.Done(0xFD, 0, 0, 0);
        return newSize;
    }

    void Tm(byte[] d, int p, TdsWriter w)
    {
        int req = BitConverter.ToUInt16(d, p); p += 2;
        string name = "";
        if (req == 5) { p++; }
        if (p < d.Length) { int n = d[p]; name = Encoding.Unicode.GetString(d, p + 1, n * 2); }
        try
        {
            switch (req)
            {
                case 5: ses.Tran("BEGIN", null, w); break;
                case 7: ses.Tran("COMMIT", null, w); break;
                case 8: ses.Tran("ROLLBACK", name.Length > 0 ? name : null, w); break;
                case 9: ses.Tran("SAVE", name, w); break;
            }
            w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e) { w.Message(true, 50000, Session.Msg(e)); w.Done(0xFD, TdsWriter.ERROR, 0, 0); }
    }

    // ------------------------------------------------ RPC (sp_executesql with parameters)
    void Rpc(byte[] d, int p, TdsWriter w)
    {
        try
        {
            int nl = BitConverter.ToUInt16(d, p); p += 2; string proc;
            if (nl == 0xFFFF) { int id = BitConverter.ToUInt16(d, p); p += 2; proc = id == 10 ? "sp_executesql" : "#" + id; }
            else { proc = Encoding.Unicode.GetString(d, p, nl * 2); p += nl * 2; }
            p += 2; // option flags
            var prms = new List<(string name, object val)>();
            while (p < d.Length && d[p] != 0xFF && d[p] != 0x80)
            {
                int n = d[p++]; string pname = Encoding.Unicode.GetString(d, p, n * 2); p += n * 2; p++; // status
                prms.Add((pname, ReadValue(d, ref p)));
            }
            // Only sp_executesql, given by name or by procedure id 10, is run. Any other procedure
            // ends in a not-found error, including system procedures that SQL Server accepts by
            // id.
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                throw new TSqlException("Could not find stored procedure '" + proc + "'.");
            string sql = prms[0].val as string ?? "";
            var vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
            if (prms.Count > 1)
            {
                var decl = Translator.Split(Lexer.Tokenize(prms[1].val as string ?? ""));
                int i = 2;
                foreach (var dcl in decl)
                {
                    if (dcl.Count < 2 || dcl[0].K != TokenKind.Var) continue;
                    // OUTPUT markers are dropped and no RETURNVALUE tokens are written, so the
                    // client gets no output parameter values back. SQL Server returns their final
                    // values.
                    var typeToks = dcl.Skip(1).Where(x => !x.Is("OUTPUT") && !x.Is("OUT")).ToList();
                    string nm = dcl[0].S; object v = null;
                    var hit = prms.Skip(2).FirstOrDefault(x => x.name.Equals(nm, StringComparison.OrdinalIgnoreCase));
                    if (hit.name != null) v = hit.val; else if (i < prms.Count && prms[i].name == "") v = prms[i].val;
                    vars[nm] = new Var { PgType = Translator.MapType(typeToks), Value = v };
                    i++;
                }
            }
            w.InProc = true;
            ses.Batch(sql, vars, w);
        }
        catch (Exception e) { w.Message(true, 50000, Session.Msg(e)); w.Done(0xFF, TdsWriter.ERROR | TdsWriter.MORE, 0, 0); }
        w.ReturnStatus(0);
        w.Done(0xFE, 0, 0, 0);
    }

    static object ReadValue(byte[] d, ref int p)
    {
        byte t = d[p++];
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:   // INTN BITN FLTN MONEYN DATETIMN GUID
                {
                    p++; int len = d[p++]; if (len == 0) return null;
                    var v = d.AsSpan(p, len); p += len;
                    switch (t)
                    {
                        case 0x26: return len switch { 1 => (object)(int)v[0], 2 => (int)BitConverter.ToInt16(v), 4 => BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) };
                        case 0x68: return v[0] != 0 ? 1 : 0;
                        case 0x6D: return len == 4 ? (double)BitConverter.ToSingle(v) : BitConverter.ToDouble(v);
                        case 0x6E: return len == 4 ? BitConverter.ToInt32(v) / 10000m : ((long)BitConverter.ToInt32(v) << 32 | BitConverter.ToUInt32(v[4..])) / 10000m;
                        case 0x24: return new Guid(v).ToString();
                        default:
                            if (len == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v[2..]));
                            return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v[4..]) / 0.3));
                    }
                }
            case 0x6A: case 0x6C:
                {
                    p++; p++; int scale = d[p++]; int len = d[p++]; if (len == 0) return null;
                    bool pos = d[p] == 1; var mag = new byte[len]; Array.Copy(d, p + 1, mag, 0, len - 1); p += len;
                    var m = new BigInteger(mag); decimal r = (decimal)m; for (int i = 0; i < scale; i++) r /= 10m;
                    return pos ? r : -r;
                }
            case 0x28: { int len = d[p++]; if (len == 0) return null; int days = d[p] | d[p + 1] << 8 | d[p + 2] << 16; p += 3; return new DateTime(1, 1, 1).AddDays(days); }
            case 0x29: case 0x2A: case 0x2B:
                {
                    int scale = d[p++]; int len = d[p++]; if (len == 0) return null;
                    int tl = scale <= 2 ? 3 : scale <= 4 ? 4 : 5; long tv = 0;
                    for (int i = tl - 1; i >= 0; i--) tv = tv << 8 | d[p + i];
                    long ticks = tv * (long)Math.Pow(10, 7 - scale);
                    if (t == 0x29) { p += len; return new TimeSpan(ticks).ToString(); }
                    int days = d[p + tl] | d[p + tl + 1] << 8 | d[p + tl + 2] << 16; p += len;
                    return new DateTime(1, 1, 1).AddDays(days).AddTicks(ticks);
                }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = BitConverter.ToUInt16(d, p); p += 2;
                    bool text = t != 0xA5 && t != 0xAD, uni = t == 0xE7 || t == 0xEF;
                    if (text) p += 5;
                    byte[] raw;
                    if (max == 0xFFFF)
                    {
                        ulong total = BitConverter.ToUInt64(d, p); p += 8; if (total == ulong.MaxValue) return null;
                        var ms = new MemoryStream();
                        while (true) { int cl = BitConverter.ToInt32(d, p); p += 4; if (cl == 0) break; ms.Write(d, p, cl); p += cl; }
                        raw = ms.ToArray();
                    }
                    else { int len = BitConverter.ToUInt16(d, p); p += 2; if (len == 0xFFFF) return null; raw = d.AsSpan(p, len).ToArray(); p += len; }
                    if (!text) return "\\x" + Convert.ToHexString(raw);
                    return uni ? Encoding.Unicode.GetString(raw) : Encoding.Latin1.GetString(raw);
                }
            case 0x30: return (int)d[p++];
            case 0x34: { var v = BitConverter.ToInt16(d, p); p += 2; return (int)v; }
            case 0x38: { var v = BitConverter.ToInt32(d, p); p += 4; return v; }
            case 0x7F: { var v = BitConverter.ToInt64(d, p); p += 8; return v; }
            case 0x32: return d[p++] != 0 ? 1 : 0;
        }
        throw new TSqlException("Unsupported RPC parameter type 0x" + t.ToString("X2"));
    }

    public static void Serve(int port)
    {
        var l = new TcpListener(System.Net.IPAddress.Loopback, port);
        l.Start();
        Console.WriteLine("SqlServer stand-in listening on 127.0.0.1:" + port);
        while (true)
        {
            var s = l.AcceptSocket(); s.NoDelay = true;
            var c = new TdsConnection(s);
            new Thread(c.Run) { IsBackground = true }.Start();
        }
    }
}
