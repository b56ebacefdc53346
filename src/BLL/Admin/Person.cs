using System;
using System.Collections;
using System.Data;

namespace BLL.Admin
{
    /// <summary>
    /// 职工（表 G_B_Worker）
    /// </summary>
    public class Person
    {
        /// <summary>
        /// 满足条件的职工：WorkerID, Name, DeptID, DeptIDServe, TitleGrade, job, HospitalID
        /// </summary>
        public static DataSet GetPersonInfo(ArrayList al)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(DBSelect.SeletDataTable(new string[] { "G_B_Worker" },
                new string[] { "WorkerID", "Name", "DeptID", "DeptIDServe", "TitleGrade", "job", "HospitalID" }, al, "WorkerID", true));
            return ds;
        }
    }
}
