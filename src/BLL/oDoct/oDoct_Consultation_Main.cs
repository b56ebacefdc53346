/*
 * Reads and writes consultation requests for a visit and records outgoing transfers. Both readers
 * use GetInfo, which joins department, title and worker names, and one of them also inner-joins
 * the visit row. The insert method checks every department before running one transaction that
 * replaces pending requests and numbers new ones after the current highest SerialNo. A reply is
 * recorded only on a request not yet consulted, and each visit may have one transfer row. Value
 * turns blank fields into NULL.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 会诊申请（oDoct_Consultation）与转诊记录（oDoct_Transfer）。
    /// 会诊意见 ConsultRspFlag：1 同意、2 不同意、3 考虑；会诊状态 ConsultFlag：1 已会诊，其他未会诊
    /// </summary>
    public class oDoct_Consultation_Main
    {
        /// <summary>
        /// 会诊申请（别名 con）及被邀科室、职称、医生名称；显示用的字段：RequiredDate、ApplyDate（yyyy-MM-dd）、ConsultRspFlag、ConsultDoctor、ConsultFlag 为文字
        /// </summary>
        public static DataTable oDoct_Consultation_GetInfo(ArrayList conditions)
        {
            return GetInfo("", conditions);
        }

        /// <summary>
        /// 同 oDoct_Consultation_GetInfo，另以别名 x 关联申请的就诊记录（Regist_Visit：x.Doctor 接诊医生即申请医生、x.Dept 科室）
        /// </summary>
        public static DataTable oDoct_Consultation_GetInfoByDoctor2(ArrayList conditions)
        {
            // The inner join drops requests whose visit has no Regist_Visit row, and conditions
            // may filter on x columns.
            return GetInfo(" inner join Regist_Visit x on x.HospitalID=con.HospitalID and x.VisitNo=con.VisitNo", conditions);
        }

        private static DataTable GetInfo(string join, ArrayList conditions)
        {
            string[] tables = { "oDoct_Consultation con" + join
                + " left join G_B_Dept d on d.HospitalID=con.HospitalID and d.DeptID=con.RequiredDept"
                + " left join G_S_Title t on t.TitleCode=con.RequiredTitle"
                + " left join G_B_Worker w on w.HospitalID=con.HospitalID and w.WorkerID=con.RequiredDoctor"
                + " left join G_B_Worker cw on cw.HospitalID=con.HospitalID and cw.WorkerID=con.ConsultDoctor" };
            // ConsultRspFlag, ConsultFlag and ConsultDoctor keep their names but hold text or a
            // worker name instead of codes.
            string[] fields = { "con.VisitNo", "con.SerialNo", "con.RequiredDept", "d.DeptName", "con.RequiredTitle", "t.TitleName", "con.RequiredDoctor", "w.Name",
                "convert(varchar(10),con.RequiredDate,120) as RequiredDate", "convert(varchar(10),con.ApplyDate,120) as ApplyDate", "con.ApplyDoctor",
                "case con.ConsultRspFlag when '1' then '同意' when '2' then '不同意' when '3' then '考虑' else '' end as ConsultRspFlag",
                "cw.Name as ConsultDoctor", "case con.ConsultFlag when '1' then '已会诊' else '未会诊' end as ConsultFlag",
                "convert(varchar(19),con.ConsultDate,120) as ConsultDate", "con.Memo", "con.RemoteFlag" };
            return DBSelect.SeletDataTable(tables, fields, conditions, "con.SerialNo", true);
        }

        /// <summary>
        /// 提交会诊申请：consultationData 为以 ^ 分隔的申请，每条为“会诊科室|职称|会诊医生|要求日期|申请日期|申请医生|备注”；
        /// remote 为 1 时为远程会诊。同一科室未会诊的申请被新的替换（修改）；该科室已会诊时返回 false，不做任何改动
        /// </summary>
        public static bool oDoct_Consultation_Insert(string visitNo, string hospitalID, string consultationData, string remote)
        {
            string h = DataOper.SqlValue(hospitalID), v = DataOper.SqlValue(visitNo);
            // Numbering continues from the visit's highest SerialNo. For example, a maximum of 3
            // and two submitted requests give 4 and 5.
            int serialNo = Convert.ToInt32(CBase.myDataTable("select isnull(max(SerialNo),0) as SerialNo from oDoct_Consultation where HospitalID=" + h + " and VisitNo=" + v).Rows[0][0]);
            StringBuilder sql = new StringBuilder("set xact_abort on begin tran ");
            foreach (string row in (consultationData ?? "").Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = row.Split('|');
                // Fewer than 7 pipe-separated fields, or an empty department, rejects the whole
                // submission before anything is written.
                if (f.Length < 7 || f[0].Trim() == "")
                    throw new ApplicationException("会诊申请数据不完整！$" + row);
                string dept = DataOper.SqlValue(f[0].Trim());
                // This check runs before the batch executes, so returning false here discards the
                // SQL built so far and saves no request.
                if (CBase.myDataTable("select 1 from oDoct_Consultation where HospitalID=" + h + " and VisitNo=" + v + " and RequiredDept=" + dept + " and ConsultFlag='1'").Rows.Count > 0)
                    return false;
                // Delete-then-insert replaces any pending request for the department, including
                // one inserted earlier in this same batch.
                sql.Append("delete from oDoct_Consultation where HospitalID=" + h + " and VisitNo=" + v + " and RequiredDept=" + dept + " ");
                // The memo rejoins field 6 and every later field with |, so a memo containing | is
                // kept whole. New requests start with ConsultFlag 0.
                sql.Append("insert into oDoct_Consultation (HospitalID,VisitNo,SerialNo,RequiredDept,RequiredTitle,RequiredDoctor,RequiredDate,ApplyDate,ApplyDoctor,ConsultFlag,Memo,RemoteFlag) values ("
                    + h + "," + v + "," + (++serialNo) + "," + dept + "," + Value(f[1]) + "," + Value(f[2]) + "," + Value(f[3]) + "," + Value(f[4]) + "," + Value(f[5])
                    + ",'0'," + Value(string.Join("|", f, 6, f.Length - 6)) + "," + DataOper.SqlValue(remote) + ") ");
            }
            // If no request was parsed, the SQL holds only the opening, and false is returned
            // without running it.
            if (sql.ToString().EndsWith("begin tran "))     //没有一条申请
                return false;
            CBase.myExecuteNonQuery(sql.Append("commit tran").ToString());
            return true;
        }

        /// <summary>
        /// 会诊回复：被邀医生给出意见（1 同意、2 不同意为已会诊；3 考虑仍为未会诊，可再回复）与备注；申请不存在或已会诊时返回 false
        /// </summary>
        public static bool oDoct_Consultation_Update(string visitNo, string requiredDept, string requiredDoctor, string consultRspFlag, string memo, string hospitalID)
        {
            consultRspFlag = (consultRspFlag ?? "").Trim();
            if (consultRspFlag != "1" && consultRspFlag != "2" && consultRspFlag != "3")
                throw new ApplicationException("请选择会诊意见！$ConsultRspFlag=" + consultRspFlag);
            // Reply 3 keeps ConsultFlag at 0, so a later reply is still accepted. The consulting
            // doctor is set from RequiredDoctor.
            string sql = "update oDoct_Consultation set ConsultRspFlag=" + DataOper.SqlValue(consultRspFlag) + ",Memo=" + DataOper.SqlValue(memo)
                + ",ConsultDoctor=RequiredDoctor,ConsultDate=getdate(),ConsultFlag=" + (consultRspFlag == "3" ? "'0'" : "'1'")
                + DataOper.Where(new string[] { "VisitNo=" + DataOper.SqlValue(visitNo), "RequiredDept=" + DataOper.SqlValue(requiredDept),
                    "RequiredDoctor=" + DataOper.SqlValue(requiredDoctor), "HospitalID=" + DataOper.SqlValue(hospitalID), "isnull(ConsultFlag,'0')<>'1'" });
            // The isnull(ConsultFlag,'0')<>'1' condition leaves missing or already consulted
            // requests untouched, so no rows change and false is returned.
            return CBase.myExecuteNonQuery(sql) > 0;
        }

        /// <summary>
        /// 登记转诊（转出）记录：就诊、病人、转出科室与医生、转诊日期，未接收（ReceiveFlag 0）；该就诊已有转诊记录时报错
        /// </summary>
        public static bool InsertPatTransfer(string patientID, string visitNo, string doctorID, string dept, string applyDate, string hospitalID)
        {
            string h = DataOper.SqlValue(hospitalID), v = DataOper.SqlValue(visitNo);
            // An existing transfer row for the visit raises an error instead of returning false.
            if (CBase.myDataTable("select 1 from oDoct_Transfer where HospitalID=" + h + " and VisitNo=" + v).Rows.Count > 0)
                throw new ApplicationException("该就诊已有转诊记录！$VisitNo=" + visitNo);
            return CBase.myExecuteNonQuery("insert into oDoct_Transfer (HospitalID,VisitNo,PatientID,RegistDept,RegistDoctor,TransferDate,ReceiveFlag,OperDate) values ("
                + h + "," + v + "," + DataOper.SqlValue(patientID) + "," + DataOper.SqlValue(dept) + "," + DataOper.SqlValue(doctorID) + ","
                + DataOper.SqlValue(applyDate) + ",'0',getdate())") > 0;
        }

        /// <summary>
        /// 空串为 NULL，其余为字符串字面量
        /// </summary>
        private static string Value(string s)
        {
            // Whitespace-only input counts as empty. Other values are trimmed before being quoted.
            return s == null || s.Trim() == "" ? "NULL" : DataOper.SqlValue(s.Trim());
        }
    }
}
