using System;
using System.Collections;
using System.Data;

namespace BLL.oDoct
{
    /// <summary>
    /// 诊断模板及就诊模板明细的查询
    /// </summary>
    public class oDoct_Diag_Templet_Main
    {
        /// <summary>
        /// 就诊模板的全部组套明细（明细表别名 a，条件如 TempletNo=…、a.HospitalID=…），按组套序号排列
        /// </summary>
        public static DataTable Get_oDoct_Visit_Templet_Detail(ArrayList where)
        {
            string[] tables = { "oDoct_Visit_Templet_Detail a" };
            string[] fields = { "a.TempletNo", "a.TSNo", "a.TSClass", "a.STSClass", "a.TSTempletNo", "a.TempletName" };
            return DBSelect.SeletDataTable(tables, fields, where, "a.TSNo", true);
        }
    }
}
