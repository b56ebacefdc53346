/*
 * Builds department queries for outpatient charging. The pharmacy lookup runs its query at once;
 * the performing-department method only returns the SQL text for the caller to run.
 */
using System;
using System.Collections;
using System.Data;

namespace AdminBLL.oBill
{
    /// <summary>
    /// 门诊收费操作：药房与执行科室
    /// </summary>
    public class oBill_Operate
    {
        /// <summary>
        /// 本院药房（G_B_Dept）：DeptID, DeptName, StockDeptClass；where 为其余条件
        /// </summary>
        public static DataTable GetDrugDept(string HospitalID, ArrayList where)
        {
            // The caller's list is copied, so inserting the hospital condition leaves the
            // ArrayList that was passed in unchanged.
            ArrayList al = new ArrayList(where);
            // The hospital filter is inserted at index 0, so it comes first among the and-joined
            // conditions.
            al.Insert(0, "HospitalID='" + HospitalID.Replace("'", "''") + "'");
            return DAL.CBase.myDataTable("select DeptID,DeptName,StockDeptClass from G_B_Dept" + DAL.DataOper.Where(al) + "order by DeptID");
        }

        /// <summary>
        /// 执行科室的查询语句：DeptID, DeptName（G_B_Dept，条件之间为 and）
        /// </summary>
        public static string GetPerformDeptsSQL(ArrayList where)
        {
            // No hospital filter is added here, so the caller's conditions alone decide which
            // departments appear.
            return "select DeptID,DeptName from G_B_Dept" + DAL.DataOper.Where(where) + "order by DeptID";
        }
    }
}
