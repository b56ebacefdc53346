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
        /// 价表类别（G_B_Price_Class）：ClassCode, ClassName；条件之间为 and
        /// </summary>
        public static DataTable GetGBPriceClass(ArrayList where)
        {
            return BLL.DBSelect.SeletDataTable(new string[] { "G_B_Price_Class" }, new string[] { "ClassCode", "ClassName" }, where, "ClassCode", true);
        }
        /// <summary>
        /// 医保类型及其费别（InsuranceType, FeeType）：医保类型的费别为逗号分隔的列表，与费别表逐一对应
        /// </summary>
        public static DataTable GetFeeTypeInur(string HospitalID)
        {
            string[] tables = { "G_S_InsuranceType gsit inner join G_B_Fee_Type gbft on gbft.HospitalID=gsit.HospitalID and charindex(','+gbft.FeeType+',' , ','+gsit.FeeType+',')>0" };
            string[] fields = { "gsit.InsuranceType", "gbft.FeeType", "gbft.InvoicePrintFlag", "gsit.ServerInt" };
            ArrayList al = new ArrayList();
            al.Add("gsit.HospitalID='" + HospitalID.Replace("'", "''") + "'");
            al.Add("isnull(gsit.BIZInsuranceFlag,'0')<>'1'");
            return BLL.DBSelect.SeletDataTable(tables, fields, al, "gbft.No", true);
        }
    }
}
