using System;
using System.Collections;
using System.Data;

namespace BLL.Admin
{
    /// <summary>
    /// 科室（G_B_Dept：ClinicFlag 1 临床科室、3 病区；OutInFlag 2 住院、3 门诊住院）
    /// </summary>
    public class Dept
    {
        /// <summary>
        /// 科室输入提示：名称或编号以 prefix 开头的前 count 个本院科室（DeptName, DeptID）
        /// </summary>
        public static DataTable GetDeptList(string prefix, int count, string HospitalID)
        {
            return DBSelect.GetCompletionList("G_B_Dept", new string[] { "DeptName", "DeptID" }, new string[] { "DeptName", "DeptID" }, prefix, count, HospitalID);
        }

        /// <summary>
        /// 满足条件的科室（DeptID, DeptName, ClinicFlag, OutInFlag），按科室编号排序
        /// </summary>
        public static DataTable GetDeptInfo(ArrayList where)
        {
            return DBSelect.SeletDataTable(new string[] { "G_B_Dept" }, new string[] { "DeptID", "DeptName", "ClinicFlag", "OutInFlag", "HospitalID" }, where, "DeptID", true);
        }
    }
}
