using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 医生站的科室与门诊日志查询
    /// </summary>
    public class oDoct_Main
    {
        /// <summary>
        /// 本院门诊科室（ClinicFlag='7'）：DeptID, DeptName
        /// </summary>
        public static DataTable GetClinicDept(string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + (HospitalID ?? "").Replace("'", "''") + "'");
            al.Add("ClinicFlag='7'");
            return DBSelect.SeletDataTable(new string[] { "G_B_Dept" }, new string[] { "DeptID", "DeptName" }, al, "DeptID", true);
        }

        /// <summary>
        /// 门诊日志：满足条件（针对 Regist_Visit）的每次就诊一行，带患者信息、主诉症状、诊断与处理措施（医嘱，以 br/ 分隔）
        /// </summary>
        public static DataTable GetVisitSymptomInfo(ArrayList al)
        {
            string visits = "Regist_Visit left join Pat_Master_Info pat on pat.PatientID=Regist_Visit.PatientID and pat.HospitalID=Regist_Visit.HospitalID"
                + " left join G_B_Hospital hos on hos.HospitalID=Regist_Visit.HospitalID";
            DataTable dt = DBSelect.SeletDataTable(new string[] { visits }, new string[] {
                "Regist_Visit.VisitNo", "hos.HospitalName as 医院名称", "convert(varchar(16),Regist_Visit.VisitDate,120) as 就诊日期",
                "Regist_Visit.PatientName as 患者姓名", "Regist_Visit.Sex as 性别", "Regist_Visit.Age as 年龄", "pat.Occupation as 职业",
                "pat.Country as 国籍", "isnull(pat.Address,Regist_Visit.Address) as 现住址", "isnull(pat.MobilePhone,pat.LMPhone) as 联系电话",
                "case Regist_Visit.FirstVisitFlag when '1' then '初诊' else '复诊' end as 初复诊" }, al, "Regist_Visit.VisitDate", true);
            string where = DataOper.Where(al);
            string inVisits = " inner join Regist_Visit on Regist_Visit.VisitNo=x.VisitNo and Regist_Visit.HospitalID=x.HospitalID" + where;
            Dictionary<string, string[]> symptom = Gather("select x.VisitNo,x.SymptomName,x.SymptomDesc from oDoct_VisitSymptom x" + inVisits + " order by x.VisitNo,x.SerialNo", "，");
            Dictionary<string, string[]> diag = Gather("select x.VisitNo,x.DiagDesc from oDoct_Diag x" + inVisits + " order by x.VisitNo,x.DiagNo", "，");
            Dictionary<string, string[]> order = Gather("select x.VisitNo,x.OrderText from oDoct_Order x" + inVisits + " and isnull(x.OrderFlag,'')<>'5' and isnull(x.OrderFlag,'')<>'6' order by x.VisitNo,x.OrderNo,x.OrderSubNo", "br/");

            foreach (string col in new string[] { "症状", "描述", "症状和描述", "诊断", "处理措施" })
                dt.Columns.Add(col, typeof(string));
            foreach (DataRow dr in dt.Rows)
            {
                string key = dr["VisitNo"].ToString();
                string[] s = symptom.ContainsKey(key) ? symptom[key] : new string[] { "", "" };
                dr["症状"] = s[0];
                dr["描述"] = s[1];
                dr["症状和描述"] = s[0] + (s[0] != "" && s[1] != "" ? "：" : "") + s[1];
                dr["诊断"] = diag.ContainsKey(key) ? diag[key][0] : "";
                dr["处理措施"] = order.ContainsKey(key) ? order[key][0] : "";
            }
            return dt;
        }

        //按就诊号把各列的值以 sep 连接
        private static Dictionary<string, string[]> Gather(string sql, string sep)
        {
            Dictionary<string, string[]> result = new Dictionary<string, string[]>();
            foreach (DataRow dr in CBase.myDataTable(sql).Rows)
            {
                string key = dr[0].ToString();
                if (!result.ContainsKey(key))
                    result[key] = new string[dr.Table.Columns.Count - 1];
                string[] v = result[key];
                for (int i = 1; i < dr.Table.Columns.Count; i++)
                {
                    string s = dr[i].ToString().Trim();
                    if (s == "") continue;
                    v[i - 1] = string.IsNullOrEmpty(v[i - 1]) ? s : v[i - 1] + sep + s;
                }
            }
            foreach (string[] v in result.Values)
                for (int i = 0; i < v.Length; i++)
                    if (v[i] == null) v[i] = "";
            return result;
        }
    }
}
