using System;
using System.Collections;
using System.Data;

namespace BLL.oDoct
{
    /// <summary>
    /// 模板维护用的字典：费别、民族
    /// </summary>
    public class oDoct_Templet_Admin
    {
        /// <summary>
        /// 本院费别（FeeType），按序号
        /// </summary>
        public static DataTable getFeeType(string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + HospitalID.Replace("'", "''") + "'");
            return DBSelect.SeletDataTable(new string[] { "G_B_Fee_Type" }, new string[] { "FeeType" }, al, "No", true);
        }

        /// <summary>
        /// 民族字典（NationCode, NationName）
        /// </summary>
        public static DataTable Get_Nation_Info()
        {
            return DBSelect.SeletDataTable(new string[] { "G_S_Nation" }, new string[] { "ltrim(rtrim(NationCode)) as NationCode", "ltrim(rtrim(NationName)) as NationName" }, null, "NationCode", true);
        }
    }
}
