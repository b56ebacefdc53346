/*
 * Reads a hospital's system parameters from G_B_Parameter. getParameterInfo builds a map from
 * parameter name to value, with optional subsystem and name filters. GetParameterValue calls it
 * across all subsystems and returns only the values as an array, which callers read at index 0.
 */
using System;
using System.Collections;
using System.Data;

namespace BLL.Admin
{
    /// <summary>
    /// 系统参数（表 G_B_Parameter：HospitalID, SubSysID, ParaName, ParaValue）
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// 某子系统的参数：参数名→参数值。SubSysID 为 "+" 或空时取全部子系统；ParaName 非空时只取该参数
        /// </summary>
        public static Hashtable getParameterInfo(string SubSysID, string ParaName, string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + HospitalID.Replace("'", "''") + "'");
            // The subsystem comparison ignores case on both sides, and "+" means all subsystems.
            if (SubSysID != null && SubSysID.Trim() != "" && SubSysID.Trim() != "+")
                al.Add("upper(SubSysID)=upper('" + SubSysID.Trim().Replace("'", "''") + "')");
            if (ParaName != null && ParaName.Trim() != "")
                al.Add("ParaName='" + ParaName.Trim().Replace("'", "''") + "'");
            DataTable dt = DBSelect.SeletDataTable(new string[] { "G_B_Parameter" }, new string[] { "ParaName", "ParaValue" }, al, "ParaName", true);
            Hashtable ht = new Hashtable();
            // If the same ParaName exists in several subsystems, later rows overwrite earlier
            // ones, so the map keeps one value per name.
            foreach (DataRow dr in dt.Rows)
                ht[dr["ParaName"].ToString()] = dr["ParaValue"].ToString();
            return ht;
        }

        /// <summary>
        /// 按参数名取参数值：[0] 为参数值
        /// </summary>
        public static string[] GetParameterValue(string ParaName, string HospitalID)
        {
            // With a non-empty ParaName the map holds at most one entry, so the array has length 0
            // or 1. Callers must check Length before reading [0].
            Hashtable ht = getParameterInfo("+", ParaName, HospitalID);
            string[] values = new string[ht.Count];
            ht.Values.CopyTo(values, 0);
            return values;
        }
    }
}
