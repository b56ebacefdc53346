// Stand-in for AjaxPro (AjaxPro.2.dll), which no package registry serves:
// the JSON side: writing return values (DataTable as {"Columns":[...],"Rows":[{col:value}]},
// DataSet as {"Tables":[...]}) and converting parsed arguments to the parameter types.
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace AjaxPro
{
    internal static class Json
    {
        const int MaxDepth = 32;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static string Quote(string s)
        {
            var sb = new StringBuilder();
            WriteString(sb, s);
            return sb.ToString();
        }

        internal static string Serialize(object value)
        {
            var sb = new StringBuilder();
            Write(sb, value, 0);
            return sb.ToString();
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '/': sb.Append("\\/"); break;   // 防止脚本中出现 </script>
                    default:
                        if (c < 0x20 || c == '\u2028' || c == '\u2029')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        static void Write(StringBuilder sb, object v, int depth)
        {
            if (depth > MaxDepth) throw new InvalidOperationException("对象嵌套过深，无法序列化");
            if (v == null || v is DBNull) { sb.Append("null"); return; }
            if (v is string) { WriteString(sb, (string)v); return; }
            if (v is char) { WriteString(sb, v.ToString()); return; }
            if (v is bool) { sb.Append((bool)v ? "true" : "false"); return; }
            if (v is Enum) { sb.Append(Convert.ToInt64(v, Inv).ToString(Inv)); return; }
            if (v is double || v is float)
            {
                double d = Convert.ToDouble(v, Inv);
                sb.Append(double.IsNaN(d) || double.IsInfinity(d) ? "null" : d.ToString("R", Inv));
                return;
            }
            if (v is int || v is long || v is short || v is byte || v is sbyte
                || v is uint || v is ulong || v is ushort || v is decimal)
            {
                sb.Append(((IFormattable)v).ToString(null, Inv));
                return;
            }
            if (v is DateTime) { WriteString(sb, ((DateTime)v).ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFF", Inv)); return; }
            if (v is Guid || v is TimeSpan || v is DateTimeOffset) { WriteString(sb, Convert.ToString(v, Inv)); return; }
            if (v is byte[]) { WriteString(sb, Convert.ToBase64String((byte[])v)); return; }

            if (v is DataSet)
            {
                sb.Append("{\"Tables\":[");
                bool first = true;
                foreach (DataTable t in ((DataSet)v).Tables)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, t, depth + 1);
                }
                sb.Append("]}");
                return;
            }
            if (v is DataTable) { WriteTable(sb, (DataTable)v, ((DataTable)v).Rows, depth); return; }
            if (v is DataView)
            {
                var view = (DataView)v;
                var rows = new ArrayList();
                foreach (DataRowView rv in view) rows.Add(rv.Row);
                WriteTable(sb, view.Table, rows, depth);
                return;
            }
            if (v is DataRowView) v = ((DataRowView)v).Row;
            if (v is DataRow) { WriteRow(sb, (DataRow)v, depth); return; }

            if (v is IDictionary)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in (IDictionary)v)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, Convert.ToString(e.Key, Inv));
                    sb.Append(':');
                    Write(sb, e.Value, depth + 1);
                }
                sb.Append('}');
                return;
            }
            if (v is IEnumerable)
            {
                sb.Append('[');
                bool first = true;
                foreach (object o in (IEnumerable)v)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, o, depth + 1);
                }
                sb.Append(']');
                return;
            }

            // 其他对象：公有实例属性与字段
            sb.Append('{');
            bool f = true;
            foreach (PropertyInfo p in v.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || p.GetIndexParameters().Length > 0) continue;
                if (!f) sb.Append(',');
                f = false;
                WriteString(sb, p.Name);
                sb.Append(':');
                Write(sb, p.GetValue(v, null), depth + 1);
            }
            foreach (FieldInfo fi in v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!f) sb.Append(',');
                f = false;
                WriteString(sb, fi.Name);
                sb.Append(':');
                Write(sb, fi.GetValue(v), depth + 1);
            }
            sb.Append('}');
        }

        static void WriteTable(StringBuilder sb, DataTable t, IEnumerable rows, int depth)
        {
            sb.Append("{\"TableName\":");
            WriteString(sb, t.TableName ?? "");
            sb.Append(",\"Columns\":[");
            for (int i = 0; i < t.Columns.Count; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append("{\"Name\":");
                WriteString(sb, t.Columns[i].ColumnName);
                sb.Append(",\"Type\":");
                WriteString(sb, t.Columns[i].DataType.FullName);
                sb.Append('}');
            }
            sb.Append("],\"Rows\":[");
            bool first = true;
            foreach (DataRow r in rows)
            {
                if (r.RowState == DataRowState.Deleted) continue;
                if (!first) sb.Append(',');
                first = false;
                WriteRow(sb, r, depth);
            }
            sb.Append("]}");
        }

        static void WriteRow(StringBuilder sb, DataRow r, int depth)
        {
            sb.Append('{');
            DataColumnCollection cols = r.Table.Columns;
            for (int i = 0; i < cols.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, cols[i].ColumnName);
                sb.Append(':');
                Write(sb, r[i], depth + 1);
            }
            sb.Append('}');
        }

        /// <summary>把解析出的 JSON 值（string/数字/bool/null/IDictionary/IList）转为参数类型</summary>
        internal static object ToParameter(object v, Type target)
        {
            if (target == typeof(object)) return v;
            Type under = Nullable.GetUnderlyingType(target);
            if (v == null || (under != null && v is string && ((string)v).Length == 0))
            {
                if (!target.IsValueType || under != null) return null;
                return Activator.CreateInstance(target);
            }
            if (under != null) target = under;
            if (target.IsInstanceOfType(v) && !(v is IList && target.IsArray)) return v;

            if (target == typeof(string))
            {
                if (v is bool) return (bool)v ? "true" : "false";
                if (v is IDictionary || (v is IList)) return Serialize(v);
                return System.Convert.ToString(v, Inv);
            }
            if (target.IsArray)
            {
                Type et = target.GetElementType();
                IList src = v as IList;
                if (src == null) src = new object[] { v };
                Array arr = Array.CreateInstance(et, src.Count);
                for (int i = 0; i < src.Count; i++) arr.SetValue(ToParameter(src[i], et), i);
                return arr;
            }
            if (target == typeof(bool))
            {
                if (v is string)
                {
                    string s = ((string)v).Trim();
                    if (s == "1") return true;
                    if (s == "0" || s.Length == 0) return false;
                    return bool.Parse(s);
                }
                return System.Convert.ToBoolean(v, Inv);
            }
            if (target == typeof(DateTime))
            {
                string s = v as string;
                if (s == null) return System.Convert.ToDateTime(v, Inv);
                if (s.StartsWith("/Date(") && s.EndsWith(")/"))
                {
                    string ms = s.Substring(6, s.Length - 8);
                    int cut = ms.IndexOfAny(new[] { '+', '-' }, 1);
                    if (cut > 0) ms = ms.Substring(0, cut);
                    return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(long.Parse(ms, Inv)).ToLocalTime();
                }
                DateTime d;
                if (DateTime.TryParse(s, Inv, DateTimeStyles.RoundtripKind, out d))
                    return d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d;   // JSON.stringify(new Date()) 给出 UTC 的 ISO 串
                return DateTime.Parse(s, CultureInfo.CurrentCulture);
            }
            if (target == typeof(Guid)) return new Guid(System.Convert.ToString(v, Inv));
            if (target.IsEnum)
            {
                if (v is string) return Enum.Parse(target, (string)v, true);
                return Enum.ToObject(target, System.Convert.ToInt64(v, Inv));
            }
            if (v is string && ((string)v).Trim().Length == 0 && target.IsPrimitive)
                throw new FormatException("空字符串不能转换为 " + target.Name);
            return System.Convert.ChangeType(v, target, Inv);
        }
    }
}
