/*
 * Serves outpatient diagnosis requests in three modes picked by which form fields arrive. Flag "1"
 * returns the visit's diagnosis number, and a non-empty oDoct_DiagInfo saves a diagnosis through
 * oDoct_Diag_Main. Anything else is treated as an XML query and answered by DiagListXml. The
 * hospital and doctor always come from the session, never from the form. Per-request values are
 * kept in instance fields, which works because IsReusable returns false, so an instance is not
 * reused across requests.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DAL;
using System.Text;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using BLL.oDoct;

namespace Web.oDOCT
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    
    public class oDoct_Diagnose : IHttpHandler,System.Web.SessionState.IReadOnlySessionState,System.Web.SessionState.IRequiresSessionState
    { 
        //诊断录入参数
        private string oDoct_DiagInfo = "";
        private string VisitNo = "";
        private string HospitalID = "";

        private string Flag = "";

        public void ProcessRequest(HttpContext context)
        {
            // If the session lacks WorkerID, ToString throws before any branch runs, so a
            // logged-in session is required.
            string Doctor = context.Session["WorkerID"].ToString();// 登录医生
            oDoct_DiagInfo = context.Request.Form["oDoct_DiagInfo"];//诊断参数
            VisitNo = context.Request.Form["VisitNo"]; //就诊号
            HospitalID = context.Session["HospitalID"].ToString(); //院区：取登录者的，不取客户端所传
            // Flag is tested first, so a request carrying both Flag and oDoct_DiagInfo only gets a
            // number; a Flag other than "1" produces an empty response.
            if (context.Request.Form["Flag"] != null) //获取诊断编号
            {
                Flag = context.Request.Form["Flag"];
                if (Flag == "1")
                {
                    DataTable dt = GetDiagNo(VisitNo, HospitalID);
                    // Reads the first row, so DiagNo_Get must return at least one row; an empty
                    // DiagNo falls back to "1".
                    string DiagNo = dt.Rows[0]["DiagNo"].ToString();
                    if (DiagNo == "")
                    {
                        DiagNo = "1";
                    }
                    context.Response.Write(DiagNo);            
                }
            }   
            else if (context.Request.Form["oDoct_DiagInfo"] != null)//执行录入诊断
            {
                // A present but empty oDoct_DiagInfo writes nothing at all.
                if (oDoct_DiagInfo != "")
                {
                    try
                    {
                        if (InsertDiagInfo(VisitNo, HospitalID, oDoct_DiagInfo, Doctor))
                        {
                            context.Response.Write(" 操作成功！数据： " + HttpUtility.HtmlEncode(oDoct_DiagInfo));
                        }
                        else
                        {
                            context.Response.Write("操作失败！");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the insert are written as the encoded message instead of
                        // propagating, so the client gets text rather than an error status.
                        context.Response.Write(HttpUtility.HtmlEncode(ex.Message));
                    }
                }
            }
            else
            {
                context.Response.ContentType = "text/xml";
                // Reached when neither Flag nor oDoct_DiagInfo is posted; a missing xml field
                // makes ToString throw.
                string xmlStr = context.Request.Form["xml"].ToString();
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced in the posted XML are
                // not fetched.
                doc.XmlResolver = null;
                doc.LoadXml(xmlStr);
                string resultXml = DiagListXml(doc);
                // Removes line breaks from the result; Response.End then stops the request so
                // nothing else is appended.
                context.Response.Write(resultXml.Replace("\r", "").Replace("\n", ""));
                context.Response.End();
            }
        }

        /// <summary>
        /// Reads dept, doctor, type and nums from the query document, picks one SQL statement by
        /// type, runs it through CBase.myDataTable and wraps each row in an item element under
        /// root.
        /// </summary>
        private string DiagListXml(XmlDocument doc)
        { 
            StringBuilder returnValue = new StringBuilder();
            // Single quotes are doubled because dept and doctor are spliced into SQL string
            // literals; type is only compared and nums only parsed.
            string dept = NodeVal(doc, "root/dept").Replace("'", "''");
            string doctor = NodeVal(doc, "root/doctor").Replace("'", "''");
            string type = NodeVal(doc, "root/type");
            // Hospital comes from the session, not the posted XML, and gets the same quote
            // doubling.
            string HospitalID = HttpContext.Current.Session["HospitalID"].ToString().Replace("'", "''");//院区：取登录者的，不取客户端所传
            string nums = NodeVal(doc, "root/nums");
            // TryParse sets topnums to 0 when it fails, hence the reset: nums "50" gives 50, while
            // "" or "abc" gives 20.
            int topnums=20;
            if (nums=="")
            {
                topnums = 20;
            }
            if (!int.TryParse(nums, out topnums))
            {
                topnums = 20;
            }
            
           
            string sql = "";
            returnValue.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><root>");
            
            // Type 1: most frequent diagnosis codes recorded in oDoct_Diag for the department,
            // limited to topnums rows.
            if (type == "1")
            { 
                sql = "select top " + topnums + " DiagCode as 'code',DiagDesc as 'desc',COUNT(*)  from oDoct_Diag where Dept='" + dept + "' and HospitalID='" + HospitalID + "' group by DiagCode,DiagDesc order by COUNT(*) desc";
            }
            else if (type == "2")
            {
               // Types 2, 3 and 4 list template lines joined on TempletNo and HospitalID: 2
               // filters by doctor, 3 by department, and 4 keeps templates with neither set.
               sql = "select a.TempletNo,a.TempletText,b.DiagCode as 'code',b.DiagText as 'desc' from   oDoct_Diag_Templet a inner join oDoct_Diag_Templet_Detail b on a.TempletNo=b.TempletNo and a.HospitalID=b.HospitalID where  a.Doctor='" + doctor + "' and a.HospitalID='" + HospitalID + "' order by b.TempletNo ";
            }
            else if (type == "3")
            { 
                sql = "select a.TempletNo,a.TempletText,b.DiagCode as 'code',b.DiagText as 'desc' from   oDoct_Diag_Templet a inner join oDoct_Diag_Templet_Detail b on a.TempletNo=b.TempletNo and a.HospitalID=b.HospitalID where  a.Dept='" + dept + "' and a.HospitalID='" + HospitalID + "' order by b.TempletNo ";
            }
            else if (type == "4")
            {
                sql = "select a.TempletNo,a.TempletText,b.DiagCode as 'code',b.DiagText as 'desc' from   oDoct_Diag_Templet a inner join oDoct_Diag_Templet_Detail b on a.TempletNo=b.TempletNo and a.HospitalID=b.HospitalID where ( isnull(a.Dept,'')='' and isnull(a.Doctor,'')='' ) and a.HospitalID='" + HospitalID + "' order by b.TempletNo ";
            }
            else if (type == "5")
            {
                // Type 5 counts diagnoses from pat_diagnosis whose admission's discharge
                // department matches dept; any other type leaves sql empty.
                sql = "select top " + topnums + " a.DiagnosisCode as 'code',a.DiagnosisDesc as 'desc',COUNT(*)  from pat_diagnosis a left join pat_admission_info b on a.PatientID=b.PatientID and a.AdmissionID=b.AdmissionID and a.HospitalID=b.HospitalID where a.DiagnosisDesc<>'' and a.HospitalID='" + HospitalID + "' and b.dischargedept='" + dept + "' group by a.DiagnosisCode,a.DiagnosisDesc order by COUNT(*) desc";
            }
            DataTable result = CBase.myDataTable(sql); 
            DataRow row=null; 
            for (int i = 0; i < result.Rows.Count; i++)
            { 
                row=result.Rows[i];
                // Template types add templetno and templettext to each item;
                // SecurityElement.Escape turns <, >, &, quotes and apostrophes into entities so
                // cell text cannot break the XML.
                if (type == "2" || type == "3" || type=="4")
                {
                    returnValue.Append("<item><templetno>" + row["TempletNo"].ToString() + "</templetno><templettext>" + System.Security.SecurityElement.Escape(row["TempletText"].ToString()) + "</templettext><code>" + System.Security.SecurityElement.Escape(row["code"].ToString()) + "</code><desc>" + System.Security.SecurityElement.Escape(row["desc"].ToString()) + "</desc></item>");
                }
                else
                {
                    returnValue.Append("<item><code>" + System.Security.SecurityElement.Escape(row["code"].ToString()) + "</code><desc>" + System.Security.SecurityElement.Escape(row["desc"].ToString()) + "</desc></item>");
                }
            }
            returnValue.Append("</root>");            
            return returnValue.ToString();
        }

        /// <summary>
        /// 录入诊断信息
        /// </summary>
        /// <param name="VisitNo"></param>
        /// <param name="HospitalID"></param>
        /// <param name="oDoct_DiagInfo"></param>
        /// <param name="Doctor"></param>
        /// <returns></returns>
        public bool InsertDiagInfo(string VisitNo, string HospitalID, string oDoct_DiagInfo, string Doctor)
        {
            // The result decides which message ProcessRequest writes; exceptions pass through to
            // its catch block.
            return oDoct_Diag_Main.oDoct_Diag_Insert(VisitNo, HospitalID, oDoct_DiagInfo, Doctor);
        }

        /// <summary>
        /// 获取诊断编号
        /// </summary>
        /// <param name="VisitNo"></param>
        /// <param name="HospitalID"></param>
        /// <returns></returns>
        public DataTable GetDiagNo(string VisitNo, string HospitalID)
        {
            return oDoct_Diag_Main.DiagNo_Get(VisitNo, HospitalID);
        }

        /// <summary>
        /// Evaluates an XPath such as "root/dept" and returns the first match's trimmed text, or ""
        /// when nothing matches, so absent elements behave like empty ones.
        /// </summary>
        public static string NodeVal(XmlDocument doc,string childNode)
        {
            XmlNode node = doc.SelectSingleNode(childNode);
            if (node == null)
            {
                return "";
            }
            else
            {
                return node.InnerText.ToString().Trim();
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
