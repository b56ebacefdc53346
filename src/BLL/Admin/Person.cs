using System;
using System.Collections;
using System.Data;

namespace BLL.Admin
{
    /// <summary>
    /// 医务人员（G_B_Worker）与职称字典（G_S_Title）
    /// </summary>
    public class Person
    {
        /// <summary>
        /// 医务人员：条件可用 HospitalID、WorkerID、Name、DeptIDBelongTo（所属科室）、DeptIDServe、title（职称代码，即 TitleGrade）、job；按工号排列
        /// </summary>
        public static DataSet GetPersonInfo(ArrayList conditions)
        {
            string[] tables = { "(select HospitalID,WorkerID,Name,DeptID as DeptIDBelongTo,DeptIDServe,TitleGrade as title,job from G_B_Worker) w" };
            string[] fields = { "WorkerID", "Name", "DeptIDBelongTo", "DeptIDServe", "title", "job", "HospitalID" };
            DataSet ds = new DataSet();
            ds.Tables.Add(DBSelect.SeletDataTable(tables, fields, conditions, "WorkerID", true));
            return ds;
        }

        /// <summary>
        /// 职称字典：TitleCode, TitleName
        /// </summary>
        public static DataSet Get_G_S_Title()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(DBSelect.SeletDataTable(new string[] { "G_S_Title" }, new string[] { "TitleCode", "TitleName" }, null, "TitleCode", true));
            return ds;
        }
    }
}
