/*
 * Lists an account's rights in one subsystem as a comma-delimited string. It is an instance
 * method, so callers need an object to call it.
 */
using System;
using System.Collections;
using System.Data;

namespace BLL.Admin
{
    /// <summary>
    /// 用户权限（表 G_B_Account_Right：HospitalID, AccountID, SubSysID, RightName）
    /// </summary>
    public class UserPower
    {
        /// <summary>
        /// 账号在某子系统中的权限名，以逗号包围，如 ",收费,挂号,"
        /// </summary>
        public string getSysRights(string AccountID, string SubSysID, string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("AccountID='" + AccountID.Replace("'", "''") + "'");
            // The subsystem is compared case-insensitively on both sides.
            al.Add("upper(SubSysID)=upper('" + SubSysID.Replace("'", "''") + "')");
            al.Add("HospitalID='" + HospitalID.Replace("'", "''") + "'");
            DataTable dt = DBSelect.SeletDataTable(new string[] { "G_B_Account_Right" }, new string[] { "RightName" }, al, "RightName", true);
            // Starting with a comma and ending each name with one lets callers test a right by
            // searching for ",name,". That search cannot match a longer name that merely contains
            // the shorter one. An account with no rights gets just ",".
            string rights = ",";
            foreach (DataRow dr in dt.Rows)
                rights += dr["RightName"].ToString().Trim() + ",";
            return rights;
        }
    }
}
