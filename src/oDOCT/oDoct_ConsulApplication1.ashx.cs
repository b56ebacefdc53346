/*
 * Handles form posts whose Flag field picks the action. "1" saves consultation data for a visit
 * through oDoct_Consultation_Main.oDoct_Consultation_Insert, and "2" records a patient transfer
 * through InsertPatTransfer. Each action answers with plain text: a success or failure message, or
 * the message of a caught exception. Any other Flag gets an empty response.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using BLL.oDoct;

namespace Web.oDOCT
{
    /// <summary>
    /// oDoct_ConsulApplication1 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_ConsulApplication1 : IHttpHandler {
        
    
        public void ProcessRequest (HttpContext context) 
        {
            // A missing Flag field makes Form return null, and ToString then throws before any
            // branch runs. Remote below has the same requirement.
            string Flag = context.Request.Form["Flag"].ToString().Trim();
            if (Flag == "1")
            {
                string VisitNo = context.Request.Form["VisitNo"];
                string HospitalID = context.Request.Form["HospitalID"];
                string ConsultationData = context.Request.Form["consultationData"];
                string Remote = context.Request.Form["Remote"].ToString().Trim();
                // Only an empty string skips the save. A missing consultationData field is null,
                // which passes this test.
                if (ConsultationData != "")
                {

                    try
                    {
                        if (Insert_oDoct_ConsultationInfo(VisitNo, HospitalID, ConsultationData, Remote))
                        {
                            context.Response.Write(" 操作成功！");
                        }
                        else
                        {
                            context.Response.Write("操作失败！");
                        }
                    }
                    catch (Exception e)
                    {
                        context.Response.Write(e.Message);
                    }
                }

            }

            if (Flag == "2")
            {
                 // All six fields are dereferenced outside the try block, so a missing one throws
                 // out of the handler instead of being written back.
                 string VisitNo = context.Request.Form["VisitNo"].ToString().Trim();
                 string HospitalID = context.Request.Form["HospitalID"].ToString().Trim();
                 string PatientID = context.Request.Form["PatientID"].ToString().Trim();
                 string Dept = context.Request.Form["Dept"].ToString().Trim();
                 string DoctorID = context.Request.Form["WorkerID"].ToString().Trim();
                 string Date = context.Request.Form["ApplyDate"].ToString().Trim();
                 try
                 {
                     // The apply date goes through as the posted string, unparsed.
                     oDoct_Consultation_Main.InsertPatTransfer(PatientID, VisitNo, DoctorID, Dept, Date, HospitalID);
                     context.Response.Write(" 操作成功！");
                 }
                 catch (Exception e)
                 {
                     context.Response.Write(e.Message);
                 }
             }
         

        }

        public bool Insert_oDoct_ConsultationInfo(string VisitNo, string HospitalID, string ConsultationData, string Remote)
        {               
            // Passes the arguments straight to the BLL insert and returns its result, which picks
            // the success or failure message above.
            return oDoct_Consultation_Main.oDoct_Consultation_Insert(VisitNo,HospitalID, ConsultationData, Remote);            
        }  

        /// <summary>
        /// False, so a new handler instance serves each request.
        /// </summary>
        public bool IsReusable {
            get {
                return false;
            }
        }

    }
}
