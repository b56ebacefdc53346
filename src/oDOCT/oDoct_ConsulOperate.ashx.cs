/*
 * HTTP handler that updates one consultation record from posted form fields and answers with plain
 * text. ProcessRequest reads VisitNo, RequiredDept, RequiredDoctor, ConsultRspFlag, Memo and
 * HospitalID and passes them unchanged to oDoct_Consultation_Update; true writes the success text
 * and false writes the failure text.
 */
using System;
using System.Web;
using System.Web.Services;

using BLL.oDoct;

namespace Web.oDOCT
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_ConsulOperate1 : System.Web.IHttpHandler
    {
        #region 接收参数
       public void ProcessRequest(HttpContext context)
        {
            string vsVisitNo = context.Request.Form["VisitNo"];
            string vsRequiredDept = context.Request.Form["RequiredDept"];
            string vsRequiredDoctor = context.Request.Form["RequiredDoctor"];
            string vsConsultRspFlag = context.Request.Form["ConsultRspFlag"];
            string vsMemo = context.Request.Form["Memo"];
            //接收
            string vsHospitalID = context.Request.Form["HospitalID"];

            try
            {
                if (this.Update_oDoct_ConsultationInfo(vsVisitNo, vsRequiredDept, vsRequiredDoctor, vsConsultRspFlag, vsMemo, vsHospitalID))
                {
                    context.Response.Write(" 操作成功！");
                }
                else
                {
                    context.Response.Write("操作失败！");
                }

            }
            catch (Exception exp)
            {
                // Any exception from the update is caught and its message is written as the
                // response body, so the client gets text in every case.
                context.Response.Write(exp.Message);

            }
        }
        #endregion
        public bool Update_oDoct_ConsultationInfo(string VisitNo, string RequiredDept, string RequiredDoctor, string ConsultRspFlag, string Memo,string HospitalID)
       {
            return oDoct_Consultation_Main.oDoct_Consultation_Update(VisitNo, RequiredDept, RequiredDoctor, ConsultRspFlag, Memo, HospitalID);
        }
        /// <summary>
        /// false makes ASP.NET create a new handler instance for each request.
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
