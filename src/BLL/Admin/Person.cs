/*
 * Reads staff records and several code dictionaries, each returned as a DataSet holding one table.
 * GetPersonInfo queries a derived table over G_B_Worker, so callers can filter by the alias column
 * names as well. The country, nation and occupation getters run fixed SQL through Fill, while
 * titles go through SeletDataTable.
 */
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
        /// 医务人员：条件可用 HospitalID、WorkerID、Name、DeptID（又名 DeptIDBelongTo，所属科室）、DeptIDServe、TitleGrade（又名 title，职称代码）、job；按工号排列
        /// </summary>
        public static DataSet GetPersonInfo(ArrayList conditions)
        {
            // The derived table also exposes DeptID as DeptIDBelongTo and TitleGrade as title, so
            // conditions written with either name work. Conditions name these columns without a
            // prefix or with the alias w.
            string[] tables = { "(select HospitalID,WorkerID,Name,DeptID,DeptID as DeptIDBelongTo,DeptIDServe,TitleGrade,TitleGrade as title,job from G_B_Worker) w" };
            string[] fields = { "WorkerID", "Name", "DeptID", "DeptIDBelongTo", "DeptIDServe", "TitleGrade", "title", "job", "HospitalID" };
            DataSet ds = new DataSet();
            // Sorted by WorkerID ascending.
            ds.Tables.Add(DBSelect.SeletDataTable(tables, fields, conditions, "WorkerID", true));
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

        /// <summary>
        /// Wraps one query result in a new DataSet, so these getters return the same shape as
        /// GetPersonInfo.
        /// </summary>
        private static DataSet Fill(string sql)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(DAL.CBase.myDataTable(sql));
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
