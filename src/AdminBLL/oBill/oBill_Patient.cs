/*
 * Finds a patient by card number for outpatient charging. The record comes back as a
 * pipe-delimited string built by oDoct_Operator.PatRow. The three-argument overload passes
 * AdmissionID "0", which skips the inpatient-number filter.
 */
using System;
using System.Collections;
using System.Data;

namespace AdminBLL.oBill
{
    /// <summary>
    /// 门诊收费：患者
    /// </summary>
    public class oBill_Patient
    {
        /// <summary>
        /// 按卡号读患者：病人ID|姓名|性别|出生日期|费别|民族|住址|卡号。AdmissionID 非 "0" 时还须为该住院号；
        /// 无此卡的患者时抛出（Flag 调用者传 "0"，此处不用）
        /// </summary>
        public static string GetPatByCard(string CardNo, string Flag, string HospitalID, string AdmissionID)
        {
            // A null, empty or whitespace-only card number is rejected before any query runs.
            if (string.IsNullOrEmpty(CardNo) || CardNo.Trim() == "")
                throw new Exception("请刷卡或输入卡号！$GetPatByCard: CardNo 为空");
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + HospitalID.Replace("'", "''") + "'");
            al.Add("CardNo='" + CardNo.Trim().Replace("'", "''") + "'");
            // An AdmissionID that is null, empty or "0" after trimming adds no InpNo condition, so
            // any patient holding the card matches.
            if (!string.IsNullOrEmpty(AdmissionID) && AdmissionID.Trim() != "0")
                al.Add("InpNo='" + AdmissionID.Trim().Replace("'", "''") + "'");
            // Rows are sorted by PatientID ascending. If several patients share a card, the lowest
            // PatientID is returned.
            DataTable dt = BLL.DBSelect.SeletDataTable(new string[] { "Pat_Master_Info" }, BLL.oDoct.oDoct_Operator.PatFields, al, "PatientID", true);
            // When no patient matches, the method throws instead of returning an empty string, so
            // callers must catch the exception.
            if (dt.Rows.Count == 0)
                throw new Exception("没有该卡号的患者！$GetPatByCard: CardNo=" + CardNo);
            return BLL.oDoct.oDoct_Operator.PatRow(dt.Rows[0]);
        }

        /// <summary>
        /// 按卡号读患者：病人ID|姓名|性别|出生日期|费别|民族|住址|卡号；无此卡的患者时抛出（Flag 调用者传 "0"，此处不用）
        /// </summary>
        public static string GetPatByCard(string CardNo, string Flag, string HospitalID)
        {
            return GetPatByCard(CardNo, Flag, HospitalID, "0");
        }
    }
}
