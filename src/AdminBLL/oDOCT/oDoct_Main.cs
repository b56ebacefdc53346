/*
 * Serves paged queries from a Hashtable of query parts. The sort column, direction and page size
 * are checked first, then the matching rows are counted. The same FROM and WHERE are then wrapped
 * in a row_number() subquery that keeps one page. Values named in "params" are bound to both
 * statements through Params.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace AdminBLL.oDOCT
{
    /// <summary>
    /// 门诊医生站客户端：分页查询
    /// </summary>
    public class oDoct_Main
    {
        /// <summary>
        /// 分页：select tfield from tablename where where，按 orderfield ordertype 排序，取第 pageindex 页（从 1 起）、每页 pagesize 行。
        /// where 中参数的值在 "params"（参数名→值）；排序字段只能是列名，排序方式只能是 asc、desc 或空。
        /// 返回 "dt"：该页的 DataTable；"page"：总页数
        /// </summary>
        public static Hashtable GetMyPageBySQL(Hashtable ht)
        {
            string orderField = (ht["orderfield"] ?? "").ToString().Trim();
            if (orderField == "")
                throw new Exception("没有排序字段！$GetMyPageBySQL: orderfield 为空");
            string orderType = (ht["ordertype"] ?? "").ToString().Trim();
            // The sort column and direction are pasted into the SQL text, so only a plain or
            // table-qualified identifier and an empty, asc or desc direction get through.
            if (!Regex.IsMatch(orderField, @"^\w+(\.\w+)?$") || !Regex.IsMatch(orderType, "^(asc|desc)?$", RegexOptions.IgnoreCase))
                throw new Exception("排序字段不正确！$GetMyPageBySQL: " + orderField + " " + orderType);
            int pageIndex, pageSize;
            // A missing or non-positive page index falls back to page 1. A bad page size raises an
            // error because it is used as a divisor below.
            if (!int.TryParse((ht["pageindex"] ?? "").ToString(), out pageIndex) || pageIndex < 1) pageIndex = 1;
            if (!int.TryParse((ht["pagesize"] ?? "").ToString(), out pageSize) || pageSize < 1)
                throw new Exception("每页行数不正确！$GetMyPageBySQL: pagesize=" + ht["pagesize"]);
            string where = (ht["where"] ?? "").ToString().Trim();
            string from = " from " + ht["tablename"] + (where == "" ? "" : " where " + where);

            // Params is called once per statement, so each command gets its own SqlParameter
            // objects.
            int rows = Convert.ToInt32(DAL.CBase.myDataTable("select count(*)" + from, Params(ht)).Rows[0][0]);
            // For example, pageindex 3 with pagesize 20 keeps PageRowNumber 41 through 60, in
            // row-number order.
            string sql = "select * from (select " + ht["tfield"] + ",row_number() over(order by " + orderField + " " + orderType + ") as PageRowNumber" + from
                + ") as p where PageRowNumber between " + ((pageIndex - 1) * pageSize + 1) + " and " + (pageIndex * pageSize) + " order by PageRowNumber";
            Hashtable result = new Hashtable();
            result["dt"] = DAL.CBase.myDataTable(sql, Params(ht));
            // This is ceiling division: 45 rows at 20 per page gives (45+19)/20 = 3 pages, and no
            // rows gives 0.
            result["page"] = (rows + pageSize - 1) / pageSize;
            return result;
        }

        /// <summary>
        /// 由 "params"（参数名→值）建 SqlParameter（每条语句一组）
        /// </summary>
        private static SqlParameter[] Params(Hashtable ht)
        {
            ArrayList list = new ArrayList();
            // When "params" is missing or is not a Hashtable, the result is an empty array and the
            // statements run without parameters.
            if (ht["params"] is Hashtable)
                foreach (DictionaryEntry de in (Hashtable)ht["params"])
                    list.Add(new SqlParameter(de.Key.ToString(), de.Value));
            return (SqlParameter[])list.ToArray(typeof(SqlParameter));
        }
    }
}
