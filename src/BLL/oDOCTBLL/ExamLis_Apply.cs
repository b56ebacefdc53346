/*
 * Queries exam and lab requests and doctor orders, and deletes or cancels requests after state
 * checks. Deletion reads the request first, and DeleteApply then checks its result, billing and
 * order state. If the checks pass, it removes the request in one batch, together with its fee
 * details and order when order numbers are given. Cancellation is a single conditional update
 * whose where clause holds the state rule, so the affected row count shows whether it applied.
 * Operation requests are removed with one conditional delete.
 */
using System;
using System.Collections;
using System.Data;
using DAL;

namespace BLL.oDOCTBLL
{
    /// <summary>
    /// 检查（Exam_Apply）、检验（Lis_Apply）、手术（Operation_Apply）申请的删除与撤销。
    /// 门诊（模块 oDOCT）的申请经 VisitNo、OrderNo、OrderSubNo 对应门诊医嘱 oDoct_Order 及其费用 oDoct_Fee_Detail。
    /// 申请状态 ResultFlag：0 申请、1 已执行、2 已出报告、9 作废；BillFlag '1' 已缴费
    /// </summary>
    public class ExamLis_Apply
    {
        #region 查询

        /// <summary>
        /// 检查申请（别名 a）：病人ID, 住院ID, 医嘱号, 医嘱子号, 处方号, 就诊号
        /// </summary>
        public static DataTable Get_ExamApply(ArrayList conditions)
        {
            return GetApply("Exam_Apply", conditions);
        }

        /// <summary>
        /// 检验申请（别名 a）：病人ID, 住院ID, 医嘱号, 医嘱子号, 处方号, 就诊号
        /// </summary>
        public static DataTable Get_LABApply(ArrayList conditions)
        {
            return GetApply("Lis_Apply", conditions);
        }

        private static DataTable GetApply(string table, ArrayList conditions)
        {
            // Delete_LAB and DeleteApply read rows through these alias names and through
            // ResultFlag and BillFlag, so the aliases must stay in step with them.
            string[] fields = { "a.PatientID as 病人ID", "a.AdmissionID as 住院ID", "a.OrderNo as 医嘱号", "a.OrderSubNo as 医嘱子号", "a.RecipeNo as 处方号", "a.VisitNo as 就诊号", "a.ResultFlag", "a.BillFlag" };
            // There is no order by, so when several rows match, callers use whichever comes first.
            return DAL.CBase.myDataTable(DBSelect.GetSqlByCondition(new string[] { table + " a" }, fields, conditions));
        }

        /// <summary>
        /// 医生医嘱（别名 a：PatientID, AdmissionID, OrderNo, OrderSubNo, HospitalID）的医嘱状态 OrderStatus（门诊医嘱的 OrderFlag：1 新开、3 执行、5 作废、6 退费）；
        /// 门诊医嘱的 AdmissionID 为 0，同一病人多次就诊时最近开立的在前
        /// </summary>
        public static DataTable Get_Order_Doctor(ArrayList conditions)
        {
            // Outpatient orders have no admission, so AdmissionID is the constant 0 and conditions
            // on a.AdmissionID still work. A null OrderFlag counts as '1' (new).
            string[] tables = { "(select HospitalID,VisitNo,PatientID,0 as AdmissionID,OrderNo,OrderSubNo,RecipeNo,OrderDate,isnull(OrderFlag,'1') as OrderStatus from oDoct_Order) a" };
            string[] fields = { "a.VisitNo", "a.OrderNo", "a.OrderSubNo", "a.RecipeNo", "a.OrderStatus" };
            // Sorted by OrderDate descending, so the latest order comes first.
            return DBSelect.SeletDataTable(tables, fields, conditions, "a.OrderDate", false);
        }

        #endregion

        #region 删除

        /// <summary>
        /// 删除检验申请及其医嘱、费用：仅限未执行（ResultFlag 0）、未缴费、医嘱未执行的申请；不可删除时返回 false
        /// </summary>
        public static bool Delete_LAB(string LisNo, string HospitalID, string module)
        {
            ArrayList al = new ArrayList();
            al.Add("a.LisNo=" + DataOper.SqlValue(LisNo));
            al.Add("a.HospitalID=" + DataOper.SqlValue(HospitalID));
            DataTable dt = Get_LABApply(al);
            // When no request matches the number and hospital, there is nothing to delete and the
            // method returns false.
            if (dt.Rows.Count == 0)
                return false;
            DataRow dr = dt.Rows[0];
            string status = "";
            // The order's status is read only when the request is linked to an order. Otherwise
            // status stays "", which DeleteApply treats as deletable.
            if (dr["医嘱号"] != DBNull.Value)
            {
                // A null OrderFlag reads as '1', so an order without a flag counts as new.
                DataTable order = DAL.CBase.myDataTable("select isnull(OrderFlag,'1') as OrderStatus from oDoct_Order" + OrderWhere(HospitalID, dr["就诊号"].ToString(), dr["医嘱号"].ToString(), dr["医嘱子号"].ToString()));
                if (order.Rows.Count > 0)
                    status = order.Rows[0]["OrderStatus"].ToString();
            }
            // Here the delete check uses the status just read from the database, whereas
            // Delete_Exam takes the status from its caller.
            return DeleteApply("Lis_Apply", "LisNo", LisNo, HospitalID, dr, status, dr["就诊号"].ToString(), dr["医嘱号"].ToString(), dr["医嘱子号"].ToString());
        }

        /// <summary>
        /// 删除检查申请及其医嘱、费用：仅限未执行（ResultFlag 0）、未缴费、医嘱状态为新开（OrderStatus 空、0 或 1）的申请；不可删除时返回 false
        /// </summary>
        public static bool Delete_Exam(string ExamNo, string HospitalID, string PatientID, string AdmissionID, string module, string OrderStatus,
            string RecipeID, string VisitNo, string OrderNo, string OrderSubNo)
        {
            ArrayList al = new ArrayList();
            al.Add("a.ExamNo=" + DataOper.SqlValue(ExamNo));
            al.Add("a.HospitalID=" + DataOper.SqlValue(HospitalID));
            DataTable dt = Get_ExamApply(al);
            if (dt.Rows.Count == 0)
                return false;
            // The order status and order keys passed in by the caller, not values read from the
            // database, decide whether the order and its fees are deleted.
            return DeleteApply("Exam_Apply", "ExamNo", ExamNo, HospitalID, dt.Rows[0], OrderStatus, VisitNo, OrderNo, OrderSubNo);
        }

        private static bool DeleteApply(string table, string keyName, string key, string HospitalID, DataRow apply, string OrderStatus, string VisitNo, string OrderNo, string OrderSubNo)
        {
            // ResultFlag must be exactly "0", and a null flag reads as "" and is refused.
            // BillFlag, trimmed, must not be "1". So any request already executed, reported,
            // cancelled or paid is kept.
            if (apply["ResultFlag"].ToString() != "0" || apply["BillFlag"].ToString().Trim() == "1")
                return false;
            OrderStatus = (OrderStatus ?? "").Trim();
            // After trimming, the order status must be "", "0" or "1". For example, "3" (executed)
            // returns false before anything is deleted.
            if (OrderStatus != "" && OrderStatus != "0" && OrderStatus != "1")
                return false;
            // The deletes are sent as one batch between begin tran and commit tran.
            string sql = "begin tran delete from " + table + " where " + keyName + "=" + DataOper.SqlValue(key) + " and HospitalID=" + DataOper.SqlValue(HospitalID) + " ";
            // Order and fee rows are removed only when OrderNo and OrderSubNo are both non-empty.
            // Otherwise only the request row is deleted.
            if (!string.IsNullOrEmpty(OrderNo) && !string.IsNullOrEmpty(OrderSubNo))
            {
                string where = OrderWhere(HospitalID, VisitNo, OrderNo, OrderSubNo);
                // Fee details are deleted before their order, and both are matched on hospital,
                // visit, order and sub-order numbers.
                sql += "delete from oDoct_Fee_Detail" + where + "delete from oDoct_Order" + where;
            }
            DAL.CBase.myExecuteNonQuery(sql + "commit tran");
            // Returns true once the batch has run, without checking how many rows it affected.
            return true;
        }

        private static string OrderWhere(string HospitalID, string VisitNo, string OrderNo, string OrderSubNo)
        {
            // Delete_LAB's status lookup and DeleteApply's deletes both use this clause, so they
            // match the same order row.
            return DataOper.Where(new string[] { "HospitalID=" + DataOper.SqlValue(HospitalID), "VisitNo=" + DataOper.SqlValue(VisitNo),
                "OrderNo=" + DataOper.SqlValue(OrderNo), "OrderSubNo=" + DataOper.SqlValue(OrderSubNo) });
        }

        /// <summary>
        /// 删除未安排（ApplyStatus 0）的手术申请；没有可删除的申请时返回 false
        /// </summary>
        public static bool boolDeleteOperation(string PatientID, string AdmissionID, string VisitNo, string ApplyID, string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("ApplyID=" + DataOper.SqlValue(ApplyID));
            al.Add("HospitalID=" + DataOper.SqlValue(HospitalID));
            al.Add("VisitNo=" + DataOper.SqlValue(VisitNo));
            al.Add("PatientID=" + DataOper.SqlValue(PatientID));
            // AdmissionID narrows the match only when it is given; every other key is always
            // required.
            if (!string.IsNullOrEmpty(AdmissionID))
                al.Add("AdmissionID=" + DataOper.SqlValue(AdmissionID));
            // A null ApplyStatus counts as 0 (not yet scheduled). The result is true only when a
            // row was actually deleted.
            al.Add("isnull(ApplyStatus,0)=0");
            return DAL.CBase.myExecuteNonQuery("delete from Operation_Apply" + DataOper.Where(al)) > 0;
        }

        #endregion

        #region 撤销

        /// <summary>
        /// 撤销检查申请（ResultFlag 置 9，记撤销医生与时间）。sParameter 为参数“检查计费方式”：
        /// 1 执行时计费，已执行的申请不能撤销；其他（0 申请时计费）未出报告的申请均可撤销，已缴费用由收费处退
        /// </summary>
        public static bool CancelExam(string ExamNo, string PatientID, string AdmissionID, string sParameter, string HospitalID, string WorkerID, string module)
        {
            return Cancel("Exam_Apply", "ExamNo", ExamNo, PatientID, sParameter, HospitalID, WorkerID);
        }

        /// <summary>
        /// 撤销检验申请，规则同撤销检查申请
        /// </summary>
        public static bool CancelLAB(string LisNo, string PatientID, string AdmissionID, string sParameter, string HospitalID, string WorkerID, string module)
        {
            return Cancel("Lis_Apply", "LisNo", LisNo, PatientID, sParameter, HospitalID, WorkerID);
        }

        private static bool Cancel(string table, string keyName, string key, string PatientID, string sParameter, string HospitalID, string WorkerID)
        {
            ArrayList al = new ArrayList();
            al.Add(keyName + "=" + DataOper.SqlValue(key));
            al.Add("HospitalID=" + DataOper.SqlValue(HospitalID));
            al.Add("PatientID=" + DataOper.SqlValue(PatientID));
            // With parameter "1", only ResultFlag 0 or null can be cancelled. Any other value
            // allows 0 and 1 but refuses 2 (report issued) and 9 (already cancelled). For example,
            // an executed request (1) is cancelled under "0" but refused under "1".
            al.Add((sParameter ?? "").Trim() == "1" ? "isnull(ResultFlag,0)=0" : "isnull(ResultFlag,0)<2");
            // Because the state check sits in the where clause, the method returns true only when
            // at least one row was actually changed.
            return DAL.CBase.myExecuteNonQuery("update " + table + " set ResultFlag=9,CancelDoctor=" + DataOper.SqlValue(WorkerID) + ",CancelDate=getdate()" + DataOper.Where(al)) > 0;
        }

        #endregion
    }
}
