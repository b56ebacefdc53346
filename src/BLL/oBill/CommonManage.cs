/*
 * Reads a patient's prepaid balance for charging.
 */
using System;
using System.Collections;
using System.Data;

namespace BLL.oBill
{
    /// <summary>
    /// 收费公用方法
    /// </summary>
    public class CommonManage
    {
        /// <summary>
        /// 病人预交金余额（Pat_PrePay），无账户时为 0。FeeTypeFlag 为调用者传入的余额类别（"0" 门诊），账户表不分类别
        /// </summary>
        public static decimal GetFeeTypeLeft(string PatientID, string FeeTypeFlag, string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + HospitalID.Replace("'", "''") + "'");
            al.Add("PatientID='" + PatientID.Replace("'", "''") + "'");
            // An empty orderBy leaves the rows unsorted, so if several account rows exist, the
            // first one returned supplies Balance.
            DataTable dt = DBSelect.SeletDataTable(new string[] { "Pat_PrePay" }, new string[] { "Balance" }, al, "", true);
            // A patient with no account row gets 0 instead of an error.
            return dt.Rows.Count == 0 ? 0 : Convert.ToDecimal(dt.Rows[0]["Balance"]);
        }
    }
}
