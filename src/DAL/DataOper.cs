/*
 * Turns .NET values and condition lists into SQL text and runs single-table updates and deletes
 * through CBase. SqlValue and SqlText produce literals, and Where joins conditions into the clause
 * that UpdateTable, DeleteTable and the BLL queries append.
 */
using System;
using System.Collections;
using System.Text;

namespace DAL
{
    /// <summary>
    /// 通用的单表增删改
    /// </summary>
    public class DataOper
    {
        /// <summary>
        /// 值转为 SQL 字面量：null 为 NULL，数值原样，其余按字符串加引号
        /// </summary>
        public static string SqlValue(object value)
        {
            if (value == null || value == DBNull.Value)
                return "NULL";
            // Numbers use invariant culture, so 1.5m is written as 1.5 regardless of server
            // locale; bool, DateTime and other types take the quoted-string branch.
            if (value is int || value is long || value is short || value is decimal || value is double || value is float)
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            return "'" + value.ToString().Replace("'", "''") + "'";
        }

        /// <summary>
        /// 字符串放进 SQL 引号内：单引号加倍（null 为空串）
        /// </summary>
        public static string SqlText(string value)
        {
            // Returns the text without surrounding quotes, which callers add themselves.
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// 更新：htValues 为 列名→值，条件之间为 and
        /// </summary>
        public static bool UpdateTable(string tableName, Hashtable htValues, string[] conditions)
        {
            StringBuilder sets = new StringBuilder();
            foreach (DictionaryEntry de in htValues)
            {
                if (sets.Length > 0) sets.Append(",");
                // Each value goes through SqlValue, so null or DBNull sets the column to NULL;
                // keys are used as column names unchanged.
                sets.Append(de.Key).Append("=").Append(SqlValue(de.Value));
            }
            return CBase.myExecuteNonQuery("update " + tableName + " set " + sets + Where(conditions)) > 0;
        }

        /// <summary>
        /// 删除：条件之间为 and
        /// </summary>
        public static bool DeleteTable(string tableName, string[] conditions)
        {
            return CBase.myExecuteNonQuery("delete from " + tableName + Where(conditions)) > 0;
        }

        /// <summary>
        /// 由条件组成 where 子句（无条件时为空）
        /// </summary>
        public static string Where(IEnumerable conditions)
        {
            StringBuilder sb = new StringBuilder();
            if (conditions != null)
            {
                foreach (object c in conditions)
                {
                    // Null and blank conditions are skipped, so optional filters can be added as
                    // empty strings.
                    if (c == null || c.ToString().Trim() == "") continue;
                    // The first kept condition opens with where and the rest join with and;
                    // conditions a=1, blank and b=2 give " where a=1 and b=2 ".
                    sb.Append(sb.Length == 0 ? " where " : " and ").Append(c);
                }
            }
            // A null list, or one with no kept conditions, returns a single space, so order by or
            // group by can always be appended directly.
            return sb.Append(" ").ToString();
        }
    }
}
