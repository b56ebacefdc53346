using System;
using System.Collections;
using System.Data;

namespace BLL.Admin
{
    /// <summary>
    /// 人员相关字典：国籍、民族、职业
    /// </summary>
    public class Person
    {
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
