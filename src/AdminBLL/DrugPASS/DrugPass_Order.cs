/*
 * Looks up the drug-use review rules that apply to one drug, spec and route in a hospital. It
 * returns them as a table named DrugPASS, with the most severe warning first.
 */
using System;
using System.Data;

namespace AdminBLL.DrugPASS
{
    /// <summary>
    /// 合理用药（PASS）审查
    /// </summary>
    public class DrugPass_Order
    {
        /// <summary>
        /// 审查一个药品：按药品编码、规格与给药途径（规则中途径为空的适用于任何途径）取审查规则，
        /// 返回 DrugCode, DrugSpec, Administration, WarnLevel（警示级别）, WarnText（警示内容），无警示时为空表
        /// </summary>
        public static DataTable Drug_PASS_CheckedOne(string DrugCode, string DrugSpec, string HospitalID, string Administration)
        {
            // Each value has its single quotes doubled before it goes inside a quoted literal. A
            // rule whose Administration is null or empty applies to any route. A null
            // Administration argument becomes an empty string, so only those route-free rules
            // match. Sorting by WarnLevel descending puts the highest level in the first row.
            string sql = "select DrugCode,DrugSpec,isnull(Administration,'') as Administration,WarnLevel,WarnText from DrugPASS_Rule where DrugCode='" + DrugCode.Replace("'", "''")
                + "' and DrugSpec='" + DrugSpec.Replace("'", "''") + "' and HospitalID='" + HospitalID.Replace("'", "''") + "' and (isnull(Administration,'')='' or Administration=N'"
                + (Administration ?? "").Replace("'", "''") + "') order by WarnLevel desc";
            DataTable dt = DAL.CBase.myDataTable(sql);
            dt.TableName = "DrugPASS";
            return dt;
        }
    }
}
