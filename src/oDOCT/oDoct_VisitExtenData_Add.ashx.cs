/*
 * Stores extra data for a patient visit, such as fever start, temperature, bowel and contact
 * notes, when the posted Flag is Add, and replies with a plain-text result. Form fields are read
 * first, and the operator and hospital come from the writable session.
 * oDoct_Templet_Admin.Add_oDoct_VisitExtenData does the insert with the current time.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Services;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using DAL;
using BLL;
using BLL.oDoct;

namespace Web.oDOCT
{
    /// <summary>
    /// oDoct_VisitExtenData_Add 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_VisitExtenData_Add : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string patientId = string.Empty;      //病人ID
            string visitNo = string.Empty;        //病人ID序号
            string heatStartDate = string.Empty;  //开始发热日期时间
            string visitHeat = string.Empty;      //体温
            string laxDesc = string.Empty;        //排便
            string contactDesc = string.Empty;    //接触史
            string memo = string.Empty;           //备注
            string operatorNo = string.Empty;     //操作员
            string hospitalID = string.Empty;     //医院ID
            string strAct = string.Empty;

            // Each of these fields must be posted, even if empty, because ToString on a missing
            // one throws before the action check.
            patientId = context.Request.Form["PatientID"].ToString();
            visitNo = context.Request.Form["VisitNo"].ToString();
            heatStartDate = context.Request.Form["HeatStartDate"].ToString();
            visitHeat = context.Request.Form["VisitHeat"].ToString();
            laxDesc = context.Request.Form["LaxDesc"].ToString();
            contactDesc = context.Request.Form["ContactDesc"].ToString();
            memo = context.Request.Form["Memo"].ToString();
            operatorNo = context.Session["WorkerID"].ToString();    //登录者
            hospitalID = context.Session["HospitalID"].ToString();
            // Flag is read without ToString, so a missing Flag is null and simply skips the
            // insert.
            strAct = context.Request.Form["Flag"];

            if (strAct!=null && strAct == "Add")
            {
                try
                {
                    // The timestamp is DateTime.Now formatted with the server's current culture. A
                    // false result and a thrown exception both end up as text in the response.
                    if (BLL.oDoct.oDoct_Templet_Admin.Add_oDoct_VisitExtenData(
                            patientId,visitNo,heatStartDate, visitHeat, laxDesc, contactDesc, memo, operatorNo, System.DateTime.Now.ToString(), hospitalID)
                        )
                    {
                        context.Response.Write("信息添加成功！");
                    }
                    else
                    {
                        context.Response.Write("信息添加失败！");
                    }
                }
                catch (Exception ex)
                {
                    context.Response.Write(ex.Message);
                }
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
