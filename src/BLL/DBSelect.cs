using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;

namespace BLL
{
    /// <summary>
    /// 通用查询：由表、字段、条件组成查询语句；分页数据源（ObjectDataSource 的 SelectMethod）
    /// </summary>
    public class DBSelect
    {
        /// <summary>
        /// select 字段 from 表 where 条件1 and 条件2 （以空格结尾，调用者可再接 order by）
        /// </summary>
        public static string GetSqlByCondition(string[] tables, string[] fields, ArrayList conditions)
        {
            return "select " + string.Join(",", fields) + " from " + string.Join(",", tables) + DAL.DataOper.Where(conditions);
        }

        /// <summary>
        /// 执行查询并按 orderBy 排序（asc 为真时升序）
        /// </summary>
        public static DataTable SeletDataTable(string[] tables, string[] fields, ArrayList conditions, string orderBy, bool asc)
        {
            string sql = GetSqlByCondition(tables, fields, conditions);
            if (!string.IsNullOrEmpty(orderBy))
                sql += " order by " + orderBy + (asc ? " asc" : " desc");
            return DAL.CBase.myDataTable(sql);
        }

        /// <summary>
        /// 输入提示（AutoCompleteExtender 的服务）：表 table 中 match 各列之一以 prefix 开头（不分大小写）的前 count 行，
        /// 列为 fields（第一列为提示的文字，其余为选中项带回的编码），HospitalID 不为 null 时只取本院的行，按第一列排序
        /// </summary>
        public static DataTable GetCompletionList(string table, string[] fields, string[] match, string prefix, int count, string HospitalID)
        {
            // 输入中的通配符按原字符匹配
            string like = " like N'" + DAL.DataOper.SqlText(Regex.Replace(prefix ?? "", @"[\\%_\[]", @"\$0")) + "%' escape '\\'";
            ArrayList where = new ArrayList();
            if (HospitalID != null) where.Add("HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'");
            where.Add("(" + string.Join(" or ", Array.ConvertAll(match, c => c + like)) + ")");
            return DAL.CBase.myDataTable("select top " + count + " " + string.Join(",", fields) + " from " + table + DAL.DataOper.Where(where) + "order by 1");
        }

        /// <summary>
        /// 分页数据源：去掉语句中的伪列 tempRowNumber，在外层把语句作为派生表按 order orderType 编行号 tempRowNumber，并按同一顺序返回
        /// （排序列可为语句中的别名；外层只见派生表的列，故去掉列名的表前缀）
        /// </summary>
        public static DataTable GetOnePageData(string strSQL, string order, string orderType)
        {
            string orderBy = new Regex(@"\b\w+\.(?=\w)").Replace((order ?? "").Trim(), "") + " " + (orderType ?? "").Trim();
            string sql = new Regex(@"\btempRowNumber\b\s*,|,\s*\btempRowNumber\b").Replace(strSQL, "", 1);
            return DAL.CBase.myDataTable("select row_number() over(order by " + orderBy + ") as tempRowNumber,t.* from (" + sql + ") t order by " + orderBy);
        }
    }
}
