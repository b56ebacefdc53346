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
        /// 按卡号读患者：病人ID|姓名|性别|出生日期|费别|民族|住址|卡号；无此卡的患者时抛出（Flag 调用者传 "0"，此处不用）
        /// </summary>
        public static string GetPatByCard(string CardNo, string Flag, string HospitalID)
        {
            if (string.IsNullOrEmpty(CardNo) || CardNo.Trim() == "")
                throw new Exception("请刷卡或输入卡号！$GetPatByCard: CardNo 为空");
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + HospitalID.Replace("'", "''") + "'");
            al.Add("CardNo='" + CardNo.Trim().Replace("'", "''") + "'");
            string[] fields = { "PatientID", "Name", "Sex", "convert(varchar(10),Birthday,120) as Birthday", "FeeType", "Nation", "Address", "CardNo" };
            DataTable dt = BLL.DBSelect.SeletDataTable(new string[] { "Pat_Master_Info" }, fields, al, "PatientID", true);
            if (dt.Rows.Count == 0)
                throw new Exception("没有该卡号的患者！$GetPatByCard: CardNo=" + CardNo);
            string[] values = new string[dt.Columns.Count];
            for (int i = 0; i < values.Length; i++)
                values[i] = dt.Rows[0][i].ToString().Trim();
            return string.Join("|", values);
        }
    }
}
