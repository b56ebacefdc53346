using System;
using System.Data;
using System.Text;
using System.Web;

namespace BLL.oDoct
{
    /// <summary>
    /// 医嘱模板与前次就诊带出医嘱：明细串与按费别计价的费用串。
    /// 明细串：每条医嘱一行，行之间以 | 分隔，字段以逗号分隔：
    /// 项目号,子号,医嘱类别,医嘱编码,医嘱内容,规格,单位,剂量,剂量单位,用法,天数,天数单位,频次,频率次数,频率间隔,频率间隔单位
    /// 费用串：格式同 oDoct_Main.GetPriceParam（前两个字段为项目号、子号）
    /// </summary>
    public class oDoct_Template
    {
        private const string DetailFields = "ItemNo,ItemSubNo,OrderClass,OrderCode,OrderText,Specification,Unit,Dosage,DosageUnit,Administration,Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit";

        private static string S(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        private static string ItemWhere(string TempletNo, string TempDetailNo, string HospitalID, string alias)
        {
            string w = " where " + alias + "TempletNo='" + S(TempletNo) + "' and " + alias + "HospitalID='" + S(HospitalID) + "'";
            if (!string.IsNullOrEmpty(TempDetailNo))
                w += " and " + alias + "ItemNo=" + int.Parse(TempDetailNo);
            return w;
        }

        /// <summary>
        /// 各行各列以逗号、竖线连成串（小数去掉末尾的 0）
        /// </summary>
        private static string Join(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataRow dr in dt.Rows)
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                    sb.Append(i > 0 ? "," : "").Append(dr[i] is decimal ? ((decimal)dr[i]).ToString("0.####", System.Globalization.CultureInfo.InvariantCulture) : dr[i].ToString().Trim());
                sb.Append('|');
            }
            return sb.ToString();
        }

        /// <summary>
        /// 由 (项目号, 子号, 类别, 编码) 组成计价参数串
        /// </summary>
        private static string PriceParam(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataRow dr in dt.Rows)
                sb.Append(dr[0]).Append(',').Append(dr[1]).Append(',').Append(dr[2].ToString().Trim()).Append(',').Append(dr[3].ToString().Trim()).Append('|');
            return sb.ToString();
        }

        /// <summary>
        /// 药品模板明细（TempDetailNo 为空时取全部）
        /// </summary>
        public static string GetDrugTemplateDetail(string TempletNo, string TempDetailNo, string HospitalID)
        {
            return Join(DAL.CBase.myDataTable("select " + DetailFields + " from Doct_Drug_Templet_Detail" + ItemWhere(TempletNo, TempDetailNo, HospitalID, "") + " order by ItemNo,ItemSubNo"));
        }

        /// <summary>
        /// 药品模板的费用：药品由库存类别 StockDeptClass（如 "1,2,4,7"）内的第一个药房发药
        /// </summary>
        public static string GetTempFee(string TempletNo, string TempDetailNo, string FeeType, string DeptHospitalID, string PriceHospitalID, string HospitalID, string StockDeptClass)
        {
            string classes = "'" + S(StockDeptClass).Replace(",", "','") + "'";
            DataTable dept = DAL.CBase.myDataTable("select top 1 DeptID,DeptName from G_B_Dept where HospitalID='" + S(DeptHospitalID) + "' and ClinicFlag='4' and StockDeptClass in (" + classes + ") order by StockDeptClass,DeptID");
            string deptID = dept.Rows.Count > 0 ? dept.Rows[0]["DeptID"].ToString().Trim() : "";
            string deptName = dept.Rows.Count > 0 ? dept.Rows[0]["DeptName"].ToString().Trim() : "";
            DataTable dt = DAL.CBase.myDataTable("select ItemNo,ItemSubNo,OrderClass,OrderCode from Doct_Drug_Templet_Detail" + ItemWhere(TempletNo, TempDetailNo, HospitalID, "") + " order by ItemNo,ItemSubNo");
            return oDoct_Main.GetPriceParam(PriceParam(dt), FeeType, deptID, deptName, PriceHospitalID, "1");
        }

        /// <summary>
        /// 诊疗项目模板明细（名称取自诊疗项目）
        /// </summary>
        public static string GetClinicTemplateDetail(string TempletNo, string TempDetailNo, string HospitalID)
        {
            return Join(DAL.CBase.myDataTable("select d.ItemNo,0 as ItemSubNo,d.ItemClass,d.ItemCode,isnull(c.ClinicName,'') as OrderText,isnull(d.Specification,'') as Specification,isnull(d.Unit,'') as Unit,"
                + "'' as Dosage,'' as DosageUnit,'' as Administration,'' as Duration,'' as DurationUnit,'' as Frequecy,'' as FreqCounter,'' as FreqInterval,'' as FreqIntervalUnit"
                + " from Doct_Clinic_Templet_Detail d left join Clinic_Item c on d.ItemClass=c.ClinicClass and d.ItemCode=c.ClinicCode and d.HospitalID=c.HospitalID"
                + ItemWhere(TempletNo, TempDetailNo, HospitalID, "d.") + " order by d.ItemNo"));
        }

        /// <summary>
        /// 诊疗项目模板的费用，执行科室缺省为当前科室
        /// </summary>
        public static string GetClinicTempFee(string TempletNo, string TempDetailNo, string FeeType, string WorkerID, string TitleGrade, string HospitalID)
        {
            DataTable dt = DAL.CBase.myDataTable("select ItemNo,0 as ItemSubNo,ItemClass,ItemCode from Doct_Clinic_Templet_Detail" + ItemWhere(TempletNo, TempDetailNo, HospitalID, "") + " order by ItemNo");
            return oDoct_Main.GetPriceParam(PriceParam(dt), FeeType, HttpContext.Current.Session["DeptID"].ToString(), HttpContext.Current.Session["DeptName"].ToString(), HospitalID, "1");
        }

        private static string PreVisitWhere(string VisitNo, string HospitalID)
        {
            return " where VisitNo='" + S(VisitNo) + "' and HospitalID='" + S(HospitalID) + "' and OrderFlag not in ('5','6') order by OrderNo,OrderSubNo";
        }

        /// <summary>
        /// 前次就诊的医嘱（不含作废、退费的）
        /// </summary>
        public static string GetPreVisitDetail(string VisitNo, string HospitalID)
        {
            return Join(DAL.CBase.myDataTable("select OrderNo as ItemNo,OrderSubNo as ItemSubNo,OrderClass,OrderCode,OrderText,isnull(Specification,'') as Specification,isnull(Unit,'') as Unit,"
                + "cast(Dosage as real) as Dosage,DosageUnit,Administration,Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit from oDoct_Order" + PreVisitWhere(VisitNo, HospitalID)));
        }

        /// <summary>
        /// 前次就诊医嘱按当前价表与费别重新计价
        /// </summary>
        public static string GetPreVisitFee(string FeeType, string VisitNo, string HospitalID)
        {
            DataTable dt = DAL.CBase.myDataTable("select OrderNo,OrderSubNo,OrderClass,OrderCode from oDoct_Order" + PreVisitWhere(VisitNo, HospitalID));
            return oDoct_Main.GetPriceParam(PriceParam(dt), FeeType, HttpContext.Current.Session["DeptID"].ToString(), HttpContext.Current.Session["DeptName"].ToString(), HospitalID, "1");
        }

        /// <summary>
        /// 有该药品库存的药房："科室编码,科室名称,库存数量|…"
        /// </summary>
        public static string GetPrice_PerformDept(string PriceClass, string PriceCode, string PriceSpec, string PriceUnit, string HospitalID)
        {
            string sql = "select s.StorageDept,d.DeptName,sum(s.Quantity) as Quantity from Drug_Stock s inner join G_B_Dept d on s.StorageDept=d.DeptID and s.HospitalID=d.HospitalID"
                + " inner join Price_List p on p.Code=s.DrugCode and p.HospitalID=s.HospitalID and p.Class='" + S(PriceClass) + "'"
                + " where s.DrugCode='" + S(PriceCode) + "' and s.HospitalID='" + S(HospitalID) + "' and s.Quantity>0";
            if (!string.IsNullOrEmpty(PriceSpec)) sql += " and s.DrugSpec='" + S(PriceSpec) + "'";
            if (!string.IsNullOrEmpty(PriceUnit)) sql += " and s.Unit='" + S(PriceUnit) + "'";
            return Join(DAL.CBase.myDataTable(sql + " group by s.StorageDept,d.DeptName order by s.StorageDept"));
        }
    }
}
