/*
 * Maintains doctors' templates: suggestion lists, new numbers, grid queries, dictionaries, and the
 * create, update and delete paths for drug, clinic-item, frequent-drug and visit templates, plus
 * visit symptom and extended-data rows. Drug and clinic templates are written by building
 * statement lists (MasterInsert or MasterUpdate first, then the detail rows) and running them
 * through Execute in one transaction. Execute treats a master statement that touches no rows as
 * failure. Visit templates instead build one T-SQL batch wrapped in set xact_abort on / begin tran
 * / commit tran, after ParseMaster, Scope and an existence check have validated the input. Values
 * reach SQL through helpers: S for quoted text, N for optional numbers, Num for integer keys, and
 * Date and SerialNo for the symptom tables. Grid queries wrap their table in a new DataSet through
 * ToDataSet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 医生模板维护：药品模板、诊疗项目模板、常用药模板及其字典；就诊模板（oDoct_Visit_Templet 主表、oDoct_Visit_Templet_Detail 组套明细）及组套候选
    /// 模板主表串（字段以“,”分隔）：模板名称,类别,诊断编码,门诊住院标志,排序号,拼音码,五笔码[,科室,医生]
    /// 药品明细串（行以“|”分隔，字段以“,”分隔）：序号,子号,类别,医嘱代码,医嘱内容,规格,单位,剂量,剂量单位,用法,
    ///     用药时长,时长单位,频次,每次数,间隔,间隔单位,付数
    /// 诊疗明细串（同上）：序号,项目类别,项目代码,规格,单位
    /// </summary>
    public class oDoct_Templet_Admin
    {
        #region 输入提示
        /// <summary>
        /// 诊断输入提示：名称、拼音码、五笔码或编码以 prefix 开头的前 count 个诊断（DiagnosisName, DiagnosisCode）
        /// </summary>
        public static DataTable GetDiagnosisList(string prefix, int count)
        {
            // Unlike the other suggestion lists, this one passes null as the hospital argument.
            return DBSelect.GetCompletionList("G_S_Diagnosis", new string[] { "DiagnosisName", "DiagnosisCode" },
                new string[] { "DiagnosisName", "PhoneticCode", "WangCode", "DiagnosisCode" }, prefix, count, null);
        }

        /// <summary>
        /// 诊疗项目输入提示：本院 Clinic_Item 中名称、拼音码、五笔码或代码以 prefix 开头的前 count 项（ClinicName, ClinicClass, ClinicCode, Specification, Unit）
        /// </summary>
        public static DataTable GetClinicItemList(string prefix, int count, string HospitalID)
        {
            return DBSelect.GetCompletionList("Clinic_Item", new string[] { "ClinicName", "ClinicClass", "ClinicCode", "isnull(Specification,'') as Specification", "isnull(Unit,'') as Unit" },
                new string[] { "ClinicName", "PhoneticCode", "WangCode", "ClinicCode" }, prefix, count, HospitalID);
        }

        /// <summary>
        /// 模板输入提示：本院模板中名称、拼音码或五笔码以 prefix 开头的前 count 个。kind：
        /// Visit 就诊模板（TempletName, TempletNo）；Order 药品与诊疗模板（TempletName, 类别 1 药品 2 诊疗, TempletNo）；
        /// Daily 常用药（OrderText, OrderCode，也按代码匹配）
        /// </summary>
        public static DataTable GetTempletList(string kind, string prefix, int count, string HospitalID)
        {
            // All three kinds share these match columns except Daily, which also matches on
            // OrderCode.
            string[] match = { "TempletName", "PhoneticCode", "WangCode" };
            switch (kind)
            {
                case "Visit":
                    return DBSelect.GetCompletionList("oDoct_Visit_Templet", new string[] { "TempletName", "TempletNo" }, match, prefix, count, HospitalID);
                case "Order":
                    // The union tags drug templates '1' and clinic templates '2' in TabFlag so the
                    // caller knows which table a suggestion came from. The derived table carries
                    // HospitalID and is aliased t so it can be passed like a table name.
                    return DBSelect.GetCompletionList("(select '1' as TabFlag,TempletNo,TempletName,PhoneticCode,WangCode,HospitalID from Doct_Drug_Templet"
                        + " union all select '2',TempletNo,TempletName,PhoneticCode,WangCode,HospitalID from Doct_Clinic_Templet) t",
                        new string[] { "TempletName", "TabFlag", "TempletNo" }, match, prefix, count, HospitalID);
                case "Daily":
                    return DBSelect.GetCompletionList("Doct_Drug_Templet_Daily", new string[] { "OrderText", "OrderCode" },
                        new string[] { "OrderText", "PhoneticCode", "WangCode", "OrderCode" }, prefix, count, HospitalID);
                default:
                    // Kind is matched case-sensitively. A null kind also reaches default and
                    // throws.
                    throw new ApplicationException("模板类别不正确！$" + kind);
            }
        }
        #endregion

        #region 新模板号
        /// <summary>
        /// 药品模板的下一个模板号
        /// </summary>
        public static string GetDrugTempletNOFromMaster(string HospitalID)
        {
            // Numbering is per hospital: the maximum existing number plus one.
            return NextNo("TempletNo", "Doct_Drug_Templet", HospitalID);
        }

        /// <summary>
        /// 诊疗模板的下一个模板号
        /// </summary>
        public static string GetTempletNoFromClinicTemplet(string HospitalID)
        {
            return NextNo("TempletNo", "Doct_Clinic_Templet", HospitalID);
        }

        /// <summary>
        /// 常用药模板的下一个序号
        /// </summary>
        public static string GetItemNoFromDrugDaily(string HospitalID)
        {
            // Frequent-drug rows have no TempletNo, so their ItemNo is numbered instead.
            return NextNo("ItemNo", "Doct_Drug_Templet_Daily", HospitalID);
        }
        #endregion

        #region 查询
        /// <summary>
        /// 药品模板主表（含诊断名称、类别名称）
        /// </summary>
        public static DataSet Get_Drug_TempletMasterData(ArrayList where)
        {
            // The table is aliased t because the ClassName and DiagName subqueries refer to
            // t.OrderClass, t.HospitalID and t.DiagCode.
            return Query("select TempletNo,TempletName,OrderClass," + ClassName("OrderClass") + " as ClassName,DiagCode," + DiagName() + " as DiagName,"
                + "DeptCode,Doctor,ListNo,OutInFlag,PhoneticCode,WangCode from Doct_Drug_Templet t" + DataOper.Where(where) + "order by TempletNo");
        }

        /// <summary>
        /// 药品模板明细（OrderClassTep 为类别名称）
        /// </summary>
        public static DataSet Get_Drug_TempletDetailData(ArrayList where)
        {
            // The class name is returned as OrderClassTep, and rows are ordered by item and then
            // by sub-number.
            return Query("select TempletNo,ItemNo,ItemSubNo,OrderClass," + ClassName("OrderClass") + " as OrderClassTep,OrderCode,OrderText,Specification,Unit,"
                + "Dosage,DosageUnit,Administration,Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,ItemSet"
                + " from Doct_Drug_Templet_Detail t" + DataOper.Where(where) + "order by ItemNo,ItemSubNo");
        }

        /// <summary>
        /// 诊疗模板主表
        /// </summary>
        public static DataSet Get_Clinic_MasterData(ArrayList where)
        {
            return Query("select TempletNo,TempletName,ItemClass," + ClassName("ItemClass") + " as ClassName,DiagCode," + DiagName() + " as DiagName,"
                + "DeptCode,Doctor,ListNo,OutInFlag,PhoneticCode,WangCode from Doct_Clinic_Templet t" + DataOper.Where(where) + "order by TempletNo");
        }

        /// <summary>
        /// 诊疗模板明细（项目名称、类别名称）
        /// </summary>
        public static DataSet Get_Clinic_DetailData(ArrayList where)
        {
            // top 1 keeps the item-name subquery scalar when more than one Clinic_Item row shares
            // a class and code.
            return Query("select TempletNo,ItemNo,ItemClass,ItemCode,(select top 1 ClinicName from Clinic_Item i where i.ClinicCode=t.ItemCode and i.ClinicClass=t.ItemClass"
                + " and i.HospitalID=t.HospitalID) as ItemCodeName," + ClassName("ItemClass") + " as ItemclassName,Specification,Unit"
                + " from Doct_Clinic_Templet_Detail t" + DataOper.Where(where) + "order by ItemNo");
        }

        /// <summary>
        /// 常用药模板（含类别名称、诊断名称）
        /// </summary>
        public static DataSet GetData_DrugDailyTemplet_Master(ArrayList where)
        {
            // The subqueries again rely on the t alias to attach class and diagnosis names.
            return Query("select ItemNo,OrderClass," + ClassName("OrderClass") + " as ClassName,OrderCode,OrderText,Specification,Unit,Dosage,DosageUnit,Administration,"
                + "Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,ItemSet,DiagCode," + DiagName() + " as DiagName,DeptCode,Doctor,ListNo,"
                + "OutInFlag,PhoneticCode,WangCode from Doct_Drug_Templet_Daily t" + DataOper.Where(where) + "order by ItemNo");
        }
        /// <summary>
        /// 诊疗项目（Clinic_Item）：ClinicNo, ClinicClass, ClassName, ClinicCode, ClinicName, Specification, Unit；条件之间为 and
        /// </summary>
        public static DataSet GetData_ItemCodeAndClass(ArrayList where)
        {
            // There is no alias here, so the class-name subquery refers to Clinic_Item by its
            // table name.
            return Query("select ClinicNo,ClinicClass,(select ClassName from G_B_Clinic_Class c where c.ClassCode=Clinic_Item.ClinicClass and c.HospitalID=Clinic_Item.HospitalID) as ClassName,"
                + "ClinicCode,ClinicName,isnull(Specification,'') as Specification,isnull(Unit,'') as Unit from Clinic_Item" + DataOper.Where(where) + "order by ClinicClass,ClinicCode");
        }

        #endregion

        #region 字典
        /// <summary>
        /// 医嘱类别（ClassCode、ClassName、wangCode、phoneticCode）
        /// </summary>
        public static DataSet GetData_G_B_Class(ArrayList where)
        {
            // The code columns are renamed to wangCode and phoneticCode with a lower-case first
            // letter.
            return Query("select ClassCode,ClassName,WangCode as wangCode,PhoneticCode as phoneticCode from G_B_Clinic_Class" + DataOper.Where(where) + "order by ClassCode");
        }

        /// <summary>
        /// 剂量单位
        /// </summary>
        public static DataSet Get_Dosage_UnitData()
        {
            return Query("select DosageUnit from Order_Dosage_Unit order by DosageUnit");
        }

        /// <summary>
        /// 给药途径
        /// </summary>
        public static DataSet Get_AdministrationData()
        {
            return Query("select Administration from Order_Administration order by Administration");
        }

        /// <summary>
        /// 时间单位
        /// </summary>
        public static DataSet Get_Time_UnitData()
        {
            return Query("select TimeUnit from Order_Time_Unit order by TimeUnit");
        }

        /// <summary>
        /// 频次
        /// </summary>
        public static DataTable Get_Order_FrequencyData()
        {
            return CBase.myDataTable("select FreqID,FreqCounter,FreqInterval,FreqIntervalUnit from Order_Frequency order by FreqID");
        }

        /// <summary>
        /// 一个频次的每次数、间隔、间隔单位
        /// </summary>
        public static DataTable Get_Order_FrequencyData_ByID(string FreqID)
        {
            // A null FreqID is turned into "" before it is formatted as a value.
            return CBase.myDataTable("select FreqID,FreqCounter,FreqInterval,FreqIntervalUnit from Order_Frequency where FreqID=" + DataOper.SqlValue(FreqID ?? ""));
        }
        #endregion

        #region 药品模板的增删改
        /// <summary>
        /// 新增药品模板：主表一行与明细
        /// </summary>
        public static bool InsertInto_Drug_Templet(string TempletNo, string HospitalID, string Master, string Dept, string Doctor, string Detail)
        {
            // The master insert must come first, because Execute checks only the first statement's
            // row count. Any exception while inserting details rolls back the master row as well.
            List<string> sqls = new List<string>();
            sqls.Add(MasterInsert("Doct_Drug_Templet", "OrderClass", TempletNo, HospitalID, Master, Dept, Doctor));
            sqls.AddRange(DrugDetailInsert(TempletNo, HospitalID, Detail));
            return Execute(sqls);
        }

        /// <summary>
        /// 更新药品模板：改主表，明细整体替换
        /// </summary>
        public static bool Update_Drug_MasterAndDetail(string TempletNo, string HospitalID, string Master, string Dept, string Doctor, string Detail)
        {
            List<string> sqls = new List<string>();
            // The master update comes first so that a missing template affects zero rows and
            // Execute returns false before the details are deleted. The details are then fully
            // replaced: an empty Detail leaves the template with no detail rows.
            sqls.Add(MasterUpdate("Doct_Drug_Templet", "OrderClass", TempletNo, HospitalID, Master, Dept, Doctor));
            sqls.Add("delete from Doct_Drug_Templet_Detail" + KeyWhere(TempletNo, HospitalID));
            sqls.AddRange(DrugDetailInsert(TempletNo, HospitalID, Detail));
            return Execute(sqls);
        }

        /// <summary>
        /// 删除药品模板及其明细
        /// </summary>
        public static bool Delete_Drug_MasterAndDetail(string TempletNo, string HospitalID)
        {
            // The master delete comes first, so a template that does not exist returns false and
            // its stray detail rows are kept. Otherwise both deletes commit together.
            return Execute(new List<string> { "delete from Doct_Drug_Templet" + KeyWhere(TempletNo, HospitalID), "delete from Doct_Drug_Templet_Detail" + KeyWhere(TempletNo, HospitalID) });
        }
        #endregion

        #region 诊疗模板的增删改
        /// <summary>
        /// 新增诊疗模板：主表一行与明细
        /// </summary>
        public static bool InsertInto_Clinic_Templet(string TempletNo, string HospitalID, string Master, string Dept, string Doctor, string Detail)
        {
            List<string> sqls = new List<string>();
            // This is the clinic counterpart of InsertInto_Drug_Templet, with ItemClass as the
            // class column and five-field detail rows.
            sqls.Add(MasterInsert("Doct_Clinic_Templet", "ItemClass", TempletNo, HospitalID, Master, Dept, Doctor));
            sqls.AddRange(ClinicDetailInsert(TempletNo, HospitalID, Detail));
            return Execute(sqls);
        }

        /// <summary>
        /// 更新诊疗模板：改主表，明细整体替换
        /// </summary>
        public static bool Update_Clinic_MasterAndDetail(string TempletNo, string HospitalID, string Master, string Dept, string Doctor, string Detail)
        {
            List<string> sqls = new List<string>();
            // As with drug templates, a missing master row stops the run before the detail delete.
            sqls.Add(MasterUpdate("Doct_Clinic_Templet", "ItemClass", TempletNo, HospitalID, Master, Dept, Doctor));
            sqls.Add("delete from Doct_Clinic_Templet_Detail" + KeyWhere(TempletNo, HospitalID));
            sqls.AddRange(ClinicDetailInsert(TempletNo, HospitalID, Detail));
            return Execute(sqls);
        }

        /// <summary>
        /// 删除诊疗模板及其明细
        /// </summary>
        public static bool Delete_Clinic_MasterAndDetail(string TempletNo, string HospitalID)
        {
            // The same order and rollback rules apply as in Delete_Drug_MasterAndDetail.
            return Execute(new List<string> { "delete from Doct_Clinic_Templet" + KeyWhere(TempletNo, HospitalID), "delete from Doct_Clinic_Templet_Detail" + KeyWhere(TempletNo, HospitalID) });
        }
        #endregion

        #region 常用药模板的增删改
        /// <summary>
        /// 新增一行：htValues 为 列名→值
        /// </summary>
        public static bool Insert_DrugDaily(string TableName, Hashtable htValues)
        {
            // Hashtable order is not defined, but each entry appends its column and its value in
            // the same pass, so the two lists stay paired. TableName and the keys are inserted as
            // given; only the values go through SqlValue.
            StringBuilder cols = new StringBuilder(), vals = new StringBuilder();
            foreach (DictionaryEntry de in htValues)
            {
                if (cols.Length > 0) { cols.Append(","); vals.Append(","); }
                cols.Append(de.Key);
                vals.Append(DataOper.SqlValue(de.Value));
            }
            return CBase.myExecuteNonQuery("insert into " + TableName + " (" + cols + ") values (" + vals + ")") > 0;
        }

        /// <summary>
        /// 按条件更新
        /// </summary>
        public static bool Update_DrugDaily(string TableName, Hashtable htValues, string[] WhereCases)
        {
            // Both update and delete pass straight through to DataOper with the caller's table and
            // where strings.
            return DataOper.UpdateTable(TableName, htValues, WhereCases);
        }

        /// <summary>
        /// 按条件删除
        /// </summary>
        public static bool Delete_DrugDaily(string TableName, string[] WhereCases)
        {
            return DataOper.DeleteTable(TableName, WhereCases);
        }
        #endregion

        #region 就诊模板查询

        /// <summary>
        /// 本院就诊模板的下一个可用模板号（数字模板号的最大值加一）
        /// </summary>
        public static string GetTempletNoFromMaster(string HospitalID)
        {
            // Only TempletNo values that SQL Server's isnumeric accepts are counted. For example,
            // "3", "12" and "A1" give 13. With no numeric number the result is 1. The aggregate
            // always returns one row, so Rows[0] exists.
            string sql = "select isnull(max(cast(TempletNo as int)),0)+1 as TempletNo from oDoct_Visit_Templet"
                + " where HospitalID=" + DataOper.SqlValue(HospitalID) + " and isnumeric(TempletNo)=1";
            return CBase.myDataTable(sql).Rows[0]["TempletNo"].ToString();
        }

        /// <summary>
        /// 就诊模板主表（条件不带别名），附诊断名称、科室名称、医生姓名
        /// </summary>
        public static DataSet GetData_VisitTemplet_Master(ArrayList conditions)
        {
            // The alias t exists for the name subqueries. Conditions refer to bare column names.
            string[] tables = { "oDoct_Visit_Templet t" };
            string[] fields = { "TempletNo", "TempletName", "DiagCode",
                "(select DiagnosisName from G_S_Diagnosis s where s.DiagnosisCode=t.DiagCode) as DiagName",
                "DeptCode", "(select DeptName from G_B_Dept g where g.DeptID=t.DeptCode and g.HospitalID=t.HospitalID) as DeptName",
                "Doctor", "(select Name from G_B_Worker b where b.WorkerID=t.Doctor and b.HospitalID=t.HospitalID) as DoctorName",
                "PhoneticCode", "WangCode", "HospitalID" };
            return ToDataSet(DBSelect.SeletDataTable(tables, fields, conditions, "TempletNo", true));
        }

        /// <summary>
        /// 就诊模板的组套明细（条件不带别名），按组套序号排列
        /// </summary>
        public static DataSet GetData_FromDetail_ForTemplet(ArrayList conditions)
        {
            // Rows are ordered by TSNo, the group sequence number.
            string[] tables = { "oDoct_Visit_Templet_Detail" };
            string[] fields = { "TempletNo", "TSNo", "TSClass", "STSClass", "TSTempletNo", "TempletName" };
            return ToDataSet(DBSelect.SeletDataTable(tables, fields, conditions, "TSNo", true));
        }

        #endregion

        #region 就诊模板保存

        /// <summary>
        /// 新增就诊模板：master 为 “模板名称|诊断编码|拼音码|五笔码”，
        /// detail 为以 ^ 分隔的组套行 “组套序号|类别名称|类别代码|组套模板号|组套名称”，
        /// Act 为使用范围（Person 个人、Dept 科室、ALL 全院）
        /// </summary>
        public static bool InsertInto_Visit_Templet(string templetNo, string hospitalID, string master, string Dept, string Doctor, string detail, string Act)
        {
            // Validation runs before anything is written: ParseMaster checks the number and name,
            // Scope checks the scope, and the existence check turns a duplicate number into an
            // exception rather than a database error.
            string[] m = ParseMaster(templetNo, master);
            string[] scope = Scope(Act, Dept, Doctor);
            if (BLL.ExitOrNot(new string[] { "oDoct_Visit_Templet" }, VisitKey(templetNo, hospitalID)))
                throw new Exception("模板编号已存在，请刷新后重新添加！$oDoct_Visit_Templet TempletNo=" + templetNo + " HospitalID=" + hospitalID);
            // With xact_abort on, a failing statement anywhere in the batch rolls back the whole
            // transaction, so the master row never exists without its group rows. Each appended
            // statement ends with a space so the batch stays separable.
            StringBuilder sql = new StringBuilder("set xact_abort on begin tran ");
            sql.Append("insert into oDoct_Visit_Templet (HospitalID,TempletNo,TempletName,DiagCode,DeptCode,Doctor,PhoneticCode,WangCode) values (")
                .Append(S(hospitalID)).Append(",").Append(S(templetNo)).Append(",").Append(S(m[0])).Append(",").Append(S(m[1])).Append(",")
                .Append(S(scope[0])).Append(",").Append(S(scope[1])).Append(",").Append(S(m[2])).Append(",").Append(S(m[3])).Append(") ");
            // Group rows are inserted after the master row and share its templetNo and hospitalID.
            AppendDetail(sql, templetNo, hospitalID, detail);
            sql.Append("commit tran");
            return CBase.myExecuteNonQuery(sql.ToString()) > 0;
        }

        /// <summary>
        /// 更新就诊模板主表并以 detail 替换其组套明细（detail 为 null 时明细不变）；模板不存在时返回 false
        /// </summary>
        public static bool Update_Visit_MasterAndDetail(string templetNo, string hospitalID, string master, string Dept, string Doctor, string Act, string detail)
        {
            string[] m = ParseMaster(templetNo, master);
            string[] scope = Scope(Act, Dept, Doctor);
            ArrayList key = VisitKey(templetNo, hospitalID);
            // A template that does not exist returns false and nothing is executed.
            if (!BLL.ExitOrNot(new string[] { "oDoct_Visit_Templet" }, key))
                return false;
            StringBuilder sql = new StringBuilder("set xact_abort on begin tran ");
            sql.Append("update oDoct_Visit_Templet set TempletName=").Append(S(m[0])).Append(",DiagCode=").Append(S(m[1]))
                .Append(",DeptCode=").Append(S(scope[0])).Append(",Doctor=").Append(S(scope[1]))
                .Append(",PhoneticCode=").Append(S(m[2])).Append(",WangCode=").Append(S(m[3])).Append(DataOper.Where(key));
            // A null detail leaves the group rows untouched. An empty string deletes them all and
            // inserts none.
            if (detail != null)
            {
                sql.Append("delete from oDoct_Visit_Templet_Detail").Append(DataOper.Where(key));
                AppendDetail(sql, templetNo, hospitalID, detail);
            }
            sql.Append("commit tran");
            return CBase.myExecuteNonQuery(sql.ToString()) > 0;
        }

        /// <summary>
        /// 删除就诊模板主表及其组套明细；模板不存在时返回 false
        /// </summary>
        public static bool Delete_Visit_MasterAndDetail(string templetNo, string hospitalID)
        {
            // Detail rows are deleted before the master row, in one transaction.
            ArrayList key = VisitKey(templetNo, hospitalID);
            if (!BLL.ExitOrNot(new string[] { "oDoct_Visit_Templet" }, key))
                return false;
            string sql = "set xact_abort on begin tran delete from oDoct_Visit_Templet_Detail" + DataOper.Where(key)
                + "delete from oDoct_Visit_Templet" + DataOper.Where(key) + "commit tran";
            return CBase.myExecuteNonQuery(sql) > 0;
        }

        #endregion

        #region 组套候选（药品、诊疗项目、病历、诊断）

        /// <summary>
        /// 药品模板（Doct_Drug_Templet）：TempletNo、TempletName
        /// </summary>
        public static DataSet GetData_ZCTempletMX_FromDrug(ArrayList conditions)
        {
            // Each candidate source returns TempletNo and TempletName. The medical-record and
            // diagnosis sources rename their columns to those two names so every list reads the
            // same way.
            return ToDataSet(DBSelect.SeletDataTable(new string[] { "Doct_Drug_Templet" }, new string[] { "TempletNo", "TempletName" }, conditions, "TempletNo", true));
        }

        /// <summary>
        /// 诊疗项目模板（Doct_Clinic_Templet）：TempletNo、TempletName
        /// </summary>
        public static DataSet GetData_ZCTempletMX_FromClinic(ArrayList conditions)
        {
            return ToDataSet(DBSelect.SeletDataTable(new string[] { "Doct_Clinic_Templet" }, new string[] { "TempletNo", "TempletName" }, conditions, "TempletNo", true));
        }

        /// <summary>
        /// 病历文件（MR_File_Index，条件以 SerialNo 指定）：流水号作 TempletNo，文件名作 TempletName
        /// </summary>
        public static DataSet GetData_ZCTempletMX_FromMRFileIndex(ArrayList conditions)
        {
            // The serial number stands in as TempletNo, and ordering is by SerialNo.
            return ToDataSet(DBSelect.SeletDataTable(new string[] { "MR_File_Index" }, new string[] { "SerialNo as TempletNo", "FileName as TempletName" }, conditions, "SerialNo", true));
        }

        /// <summary>
        /// 诊断模板（oDoct_Diag_Templet）：TempletNo、模板名称 TempletText 作 TempletName
        /// </summary>
        public static DataSet GetData_ZCTempletMX_FromDiag(ArrayList conditions)
        {
            return ToDataSet(DBSelect.SeletDataTable(new string[] { "oDoct_Diag_Templet" }, new string[] { "TempletNo", "TempletText as TempletName" }, conditions, "TempletNo", true));
        }

        #endregion

        #region 私有
        /// <summary>
        /// 拆分模板主表串，不足 count 个字段的补空串
        /// </summary>
        internal static string[] SplitMaster(string Master, int count)
        {
            // Split always returns at least one element, so f[0] exists even for null or empty
            // input. A blank name throws. Extra fields beyond count are dropped and missing ones
            // become "". For example, "Cold,1" with count 9 gives
            // {"Cold","1","","","","","","",""}.
            string[] f = (Master ?? "").Split(',');
            if (f[0].Trim() == "")
                throw new ApplicationException("请输入模板名称！$" + Master);
            string[] r = new string[count];
            for (int i = 0; i < count; i++)
                r[i] = i < f.Length ? f[i].Trim() : "";
            return r;
        }

        private static string MasterInsert(string table, string classColumn, string TempletNo, string HospitalID, string Master, string Dept, string Doctor)
        {
            // m[0] is the name, m[1] the class, m[2] the diagnosis, m[3] OutInFlag, m[4] ListNo,
            // m[5] the phonetic code and m[6] the Wubi code. The two flags go through N, so they
            // may be blank (NULL) but not non-numeric. TempletNo goes through Num and is written
            // unquoted.
            string[] m = SplitMaster(Master, 7);
            return "insert into " + table + " (HospitalID,TempletNo,TempletName," + classColumn + ",DiagCode,OutInFlag,ListNo,PhoneticCode,WangCode,DeptCode,Doctor) values ("
                + S(HospitalID) + "," + oDoct_Template.Num(TempletNo) + "," + S(m[0]) + "," + S(m[1]) + "," + S(m[2]) + "," + N(m[3]) + "," + N(m[4]) + ","
                + S(m[5]) + "," + S(m[6]) + "," + S(Dept) + "," + S(Doctor) + ")";
        }

        private static string MasterUpdate(string table, string classColumn, string TempletNo, string HospitalID, string Master, string Dept, string Doctor)
        {
            string[] m = SplitMaster(Master, 7);
            // The field mapping matches MasterInsert. The key clause comes from KeyWhere, so a
            // non-integer TempletNo throws here.
            return "update " + table + " set TempletName=" + S(m[0]) + "," + classColumn + "=" + S(m[1]) + ",DiagCode=" + S(m[2]) + ",OutInFlag=" + N(m[3])
                + ",ListNo=" + N(m[4]) + ",PhoneticCode=" + S(m[5]) + ",WangCode=" + S(m[6]) + ",DeptCode=" + S(Dept) + ",Doctor=" + S(Doctor)
                + KeyWhere(TempletNo, HospitalID);
        }

        private static List<string> DrugDetailInsert(string TempletNo, string HospitalID, string Detail)
        {
            List<string> sqls = new List<string>();
            // Each detail row must have exactly 17 fields. Item and sub-number go through Num.
            // Dosage (f[7]), duration (f[10]), the two frequency numbers (f[13], f[14]) and
            // ItemSet (f[16]) go through N. All other fields are quoted text.
            foreach (string[] f in Rows(Detail, 17))
                sqls.Add("insert into Doct_Drug_Templet_Detail (HospitalID,TempletNo,ItemNo,ItemSubNo,OrderClass,OrderCode,OrderText,Specification,Unit,Dosage,DosageUnit,"
                    + "Administration,Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,ItemSet) values (" + S(HospitalID) + "," + oDoct_Template.Num(TempletNo)
                    + "," + oDoct_Template.Num(f[0]) + "," + oDoct_Template.Num(f[1]) + "," + S(f[2]) + "," + S(f[3]) + "," + S(f[4]) + "," + S(f[5]) + "," + S(f[6]) + ","
                    + N(f[7]) + "," + S(f[8]) + "," + S(f[9]) + "," + N(f[10]) + "," + S(f[11]) + "," + S(f[12]) + "," + N(f[13]) + "," + N(f[14]) + "," + S(f[15]) + "," + N(f[16]) + ")");
            return sqls;
        }

        private static List<string> ClinicDetailInsert(string TempletNo, string HospitalID, string Detail)
        {
            List<string> sqls = new List<string>();
            // Clinic rows carry five fields: item number (validated by Num), then class, code,
            // specification and unit as text.
            foreach (string[] f in Rows(Detail, 5))
                sqls.Add("insert into Doct_Clinic_Templet_Detail (HospitalID,TempletNo,ItemNo,ItemClass,ItemCode,Specification,Unit) values (" + S(HospitalID) + ","
                    + oDoct_Template.Num(TempletNo) + "," + oDoct_Template.Num(f[0]) + "," + S(f[1]) + "," + S(f[2]) + "," + S(f[3]) + "," + S(f[4]) + ")");
            return sqls;
        }

        /// <summary>
        /// 明细串拆成行（空行跳过），每行须有 count 个字段
        /// </summary>
        private static List<string[]> Rows(string Detail, int count)
        {
            List<string[]> rows = new List<string[]>();
            // Blank rows are skipped, so a trailing '|' as written by Join adds no row. A comma
            // inside a value changes the field count and makes the row throw.
            foreach (string row in (Detail ?? "").Split('|'))
            {
                if (row.Trim() == "") continue;
                string[] f = row.Split(',');
                if (f.Length != count)
                    throw new ApplicationException("模板明细格式错误：每行应有 " + count + " 项！$" + row);
                for (int i = 0; i < f.Length; i++) f[i] = f[i].Trim();
                rows.Add(f);
            }
            return rows;
        }

        /// <summary>
        /// 在一个事务中依次执行；第一条语句（主表）未影响任何行时回滚并返回 false
        /// </summary>
        private static bool Execute(List<string> sqls)
        {
            // The method opens its own connection from CBase.ConnectionString so that every
            // statement in the list shares one transaction. Zero rows count as failure only for
            // the first statement; detail deletes or inserts may affect none. An exception rolls
            // back and is rethrown. An empty list commits and returns true.
            using (SqlConnection conn = new SqlConnection(CBase.ConnectionString))
            {
                conn.Open();
                SqlTransaction tran = conn.BeginTransaction();
                try
                {
                    for (int i = 0; i < sqls.Count; i++)
                    {
                        int n = new SqlCommand(sqls[i], conn, tran).ExecuteNonQuery();
                        if (i == 0 && n == 0)
                        {
                            tran.Rollback();
                            return false;
                        }
                    }
                    tran.Commit();
                    return true;
                }
                catch
                {
                    tran.Rollback();
                    throw;
                }
            }
        }

        private static string NextNo(string column, string table, string HospitalID)
        {
            // For example, existing numbers 1, 2 and 5 give 6, and a hospital with no rows gives
            // 1. The aggregate always returns one row.
            return CBase.myDataTable("select isnull(max(" + column + "),0)+1 as NewNo from " + table + " where HospitalID=" + S(HospitalID)).Rows[0][0].ToString();
        }

        private static string KeyWhere(string TempletNo, string HospitalID)
        {
            // The template number must be an integer and is compared unquoted.
            return " where TempletNo=" + oDoct_Template.Num(TempletNo) + " and HospitalID=" + S(HospitalID);
        }

        private static string ClassName(string column)
        {
            // top 1 keeps the subquery scalar if several class rows match. The caller's table must
            // be aliased t.
            return "(select top 1 ClassName from G_B_Clinic_Class c where c.ClassCode=t." + column + " and c.HospitalID=t.HospitalID)";
        }

        private static string DiagName()
        {
            // The diagnosis lookup does not filter by hospital.
            return "(select top 1 DiagnosisName from G_S_Diagnosis s where s.DiagnosisCode=t.DiagCode)";
        }

        private static DataSet Query(string sql)
        {
            return ToDataSet(CBase.myDataTable(sql));
        }

        private static DataSet ToDataSet(DataTable dt)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }


        private static string S(string value)
        {
            // Null becomes "" before formatting, so a missing text field is stored as empty text,
            // not NULL.
            return DataOper.SqlValue(value ?? "");
        }

        /// <summary>
        /// 数值字段：空为 NULL，否则须为数
        /// </summary>
        private static string N(string value)
        {
            // A blank value becomes NULL. Otherwise the value is parsed in invariant culture and
            // written unquoted; decimal keeps its scale, so " 2.50 " gives "2.50", while "abc"
            // throws an ApplicationException.
            if (value == null || value.Trim() == "") return "NULL";
            decimal d;
            if (!decimal.TryParse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                throw new ApplicationException("模板数据格式错误：“" + value + "”不是数字！$" + value);
            return d.ToString(CultureInfo.InvariantCulture);
        }

        private static ArrayList VisitKey(string templetNo, string hospitalID)
        {
            ArrayList al = new ArrayList();
            // The visit TempletNo is compared as a quoted value, unlike KeyWhere, in line with the
            // isnumeric cast used when numbering visit templates.
            al.Add("TempletNo=" + S(templetNo));
            al.Add("HospitalID=" + S(hospitalID));
            return al;
        }

        /// <summary>
        /// 主表串 “模板名称|诊断编码|拼音码|五笔码”，模板名称不能为空
        /// </summary>
        private static string[] ParseMaster(string templetNo, string master)
        {
            if (string.IsNullOrEmpty(templetNo))
                throw new Exception("模板编号不能为空！$TempletNo 为空");
            // Resize pads to at least four entries with null, and the loop turns those into "".
            // For example, "Cold|J00" gives {"Cold","J00","",""}. Entries beyond four are kept.
            string[] m = (master ?? "").Split('|');
            Array.Resize(ref m, Math.Max(m.Length, 4));
            for (int i = 0; i < m.Length; i++) m[i] = (m[i] ?? "").Trim();
            if (m[0] == "")
                throw new Exception("模板名称不能为空！$oDoc_templet_Master=" + master);
            return m;
        }

        /// <summary>
        /// 使用范围 → {DeptCode, Doctor}：个人模板只记医生，科室模板只记科室，全院模板皆空
        /// </summary>
        private static string[] Scope(string Act, string Dept, string Doctor)
        {
            // Matching is case-sensitive, and null falls to default. A personal template clears
            // the department and a department template clears the doctor, so exactly one of them
            // (or neither, for ALL) is stored.
            switch (Act)
            {
                case "Person":
                    if (string.IsNullOrEmpty(Doctor)) throw new Exception("个人模板须指定医生！$Doctor 为空");
                    return new string[] { "", Doctor };
                case "Dept":
                    if (string.IsNullOrEmpty(Dept)) throw new Exception("科室模板须指定科室！$Dept 为空");
                    return new string[] { Dept, "" };
                case "ALL":
                    return new string[] { "", "" };
                default:
                    throw new Exception("请选择模板的使用范围（个人、科室或全院）！$AddAct=" + Act);
            }
        }

        /// <summary>
        /// 组套明细行（以 ^ 分隔，每行 “组套序号|类别名称|类别代码|组套模板号|组套名称”）的插入语句
        /// </summary>
        private static void AppendDetail(StringBuilder sql, string templetNo, string hospitalID, string detail)
        {
            // Empty entries between '^' separators are dropped. A row must split into exactly five
            // '|' fields, with an integer sequence number and non-blank class code and template
            // number; the class name and group name may be blank. For example, "1|Drug|1|12|Cold
            // set" inserts TSNo 1.
            foreach (string row in (detail ?? "").Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = row.Split('|');
                int tsNo;
                if (f.Length != 5 || !int.TryParse(f[0].Trim(), out tsNo) || f[2].Trim() == "" || f[3].Trim() == "")
                    throw new Exception("组套明细数据不正确！$data 行：" + row);
                sql.Append("insert into oDoct_Visit_Templet_Detail (HospitalID,TempletNo,TSNo,TSClass,STSClass,TSTempletNo,TempletName) values (")
                    .Append(S(hospitalID)).Append(",").Append(S(templetNo)).Append(",").Append(tsNo).Append(",").Append(S(f[1].Trim())).Append(",")
                    .Append(S(f[2].Trim())).Append(",").Append(S(f[3].Trim())).Append(",").Append(S(f[4].Trim())).Append(") ");
            }
        }

        #endregion
        /// <summary>
        /// 本次就诊下是否已有该序号的主诉/症状（oDoct_VisitSymptom）
        /// </summary>
        public static bool Exit_oDoct_VisitSymptom(string visitNo, string serialNo, string hospitalID)
        {
            // count(*) always returns one row. Any count other than "0" means the serial number is
            // already used for this visit.
            return CBase.myDataTable("select count(*) as Cnt from oDoct_VisitSymptom" + SymptomKey(visitNo, serialNo, hospitalID)).Rows[0]["Cnt"].ToString() != "0";
        }

        /// <summary>
        /// 新增主诉/症状
        /// </summary>
        public static bool Add_oDoct_VisitSymptom(string patientID, string visitNo, string serialNo, string symptomID, string symptomName, string symptomDesc, string dept, string operatorNo, string hospitalID, string operDate)
        {
            // The serial number is checked by SerialNo and written unquoted; OperDate goes through
            // Date. The other values are passed to SqlValue as given, without the null-to-empty
            // step that S applies.
            return CBase.myExecuteNonQuery("insert into oDoct_VisitSymptom (HospitalID,VisitNo,SerialNo,PatientID,SymptomID,SymptomName,SymptomDesc,Dept,Operator,OperDate) values ("
                + DataOper.SqlValue(hospitalID) + "," + DataOper.SqlValue(visitNo) + "," + SerialNo(serialNo) + "," + DataOper.SqlValue(patientID) + ","
                + DataOper.SqlValue(symptomID) + "," + DataOper.SqlValue(symptomName) + "," + DataOper.SqlValue(symptomDesc) + ","
                + DataOper.SqlValue(dept) + "," + DataOper.SqlValue(operatorNo) + "," + Date(operDate) + ")") > 0;
        }

        /// <summary>
        /// 修改主诉/症状
        /// </summary>
        public static bool Update_oDoct_VisitSymptom(string visitNo, string serialNo, string symptomID, string symptomName, string symptomDesc, string dept, string operatorNo, string hospitalID, string operDate)
        {
            // The key is visit, serial number and hospital. The method returns true only when at
            // least one row matched.
            return CBase.myExecuteNonQuery("update oDoct_VisitSymptom set SymptomID=" + DataOper.SqlValue(symptomID) + ",SymptomName=" + DataOper.SqlValue(symptomName)
                + ",SymptomDesc=" + DataOper.SqlValue(symptomDesc) + ",Dept=" + DataOper.SqlValue(dept) + ",Operator=" + DataOper.SqlValue(operatorNo)
                + ",OperDate=" + Date(operDate) + SymptomKey(visitNo, serialNo, hospitalID)) > 0;
        }

        /// <summary>
        /// 删除主诉/症状
        /// </summary>
        public static bool Delete_oDoct_VisitSymptom(string visitNo, string serialNo, string hospitalID)
        {
            // An unknown key deletes nothing and returns false.
            return CBase.myExecuteNonQuery("delete from oDoct_VisitSymptom" + SymptomKey(visitNo, serialNo, hospitalID)) > 0;
        }

        /// <summary>
        /// 新增就诊扩展信息（发热/传染病筛查：发热开始时间、体温、排便、接触史、备注）
        /// </summary>
        public static bool Add_oDoct_VisitExtenData(string patientID, string visitNo, string heatStartDate, string visitHeat, string laxDesc, string contactDesc, string memo, string operatorNo, string operDate, string hospitalID)
        {
            // Both date fields go through Date, so a blank value is stored as NULL and an
            // unparseable one throws before the insert.
            return CBase.myExecuteNonQuery("insert into oDoct_VisitExtenData (HospitalID,VisitNo,PatientID,HeatStartDate,VisitHeat,LaxDesc,ContactDesc,Memo,Operator,OperDate) values ("
                + DataOper.SqlValue(hospitalID) + "," + DataOper.SqlValue(visitNo) + "," + DataOper.SqlValue(patientID) + "," + Date(heatStartDate) + ","
                + DataOper.SqlValue(visitHeat) + "," + DataOper.SqlValue(laxDesc) + "," + DataOper.SqlValue(contactDesc) + "," + DataOper.SqlValue(memo) + ","
                + DataOper.SqlValue(operatorNo) + "," + Date(operDate) + ")") > 0;
        }

        private static string SymptomKey(string visitNo, string serialNo, string hospitalID)
        {
            // The serial number is validated as an integer and written unquoted between the two
            // quoted keys.
            return " where VisitNo=" + DataOper.SqlValue(visitNo) + " and SerialNo=" + SerialNo(serialNo) + " and HospitalID=" + DataOper.SqlValue(hospitalID);
        }

        //序号须为整数
        private static string SerialNo(string serialNo)
        {
            int n;
            // Parsing uses the current culture and trims first, so " 12 " gives "12" and "1.0"
            // throws.
            if (!int.TryParse((serialNo ?? "").Trim(), out n))
                throw new Exception("序号必须为整数！$serialno=" + serialNo);
            return n.ToString();
        }

        //日期时间（服务器区域格式或 yyyy-MM-dd HH:mm）转为 SQL 字面量，空为 NULL
        private static string Date(string value)
        {
            // A blank value becomes NULL. Otherwise the current culture is tried first and then
            // the invariant culture, and the result is written as a quoted literal in the fixed
            // pattern.
            if (value == null || value.Trim() == "") return "NULL";
            DateTime d;
            if (!DateTime.TryParse(value.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out d)
                && !DateTime.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                throw new Exception("日期时间格式错误：" + value + "$" + value);
            return "'" + d.ToString("yyyy-MM-dd HH:mm:ss") + "'";
        }
        /// <summary>
        /// 本院费别（FeeType），按序号
        /// </summary>
        public static DataTable getFeeType(string HospitalID)
        {
            ArrayList al = new ArrayList();
            // Single quotes in HospitalID are doubled before the value is quoted. A null
            // HospitalID throws on Replace.
            al.Add("HospitalID='" + HospitalID.Replace("'", "''") + "'");
            return DBSelect.SeletDataTable(new string[] { "G_B_Fee_Type" }, new string[] { "FeeType" }, al, "No", true);
        }

        /// <summary>
        /// 民族字典（NationCode, NationName）
        /// </summary>
        public static DataTable Get_Nation_Info()
        {
            // Codes and names are trimmed in SQL. No conditions are passed, so every row is
            // returned.
            return DBSelect.SeletDataTable(new string[] { "G_S_Nation" }, new string[] { "ltrim(rtrim(NationCode)) as NationCode", "ltrim(rtrim(NationName)) as NationName" }, null, "NationCode", true);
        }
    }
}
