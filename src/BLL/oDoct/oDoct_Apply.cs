using System;
using System.Collections;
using System.Data;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 一次就诊的检验、检查、手术申请列表（附申请医生、执行科室名称与状态文字）
    /// </summary>
    public class oDoct_Apply
    {
        /// <summary>
        /// 检验申请（Lis_Apply）：LisNo, LisItem, Specimen, ReqDate, ReqDoctorName, PerformDeptName, ResultFlag(Name), BillFlag(Name)
        /// </summary>
        public static DataTable GetLisInfo(string HospitalID, string VisitNo, string PatientID)
        {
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
            string[] tables = { "Operation_Apply a left join G_B_Worker w on w.HospitalID=a.HospitalID and w.WorkerID=a.ReqDoctor" };
            string[] fields = { "a.ApplyID", "a.PatientID", "a.AdmissionID", "a.VisitNo", "a.OperationName", "a.OperationScale", "a.Anaesthesia",
                "a.ReqDate", "a.ScheduledDate", "w.Name as ReqDoctorName", "a.ApplyStatus",
                "case a.ApplyStatus when 0 then '申请' when 1 then '已安排' when 2 then '已完成' when 9 then '作废' end as ApplyStatusName" };
            return DBSelect.SeletDataTable(tables, fields, Conditions(HospitalID, VisitNo, PatientID), "a.ApplyID", true);
        }

        private static DataTable GetApply(string table, string[] own, string order, string HospitalID, string VisitNo, string PatientID)
        {
            string[] tables = { table + " a left join G_B_Worker w on w.HospitalID=a.HospitalID and w.WorkerID=a.ReqDoctor"
                + " left join G_B_Dept d on d.HospitalID=a.HospitalID and d.DeptID=a.PerformDept" };
            ArrayList fields = new ArrayList(own);
            fields.AddRange(new string[] { "a.PatientID", "a.AdmissionID", "a.VisitNo", "a.ReqDate", "w.Name as ReqDoctorName", "d.DeptName as PerformDeptName",
                "a.ResultFlag", "case a.ResultFlag when 0 then '申请' when 1 then '已执行' when 2 then '已出报告' when 9 then '作废' end as ResultFlagName",
                "a.BillFlag", "case a.BillFlag when '1' then '已缴费' else '未缴费' end as BillFlagName" });
            return DBSelect.SeletDataTable(tables, (string[])fields.ToArray(typeof(string)), Conditions(HospitalID, VisitNo, PatientID), order, true);
        }

        private static ArrayList Conditions(string HospitalID, string VisitNo, string PatientID)
        {
            ArrayList al = new ArrayList();
            al.Add("a.HospitalID=" + DataOper.SqlValue(HospitalID));
            al.Add("a.VisitNo=" + DataOper.SqlValue(VisitNo));
            if (!string.IsNullOrEmpty(PatientID))
                al.Add("a.PatientID=" + DataOper.SqlValue(PatientID));
            return al;
        }
    }
}
