using System;
using System.Collections;
using System.Data;
using System.Text;

namespace BLL
{
    /// <summary>
    /// 公用业务方法
    /// </summary>
    public class BLL
    {
        /// <summary>
        /// 表中是否有满足条件的记录
        /// </summary>
        public static bool ExitOrNot(string[] tables, ArrayList conditions)
        {
            DataTable dt = DAL.CBase.myDataTable("select count(*) as Num from " + string.Join(",", tables) + DAL.DataOper.Where(conditions));
            return Convert.ToInt32(dt.Rows[0][0]) > 0;
        }

        /// <summary>
        /// DataTable 转为 JSON：{"表名":[{"列":"值",...},...]}
        /// </summary>
        public static string DataTable2Json(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{\"").Append(JsonEscape(dt.TableName)).Append("\":[");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (i > 0) sb.Append(",");
                sb.Append("{");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (j > 0) sb.Append(",");
                    sb.Append("\"").Append(JsonEscape(dt.Columns[j].ColumnName)).Append("\":\"").Append(JsonEscape(dt.Rows[i][j].ToString())).Append("\"");
                }
                sb.Append("}");
            }
            return sb.Append("]}").ToString();
        }

        private static string JsonEscape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
        }
    }
}
