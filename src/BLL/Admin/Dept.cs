using System;
using System.Collections;
using System.Data;

namespace BLL.Admin
{
    /// <summary>
    /// 科室（G_B_Dept）
    /// </summary>
    public class Dept
    {
        /// <summary>
        /// 满足条件（ClinicFlag、OutInFlag、HospitalID 等，之间为 and）的科室：DeptID, DeptName, ClinicFlag, OutInFlag；按科室代码排列
        /// </summary>
        public static DataTable GetDeptInfo(ArrayList conditions)
        {
            return DBSelect.SeletDataTable(new string[] { "G_B_Dept" }, new string[] { "DeptID", "DeptName", "ClinicFlag", "OutInFlag" }, conditions, "DeptID", true);
        }
    }
}
