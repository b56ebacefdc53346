/*
 * Provides shared helpers: a test for whether rows exist, conversion of a DataTable to JSON, and
 * two readers of insurance settings in G_B_Parameter. GetInsurDLLServicesToJson queries the
 * parameters, renames the table and passes it to DataTable2Json. DataTable2Json runs every name
 * and value through JsonEscape.
 */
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
            // count(*) returns exactly one row even when nothing matches, so Rows[0][0] is always
            // present.
            DataTable dt = DAL.CBase.myDataTable("select count(*) as Num from " + string.Join(",", tables) + DAL.DataOper.Where(conditions));
            return Convert.ToInt32(dt.Rows[0][0]) > 0;
        }

        /// <summary>
        /// DataTable 转为 JSON：{"表名":[{"列":"值",...},...]}
        /// </summary>
        public static string DataTable2Json(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            // The table name becomes the single top-level key, so it must be set before the call.
            // For example, a table named InsurServices gives {"InsurServices":[...]}.
            sb.Append("{\"").Append(JsonEscape(dt.TableName)).Append("\":[");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (i > 0) sb.Append(",");
                sb.Append("{");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (j > 0) sb.Append(",");
                    // Every value is written as a JSON string, numbers included, and DBNull
                    // becomes an empty string through ToString.
                    sb.Append("\"").Append(JsonEscape(dt.Columns[j].ColumnName)).Append("\":\"").Append(JsonEscape(dt.Rows[i][j].ToString())).Append("\"");
                }
                sb.Append("}");
            }
            return sb.Append("]}").ToString();
        }

        /// <summary>
        /// 医保前置服务（FCS）是否启用：参数“启用医保前置服务”为 1
        /// </summary>
        public static bool FCSEnabled()
        {
            // No HospitalID or subsystem condition is added, so a value of 1 in any hospital or
            // subsystem turns the service on.
            ArrayList al = new ArrayList();
            al.Add("ParaName='启用医保前置服务'");
            al.Add("ParaValue='1'");
            return ExitOrNot(new string[] { "G_B_Parameter" }, al);
        }

        /// <summary>
        /// 医保组件服务（子系统 INSURDLL 的参数：服务名→组件路径）转为 JSON，无配置时为 null
        /// </summary>
        public static string GetInsurDLLServicesToJson(string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + HospitalID.Replace("'", "''") + "'");
            // Only the INSURDLL subsystem is read, with the stored SubSysID upper-cased before the
            // comparison.
            al.Add("upper(SubSysID)='INSURDLL'");
            DataTable dt = DBSelect.SeletDataTable(new string[] { "G_B_Parameter" }, new string[] { "ParaName as ServiceName", "ParaValue as ServicePath" }, al, "ParaName", true);
            // Returning null rather than an empty list tells callers that nothing is configured.
            if (dt.Rows.Count == 0)
                return null;
            dt.TableName = "InsurServices";
            return DataTable2Json(dt);
        }

        private static string JsonEscape(string s)
        {
            // Backslashes are escaped first. Escaping them later would double the backslashes
            // added for quotes and control characters.
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
        }
    }
}
