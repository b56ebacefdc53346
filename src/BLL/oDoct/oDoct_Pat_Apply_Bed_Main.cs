/*
 * Runs caller-built SQL to write and delete bed applications, and reads applications, admission
 * counts and per-ward bed totals. The three Bed_List_Total methods differ only in the extra
 * condition they pass to Total, which always adds the hospital filter and groups Bed_List by ward.
 */
using System;
using System.Collections;
using System.Data;

namespace BLL.oDoct
{
    /// <summary>
    /// 入院床位申请、在院病人与病区床位
    /// </summary>
    public class oDoct_Pat_Apply_Bed_Main
    {
        /// <summary>
        /// 执行写入入院床位申请（或在院病人）的语句，有行写入时为真
        /// </summary>
        public static bool Pat_Apply_Bed_Insert(string sql)
        {
            // True only when the statement affected at least one row; zero affected rows gives
            // false rather than an error.
            return DAL.CBase.myExecuteNonQuery(sql) > 0;
        }

        /// <summary>
        /// 执行删除入院床位申请的语句，有行删除时为真
        /// </summary>
        public static bool Pat_Apply_Bed_Delete(string sql)
        {
            // Deleting an application that no longer exists affects no rows and returns false.
            return DAL.CBase.myExecuteNonQuery(sql) > 0;
        }

        /// <summary>
        /// 入院床位申请（Pat_Apply_Bed a，含申请科室、病区、申请医生名称），最近的在前
        /// </summary>
        public static DataTable Pat_Apply_Bed_GetInfo(ArrayList where)
        {
            // G_B_Dept is joined twice under separate aliases, for the applying department and for
            // the ward. All joins are left joins, so an application keeps its row when a code has
            // no match.
            string[] tables = { "Pat_Apply_Bed a left join G_B_Dept d on d.HospitalID=a.HospitalID and d.DeptID=a.ApplyDept"
                + " left join G_B_Dept wd on wd.HospitalID=a.HospitalID and wd.DeptID=a.WardCode"
                + " left join G_B_Worker w on w.HospitalID=a.HospitalID and w.WorkerID=a.ApplyDoctor" };
            // The doctor name falls back to the raw ApplyDoctor code when no worker row matches.
            // Dates come back as text: birthday to the day, operate date to the minute.
            string[] fields = { "a.ApplyNo", "a.PatientID", "a.Name", "a.Sex", "convert(varchar(10),a.Birthday,120) as Birthday", "a.FeeType", "a.ClinicDiagDesc",
                "a.IllnessState", "d.DeptName as ApplyDeptName", "wd.DeptName as WardName", "isnull(w.Name,a.ApplyDoctor) as ApplyDoctorName",
                "convert(varchar(16),a.OperateDate,120) as OperateDate" };
            return DBSelect.SeletDataTable(tables, fields, where, "a.ApplyNo", false);
        }

        /// <summary>
        /// 在院病人的住院次数（Num，0 为不在院）
        /// </summary>
        public static DataTable Pat_In_Hospital_GetAdmissionID(ArrayList where)
        {
            // An aggregate without group by always yields one row, and isnull turns the null max
            // over an empty set into 0.
            return DAL.CBase.myDataTable("select isnull(max(AdmissionID),0) as Num from Pat_In_Hospital" + DAL.DataOper.Where(where));
        }

        /// <summary>
        /// 科室所属各病区的床位数与空床数
        /// </summary>
        public static DataTable Bed_List_TotalByDept(string Dept, string HospitalID)
        {
            // The department's wards come through exists on G_B_Dept_Ward, so each bed is counted
            // once even when several mapping rows match.
            return Total("exists(select 1 from G_B_Dept_Ward dw where dw.HospitalID=b.HospitalID and dw.WardCode=b.WardCode and dw.DeptCode='" + Dept.Replace("'", "''") + "')", HospitalID);
        }

        /// <summary>
        /// 一个病区的床位数与空床数
        /// </summary>
        public static DataTable Bed_List_TotalByWardCode(string WardCode, string HospitalID)
        {
            return Total("b.WardCode='" + WardCode.Replace("'", "''") + "'", HospitalID);
        }

        /// <summary>
        /// 全院各病区的床位数与空床数
        /// </summary>
        public static DataTable Bed_List_TotalAll(string HospitalID)
        {
            return Total("", HospitalID);
        }

        /// <summary>
        /// 按病区汇总床位（WardCode, WardName, BedTotal 床位数, NullBed 空床数）
        /// </summary>
        private static DataTable Total(string condition, string HospitalID)
        {
            ArrayList where = new ArrayList();
            where.Add("b.HospitalID='" + HospitalID.Replace("'", "''") + "'");
            where.Add(condition);
            string[] tables = { "Bed_List b left join G_B_Dept d on d.HospitalID=b.HospitalID and d.DeptID=b.WardCode" };
            // count(*) counts every bed in the ward, and NullBed counts only beds whose BedState
            // is '0'. The left join keeps wards without a G_B_Dept row, with a null name.
            string[] fields = { "b.WardCode", "d.DeptName as WardName", "count(*) as BedTotal", "sum(case when b.BedState='0' then 1 else 0 end) as NullBed" };
            return DAL.CBase.myDataTable(DBSelect.GetSqlByCondition(tables, fields, where) + "group by b.WardCode,d.DeptName order by b.WardCode");
        }
    }
}
