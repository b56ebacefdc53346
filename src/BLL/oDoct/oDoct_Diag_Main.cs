/*
 * Reads and writes outpatient diagnosis rows, and writes an inpatient bed request together with
 * the patient master and extension rows. Queries go through DBSelect.SeletDataTable. Each write is
 * built as one SQL batch wrapped in "set xact_abort on begin tran … commit tran" and sent with a
 * single CBase.myExecuteNonQuery call. Nothing reaches the database until the whole batch has been
 * built, so any input error throws before a statement runs. The admission insert relies on three
 * helpers: Fields splits a comma string and checks the item count, V turns one item into NULL or
 * an N-prefixed literal, and Values joins a range of such items.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 门诊诊断
    /// </summary>
    public class oDoct_Diag_Main
    {
        /// <summary>
        /// 门诊诊断（含科室名 DeptName、医生名 Name），按诊断序号排序。
        /// 条件可带别名 diag.（diag.VisitNo）也可不带（VisitNo、DiagNo、HospitalID）
        /// </summary>
        public static DataTable oDoct_Diag_GetAllInfo(ArrayList where)
        {
            // The joins are wrapped in a derived table aliased diag. This lets the caller's
            // conditions and the ordering name the joined DeptName and Name exactly like the base
            // columns. Because it is the only source, unqualified names such as VisitNo also
            // resolve. The left joins keep a diagnosis whose department or worker row is missing;
            // DeptName or Name is then NULL.
            string[] tables = { "(select d.HospitalID,d.VisitNo,d.DiagNo,d.DiagCode,d.DiagDesc,d.Dept,d.Doctor,dp.DeptName,w.Name from oDoct_Diag d"
                + " left join G_B_Dept dp on dp.HospitalID=d.HospitalID and dp.DeptID=d.Dept"
                + " left join G_B_Worker w on w.HospitalID=d.HospitalID and w.WorkerID=d.Doctor) diag" };
            string[] fields = { "diag.HospitalID", "diag.VisitNo", "diag.DiagNo", "diag.DiagCode", "diag.DiagDesc", "diag.Dept", "diag.Doctor", "diag.DeptName", "diag.Name" };
            return DBSelect.SeletDataTable(tables, fields, where, "diag.DiagNo", true);
        }

        /// <summary>
        /// 就诊的下一个诊断序号（列 DiagNo；尚无诊断时为 NULL）
        /// </summary>
        public static DataTable DiagNo_Get(string VisitNo, string HospitalID)
        {
            // An aggregate always returns one row. With no diagnoses, max is NULL and NULL+1 stays
            // NULL, so the caller must treat DBNull as "first diagnosis". Gaps are not reused:
            // existing numbers 1, 2, 5 give 6.
            return CBase.myDataTable("select max(DiagNo)+1 as DiagNo from oDoct_Diag where VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'");
        }

        /// <summary>
        /// 录入诊断：DiagInfo 为 "诊断序号,诊断编码,诊断名称,科室,医生|…"，科室、医生为空时取录入医生及其科室；
        /// 同序号的诊断先删除再插入（修改即覆盖），全部在一个事务中
        /// </summary>
        public static bool oDoct_Diag_Insert(string VisitNo, string HospitalID, string DiagInfo, string Doctor)
        {
            StringBuilder sql = new StringBuilder();
            // The visit-and-hospital filter is shared by every delete in the batch, so each delete
            // only touches this visit's rows.
            string where = " where VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'";
            // Each '|'-separated record is handled on its own. For example, "2,A1,Cold" gives
            // number 2, code A1 and text Cold; department and doctor then fall back.
            foreach (string row in DiagInfo.Split('|'))
            {
                // Blank segments are skipped, so a trailing '|' or an empty string adds nothing.
                if (row.Trim() == "") continue;
                string[] f = row.Split(',');
                int diagNo;
                // A record with fewer than three fields, or a non-integer number, throws before
                // anything is executed. Earlier valid records are therefore not saved either.
                // Fields beyond the fifth are ignored.
                if (f.Length < 3 || !int.TryParse(f[0].Trim(), out diagNo))
                    throw new Exception("诊断数据格式错误：" + row + "$oDoct_Diag_Insert: " + DiagInfo);
                // The fifth field replaces the entering doctor only when it is non-blank after
                // trimming.
                string doct = f.Length > 4 && f[4].Trim() != "" ? f[4].Trim() : Doctor;
                // With no department given, the value becomes a scalar subquery that the database
                // resolves to the first DeptID of the chosen doctor in this hospital. If no worker
                // row matches, it yields NULL.
                string dept = f.Length > 3 && f[3].Trim() != "" ? "'" + DAL.DataOper.SqlText(f[3].Trim()) + "'"
                    : "(select top 1 DeptID from G_B_Worker where WorkerID='" + DAL.DataOper.SqlText(doct) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "')";
                // Deleting the same number first turns a resubmitted number into an overwrite
                // instead of a second row with that number.
                sql.Append("delete from oDoct_Diag" + where + " and DiagNo=" + diagNo + "\r\n");
                sql.Append("insert into oDoct_Diag (HospitalID,VisitNo,DiagNo,DiagCode,DiagDesc,Dept,Doctor) values ('" + DAL.DataOper.SqlText(HospitalID) + "','" + DAL.DataOper.SqlText(VisitNo) + "',"
                    + diagNo + ",'" + DAL.DataOper.SqlText(f[1].Trim()) + "','" + DAL.DataOper.SqlText(f[2].Trim()) + "'," + dept + ",'" + DAL.DataOper.SqlText(doct) + "')\r\n");
            }
            // Input made only of blank records builds no SQL, and false is returned without any
            // database call.
            if (sql.Length == 0) return false;
            // With xact_abort on, a runtime error in any statement rolls back the whole
            // transaction, so a failed insert also undoes the deletes before it. The result is
            // true when the count returned by myExecuteNonQuery is above zero.
            return CBase.myExecuteNonQuery("set xact_abort on begin tran " + sql + "commit tran") > 0;
        }

        /// <summary>
        /// 申请入院：写入院床位申请 Pat_Apply_Bed（ApplyFlag 为 1 时），新患者（PatExist 为 0）同时写患者主索引 Pat_Master_Info 与扩展信息 Pat_Master_Extension。
        /// 各串以逗号分隔：
        /// PatApply 34 项：申请号,病人ID,门诊号,住院号,姓名,英文名,性别,出生日期,国籍,籍贯,民族,血型,证件类型,证件号,婚姻,职业,费别,地址,邮编,EMail,手机,联系人,联系人电话,
        ///   门诊诊断,病情,申请科室,病区,申请医生,申请时间,删除标志,担保人,担保单位,担保人电话,门诊诊断名称；
        /// PatMaster 21 项：病人ID,门诊号,住院号,姓名,英文名,性别,出生日期,国籍,籍贯,民族,血型,证件类型,证件号,婚姻,职业,费别,删除标志,备用1,备用2,登记时间,登记人；
        /// PatContact 7 项：病人ID,地址,邮编,EMail,手机,联系人,联系人电话。
        /// ApplyStatus 为申请状态，PatHospitalID 为患者所属医院
        /// </summary>
        public static bool Pat_Master_Extension_Insert(string PatApply, string PatMaster, string PatContact, string HospitalID, int ApplyFlag, int PatExist,
            string ApplyStatus, string PatHospitalID, string VisitNo)
        {
            // All three strings are validated even when only one part will be written. For
            // instance, with PatExist 1 a malformed PatMaster still throws here.
            string[] a = Fields(PatApply, 34, "入院申请");
            string[] m = Fields(PatMaster, 21, "患者信息");
            string[] c = Fields(PatContact, 7, "联系信息");
            StringBuilder sql = new StringBuilder("set xact_abort on begin tran ");
            // Any ApplyFlag other than 1 leaves out the bed request. If PatExist is also non-zero,
            // the batch is only begin/commit.
            if (ApplyFlag == 1)
            {
                // The 34 request items fill the first 34 columns in order, followed by HospitalID,
                // ApplyStatus and VisitNo. Blank items are stored as NULL through V.
                sql.Append("insert into Pat_Apply_Bed (ApplyNo,PatientID,OutpNo,InpNo,Name,enName,Sex,Birthday,Country,Native,Nation,BloodType,CertificateType,CertificateNo,"
                    + "Marriage,Occupation,FeeType,Address,ZipCode,EMail,MobilePhone,Linkman,LMPhone,ClinicDiag,IllnessState,ApplyDept,WardCode,ApplyDoctor,OperateDate,"
                    + "DeleteFlag,Guarantor,GuarantorOrg,GuarantorPhone,ClinicDiagDesc,HospitalID,ApplyStatus,VisitNo) values (")
                    .Append(Values(a)).Append(",").Append(V(HospitalID)).Append(",").Append(V(ApplyStatus)).Append(",").Append(V(VisitNo)).Append(") ");
            }
            if (PatExist == 0)
            {
                // The name m[3] is written with SqlValue directly instead of V, so a blank name is
                // not turned into NULL. m[4..10] fill enName through BloodType and m[12..15] fill
                // CertificateNo through FeeType. m[11], the certificate type, is skipped here and
                // goes to the extension row. Contact items c[1..6] fill Address through LMPhone,
                // and c[0], the patient ID, is not used. That makes 22 values for 22 columns.
                sql.Append("insert into Pat_Master_Info (HospitalID,PatientID,OutpNo,InpNo,Name,enName,Sex,Birthday,Country,Native,Nation,BloodType,CertificateNo,Marriage,"
                    + "Occupation,FeeType,Address,ZipCode,EMail,MobilePhone,Linkman,LMPhone) values (")
                    .Append(V(PatHospitalID)).Append(",").Append(V(m[0])).Append(",").Append(V(m[1])).Append(",").Append(V(m[2])).Append(",").Append("N").Append(DAL.DataOper.SqlValue(m[3].Trim()))
                    .Append(",").Append(Values(m, 4, 7)).Append(",").Append(Values(m, 12, 4)).Append(",").Append(Values(c, 1, 6)).Append(") ");
                // The extension row takes m[11] as CertificateType and m[16..20] as DeleteFlag,
                // Spare1, Spare2, OperateDate and Operator. Both patient rows use PatHospitalID,
                // not HospitalID.
                sql.Append("insert into Pat_Master_Extension (HospitalID,PatientID,CertificateType,DeleteFlag,Spare1,Spare2,OperateDate,Operator) values (")
                    .Append(V(PatHospitalID)).Append(",").Append(V(m[0])).Append(",").Append(V(m[11])).Append(",").Append(Values(m, 16, 5)).Append(") ");
            }
            sql.Append("commit tran");
            return DAL.CBase.myExecuteNonQuery(sql.ToString()) > 0;
        }

        /// <summary>
        /// 逗号分隔的串拆成 n 项；项数不符（如某项中含逗号）时报错
        /// </summary>
        internal static string[] Fields(string s, int n, string what)
        {
            // A null string becomes "", which splits into one item, so it passes only when n is 1.
            // An item that contains a comma raises the count and is caught by the check below.
            string[] f = (s ?? "").Split(',');
            if (f.Length != n)
                throw new Exception(what + "格式不正确，各项中不能含有逗号$" + what + "应为 " + n + " 项，实为 " + f.Length + " 项：" + s);
            return f;
        }

        /// <summary>
        /// 空串为 NULL，其余为字符串字面量
        /// </summary>
        internal static string V(string s)
        {
            // Trimming first means whitespace-only input is also emitted as the bare keyword NULL,
            // storing a database null instead of an empty string. Other values get an N prefix for
            // a Unicode literal.
            s = (s ?? "").Trim();
            return s == "" ? "NULL" : "N" + DAL.DataOper.SqlValue(s);
        }

        internal static string Values(string[] f)
        {
            return Values(f, 0, f.Length);
        }

        /// <summary>
        /// Takes count items starting at start. For example, Values(m, 4, 7) joins m[4] through
        /// m[10]. A range running past the end of the array throws IndexOutOfRangeException.
        /// </summary>
        internal static string Values(string[] f, int start, int count)
        {
            string[] v = new string[count];
            for (int i = 0; i < count; i++)
                v[i] = V(f[start + i]);
            return string.Join(",", v);
        }
    }
}
