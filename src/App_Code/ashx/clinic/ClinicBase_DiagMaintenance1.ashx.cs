/*
 * Saves a diagnosis template posted from a form. The handler reads the template fields, inserts a
 * new template when the posted number is empty and otherwise updates the numbered one. It writes a
 * plain result message, or the exception text, back to the caller, and the two helper methods pass
 * the fields straight to the business layer.
 */
using System;
using log4net;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;


namespace Web.ClinicBase
{
    /// <summary>
    /// ClinicBase_DiagMaintenance1 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    
    public class ClinicBase_DiagMaintenance1 : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            
            string TempletNo = context.Request.Form["TempletNo"];
            string TempletText = context.Request.Form["TempletText"];
            string Dept = context.Request.Form["Dept"];
            string Doctor = context.Request.Form["Doctor"];
            string PhoneticCode = context.Request.Form["PhoneticCode"];
            string WangCode = context.Request.Form["WangCode"];
            string HospitalID = context.Request.Form["HospitalID"];
            string templetDetail = context.Request.Form["templetDetail"];
            // Nothing is written when no template detail is posted, so the response is empty.
            if (templetDetail != null)
            {
                // Only the empty string selects insert; a missing TempletNo field is null, which
                // fails this test and goes to the update branch.
                if (TempletNo == "")
                {
                    try
                    {
                        if (Insert_TempletDetailInfo(TempletText, Dept, Doctor, PhoneticCode, WangCode, HospitalID, templetDetail))
                        {
                            context.Response.Write(" 操作成功！");
                        }
                        else
                        {
                            context.Response.Write("操作失败！");
                        }
                    }
                    catch (Exception ex)
                    {
                        // The raw exception message becomes the response body, so the client sees
                        // the business layer's error text instead of the failure message.
                        context.Response.Write(ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        if (Update_TempletDetailInfo(TempletText, Dept, Doctor, PhoneticCode, WangCode, HospitalID, templetDetail, TempletNo))
                        {
                            context.Response.Write(" 操作成功！");
                        }
                        else
                        {
                            context.Response.Write("操作失败！");
                        }
                    }
                    catch (Exception ex)
                    {
                        context.Response.Write(ex.Message);
                    }
                }
            }

        }

        /// <summary>
        /// Returns the business layer's result unchanged; true produces the success message in
        /// ProcessRequest.
        /// </summary>
        public bool Insert_TempletDetailInfo(string TempletText, string Dept, string Doctor, string PhoneticCode, string WangCode, string HospitalID, string templet_Detail)
        {
            
            return BLL.oDoct.oDoct_Diag_Templet_Main.Diag_Templet_Insert(TempletText, Dept, Doctor, PhoneticCode, WangCode, HospitalID, templet_Detail);

         }
        /// <summary>
        /// Takes the same fields as the insert plus TempletNo, which is passed last to identify the
        /// template to update.
        /// </summary>
        public bool Update_TempletDetailInfo(string TempletText, string Dept, string Doctor, string PhoneticCode, string WangCode, string HospitalID, string templet_Detail, string TempletNo)
        {
            return BLL.oDoct.oDoct_Diag_Templet_Main.Diag_Templet_Update(TempletText, Dept, Doctor, PhoneticCode, WangCode, HospitalID, templet_Detail, TempletNo);
        }
        /// <summary>
        /// False makes ASP.NET create a new handler for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

    }
}
