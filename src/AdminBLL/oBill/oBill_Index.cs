/*
 * Tells whether a booked patient's registration recipe has already been charged against prepaid
 * funds.
 */
using System;
using System.Collections;
using System.Data;

namespace AdminBLL.oBill
{
    /// <summary>
    /// 门诊收费首页
    /// </summary>
    public class oBill_Index
    {
        /// <summary>
        /// 预约病人的挂号处方是否已扣费：1 已扣费（挂号已完成，不能重复挂号），0 可继续
        /// </summary>
        public static string GetVisitFlag(string VisitNo, string RecipeNo, string FeeType, string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + HospitalID.Replace("'", "''") + "'");
            al.Add("VisitNo='" + VisitNo.Replace("'", "''") + "'");
            al.Add("RecipeNo='" + RecipeNo.Replace("'", "''") + "'");
            al.Add("HandleType='1'");
            // HandleType '1' with no ReturnDeductionNo selects deductions that have not been
            // reversed. Once a deduction is reversed, it no longer counts as charged.
            al.Add("isnull(ReturnDeductionNo,'')=''");
            // ExitOrNot counts the matching Prepay_Deduction rows, and any count above zero gives
            // "1".
            return BLL.BLL.ExitOrNot(new string[] { "Prepay_Deduction" }, al) ? "1" : "0";
        }
    }
}
