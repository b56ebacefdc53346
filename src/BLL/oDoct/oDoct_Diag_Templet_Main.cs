/*
 * Queries diagnosis templates, their detail rows and visit-template details through
 * DBSelect.SeletDataTable, and creates, updates and deletes diagnosis templates.
 * Diag_Templet_Insert and Diag_Templet_Update each build one batch inside "set xact_abort on begin
 * tran … commit tran", so the master row and its details commit or roll back together. Both use
 * DetailSql to turn "number,code,text|…" into detail inserts. The template number is passed to
 * DetailSql as SQL text: the batch variable @TempletNo for a new template, or a numeric literal
 * for an update.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 诊断模板及就诊模板明细的查询
    /// </summary>
    public class oDoct_Diag_Templet_Main
    {
        /// <summary>
        /// 就诊模板的全部组套明细（明细表别名 a，条件如 TempletNo=…、a.HospitalID=…），按组套序号排列
        /// </summary>
        public static DataTable Get_oDoct_Visit_Templet_Detail(ArrayList where)
        {
            // Only the detail table is read, under alias a, so caller conditions may name columns
            // with or without the prefix; rows come back ordered by TSNo.
            string[] tables = { "oDoct_Visit_Templet_Detail a" };
            string[] fields = { "a.TempletNo", "a.TSNo", "a.TSClass", "a.STSClass", "a.TSTempletNo", "a.TempletName" };
            return DBSelect.SeletDataTable(tables, fields, where, "a.TSNo", true);
        }
        /// <summary>
        /// 诊断模板（别名 tem），带科室名 DeptName、医生姓名 Name，按模板号排列
        /// </summary>
        public static DataTable oDoct_Diag_Templet_GetAllInfo(ArrayList al)
        {
            string[] from = new string[] { "oDoct_Diag_Templet tem" };
            // DeptName and Name are correlated subqueries with top 1 rather than joins. A missing
            // department or worker gives NULL, and duplicate department or worker rows cannot
            // multiply template rows.
            string[] fields = new string[] { "tem.TempletNo", "tem.TempletText", "tem.Dept", "tem.Doctor", "tem.PhoneticCode", "tem.WangCode", "tem.HospitalID",
                "(select top 1 DeptName from G_B_Dept where G_B_Dept.DeptID=tem.Dept and G_B_Dept.HospitalID=tem.HospitalID) as DeptName",
                "(select top 1 Name from G_B_Worker where G_B_Worker.WorkerID=tem.Doctor and G_B_Worker.HospitalID=tem.HospitalID) as Name" };
            return DBSelect.SeletDataTable(from, fields, al, "tem.TempletNo", true);
        }

        /// <summary>
        /// 诊断模板明细（别名 tem_detail）连同其主表的 TempletText、Dept、Doctor，按诊断序号排列
        /// </summary>
        public static DataTable oDoct_Diag_Templet_Detail_GetInfo(ArrayList al)
        {
            // The inner join drops detail rows that have no master row with the same number in the
            // same hospital. isnull then turns a missing Dept or Doctor on the master into ''.
            string[] from = new string[] { "oDoct_Diag_Templet_Detail tem_detail inner join oDoct_Diag_Templet tem on tem.TempletNo=tem_detail.TempletNo and tem.HospitalID=tem_detail.HospitalID" };
            string[] fields = new string[] { "tem_detail.TempletNo", "tem_detail.DiagNo", "tem_detail.DiagCode", "tem_detail.DiagText", "tem.TempletText",
                "isnull(tem.Dept,'') as Dept", "isnull(tem.Doctor,'') as Doctor" };
            return DBSelect.SeletDataTable(from, fields, al, "tem_detail.DiagNo", true);
        }

        /// <summary>
        /// 删除表 tableName 中满足条件（and 连接）的行
        /// </summary>
        public static bool oDoct_Diag_Templet_Delete(string tableName, string[] values)
        {
            return DataOper.DeleteTable(tableName, values);
        }

        /// <summary>
        /// 新增诊断模板：模板号取本院最大号加一（事务中锁住所读，同时新增者依次取号）；templetDetail 为 "诊断序号,诊断编码,诊断名称|…"
        /// </summary>
        public static bool Diag_Templet_Insert(string TempletText, string Dept, string Doctor, string PhoneticCode, string WangCode, string HospitalID, string templetDetail)
        {
            // @TempletNo exists only inside this batch. Reading the max, inserting the master row
            // and inserting the details must therefore stay in one command.
            StringBuilder sql = new StringBuilder("set xact_abort on begin tran declare @TempletNo int\r\n");
            // updlock and holdlock keep the rows read for this hospital locked until commit, so a
            // second concurrent insert waits and then sees the new maximum. For example, a max of
            // 7 gives 8, and a hospital with no templates gives isnull(NULL,0)+1 = 1.
            sql.Append("select @TempletNo=isnull(max(TempletNo),0)+1 from oDoct_Diag_Templet with (updlock,holdlock) where HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'\r\n");
            sql.Append("insert into oDoct_Diag_Templet (HospitalID,TempletNo,TempletText,Dept,Doctor,PhoneticCode,WangCode) values ('" + DAL.DataOper.SqlText(HospitalID) + "',@TempletNo,'"
                + DAL.DataOper.SqlText(TempletText) + "','" + DAL.DataOper.SqlText(Dept) + "','" + DAL.DataOper.SqlText(Doctor) + "','" + DAL.DataOper.SqlText(PhoneticCode) + "','" + DAL.DataOper.SqlText(WangCode) + "')\r\n");
            // The literal text "@TempletNo" is handed over, so each detail row takes its number
            // from the variable set above.
            sql.Append(DetailSql(templetDetail, HospitalID, "@TempletNo"));
            sql.Append("commit tran");
            return CBase.myExecuteNonQuery(sql.ToString()) > 0;
        }

        /// <summary>
        /// 修改诊断模板：更新主表，明细全部替换（一个事务）
        /// </summary>
        public static bool Diag_Templet_Update(string TempletText, string Dept, string Doctor, string PhoneticCode, string WangCode, string HospitalID, string templetDetail, string TempletNo)
        {
            int no;
            // Parsing to int makes the number go into SQL as a plain integer. A non-numeric value
            // throws before any SQL is built.
            if (!int.TryParse(TempletNo, out no))
                throw new Exception("模板号错误：" + TempletNo + "$Diag_Templet_Update");
            // The same filter limits both the master update and the detail delete to this template
            // in this hospital.
            string where = " where TempletNo=" + no + " and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'";
            StringBuilder sql = new StringBuilder("set xact_abort on begin tran ");
            sql.Append("update oDoct_Diag_Templet set TempletText='" + DAL.DataOper.SqlText(TempletText) + "',Dept='" + DAL.DataOper.SqlText(Dept) + "',Doctor='" + DAL.DataOper.SqlText(Doctor)
                + "',PhoneticCode='" + DAL.DataOper.SqlText(PhoneticCode) + "',WangCode='" + DAL.DataOper.SqlText(WangCode) + "'" + where + "\r\n");
            // All old details are removed and rebuilt from templetDetail. An empty templetDetail
            // therefore leaves the template with no details.
            sql.Append("delete from oDoct_Diag_Templet_Detail" + where + "\r\n");
            sql.Append(DetailSql(templetDetail, HospitalID, no.ToString()));
            sql.Append("commit tran");
            return CBase.myExecuteNonQuery(sql.ToString()) > 0;
        }

        //明细插入语句
        private static string DetailSql(string templetDetail, string HospitalID, string TempletNo)
        {
            StringBuilder sql = new StringBuilder();
            // Each '|'-separated record becomes one insert. For example, "1,A1,Cold" inserts
            // number 1 with code A1 and text Cold.
            foreach (string row in templetDetail.Split('|'))
            {
                // Blank segments are skipped, so a trailing '|' adds nothing.
                if (row.Trim() == "") continue;
                string[] f = row.Split(',');
                int diagNo;
                // Fewer than three fields, or a non-integer first field, throws while the batch is
                // still being built, so nothing is executed. Fields after the third are ignored.
                if (f.Length < 3 || !int.TryParse(f[0].Trim(), out diagNo))
                    throw new Exception("模板明细格式错误：" + row + "$templetDetail: " + templetDetail);
                sql.Append("insert into oDoct_Diag_Templet_Detail (HospitalID,TempletNo,DiagNo,DiagCode,DiagText) values ('" + DAL.DataOper.SqlText(HospitalID) + "',"
                    + TempletNo + "," + diagNo + ",'" + DAL.DataOper.SqlText(f[1].Trim()) + "','" + DAL.DataOper.SqlText(f[2].Trim()) + "')\r\n");
            }
            return sql.ToString();
        }

    }
}
