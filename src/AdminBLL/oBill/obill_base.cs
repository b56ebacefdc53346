/*
 * Reads lookup tables for outpatient charging: price classes, fee types with their insurance
 * attributes, and payment types. Each one goes through SeletDataTable, which joins the conditions
 * with and and sorts ascending by the given column.
 */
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
        /// 费别及其医保属性：各费别（G_B_Fee_Type）与其所属的医保类型（G_S_InsuranceType，费别为逗号分隔的列表；商保除外），自费等无医保类型的费别属性为空
        /// </summary>
        public static DataTable GetFeeTypeInur(string HospitalID)
        {
            // Both the fee type and the insurance type's fee-type list are wrapped in commas, so
            // charindex matches whole entries only. For example, '1' is found in ',1,3,' but not
            // in ',11,'. The join leaves out commercial insurance rows (BIZInsuranceFlag 1), so
            // those fee types come back with empty insurance fields. A fee type listed under more
            // than one insurance type gives one row per match.
            string[] tables = { "G_B_Fee_Type gbft left join G_S_InsuranceType gsit on gsit.HospitalID=gbft.HospitalID and charindex(','+gbft.FeeType+',' , ','+gsit.FeeType+',')>0 and isnull(gsit.BIZInsuranceFlag,'0')<>'1'" };
            // isnull turns missing joined values into empty strings, so callers can compare
            // against '' instead of checking for DBNull.
            string[] fields = { "gbft.FeeType", "isnull(gbft.InvoicePrintFlag,'') as InvoicePrintFlag", "isnull(gsit.InsuranceType,'') as InsuranceType", "isnull(gsit.OutpHandleFlag,'') as OutpHandleFlag", "isnull(gsit.ServerInt,'') as ServerInt" };
            ArrayList al = new ArrayList();
            al.Add("gbft.HospitalID='" + HospitalID.Replace("'", "''") + "'");
            return BLL.DBSelect.SeletDataTable(tables, fields, al, "gbft.No", true);
        }
        /// <summary>
        /// 支付方式（G_B_Pay_Type）：Flag 1 门诊、2 住院，通用的（UseRange 0）总在其中
        /// </summary>
        public static DataTable GetPayType(ArrayList al, int Flag)
        {
            // The caller's list is copied, so adding the UseRange condition leaves it unchanged.
            ArrayList where = new ArrayList(al);
            where.Add("(UseRange='" + Flag + "' or isnull(UseRange,'0')='0')");
            return BLL.DBSelect.SeletDataTable(new string[] { "G_B_Pay_Type" }, new string[] { "PaymentType", "No" }, where, "No", true);
        }
    }
}
