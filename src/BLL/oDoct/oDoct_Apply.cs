/*
 * Supports admission from the outpatient side. It offers autocomplete lookups, patient,
 * bed-application and ward queries, counters computed as a maximum plus one, and lab, exam and
 * surgery application lists. Admission_Insert writes the patient index, admission and in-hospital
 * rows in one transaction. Scalar reads the first cell of a query, which the counters and
 * existence checks rely on. The application lists share Conditions, which filters by hospital and
 * visit and by patient when one is given.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 入院申请与直接入院：患者信息、申请号、住院号、住院次数、病区与病情字典
    /// </summary>
    public class oDoct_Apply
    {
        /// <summary>
        /// 籍贯输入提示：名称或编码以 prefix 开头的前 count 个地区（AreaName, AreaCode）
        /// </summary>
        public static DataTable GetAreaList(string prefix, int count)
        {
            // A null HospitalID makes GetCompletionList leave out the hospital filter.
            return DBSelect.GetCompletionList("G_S_Area", new string[] { "AreaName", "AreaCode" }, new string[] { "AreaName", "AreaCode" }, prefix, count, null);
        }

        /// <summary>
        /// 病人ID输入提示：病人ID或姓名以 prefix 开头的前 count 个本院病人（PatientID）
        /// </summary>
        public static DataTable GetPatientIDList(string prefix, int count, string HospitalID)
        {
            // This matches on either PatientID or Name but returns only the PatientID column.
            return DBSelect.GetCompletionList("Pat_Master_Info", new string[] { "PatientID" }, new string[] { "PatientID", "Name" }, prefix, count, HospitalID);
        }

        /// <summary>
        /// 科室对应的病区（DeptID, DeptName）；条件带别名 a（G_B_Dept_Ward）、b（G_B_Dept 病区）
        /// </summary>
        public static DataTable GetWard_DeptID(ArrayList where)
        {
            // The WardCode of a department-to-ward mapping row is looked up as a G_B_Dept row,
            // which supplies the ward's ID and name.
            string[] tables = { "G_B_Dept_Ward a inner join G_B_Dept b on b.HospitalID=a.HospitalID and b.DeptID=a.WardCode" };
            return DBSelect.SeletDataTable(tables, new string[] { "b.DeptID", "b.DeptName" }, where, "b.DeptID", true);
        }

        /// <summary>
        /// 患者基本信息（Pat_Master_Info a，籍贯名称取自 G_S_Area）
        /// </summary>
        public static DataTable GetPatInfo(ArrayList where)
        {
            string[] tables = { "Pat_Master_Info a left join G_S_Area b on b.AreaCode=a.Native" };
            // PatientID is aliased as 病人ID, so readers of this table use that column name.
            string[] fields = { "a.Name", "a.PatientID as 病人ID", "a.Sex", "convert(varchar(10),a.Birthday,120) as BirthdayNew", "a.Country", "a.Native", "a.Nation",
                "a.Marriage", "a.CertificateNo", "a.Occupation", "a.BloodType", "a.Address", "a.ZipCode", "a.EMail", "a.MobilePhone", "a.Linkman", "a.LMPhone",
                "b.AreaName", "a.enName", "a.FeeType", "a.OutpNo", "a.InpNo" };
            return DAL.CBase.myDataTable(DBSelect.GetSqlByCondition(tables, fields, where));
        }

        /// <summary>
        /// 患者的入院床位申请，最近的在前
        /// </summary>
        public static DataTable PatApplyBed(ArrayList where)
        {
            string[] fields = { "ApplyNo", "PatientID", "ClinicDiag", "ClinicDiagDesc", "IllnessState", "ApplyDept", "WardCode", "Guarantor", "GuarantorOrg", "GuarantorPhone", "OperateDate" };
            // Sorting by ApplyNo descending puts the latest application first.
            return DBSelect.SeletDataTable(new string[] { "Pat_Apply_Bed" }, fields, where, "ApplyNo", false);
        }

        /// <summary>
        /// 下一个申请号
        /// </summary>
        public static string MaxNum_Pat_Apply_Bed(ArrayList where)
        {
            // isnull makes the result 1 when no application matches. The number is only computed
            // here; nothing is stored until a row is inserted.
            return Scalar("select isnull(max(ApplyNo),0)+1 as Num from Pat_Apply_Bed" + DAL.DataOper.Where(where));
        }

        /// <summary>
        /// 下一个病人ID（数字病人ID的最大值加 1）
        /// </summary>
        public static string MaxNum_PatMasterInfo(ArrayList where)
        {
            // Casting to bigint compares IDs as numbers, so '99' and '100' give 101 rather than a
            // text maximum. Any non-numeric PatientID among the matched rows makes the cast fail.
            return Scalar("select isnull(max(cast(PatientID as bigint)),0)+1 as Num from Pat_Master_Info" + DAL.DataOper.Where(where));
        }

        /// <summary>
        /// 下一个住院号（数字住院号的最大值加 1）
        /// </summary>
        public static string MaxNumInpNo_PatMasterInfo(ArrayList where)
        {
            // The same numeric maximum applies to InpNo, and an empty or unmatched set gives 1.
            return Scalar("select isnull(max(cast(InpNo as bigint)),0)+1 as Num from Pat_Master_Info" + DAL.DataOper.Where(where));
        }

        /// <summary>
        /// 患者主索引中满足条件的行数
        /// </summary>
        public static int isExist_Pat_Master_Info(ArrayList where)
        {
            return Convert.ToInt32(Scalar("select count(*) as Num from Pat_Master_Info" + DAL.DataOper.Where(where)));
        }

        /// <summary>
        /// 入院床位申请中满足条件的行数
        /// </summary>
        public static int isExist_PatApplyBed(ArrayList where)
        {
            return Convert.ToInt32(Scalar("select count(*) as Num from Pat_Apply_Bed" + DAL.DataOper.Where(where)));
        }

        /// <summary>
        /// 患者的下一个住院次数（Num）
        /// </summary>
        public static DataTable GetAdmissionID(ArrayList where)
        {
            // This returns a one-row table whose Num column is the next admission number, which is
            // 1 for a patient never admitted.
            return DAL.CBase.myDataTable("select isnull(max(AdmissionID),0)+1 as Num from Pat_Admission_Info" + DAL.DataOper.Where(where));
        }

        /// <summary>
        /// 入院病情字典（IllnessStateCode, IllnessStateName）
        /// </summary>
        public static DataSet Get_G_S_ADMIllnessState()
        {
            DataSet ds = new DataSet();
            // The dictionary is wrapped in a DataSet as its single table.
            ds.Tables.Add(DAL.CBase.myDataTable("select IllnessStateCode,IllnessStateName from G_S_ADMIllnessState order by IllnessStateCode"));
            return ds;
        }

        /// <summary>
        /// 申请入院并且入院：新患者写患者主索引（已有患者补住院号），写住院登记 Pat_Admission_Info、在院病人 Pat_In_Hospital（床位由病区安排，此处不占床）。
        /// 逗号分隔的串：PatMaster 21 项（同 oDoct_Diag_Main.Pat_Master_Extension_Insert）；
        /// PatContact 21 项：病人ID,住址,地址,邮编,EMail,手机,电话,传真,EMail,联系人,关系,联系人姓名,联系人地址,联系人电话,联系电话,院区,工作单位,转入,转入经办人,转入日期,转入原因；
        /// Admission 17 项：病人ID,住院次数,入院科室,入院时间,职业,婚姻,费别,病人来源,建档号,操作时间,病情,医生,操作员,血型,入区标志,入区删除标志,病区；
        /// AdmContact 21 项：病人ID,住院次数,院区,工作单位,转入,住址,地址,邮编,EMail,手机,电话,传真,联系人,关系,联系人姓名,联系人地址,联系人电话,联系电话,担保人,担保单位,担保人电话；
        /// InHospital 11 项：病人ID,住院次数,科室,病区,时间,门诊诊断,门诊诊断名称,医生,床位状态,诊断状态,床号。
        /// 床位（Bed）、转科、入区、统计与床位日志各串（Transfer、WardIn、Statistic、DiaryNo、BedLog）及其后的参数本方法不写。
        /// 成功返回 "1|住院次数"
        /// </summary>
        public static string Admission_Insert(string PatMaster, string PatContact, string Admission, string AdmContact, string InHospital, string Bed,
            string Transfer, string WardIn, string Statistic, string DiaryNo, string BedLog, string Content2, string Content, string HospitalID,
            string DoctorLayouts, string WardCode, string BedNo, string BedState, string Remark,
            string s1, string s2, string s3, string s4, string s5, string s6, string s7)
        {
            // Each comma string is passed with its expected field count and a label. The indexes
            // used below assume exactly these counts.
            string[] m = oDoct_Diag_Main.Fields(PatMaster, 21, "患者信息");
            string[] c = oDoct_Diag_Main.Fields(PatContact, 21, "联系信息");
            string[] a = oDoct_Diag_Main.Fields(Admission, 17, "住院登记");
            string[] ac = oDoct_Diag_Main.Fields(AdmContact, 21, "住院联系信息");
            string[] h = oDoct_Diag_Main.Fields(InHospital, 11, "在院信息");
            int admissionID;
            // a[1] is the admission number. It must be a positive integer and is also the value
            // returned on success.
            if (!int.TryParse(a[1], out admissionID) || admissionID < 1)
                throw new Exception("住院次数不正确$AdmissionID=" + a[1]);
            // Quotes are doubled here because pat is built by hand and reused in several
            // statements.
            string hid = HospitalID.Replace("'", "''"), pid = m[0].Trim().Replace("'", "''");
            string pat = " where HospitalID='" + hid + "' and PatientID='" + pid + "'";
            // A patient who already has a Pat_In_Hospital row is refused before anything is
            // written.
            if (Convert.ToInt32(Scalar("select count(*) as Num from Pat_In_Hospital" + pat)) > 0)
                throw new Exception("该患者已经在院$PatientID=" + m[0]);
            // The patient's latest bed application number, or 0 if there is none, is read before
            // the batch and stored as ApplySN.
            string applySN = Scalar("select isnull(max(ApplyNo),0) as Num from Pat_Apply_Bed" + pat);
            string hospital = oDoct_Diag_Main.V(HospitalID);

            // With xact_abort on, a runtime error in any statement rolls back the whole
            // transaction, so the patient, admission and in-hospital rows are written together or
            // not at all.
            StringBuilder sql = new StringBuilder("set xact_abort on begin tran ");
            // 患者主索引：新患者插入，已有患者补住院号
            sql.Append("if not exists(select 1 from Pat_Master_Info" + pat + ") insert into Pat_Master_Info (HospitalID,PatientID,OutpNo,InpNo,Name,enName,Sex,Birthday,"
                + "Country,Native,Nation,BloodType,CertificateNo,Marriage,Occupation,FeeType,Address,ZipCode,EMail,MobilePhone,Linkman,LMPhone) values (")
                .Append(hospital).Append(",").Append(V(m, 0, 3)).Append(",N").Append(DAL.DataOper.SqlValue(m[3].Trim())).Append(",").Append(V(m, 4, 7)).Append(",").Append(V(m, 12, 4))
                .Append(",").Append(V(c, 2, 4)).Append(",").Append(oDoct_Diag_Main.V(c[9])).Append(",").Append(oDoct_Diag_Main.V(c[13])).Append(") ")
                .Append("else update Pat_Master_Info set InpNo=").Append(oDoct_Diag_Main.V(m[2])).Append(pat).Append(" and isnull(InpNo,'')='' ");
            // 住院登记
            sql.Append("insert into Pat_Admission_Info (HospitalID,PatientID,AdmissionID,AdmitDept,AdmitDate,Occupation,Marriage,FeeType,PatSource,IllnessState,Doctor,Operator,"
                + "OperateDate,BloodType,WardCode,Address,ZipCode,EMail,MobilePhone,Linkman,LMPhone,Guarantor,GuarantorOrg,GuarantorPhone) values (")
                .Append(hospital).Append(",").Append(V(a, 0, 8)).Append(",").Append(V(a, 10, 3)).Append(",").Append(oDoct_Diag_Main.V(a[9])).Append(",").Append(oDoct_Diag_Main.V(a[13]))
                .Append(",").Append(oDoct_Diag_Main.V(a[16])).Append(",").Append(V(ac, 6, 4)).Append(",").Append(oDoct_Diag_Main.V(ac[12])).Append(",").Append(oDoct_Diag_Main.V(ac[16]))
                .Append(",").Append(V(ac, 18, 3)).Append(") ");
            // 在院病人
            sql.Append("insert into Pat_In_Hospital (PatientID,AdmissionID,Dept,BedNo,WardNo,OperateDate,Date,ClinicDiagDesc,IllnessState,Diagnosis,BabyNum,IfMarried,Pregnancy,"
                + "Guarantor,GuarantorOrg,GuarantorPhone,ApplySN,HospitalID) values (")
                .Append(V(h, 0, 2)).Append(",").Append(oDoct_Diag_Main.V(h[2])).Append(",").Append(oDoct_Diag_Main.V(h[10])).Append(",").Append(oDoct_Diag_Main.V(h[3]))
                .Append(",").Append(oDoct_Diag_Main.V(h[4])).Append(",").Append(oDoct_Diag_Main.V(h[4])).Append(",").Append(oDoct_Diag_Main.V(h[6])).Append(",").Append(oDoct_Diag_Main.V(a[10]))
                .Append(",").Append(oDoct_Diag_Main.V(h[5])).Append(",0,0,0,").Append(V(ac, 18, 3)).Append(",").Append(applySN).Append(",").Append(hospital).Append(") ");
            // A new patient is inserted into Pat_Master_Info, while an existing patient only gets
            // InpNo filled where it was empty. Pat_In_Hospital takes both dates from h[4] and
            // stores 0 in BabyNum, IfMarried and Pregnancy. Bed and all parameters after it are
            // not used here.
            sql.Append("commit tran");
            DAL.CBase.myExecuteNonQuery(sql.ToString());
            // For example, an admission number of 3 returns "1|3".
            return "1|" + admissionID;
        }

        /// <summary>
        /// Shorthand for oDoct_Diag_Main.Values over count fields starting at start. For example,
        /// V(a, 0, 8) covers the eight columns PatientID through PatSource.
        /// </summary>
        private static string V(string[] f, int start, int count)
        {
            return oDoct_Diag_Main.Values(f, start, count);
        }

        private static string Scalar(string sql)
        {
            // This reads the first row with no empty check. The callers' count and isnull(max)
            // queries always return one row.
            return DAL.CBase.myDataTable(sql).Rows[0][0].ToString();
        }
        /// <summary>
        /// 检验申请（Lis_Apply）：LisNo, LisItem, Specimen, ReqDate, ReqDoctorName, PerformDeptName, ResultFlag(Name), BillFlag(Name)
        /// </summary>
        public static DataTable GetLisInfo(string HospitalID, string VisitNo, string PatientID)
        {
            // Lab and exam lists differ only in their own leading columns and sort key. GetApply
            // adds the shared columns and joins.
            return GetApply("Lis_Apply", new string[] { "a.LisNo", "a.LisItem", "a.Specimen" }, "a.LisNo", HospitalID, VisitNo, PatientID);
        }

        /// <summary>
        /// 检查申请（Exam_Apply）：ExamNo, ExamClass, ExamItem, ExamPart 及同检验申请的各列
        /// </summary>
        public static DataTable GetExamInfo(string HospitalID, string VisitNo, string PatientID)
        {
            return GetApply("Exam_Apply", new string[] { "a.ExamNo", "a.ExamClass", "a.ExamItem", "a.ExamPart" }, "a.ExamNo", HospitalID, VisitNo, PatientID);
        }

        /// <summary>
        /// 手术申请（Operation_Apply）：ApplyID, OperationName, OperationScale, Anaesthesia, ReqDate, ScheduledDate, ReqDoctorName, ApplyStatus(Name)
        /// </summary>
        public static DataTable GetSurgryInfo(string HospitalID, string VisitNo, string PatientID)
        {
            // Built separately because it reports ApplyStatus rather than ResultFlag and BillFlag.
            // A status other than 0, 1, 2 or 9 gives a null ApplyStatusName.
            string[] tables = { "Operation_Apply a left join G_B_Worker w on w.HospitalID=a.HospitalID and w.WorkerID=a.ReqDoctor" };
            string[] fields = { "a.ApplyID", "a.PatientID", "a.AdmissionID", "a.VisitNo", "a.OperationName", "a.OperationScale", "a.Anaesthesia",
                "a.ReqDate", "a.ScheduledDate", "w.Name as ReqDoctorName", "a.ApplyStatus",
                "case a.ApplyStatus when 0 then '申请' when 1 then '已安排' when 2 then '已完成' when 9 then '作废' end as ApplyStatusName" };
            return DBSelect.SeletDataTable(tables, fields, Conditions(HospitalID, VisitNo, PatientID), "a.ApplyID", true);
        }

        private static DataTable GetApply(string table, string[] own, string order, string HospitalID, string VisitNo, string PatientID)
        {
            // Both joins are left joins, so an application whose doctor or department is not found
            // still appears, with null names.
            string[] tables = { table + " a left join G_B_Worker w on w.HospitalID=a.HospitalID and w.WorkerID=a.ReqDoctor"
                + " left join G_B_Dept d on d.HospitalID=a.HospitalID and d.DeptID=a.PerformDept" };
            ArrayList fields = new ArrayList(own);
            fields.AddRange(new string[] { "a.PatientID", "a.AdmissionID", "a.VisitNo", "a.ReqDate", "w.Name as ReqDoctorName", "d.DeptName as PerformDeptName",
                "a.ResultFlag", "case a.ResultFlag when 0 then '申请' when 1 then '已执行' when 2 then '已出报告' when 9 then '作废' end as ResultFlagName",
                "a.BillFlag", "case a.BillFlag when '1' then '已缴费' else '未缴费' end as BillFlagName" });
            // The application's own columns come first, followed by the shared ones, and the list
            // is converted back to a string array for SeletDataTable.
            return DBSelect.SeletDataTable(tables, (string[])fields.ToArray(typeof(string)), Conditions(HospitalID, VisitNo, PatientID), order, true);
        }

        private static ArrayList Conditions(string HospitalID, string VisitNo, string PatientID)
        {
            ArrayList al = new ArrayList();
            al.Add("a.HospitalID=" + DataOper.SqlValue(HospitalID));
            al.Add("a.VisitNo=" + DataOper.SqlValue(VisitNo));
            // An empty PatientID widens the list to every application of the visit.
            if (!string.IsNullOrEmpty(PatientID))
                al.Add("a.PatientID=" + DataOper.SqlValue(PatientID));
            return al;
        }
    }
}
