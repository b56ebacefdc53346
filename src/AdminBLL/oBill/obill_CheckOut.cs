/*
 * Returns the hospital's departments in a DataSet holding one table, sorted by DeptID.
 */
using System;
using System.Data;
using DAL;

namespace AdminBLL.oBill
{
    /// <summary>
    /// 门诊收费结账
    /// </summary>
    public class obill_CheckOut
    {
        /// <summary>
        /// 本院科室（DeptID、DeptName）
        /// </summary>
        public static DataSet Get_Drp_Dept(string HospitalID)
        {
            DataSet ds = new DataSet();
            // A null HospitalID becomes an empty string before SqlValue formats it, so it matches
            // only rows whose hospital ID is empty.
            ds.Tables.Add(CBase.myDataTable("select DeptID,DeptName from G_B_Dept where HospitalID=" + DataOper.SqlValue(HospitalID ?? "") + " order by DeptID"));
            return ds;
        }
    }
}
