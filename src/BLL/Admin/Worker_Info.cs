/*
 * Serves staff-name completion and reports the invoice range a cashier is currently using.
 * getShowInvoiceNo returns a Hashtable in which oInvoiceNoFlag is always set. The number keys are
 * set only when the flag is "1".
 */
using System;
using System.Collections;
using System.Data;

namespace BLL.Admin
{
    /// <summary>
    /// 职工信息（票段表 G_B_Worker_Invoice）
    /// </summary>
    public class Worker_Info
    {
        /// <summary>
        /// 医生输入提示：姓名或工号以 prefix 开头的前 count 个本院职工（Name, WorkerID）
        /// </summary>
        public static DataTable GetWorkerList(string prefix, int count, string HospitalID)
        {
            // The prefix is matched against either Name or WorkerID, and Name is the suggested
            // text.
            return DBSelect.GetCompletionList("G_B_Worker", new string[] { "Name", "WorkerID" }, new string[] { "Name", "WorkerID" }, prefix, count, HospitalID);
        }

        /// <summary>
        /// 收费员在某子系统正在使用的票段：oInvoiceNoFlag 1 有可用发票（当前号、起始号、终止号），0 没有
        /// </summary>
        public static Hashtable getShowInvoiceNo(string WorkerID, string HospitalID, string SubSysID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + HospitalID.Replace("'", "''") + "'");
            al.Add("WorkerID='" + WorkerID.Replace("'", "''") + "'");
            al.Add("upper(SubSysID)=upper('" + SubSysID.Replace("'", "''") + "')");
            // Only ranges that are marked in use and not yet used up are counted.
            al.Add("UseFlag='1'");
            // A range stays usable while its current number has not passed its last number. For
            // example, CurrentNo 100 with LastNo 100 still has one invoice left.
            al.Add("CurrentNo<=LastNo");
            // Sorted by FirstNo ascending, so when several ranges qualify, the one with the lowest
            // start is reported.
            DataTable dt = DBSelect.SeletDataTable(new string[] { "G_B_Worker_Invoice" }, new string[] { "CurrentNo", "FirstNo", "LastNo" }, al, "FirstNo", true);
            Hashtable ht = new Hashtable();
            ht["oInvoiceNoFlag"] = dt.Rows.Count > 0 ? "1" : "0";
            // When the flag is "0" the three number keys are absent, so callers must check
            // oInvoiceNoFlag first.
            if (dt.Rows.Count > 0)
            {
                ht["oInvoiceNo"] = dt.Rows[0]["CurrentNo"].ToString();
                ht["oInvoiceNoFirstNo"] = dt.Rows[0]["FirstNo"].ToString();
                ht["oInvoiceNoLastNo"] = dt.Rows[0]["LastNo"].ToString();
            }
            return ht;
        }
    }
}
