/*
 * Turns one outpatient visit into an XML string for chronic-disease reporting, using two SQL
 * queries: the visit joined to its department and the given doctor, and the visit's diagnoses in
 * DiagNo order. GetChronicXML runs both through DAL.CBase.myDataTable and throws if no visit row
 * matches. It then builds hospital, doctor, patient, visit and diags elements under one root
 * through Add. The single instance is reached through GetInstance and keeps no state between
 * calls.
 */
using System;
using System.Data;
using System.Xml;

namespace GatherBLL
{
    /// <summary>
    /// 数据采集：由本次就诊的记录组成慢病上报的 XML
    /// </summary>
    public class CommonGather
    {
        private static readonly CommonGather instance = new CommonGather();

        private CommonGather()
        {
        }

        public static CommonGather GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 本次就诊的慢病 XML：&lt;root&gt;&lt;hospital/&gt;&lt;doctor/&gt;&lt;patient/&gt;&lt;visit/&gt;&lt;diags&gt;&lt;diag/&gt;…&lt;/diags&gt;&lt;/root&gt;；无此就诊时抛出
        /// </summary>
        public string GetChronicXML(string VisitNo, string PatientID, string WorkerID, string HospitalID, string HospitalName)
        {
            // Both queries share this where clause, so the diagnoses are matched on the same
            // VisitNo and HospitalID as the visit. Single quotes are doubled so each value stays
            // inside its SQL string literal: a'b becomes 'a''b'.
            string key = " where v.VisitNo='" + VisitNo.Replace("'", "''") + "' and v.HospitalID='" + HospitalID.Replace("'", "''") + "'";
            // The doctor is looked up from WorkerID, not from the visit row, and through a left
            // join, so an unknown WorkerID still returns the visit with an empty DoctorName. Style
            // 120 formats dates as yyyy-mm-dd hh:mi:ss, and varchar(10) cuts Birthday down to
            // yyyy-mm-dd.
            DataTable visit = DAL.CBase.myDataTable("select v.VisitNo,v.PatientID,v.PatientName,v.Sex,v.Age,convert(varchar(10),v.Birthday,120) as Birthday,v.NationName,v.Address,v.FeeType,"
                + "convert(varchar(19),v.VisitDate,120) as VisitDate,v.FirstVisitFlag,d.DeptName,w.Name as DoctorName from Regist_Visit v"
                + " left join G_B_Dept d on d.DeptID=v.Dept and d.HospitalID=v.HospitalID left join G_B_Worker w on w.WorkerID='" + WorkerID.Replace("'", "''") + "' and w.HospitalID=v.HospitalID" + key
                + " and v.PatientID='" + PatientID.Replace("'", "''") + "'");
            // This check runs before the diagnosis query, so no XML is built when the visit does
            // not belong to the given patient.
            if (visit.Rows.Count == 0)
                throw new Exception("没有该就诊记录！$GetChronicXML: VisitNo=" + VisitNo + " PatientID=" + PatientID);
            DataTable diags = DAL.CBase.myDataTable("select v.DiagNo,v.DiagCode,v.DiagDesc from oDoct_Diag v" + key + " order by v.DiagNo");

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("root");
            doc.AppendChild(root);
            XmlElement hospital = Add(root, "hospital", HospitalName);
            hospital.SetAttribute("id", HospitalID);
            DataRow v = visit.Rows[0];
            XmlElement doctor = Add(root, "doctor", v["DoctorName"].ToString());
            doctor.SetAttribute("id", WorkerID);
            XmlElement patient = Add(root, "patient", null);
            // Each column name becomes the child element's tag, so renaming a column in the select
            // changes the XML. A DBNull value gives an empty element.
            foreach (string c in new string[] { "PatientID", "PatientName", "Sex", "Age", "Birthday", "NationName", "Address", "FeeType" })
                Add(patient, c, v[c].ToString().Trim());
            XmlElement vis = Add(root, "visit", null);
            foreach (string c in new string[] { "VisitNo", "VisitDate", "DeptName", "FirstVisitFlag" })
                Add(vis, c, v[c].ToString().Trim());
            XmlElement list = Add(root, "diags", null);
            // With no diagnosis rows the result still contains an empty diags element.
            foreach (DataRow dr in diags.Rows)
            {
                XmlElement diag = Add(list, "diag", dr["DiagDesc"].ToString().Trim());
                diag.SetAttribute("no", dr["DiagNo"].ToString());
                diag.SetAttribute("code", dr["DiagCode"].ToString().Trim());
            }
            return doc.OuterXml;
        }

        /// <summary>
        /// Creates the element in the parent's own document and appends it. A null text sets no
        /// content, which the container elements patient, visit and diags rely on.
        /// </summary>
        private static XmlElement Add(XmlElement parent, string name, string text)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            if (text != null) e.InnerText = text;
            parent.AppendChild(e);
            return e;
        }
    }
}
