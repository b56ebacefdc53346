using System;
using System.Collections;
using System.Data;

namespace AdminBLL.oBill
{
    /// <summary>
    /// 门诊收费基础数据
    /// </summary>
    public class obill_base
    {
        /// <summary>
        /// 本院费别（G_B_Fee_Type）：FeeType, InvoicePrintFlag，按序号排列
        /// </summary>
        public static DataTable GetFeeTypeInur(string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID=" + DAL.DataOper.SqlValue(HospitalID));
            return BLL.DBSelect.SeletDataTable(new string[] { "G_B_Fee_Type" }, new string[] { "FeeType", "InvoicePrintFlag" }, al, "No", true);
        }
    }
}
