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
        /// 就诊的诊断（别名 diag），带科室名 DeptName、医生姓名 Name，按诊断序号排列
        /// </summary>
        public static DataTable oDoct_Diag_GetAllInfo(ArrayList al)
        {
            string[] from = new string[] { "oDoct_Diag diag" };
            string[] fields = new string[] { "diag.VisitNo", "diag.DiagNo", "diag.DiagCode", "diag.DiagDesc", "diag.Dept", "diag.Doctor", "diag.HospitalID",
                "(select top 1 DeptName from G_B_Dept where G_B_Dept.DeptID=diag.Dept and G_B_Dept.HospitalID=diag.HospitalID) as DeptName",
                "(select top 1 Name from G_B_Worker where G_B_Worker.WorkerID=diag.Doctor and G_B_Worker.HospitalID=diag.HospitalID) as Name" };
            return DBSelect.SeletDataTable(from, fields, al, "diag.DiagNo", true);
        }

        /// <summary>
        /// 就诊的下一个诊断序号（列 DiagNo；尚无诊断时为 NULL）
        /// </summary>
        public static DataTable DiagNo_Get(string VisitNo, string HospitalID)
        {
            return CBase.myDataTable("select max(DiagNo)+1 as DiagNo from oDoct_Diag where VisitNo='" + Text(VisitNo) + "' and HospitalID='" + Text(HospitalID) + "'");
        }

        /// <summary>
        /// 录入诊断：DiagInfo 为 "诊断序号,诊断编码,诊断名称,科室,医生|…"，科室、医生为空时取录入医生及其科室；
        /// 同序号的诊断先删除再插入（修改即覆盖）
        /// </summary>
        public static bool oDoct_Diag_Insert(string VisitNo, string HospitalID, string DiagInfo, string Doctor)
        {
            StringBuilder sql = new StringBuilder();
            string where = " where VisitNo='" + Text(VisitNo) + "' and HospitalID='" + Text(HospitalID) + "'";
            foreach (string row in DiagInfo.Split('|'))
            {
                if (row.Trim() == "") continue;
                string[] f = row.Split(',');
                int diagNo;
                if (f.Length < 3 || !int.TryParse(f[0].Trim(), out diagNo))
                    throw new Exception("诊断数据格式错误：" + row + "$oDoct_Diag_Insert: " + DiagInfo);
                string doct = f.Length > 4 && f[4].Trim() != "" ? f[4].Trim() : Doctor;
                string dept = f.Length > 3 && f[3].Trim() != "" ? "'" + Text(f[3].Trim()) + "'"
                    : "(select top 1 DeptID from G_B_Worker where WorkerID='" + Text(doct) + "' and HospitalID='" + Text(HospitalID) + "')";
                sql.Append("delete from oDoct_Diag" + where + " and DiagNo=" + diagNo + "\r\n");
                sql.Append("insert into oDoct_Diag (HospitalID,VisitNo,DiagNo,DiagCode,DiagDesc,Dept,Doctor) values ('" + Text(HospitalID) + "','" + Text(VisitNo) + "',"
                    + diagNo + ",'" + Text(f[1].Trim()) + "','" + Text(f[2].Trim()) + "'," + dept + ",'" + Text(doct) + "')\r\n");
            }
            if (sql.Length == 0) return false;
            return CBase.myExecuteNonQuery(sql.ToString()) > 0;
        }

        private static string Text(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
