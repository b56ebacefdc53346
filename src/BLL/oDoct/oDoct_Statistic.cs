/*
 * Builds SQL Server queries for doctor workload reports and returns each result as a DataTable.
 * The work is counted two ways: as the attending doctor on visits, and as the invited doctor on
 * consultations. get_statistic_dt makes a per-doctor summary and takes its hospital and date range
 * from its parameters. The detail queries take the page's condition list, and Hospital adds the
 * session's hospital to it. VisitOrders, DeptWorker and Consultations build FROM fragments, and
 * Grouped adds the shared group by and order by clauses.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;

namespace BLL.oDoct
{
    /// <summary>
    /// 医生工作量统计：接诊（人数、医嘱、费用、会诊申请）与会诊（人数、医嘱、费用）
    /// 接诊取 Regist_Visit 的接诊医生，会诊取 oDoct_Consultation；费用：Cost 为费用，Fee 为应收费用
    /// </summary>
    public class oDoct_Statistic
    {
        /// <summary>
        /// 各医生的工作量（14 列：医生；接诊 人数、医嘱数、费用、应收费用、会诊申请人数；会诊 人数、医嘱数、费用、应收费用；合计 人数、医嘱数、费用、应收费用），末列 WorkerID 为医生编号（页面不显示，供明细页查询）
        /// </summary>
        /// <param name="start">开始日期（含）</param>
        /// <param name="stop">结束日期（含当天）</param>
        /// <param name="registStatus">就诊状态 RegistStatus</param>
        public static DataTable get_statistic_dt(string start, string stop, string registStatus, string hospitalID)
        {
            // The date range includes the stop day. Each filter uses >= start and <
            // dateadd(day,1,stop), so a stop day D covers every time before midnight at the start
            // of D+1.
            string h = DAL.DataOper.SqlText(hospitalID), t0 = DAL.DataOper.SqlText(start), t1 = DAL.DataOper.SqlText(stop);
            // 接诊：本院、状态、就诊日期在范围内的就诊
            string visit = "v.HospitalID='" + h + "' and v.RegistStatus='" + DAL.DataOper.SqlText(registStatus) + "' and v.VisitDate>='" + t0 + "' and v.VisitDate<dateadd(day,1,'" + t1 + "')";
            // 会诊：本院、会诊日期在范围内
            string consult = "hz.HospitalID='" + h + "' and hz.ConsultDate>='" + t0 + "' and hz.ConsultDate<dateadd(day,1,'" + t1 + "')";
            // Only orders whose Doctor equals the visit's attending doctor are counted. Orders
            // written by other doctors on the same visit fall outside both order counts.
            string visitOrder = " from oDoct_Order o inner join Regist_Visit v on v.HospitalID=o.HospitalID and v.VisitNo=o.VisitNo and v.Doctor=o.Doctor where " + visit;
            // Counts orders by the invited doctor on any visit with a consultation in range.
            // exists keeps each order once even when the visit has several matching consultations.
            // Regist_Visit status and visit date do not apply here.
            string consultOrder = " from oDoct_Order o where o.HospitalID='" + h + "' and exists(select 1 from oDoct_Consultation hz where hz.HospitalID=o.HospitalID and hz.VisitNo=o.VisitNo and hz.RequiredDoctor=o.Doctor and " + consult + ")";
            // This fragment has no where clause, so both fee subqueries add their own joins and
            // filters. Fees link to orders by OrderNo and OrderSubNo, and one order can have
            // several fee rows.
            string fee = " from oDoct_Fee_Detail fd inner join oDoct_Order o on o.HospitalID=fd.HospitalID and o.VisitNo=fd.VisitNo and o.OrderNo=fd.OrderNo and o.OrderSubNo=fd.OrderSubNo";
            // Subqueries a–g are each grouped per doctor and left joined to G_B_Worker, and isnull
            // turns a missing group into 0. A doctor appears only with visits (a) or consultations
            // (e) in range. Totals add the two parts: 3 visits plus consultations on 2 distinct
            // visits gives 合计人数 5. Subquery d counts visits where the attending doctor also
            // applied for a consultation.
            string sql = "select w.Name as 医生,"
                + "isnull(a.rs,0) as 接诊人数,isnull(b.yz,0) as 接诊医嘱数,isnull(c.fy,0) as 接诊费用,isnull(c.ysfy,0) as 接诊应收费用,isnull(d.rs,0) as 会诊申请人数,"
                + "isnull(e.rs,0) as 会诊人数,isnull(f.yz,0) as 会诊医嘱数,isnull(g.fy,0) as 会诊费用,isnull(g.ysfy,0) as 会诊应收费用,"
                + "isnull(a.rs,0)+isnull(e.rs,0) as 合计人数,isnull(b.yz,0)+isnull(f.yz,0) as 合计医嘱数,"
                + "isnull(c.fy,0)+isnull(g.fy,0) as 合计费用,isnull(c.ysfy,0)+isnull(g.ysfy,0) as 合计应收费用,w.WorkerID"
                + " from G_B_Worker w"
                + " left join (select v.Doctor,count(*) as rs from Regist_Visit v where " + visit + " group by v.Doctor) a on a.Doctor=w.WorkerID"
                + " left join (select o.Doctor,count(*) as yz" + visitOrder + " group by o.Doctor) b on b.Doctor=w.WorkerID"
                + " left join (select o.Doctor,sum(fd.Cost) as fy,sum(fd.Fee) as ysfy" + fee + " inner join Regist_Visit v on v.HospitalID=o.HospitalID and v.VisitNo=o.VisitNo and v.Doctor=o.Doctor where " + visit + " group by o.Doctor) c on c.Doctor=w.WorkerID"
                + " left join (select v.Doctor,count(*) as rs from Regist_Visit v where " + visit
                + " and exists(select 1 from oDoct_Consultation sq where sq.HospitalID=v.HospitalID and sq.VisitNo=v.VisitNo and sq.ApplyDoctor=v.Doctor) group by v.Doctor) d on d.Doctor=w.WorkerID"
                + " left join (select hz.RequiredDoctor,count(distinct hz.VisitNo) as rs from oDoct_Consultation hz where " + consult + " group by hz.RequiredDoctor) e on e.RequiredDoctor=w.WorkerID"
                + " left join (select o.Doctor,count(*) as yz" + consultOrder + " group by o.Doctor) f on f.Doctor=w.WorkerID"
                + " left join (select o.Doctor,sum(fd.Cost) as fy,sum(fd.Fee) as ysfy" + fee + " where o.HospitalID='" + h
                + "' and exists(select 1 from oDoct_Consultation hz where hz.HospitalID=o.HospitalID and hz.VisitNo=o.VisitNo and hz.RequiredDoctor=o.Doctor and " + consult + ") group by o.Doctor) g on g.Doctor=w.WorkerID"
                + " where w.HospitalID='" + h + "' and (a.rs is not null or e.rs is not null)"
                + " order by w.WorkerID";
            return DAL.CBase.myDataTable(sql);
        }

        /// <summary>
        /// 接诊人数：医生接诊的病人清单（条件为 Regist_Visit 的列，Doctor 为接诊医生）
        /// </summary>
        public static DataTable oDoct_jz_rs(ArrayList where)
        {
            // Left joins keep visits with no matching department or worker; those name columns
            // come back null.
            string[] tables = { "Regist_Visit left join G_B_Dept d on d.HospitalID=Regist_Visit.HospitalID and d.DeptID=Regist_Visit.Dept"
                + " left join G_B_Worker w on w.HospitalID=Regist_Visit.HospitalID and w.WorkerID=Regist_Visit.Doctor" };
            string[] fields = { "Regist_Visit.VisitNo as 就诊号", "Regist_Visit.PatientID as 病人ID", "Regist_Visit.PatientName as 姓名", "Regist_Visit.Sex as 性别",
                "Regist_Visit.Age as 年龄", "Regist_Visit.FeeType as 费别", "Regist_Visit.RegistType as 号别", "d.DeptName as 科室", "w.Name as 医生", "Regist_Visit.VisitDate as 就诊时间" };
            // The session hospital filter goes on Regist_Visit, and rows are listed by visit time.
            return DAL.CBase.myDataTable(DBSelect.GetSqlByCondition(tables, fields, Hospital(where, "Regist_Visit")) + "order by Regist_Visit.VisitDate");
        }

        /// <summary>
        /// 接诊医嘱：各科室、医生在其接诊的就诊中所开医嘱的人数与条数（条件可含 oDoct_Order.Doctor）
        /// </summary>
        public static DataTable oDoct_jz_yz(ArrayList where)
        {
            // The inner join in VisitOrders drops visits with no orders from their attending
            // doctor. Department and doctor names come from the order's own Dept and Doctor.
            string[] tables = { VisitOrders() + DeptWorker("oDoct_Order.Dept", "oDoct_Order.Doctor") };
            // 人数 counts distinct visits, while 医嘱数 counts order rows.
            string[] fields = { "d.DeptName as 科室", "w.Name as 医生", "count(distinct Regist_Visit.VisitNo) as 人数", "count(*) as 医嘱数" };
            return Grouped(tables, fields, Hospital(where, "Regist_Visit"), "oDoct_Order.Dept,d.DeptName,oDoct_Order.Doctor,w.Name");
        }

        /// <summary>
        /// 接诊费用：各科室、医生在其接诊的就诊中所开医嘱的费用与应收费用
        /// </summary>
        public static DataTable oDoct_jz_fy(ArrayList where)
        {
            // An order with several fee rows appears once per fee row, so sums include every row.
            // Only 人数 uses distinct.
            string[] tables = { VisitOrders() + " inner join oDoct_Fee_Detail fd on fd.HospitalID=oDoct_Order.HospitalID and fd.VisitNo=oDoct_Order.VisitNo"
                + " and fd.OrderNo=oDoct_Order.OrderNo and fd.OrderSubNo=oDoct_Order.OrderSubNo" + DeptWorker("oDoct_Order.Dept", "oDoct_Order.Doctor") };
            string[] fields = { "d.DeptName as 科室", "w.Name as 医生", "count(distinct Regist_Visit.VisitNo) as 人数", "sum(fd.Cost) as 费用", "sum(fd.Fee) as 应收费用" };
            return Grouped(tables, fields, Hospital(where, "Regist_Visit"), "oDoct_Order.Dept,d.DeptName,oDoct_Order.Doctor,w.Name");
        }

        /// <summary>
        /// 接诊会诊申请：接诊医生在就诊中提出的会诊申请清单（该医生在此就诊开过医嘱；条件可含 oDoct_Order.Doctor）
        /// </summary>
        public static DataTable oDoct_jz_hzsq(ArrayList where)
        {
            // The distinct derived table has one row per visit and doctor, so several orders do
            // not repeat a consultation row. An application is kept only if the attending doctor
            // wrote at least one order on that visit. The alias oDoct_Order lets page conditions
            // on oDoct_Order.Doctor still apply.
            string[] tables = { "Regist_Visit inner join oDoct_Consultation hz on hz.HospitalID=Regist_Visit.HospitalID and hz.VisitNo=Regist_Visit.VisitNo and hz.ApplyDoctor=Regist_Visit.Doctor"
                + " inner join (select distinct HospitalID,VisitNo,Doctor from oDoct_Order) oDoct_Order on oDoct_Order.HospitalID=Regist_Visit.HospitalID"
                + " and oDoct_Order.VisitNo=Regist_Visit.VisitNo and oDoct_Order.Doctor=Regist_Visit.Doctor"
                + " left join G_B_Worker w on w.HospitalID=Regist_Visit.HospitalID and w.WorkerID=hz.ApplyDoctor"
                + " left join G_B_Dept d on d.HospitalID=hz.HospitalID and d.DeptID=hz.RequiredDept"
                + " left join G_B_Worker rw on rw.HospitalID=hz.HospitalID and rw.WorkerID=hz.RequiredDoctor" };
            string[] fields = { "Regist_Visit.VisitNo as 就诊号", "Regist_Visit.PatientID as 病人ID", "Regist_Visit.PatientName as 姓名", "w.Name as 申请医生",
                "hz.ApplyDate as 申请时间", "d.DeptName as 会诊科室", "rw.Name as 会诊医生", "hz.ConsultDate as 会诊时间" };
            return DAL.CBase.myDataTable(DBSelect.GetSqlByCondition(tables, fields, Hospital(where, "Regist_Visit")) + "order by hz.ApplyDate");
        }

        /// <summary>
        /// 会诊人数：各科室、被邀医生（RequiredDoctor）的会诊人数与次数（条件为 oDoct_Consultation 的列）
        /// </summary>
        public static DataTable oDoct_hz_rs(ArrayList where)
        {
            // Rows here are raw consultations. 会诊次数 counts each consultation, and 会诊人数 counts
            // distinct visits.
            string[] tables = { "oDoct_Consultation" + DeptWorker("oDoct_Consultation.RequiredDept", "oDoct_Consultation.RequiredDoctor") };
            string[] fields = { "d.DeptName as 科室", "w.Name as 医生", "count(distinct oDoct_Consultation.VisitNo) as 会诊人数", "count(*) as 会诊次数" };
            return Grouped(tables, fields, Hospital(where, "oDoct_Consultation"), "oDoct_Consultation.RequiredDept,d.DeptName,oDoct_Consultation.RequiredDoctor,w.Name");
        }

        /// <summary>
        /// 会诊费用：各科室、被邀医生在会诊的就诊中所开医嘱的费用与应收费用（同一就诊多次会诊只计一次）
        /// </summary>
        public static DataTable oDoct_hz_fy(ArrayList where)
        {
            // Consultations returns one row per visit, department and invited doctor, and x
            // pre-sums fees per visit and doctor. A visit with 2 consultations from the same
            // doctor and 100 in fees therefore adds 100, not 200.
            string[] tables = { Consultations(where, "RequiredDept,RequiredDoctor") + " left join (select o.HospitalID,o.VisitNo,o.Doctor,sum(fd.Cost) as fy,sum(fd.Fee) as ysfy from oDoct_Fee_Detail fd"
                + " inner join oDoct_Order o on o.HospitalID=fd.HospitalID and o.VisitNo=fd.VisitNo and o.OrderNo=fd.OrderNo and o.OrderSubNo=fd.OrderSubNo"
                + " group by o.HospitalID,o.VisitNo,o.Doctor) x on x.HospitalID=oDoct_Consultation.HospitalID and x.VisitNo=oDoct_Consultation.VisitNo"
                + " and x.Doctor=oDoct_Consultation.RequiredDoctor" + DeptWorker("oDoct_Consultation.RequiredDept", "oDoct_Consultation.RequiredDoctor") };
            string[] fields = { "d.DeptName as 科室", "w.Name as 医生", "count(distinct oDoct_Consultation.VisitNo) as 会诊人数", "isnull(sum(x.fy),0) as 费用", "isnull(sum(x.ysfy),0) as 应收费用" };
            // This passes an empty list because the page conditions and hospital were already
            // applied inside the Consultations derived table.
            return Grouped(tables, fields, new ArrayList(), "oDoct_Consultation.RequiredDept,d.DeptName,oDoct_Consultation.RequiredDoctor,w.Name");
        }

        /// <summary>
        /// 会诊医嘱：各会诊医生（ConsultDoctor）的会诊人数、次数及在会诊的就诊中所开医嘱条数（同一就诊多次会诊只计一次）
        /// </summary>
        public static DataTable oDoct_hz_yz(ArrayList where)
        {
            // Groups by ConsultDoctor rather than RequiredDoctor. Only worker names are joined, so
            // the result has no department column.
            string[] tables = { Consultations(where, "ConsultDoctor") + " left join (select HospitalID,VisitNo,Doctor,count(*) as yz from oDoct_Order group by HospitalID,VisitNo,Doctor) x"
                + " on x.HospitalID=oDoct_Consultation.HospitalID and x.VisitNo=oDoct_Consultation.VisitNo and x.Doctor=oDoct_Consultation.ConsultDoctor"
                + " left join G_B_Worker w on w.HospitalID=oDoct_Consultation.HospitalID and w.WorkerID=oDoct_Consultation.ConsultDoctor" };
            // sum(cs) brings back the raw count: a visit with 3 consultations gives 会诊人数 1 and
            // 会诊次数 3.
            string[] fields = { "w.Name as 医生", "count(distinct oDoct_Consultation.VisitNo) as 会诊人数", "sum(oDoct_Consultation.cs) as 会诊次数", "isnull(sum(x.yz),0) as 医嘱数" };
            return Grouped(tables, fields, new ArrayList(), "oDoct_Consultation.ConsultDoctor,w.Name");
        }

        // 条件内（本院）的会诊，每个就诊与 keys 一行，cs 为会诊次数：同一就诊的多次会诊只接一次医嘱与费用
        private static string Consultations(ArrayList where, string keys)
        {
            // The derived table is aliased oDoct_Consultation, so outer joins and DeptWorker's
            // table prefix still resolve. keys must be comma-separated column names of
            // oDoct_Consultation, and cs is the number of consultations per group.
            return "(select HospitalID,VisitNo," + keys + ",count(*) as cs from oDoct_Consultation" + DAL.DataOper.Where(Hospital(where, "oDoct_Consultation"))
                + "group by HospitalID,VisitNo," + keys + ") oDoct_Consultation";
        }

        // 就诊与接诊医生所开的医嘱
        private static string VisitOrders()
        {
            // Requires an order from the visit's attending doctor; other visits drop out of the
            // result.
            return "Regist_Visit inner join oDoct_Order on oDoct_Order.HospitalID=Regist_Visit.HospitalID and oDoct_Order.VisitNo=Regist_Visit.VisitNo and oDoct_Order.Doctor=Regist_Visit.Doctor";
        }

        // 科室名（d）与医生名（w）
        private static string DeptWorker(string dept, string doctor)
        {
            // The HospitalID column comes from the dept column's table prefix, so
            // "oDoct_Order.Dept" gives "oDoct_Order.HospitalID". dept must contain a '.', or
            // Substring gets length -1 and throws. The aliases d and w are fixed, so the caller's
            // FROM must not already use them.
            string hosp = dept.Substring(0, dept.IndexOf('.')) + ".HospitalID";
            return " left join G_B_Dept d on d.HospitalID=" + hosp + " and d.DeptID=" + dept + " left join G_B_Worker w on w.HospitalID=" + hosp + " and w.WorkerID=" + doctor;
        }

        private static DataTable Grouped(string[] tables, string[] fields, ArrayList where, string groupBy)
        {
            // The group by list is also used as the sort order. Each non-aggregate field must
            // appear in groupBy.
            return DAL.CBase.myDataTable(DBSelect.GetSqlByCondition(tables, fields, where) + "group by " + groupBy + " order by " + groupBy);
        }

        // 页面不传医院：加上登录医院的条件（不改动页面的条件列表）
        private static ArrayList Hospital(ArrayList where, string table)
        {
            // Only works inside a web request with a login session. Without a current request, a
            // session or a session HospitalID, it throws instead of running an unfiltered query.
            HttpContext context = HttpContext.Current;
            if (context == null || context.Session == null || context.Session["HospitalID"] == null)
                throw new Exception("请先登录！$统计查询需要会话中的 HospitalID");
            // Works on a copy, so the caller's list is unchanged. A null list counts as empty.
            ArrayList al = where == null ? new ArrayList() : new ArrayList(where);
            // The condition is written against the given table name, so it must match that table's
            // name or alias in the caller's FROM.
            al.Add(table + ".HospitalID='" + DAL.DataOper.SqlText(context.Session["HospitalID"].ToString()) + "'");
            return al;
        }

    }
}
