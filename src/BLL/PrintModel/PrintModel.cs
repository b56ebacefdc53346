/*
 * Picks the print template path for a model number, preferring a department's own template over
 * the hospital-wide one.
 */
using System;
using System.Data;

namespace BLL.PrintModel
{
    /// <summary>
    /// 打印模板（表 G_B_PrintModel：HospitalID, ModelNo, DeptID, ModelName, PrtMPath）
    /// </summary>
    public class PrintModel
    {
        /// <summary>
        /// 打印模板的路径：科室专用的模板优先，其次全院通用（DeptID 为空）的；没有时为空串
        /// </summary>
        public static string GetPrtMPath(string ModelNo, string DeptID, string HospitalID)
        {
            string dept = (DeptID ?? "").Replace("'", "''");
            // The query fetches both the department's rows and the blank-department rows. Sorting
            // isnull(DeptID,'') descending puts any non-empty DeptID before '', and top 1 keeps
            // that row. For example, with rows for '' and '0203' and DeptID '0203', the '0203'
            // path wins. A null or empty DeptID matches only the general template.
            DataTable dt = DAL.CBase.myDataTable("select top 1 PrtMPath from G_B_PrintModel where ModelNo='" + (ModelNo ?? "").Replace("'", "''")
                + "' and HospitalID='" + (HospitalID ?? "").Replace("'", "''") + "' and (isnull(DeptID,'')='' or DeptID='" + dept + "') order by isnull(DeptID,'') desc");
            return dt.Rows.Count == 0 ? "" : dt.Rows[0]["PrtMPath"].ToString();
        }
    }
}
