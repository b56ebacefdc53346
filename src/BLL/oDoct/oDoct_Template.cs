using System;
using System.Collections;
using System.Data;
using System.Globalization;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 医生站调用模板：医嘱模板（药品、诊疗、常用药）的明细与费用（供开医嘱页面带入），医嘱存为模板；就诊模板的内容
    /// </summary>
    public class oDoct_Template
    {
        #region 模板明细
        /// <summary>
        /// 药品模板明细（TempDetailNo 不为空时只取该序号），JSON：{"DrugTempDetail":[...]}
        /// </summary>
        public static string GetDrugTemplateDetail(string TempNo, string TempDetailNo, string HospitalID)
        {
            return Json(DrugDetail(HospitalID, TempNo, TempDetailNo), "DrugTempDetail");
        }

        /// <summary>
        /// 诊疗模板明细（TempDetailNo 不为空时只取该序号），JSON：{"ClinicTempDetail":[...]}
        /// </summary>
        public static string GetClinicTemplateDetail(string TempNo, string TempDetailNo, string HospitalID)
        {
            return Json(ClinicDetail(HospitalID, TempNo, TempDetailNo), "ClinicTempDetail");
        }

        /// <summary>
        /// 药品模板明细表（模板明细弹出页的表格）
        /// </summary>
        public static DataTable Get_DrugTemplate_Detail(string HospitalID, string TempletNo)
        {
            return DrugDetail(HospitalID, TempletNo, "");
        }

        /// <summary>
        /// 诊疗模板明细表（模板明细弹出页的表格）
        /// </summary>
        public static DataTable Get_ClinicTemplate_Detail(string HospitalID, string TempletNo)
        {
            return ClinicDetail(HospitalID, TempletNo, "");
        }

        /// <summary>
        /// 常用药模板（一条），JSON：{"DrugDailyDetail":[...]}
        /// </summary>
        public static string GetDrugDailyDetail(string TempNo, string HospitalID)
        {
            string sql = "select d.ItemNo,d.OrderClass,c.ClassName,d.OrderCode,d.OrderText,d.Specification,d.Unit,d.Dosage,d.DosageUnit,d.Administration,"
                + "d.Duration,d.DurationUnit,d.Frequecy,d.FreqCounter,d.FreqInterval,d.FreqIntervalUnit,d.ItemSet,d.DiagCode"
                + " from Doct_Drug_Templet_Daily d left join G_B_Clinic_Class c on c.ClassCode=d.OrderClass and c.HospitalID=d.HospitalID"
                + " where d.ItemNo=" + Num(TempNo) + " and d.HospitalID=" + Str(HospitalID);
            return Json(CBase.myDataTable(sql), "DrugDailyDetail");
        }
        #endregion

        #region 模板费用
        /// <summary>
        /// 药品模板的费用明细：按价表取价，按费别的价格系数折算，JSON：{"TempFee":[...]}
        /// </summary>
        public static string GetTempFee(string TempNo, string TempDetailNo, string FeeType, string DeptHospitalID, string PriceHospitalID, string HospitalID, string DefaultDrugStock)
        {
            string sql = "select d.ItemNo,d.ItemSubNo," + FeeFields("d.HospitalID", FeeType)
                + " from Doct_Drug_Templet_Detail d inner join Price_List p on p.HospitalID=" + Str(PriceHospitalID) + " and p.Class=d.OrderClass and p.Code=d.OrderCode"
                + " where d.TempletNo=" + Num(TempNo) + " and d.HospitalID=" + Str(HospitalID)
                + (string.IsNullOrEmpty(TempDetailNo) ? "" : " and d.ItemNo=" + Num(TempDetailNo))
                + " order by d.ItemNo,d.ItemSubNo";
            return Json(CBase.myDataTable(sql), "TempFee");
        }

        /// <summary>
        /// 诊疗模板的费用明细：项目按价表取价，按费别折算，JSON：{"TempFee":[...]}
        /// </summary>
        public static string GetClinicTempFee(string TempNo, string TempDetailNo, string FeeType, string WorkerID, string TitleGrade, string HospitalID)
        {
            string sql = "select d.ItemNo," + FeeFields("d.HospitalID", FeeType)
                + " from Doct_Clinic_Templet_Detail d inner join Price_List p on p.HospitalID=d.HospitalID and p.Class=d.ItemClass and p.Code=d.ItemCode"
                + " where d.TempletNo=" + Num(TempNo) + " and d.HospitalID=" + Str(HospitalID)
                + (string.IsNullOrEmpty(TempDetailNo) ? "" : " and d.ItemNo=" + Num(TempDetailNo))
                + " order by d.ItemNo";
            return Json(CBase.myDataTable(sql), "TempFee");
        }

        /// <summary>
        /// 常用药模板的费用（开医嘱时带入）
        /// </summary>
        public static string GetDrugDailyFeeDetail(string TempNo, string FeeType, string WorkerID, string DefaultDrugStock, string HospitalID)
        {
            return DrugDailyFee(TempNo, FeeType, HospitalID);
        }

        /// <summary>
        /// 常用药模板的价格与费用（常用药选择页）
        /// </summary>
        public static string GetDrugDailyFee(string TempNo, string FeeType, string WorkerID, string PriceHospitalID, string HospitalID)
        {
            return DrugDailyFee(TempNo, FeeType, HospitalID);
        }
        #endregion

        #region 医嘱存为模板
        /// <summary>
        /// 把正在开的药品医嘱存为药品模板（主表串、明细串的格式见 oDoct_Templet_Admin）
        /// </summary>
        public static void SaveDrugTemplet(string strMaster, string strDetail, string HospitalID)
        {
            string[] m = oDoct_Templet_Admin.SplitMaster(strMaster, 9);
            string no = oDoct_Templet_Admin.GetDrugTempletNOFromMaster(HospitalID);
            if (!oDoct_Templet_Admin.InsertInto_Drug_Templet(no, HospitalID, strMaster, m[7], m[8], strDetail))
                throw new ApplicationException("药品模板保存失败！$" + strMaster);
        }

        /// <summary>
        /// 把正在开的诊疗医嘱存为诊疗模板
        /// </summary>
        public static void SaveClinicTemplet(string strMaster, string strDetail, string HospitalID)
        {
            string[] m = oDoct_Templet_Admin.SplitMaster(strMaster, 9);
            string no = oDoct_Templet_Admin.GetTempletNoFromClinicTemplet(HospitalID);
            if (!oDoct_Templet_Admin.InsertInto_Clinic_Templet(no, HospitalID, strMaster, m[7], m[8], strDetail))
                throw new ApplicationException("诊疗模板保存失败！$" + strMaster);
        }
        #endregion

        #region 就诊模板
        /// <summary>
        /// 就诊模板的内容（JSON：{"VisitTemplet":[...]}），每个组套一行：模板号、模板名称、诊断编码与名称，
        /// 组套序号 TSNo、类别 TSClass/STSClass、组套模板号 TSTempletNo、组套名称 TSTempletName；无组套时只有主表一行
        /// </summary>
        public static string VisitTemplet(string TempNo, string HospitalID)
        {
            string sql = "select t.TempletNo,t.TempletName,t.DiagCode,"
                + "(select DiagnosisName from G_S_Diagnosis s where s.DiagnosisCode=t.DiagCode) as DiagName,"
                + "d.TSNo,d.TSClass,d.STSClass,d.TSTempletNo,d.TempletName as TSTempletName"
                + " from oDoct_Visit_Templet t left join oDoct_Visit_Templet_Detail d on d.TempletNo=t.TempletNo and d.HospitalID=t.HospitalID"
                + " where t.TempletNo=" + Str(TempNo) + " and t.HospitalID=" + Str(HospitalID)
                + " order by d.TSNo";
            DataTable dt = CBase.myDataTable(sql);
            return Json(dt, "VisitTemplet");
        }
        #endregion

        #region 私有
        private static DataTable DrugDetail(string HospitalID, string TempNo, string TempDetailNo)
        {
            string sql = "select d.TempletNo,d.ItemNo,d.ItemSubNo,d.OrderClass,c.ClassName,d.OrderCode,d.OrderText,d.Specification,d.Unit,d.Dosage,d.DosageUnit,"
                + "d.Administration,d.Duration,d.DurationUnit,d.Frequecy,d.FreqCounter,d.FreqInterval,d.FreqIntervalUnit,d.ItemSet"
                + " from Doct_Drug_Templet_Detail d left join G_B_Clinic_Class c on c.ClassCode=d.OrderClass and c.HospitalID=d.HospitalID"
                + " where d.TempletNo=" + Num(TempNo) + " and d.HospitalID=" + Str(HospitalID)
                + (string.IsNullOrEmpty(TempDetailNo) ? "" : " and d.ItemNo=" + Num(TempDetailNo))
                + " order by d.ItemNo,d.ItemSubNo";
            return CBase.myDataTable(sql);
        }

        private static DataTable ClinicDetail(string HospitalID, string TempNo, string TempDetailNo)
        {
            string sql = "select d.TempletNo,d.ItemNo,d.ItemClass,c.ClassName,d.ItemCode,i.ClinicName,d.Specification,d.Unit"
                + " from Doct_Clinic_Templet_Detail d left join G_B_Clinic_Class c on c.ClassCode=d.ItemClass and c.HospitalID=d.HospitalID"
                + " left join Clinic_Item i on i.ClinicCode=d.ItemCode and i.ClinicClass=d.ItemClass and i.HospitalID=d.HospitalID"
                + " where d.TempletNo=" + Num(TempNo) + " and d.HospitalID=" + Str(HospitalID)
                + (string.IsNullOrEmpty(TempDetailNo) ? "" : " and d.ItemNo=" + Num(TempDetailNo))
                + " order by d.ItemNo";
            return CBase.myDataTable(sql);
        }

        private static string DrugDailyFee(string TempNo, string FeeType, string HospitalID)
        {
            string sql = "select d.ItemNo," + FeeFields("d.HospitalID", FeeType)
                + " from Doct_Drug_Templet_Daily d inner join Price_List p on p.HospitalID=d.HospitalID and p.Class=d.OrderClass and p.Code=d.OrderCode"
                + " where d.ItemNo=" + Num(TempNo) + " and d.HospitalID=" + Str(HospitalID);
            return Json(CBase.myDataTable(sql), "TempFee");
        }

        /// <summary>
        /// 价表项目的费用列：单价按费别的 PriceNumerator/PriceDenominator 折算（无该费别时按原价）
        /// </summary>
        private static string FeeFields(string hospitalColumn, string FeeType)
        {
            return "p.Class as PriceClass,p.Code as PriceCode,p.Name as PriceName,p.Specification as PriceSpec,p.Unit,p.Price,"
                + "cast(p.Price*isnull((select top 1 f.PriceNumerator/nullif(f.PriceDenominator,0) from G_B_Fee_Type f where f.HospitalID=" + hospitalColumn
                + " and f.FeeType=" + Str(FeeType) + "),1) as decimal(12,4)) as FeePrice,p.PerformDept";
        }

        private static string Json(DataTable dt, string name)
        {
            dt.TableName = name;
            return global::BLL.BLL.DataTable2Json(dt);
        }

        private static string Str(string value)
        {
            return DataOper.SqlValue(value ?? "");
        }

        /// <summary>
        /// 模板号、序号须为整数
        /// </summary>
        internal static string Num(string value)
        {
            int n;
            if (!int.TryParse((value ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                throw new ApplicationException("模板号或序号不是整数！$" + value);
            return n.ToString(CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
