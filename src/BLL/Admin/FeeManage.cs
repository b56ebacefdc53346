/*
 * Inserts one row into any table from a map of column names to values.
 */
using System;
using System.Collections;
using System.Text;
using DAL;

namespace BLL.Admin
{
    /// <summary>
    /// 费用管理的通用操作
    /// </summary>
    public class FeeManage
    {
        /// <summary>
        /// 插入一行：htValues 为 列名→值（字符串、数值或 null）
        /// </summary>
        public static bool InsertTable(string tableName, Hashtable htValues)
        {
            StringBuilder cols = new StringBuilder(), vals = new StringBuilder();
            // Columns and values are appended in the same pass, so their positions line up
            // whatever order the Hashtable gives them in.
            foreach (DictionaryEntry de in htValues)
            {
                if (cols.Length > 0) { cols.Append(","); vals.Append(","); }
                cols.Append(de.Key.ToString().Trim());
                vals.Append(DataOper.SqlValue(de.Value));
            }
            // Returns true only when the affected row count is above zero.
            return CBase.myExecuteNonQuery("insert into " + tableName + " (" + cols + ") values (" + vals + ")") > 0;
        }
    }
}
