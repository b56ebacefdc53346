/*
 * Builds the comma-and-bar strings and grids that carry stored order templates, frequent-drug
 * templates and a previous visit's orders onto the order screen, and saves orders being written as
 * new templates. Each template kind is read by two queries: one selects the sixteen order fields
 * and Join flattens them; the other selects item number, sub-number, class and code, PriceParam
 * turns those into a parameter string, and oDoct_Main.GetPriceParam prices it. Both queries use
 * the same filter and ordering, so the detail string and the fee string list the same rows in the
 * same order. Pharmacy picks the dispensing department for drug fees. The clinic-item and
 * previous-visit fee methods instead take the department from the web session. Num validates every
 * template number or item number that is written into SQL without quotes.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web;

namespace BLL.oDoct
{
    /// <summary>
    /// 医嘱模板（药品、诊疗、常用药）与前次就诊带出医嘱：明细串与按费别计价的费用串；医嘱存为模板；就诊模板的内容。
    /// 明细串：每条医嘱一行，行之间以 | 分隔，字段以逗号分隔：
    /// 项目号,子号,医嘱类别,医嘱编码,医嘱内容,规格,单位,剂量,剂量单位,用法,天数,天数单位,频次,频率次数,频率间隔,频率间隔单位
    /// 费用串：格式同 oDoct_Main.GetPriceParam（前两个字段为项目号、子号）
    /// </summary>
    public class oDoct_Template
    {
        /// <summary>
        /// 药品（价表项目）输入提示：本院价表中名称、拼音码、五笔码或代码以 prefix 开头的前 count 项（Name, Class, Code, Specification, Unit）
        /// </summary>
        public static DataTable GetPriceItemList(string prefix, int count, string HospitalID)
        {
            // The isnull wrappers return an empty string instead of NULL for a missing
            // specification or unit, so callers never see DBNull in those columns.
            return DBSelect.GetCompletionList("Price_List", new string[] { "Name", "Class", "Code", "isnull(Specification,'') as Specification", "isnull(Unit,'') as Unit" },
                new string[] { "Name", "PhoneticCode", "WangCode", "Code" }, prefix, count, HospitalID);
        }

        /// <summary>
        /// Join writes columns by position, so this order is the field order of the detail string.
        /// GetDrugDailyDetail reuses the list with its single ItemSubNo entry replaced by a
        /// constant.
        /// </summary>
        private const string DetailFields = "ItemNo,ItemSubNo,OrderClass,OrderCode,OrderText,Specification,Unit,Dosage,DosageUnit,Administration,Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit";

        /// <summary>
        /// The alias prefix ("" or "d.") qualifies the columns when the detail table is joined to
        /// another table. A non-empty TempDetailNo is parsed with int.Parse, which throws on text
        /// that is not an integer. The parsed number is written unquoted to narrow the rows to one
        /// item number.
        /// </summary>
        private static string ItemWhere(string TempletNo, string TempDetailNo, string HospitalID, string alias)
        {
            string w = " where " + alias + "TempletNo='" + DAL.DataOper.SqlText(TempletNo) + "' and " + alias + "HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'";
            if (!string.IsNullOrEmpty(TempDetailNo))
                w += " and " + alias + "ItemNo=" + int.Parse(TempDetailNo);
            return w;
        }

        /// <summary>
        /// 各行各列以逗号、竖线连成串（小数去掉末尾的 0）
        /// </summary>
        private static string Join(DataTable dt)
        {
            // Every row ends with '|', including the last. Two rows give "a,b|c,d|", and an empty
            // table gives "".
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
            // Only the first four columns are used, and only class and code are trimmed. For
            // example, a row (3, 1, "A ", "X01") gives "3,1,A,X01|".
            foreach (DataRow dr in dt.Rows)
                sb.Append(dr[0]).Append(',').Append(dr[1]).Append(',').Append(dr[2].ToString().Trim()).Append(',').Append(dr[3].ToString().Trim()).Append('|');
            return sb.ToString();
        }

        /// <summary>
        /// 药品模板明细（TempDetailNo 为空时取全部）
        /// </summary>
        public static string GetDrugTemplateDetail(string TempletNo, string TempDetailNo, string HospitalID)
        {
            // Ordering by item and then by sub-number keeps the sub-rows of one item together.
            // GetTempFee uses the same ordering, so its fee rows line up with these detail rows.
            return Join(DAL.CBase.myDataTable("select " + DetailFields + " from Doct_Drug_Templet_Detail" + ItemWhere(TempletNo, TempDetailNo, HospitalID, "") + " order by ItemNo,ItemSubNo"));
        }

        /// <summary>
        /// 药品模板的费用：药品由库存类别 StockDeptClass（如 "1,2,4,7"）内的第一个药房发药
        /// </summary>
        public static string GetTempFee(string TempletNo, string TempDetailNo, string FeeType, string DeptHospitalID, string PriceHospitalID, string HospitalID, string StockDeptClass)
        {
            // The pharmacy is looked up under DeptHospitalID, while prices come from
            // PriceHospitalID and template rows from HospitalID. The three hospitals may therefore
            // differ.
            string[] dept = Pharmacy(DeptHospitalID, StockDeptClass);
            DataTable dt = DAL.CBase.myDataTable("select ItemNo,ItemSubNo,OrderClass,OrderCode from Doct_Drug_Templet_Detail" + ItemWhere(TempletNo, TempDetailNo, HospitalID, "") + " order by ItemNo,ItemSubNo");
            return oDoct_Main.GetPriceParam(PriceParam(dt), FeeType, dept[0], dept[1], PriceHospitalID, "1");
        }

        /// <summary>
        /// 诊疗项目模板明细（名称取自诊疗项目）
        /// </summary>
        public static string GetClinicTemplateDetail(string TempletNo, string TempDetailNo, string HospitalID)
        {
            // Empty literal columns pad the clinic row to the same sixteen fields as a drug row,
            // and the sub-number is fixed at 0. Through the left join, an item with no matching
            // Clinic_Item row still appears, with an empty OrderText.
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
            // The executing department is read from Session["DeptID"] and Session["DeptName"]. If
            // either key is missing, the indexer returns null and ToString throws a
            // NullReferenceException.
            return oDoct_Main.GetPriceParam(PriceParam(dt), FeeType, HttpContext.Current.Session["DeptID"].ToString(), HttpContext.Current.Session["DeptName"].ToString(), HospitalID, "1");
        }

        private static string PreVisitWhere(string VisitNo, string HospitalID)
        {
            // The string ends with its own order by clause, so callers must append it last. Orders
            // flagged 5 or 6 are left out of both the detail query and the fee query, so the two
            // stay aligned.
            return " where VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' and OrderFlag not in ('5','6') order by OrderNo,OrderSubNo";
        }

        /// <summary>
        /// 前次就诊的医嘱（不含作废、退费的）
        /// </summary>
        public static string GetPreVisitDetail(string VisitNo, string HospitalID)
        {
            // Dosage is cast to real, so it reaches Join as a float rather than a decimal. It is
            // written with plain ToString instead of the trailing-zero trimming format.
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
            // Stock is summed per storage department, and only stock rows with a positive quantity
            // count. The Price_List join keeps only drugs of the requested price class.
            string sql = "select s.StorageDept,d.DeptName,sum(s.Quantity) as Quantity from Drug_Stock s inner join G_B_Dept d on s.StorageDept=d.DeptID and s.HospitalID=d.HospitalID"
                + " inner join Price_List p on p.Code=s.DrugCode and p.HospitalID=s.HospitalID and p.Class='" + DAL.DataOper.SqlText(PriceClass) + "'"
                + " where s.DrugCode='" + DAL.DataOper.SqlText(PriceCode) + "' and s.HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' and s.Quantity>0";
            // Specification and unit narrow the stock rows only when they are given. An empty
            // value matches every specification or unit.
            if (!string.IsNullOrEmpty(PriceSpec)) sql += " and s.DrugSpec='" + DAL.DataOper.SqlText(PriceSpec) + "'";
            if (!string.IsNullOrEmpty(PriceUnit)) sql += " and s.Unit='" + DAL.DataOper.SqlText(PriceUnit) + "'";
            return Join(DAL.CBase.myDataTable(sql + " group by s.StorageDept,d.DeptName order by s.StorageDept"));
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
        /// 常用药模板（一条）的明细串，格式同药品模板明细（子号为 0）
        /// </summary>
        public static string GetDrugDailyDetail(string TempNo, string HospitalID)
        {
            // Replace swaps the single ItemSubNo entry for "0 as ItemSubNo", keeping sixteen
            // columns in the drug detail order. Num makes a non-integer TempNo throw before any
            // query runs.
            return Join(DAL.CBase.myDataTable("select " + DetailFields.Replace("ItemSubNo", "0 as ItemSubNo") + " from Doct_Drug_Templet_Daily where ItemNo=" + Num(TempNo) + " and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'"));
        }

        /// <summary>
        /// 常用药模板的费用（开医嘱时带入），药品由库存类别内的第一个药房发药
        /// </summary>
        public static string GetDrugDailyFeeDetail(string TempNo, string FeeType, string WorkerID, string DefaultDrugStock, string HospitalID)
        {
            // DefaultDrugStock becomes the stock-class list for the pharmacy. HospitalID serves as
            // the price hospital, the pharmacy hospital and the template hospital.
            return DrugDailyFee(TempNo, FeeType, HospitalID, DefaultDrugStock, HospitalID);
        }

        /// <summary>
        /// 常用药模板的价格与费用（常用药选择页）
        /// </summary>
        public static string GetDrugDailyFee(string TempNo, string FeeType, string WorkerID, string PriceHospitalID, string HospitalID)
        {
            // The stock-class list is empty here, so the pharmacy comes from a lookup with no
            // requested classes.
            return DrugDailyFee(TempNo, FeeType, PriceHospitalID, "", HospitalID);
        }

        private static string DrugDailyFee(string TempNo, string FeeType, string PriceHospitalID, string StockDeptClass, string HospitalID)
        {
            // When no pharmacy row matches, dept is {"", ""}, and those empty values are what
            // reach GetPriceParam.
            string[] dept = Pharmacy(HospitalID, StockDeptClass);
            DataTable dt = DAL.CBase.myDataTable("select ItemNo,0 as ItemSubNo,OrderClass,OrderCode from Doct_Drug_Templet_Daily where ItemNo=" + Num(TempNo) + " and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'");
            return oDoct_Main.GetPriceParam(PriceParam(dt), FeeType, dept[0], dept[1], PriceHospitalID, "1");
        }

        /// <summary>
        /// 库存类别 StockDeptClass（如 "1,2,4,7"）内的第一个药房：{科室编码, 科室名称}
        /// </summary>
        private static string[] Pharmacy(string DeptHospitalID, string StockDeptClass)
        {
            // The class list is quoted item by item; for example, "1,2,4,7" becomes
            // '1','2','4','7' for the in clause.
            string classes = "'" + DAL.DataOper.SqlText(StockDeptClass).Replace(",", "','") + "'";
            // Only rows with ClinicFlag '4' are considered. Ordering by StockDeptClass and then by
            // DeptID makes the first match the lowest class and, within it, the lowest department
            // code.
            DataTable dept = DAL.CBase.myDataTable("select top 1 DeptID,DeptName from G_B_Dept where HospitalID='" + DAL.DataOper.SqlText(DeptHospitalID) + "' and ClinicFlag='4' and StockDeptClass in (" + classes + ") order by StockDeptClass,DeptID");
            return dept.Rows.Count > 0 ? new string[] { dept.Rows[0]["DeptID"].ToString().Trim(), dept.Rows[0]["DeptName"].ToString().Trim() } : new string[] { "", "" };
        }

        #region 医嘱存为模板
        /// <summary>
        /// 把正在开的药品医嘱存为药品模板（主表串、明细串的格式见 oDoct_Templet_Admin）
        /// </summary>
        public static void SaveDrugTemplet(string strMaster, string strDetail, string HospitalID)
        {
            // SplitMaster pads the master string to nine fields, so m[7] (department) and m[8]
            // (doctor) exist even when the caller sent only seven. It also throws when the
            // template name is blank.
            string[] m = oDoct_Templet_Admin.SplitMaster(strMaster, 9);
            // The new number is read before the insert runs. The insert itself rereads only the
            // first seven master fields.
            string no = oDoct_Templet_Admin.GetDrugTempletNOFromMaster(HospitalID);
            if (!oDoct_Templet_Admin.InsertInto_Drug_Templet(no, HospitalID, strMaster, m[7], m[8], strDetail))
                throw new ApplicationException("药品模板保存失败！$" + strMaster);
        }

        /// <summary>
        /// 把正在开的诊疗医嘱存为诊疗模板
        /// </summary>
        public static void SaveClinicTemplet(string strMaster, string strDetail, string HospitalID)
        {
            // This mirrors SaveDrugTemplet but uses the clinic template numbering and tables.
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
            // The left join keeps the master row when the template has no group rows; its detail
            // columns are then NULL. An unknown template number gives an empty table.
            string sql = "select t.TempletNo,t.TempletName,t.DiagCode,"
                + "(select DiagnosisName from G_S_Diagnosis s where s.DiagnosisCode=t.DiagCode) as DiagName,"
                + "d.TSNo,d.TSClass,d.STSClass,d.TSTempletNo,d.TempletName as TSTempletName"
                + " from oDoct_Visit_Templet t left join oDoct_Visit_Templet_Detail d on d.TempletNo=t.TempletNo and d.HospitalID=t.HospitalID"
                + " where t.TempletNo=" + DAL.DataOper.SqlValue(TempNo) + " and t.HospitalID=" + DAL.DataOper.SqlValue(HospitalID)
                + " order by d.TSNo";
            // The table is given the name "VisitTemplet" before conversion, and that name is
            // passed on with it to DataTable2Json.
            return Json(DAL.CBase.myDataTable(sql), "VisitTemplet");
        }
        #endregion

        #region 私有
        /// <summary>
        /// The template number is validated by Num and written unquoted. The class name is attached
        /// through a left join, so rows with an unknown class are still returned.
        /// </summary>
        private static DataTable DrugDetail(string HospitalID, string TempNo, string TempDetailNo)
        {
            string sql = "select d.TempletNo,d.ItemNo,d.ItemSubNo,d.OrderClass,c.ClassName,d.OrderCode,d.OrderText,d.Specification,d.Unit,d.Dosage,d.DosageUnit,"
                + "d.Administration,d.Duration,d.DurationUnit,d.Frequecy,d.FreqCounter,d.FreqInterval,d.FreqIntervalUnit,d.ItemSet"
                + " from Doct_Drug_Templet_Detail d left join G_B_Clinic_Class c on c.ClassCode=d.OrderClass and c.HospitalID=d.HospitalID"
                + " where d.TempletNo=" + Num(TempNo) + " and d.HospitalID=" + DAL.DataOper.SqlValue(HospitalID)
                + (string.IsNullOrEmpty(TempDetailNo) ? "" : " and d.ItemNo=" + Num(TempDetailNo))
                + " order by d.ItemNo,d.ItemSubNo";
            return DAL.CBase.myDataTable(sql);
        }

        /// <summary>
        /// Two left joins attach the class name and the item name without dropping detail rows that
        /// have no dictionary match.
        /// </summary>
        private static DataTable ClinicDetail(string HospitalID, string TempNo, string TempDetailNo)
        {
            string sql = "select d.TempletNo,d.ItemNo,d.ItemClass,c.ClassName,d.ItemCode,i.ClinicName,d.Specification,d.Unit"
                + " from Doct_Clinic_Templet_Detail d left join G_B_Clinic_Class c on c.ClassCode=d.ItemClass and c.HospitalID=d.HospitalID"
                + " left join Clinic_Item i on i.ClinicCode=d.ItemCode and i.ClinicClass=d.ItemClass and i.HospitalID=d.HospitalID"
                + " where d.TempletNo=" + Num(TempNo) + " and d.HospitalID=" + DAL.DataOper.SqlValue(HospitalID)
                + (string.IsNullOrEmpty(TempDetailNo) ? "" : " and d.ItemNo=" + Num(TempDetailNo))
                + " order by d.ItemNo";
            return DAL.CBase.myDataTable(sql);
        }

        private static string Json(DataTable dt, string name)
        {
            // The table name is set on the table object itself before it is handed to
            // DataTable2Json.
            dt.TableName = name;
            return global::BLL.BLL.DataTable2Json(dt);
        }

        /// <summary>
        /// 模板号、序号须为整数
        /// </summary>
        internal static string Num(string value)
        {
            // NumberStyles.Integer accepts surrounding spaces and a leading sign, so " 007 " gives
            // "7" and "-3" gives "-3". "1.5", "" and null throw an ApplicationException. The
            // normalized digits can then be placed unquoted in SQL.
            int n;
            if (!int.TryParse((value ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                throw new ApplicationException("模板号或序号不是整数！$" + value);
            return n.ToString(CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
