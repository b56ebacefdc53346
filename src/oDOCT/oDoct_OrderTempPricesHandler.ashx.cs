/*
 * Returns price details for order templates as plain text. It reads Flag, param and FeeType from
 * the posted form and the hospital and ordering department from the session. It passes them all to
 * oDoct_Main.GetPriceParam and writes its result unchanged.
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
    /// oDoct_OrderTempPricesHandler 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_OrderTempPricesHandler : IHttpHandler, System.Web.SessionState.IReadOnlySessionState, System.Web.SessionState.IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            string strFlag = context.Request.Form["Flag"].ToString().Trim();
            string strTempParam = context.Request.Form["param"].ToString().Trim();
            string strFeeType = context.Request.Form["FeeType"].ToString().Trim();
            // IReadOnlySessionState derives from IRequiresSessionState, so the session here is
            // read-only. A missing session value or form field makes ToString throw before the BLL
            // call.
            string hospitalID = context.Session["HospitalID"].ToString().Trim();
            string orderDeptName = context.Session["DeptName"].ToString().Trim();
            string orderDeptID = context.Session["DeptID"].ToString().Trim();
            string strDetail="";
            strDetail = oDoct_Main.GetPriceParam(strTempParam, strFeeType, orderDeptID, orderDeptName, hospitalID, strFlag);
            
            context.Response.Write(strDetail);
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
