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
        /// <summary>
        /// 国籍字典（CountryCode, CountryName）
        /// </summary>
        public static DataSet Get_G_S_Country()
        {
            return Fill("select CountryCode,CountryName from G_S_Country order by CountryCode");
        }

        /// <summary>
        /// 民族字典（NationCode, NationName）
        /// </summary>
        public static DataSet Get_G_S_Nation()
        {
            return Fill("select NationCode,NationName from G_S_Nation order by NationCode");
        }

        /// <summary>
        /// 职业字典（OccupationCode, OccupationName）
        /// </summary>
        public static DataSet Get_G_S_Occupation()
        {
            return Fill("select OccupationCode,OccupationName from G_S_Occupation order by OccupationCode");
        }

        private static DataSet Fill(string sql)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(DAL.CBase.myDataTable(sql));
            return ds;
        }
    }
}
