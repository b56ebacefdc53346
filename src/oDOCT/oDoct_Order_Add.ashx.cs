/*
 * HTTP handler that returns, as plain text, the administration values stored for one order code in
 * the session's hospital, joined by commas and sorted by ascending COUNT. It takes OrderCode from
 * the posted form and HospitalID from the session, which is why it requires session state.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;
using DAL;

namespace oDOCT
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_Order_Add : IHttpHandler, IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string returnStr = "";
            string OrderCode = context.Request.Form["OrderCode"].ToString();
            string HospitalID = context.Session["HospitalID"].ToString();

            string strSql = "select Administration from Order_Administration_Count  where OrderCode='" + OrderCode.Replace("'", "''") + "' and HospitalID='" + HospitalID + "' order by COUNT asc";
            DataTable dt = DAL.CBase.myDataTable(strSql);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    returnStr = returnStr + dt.Rows[i]["Administration"].ToString() + ",";
                }
                // Removes the trailing comma, so rows A and B build "A,B," and return "A,B". With
                // no rows the response body is empty.
                returnStr = returnStr.Substring(0, returnStr.Length - 1);
            }
            context.Response.Write(returnStr);
        }
        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }
}
