/*
 * Sets up a plain-text, non-cacheable response and reads the hospital ID from the session and
 * EntranceFlag from the posted form. It writes no body, so every request gets an empty reply.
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
    /// oDoct_OrderHandler 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_OrderHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            // Either value missing makes ToString throw, which fails the request before anything
            // is written.
            string hospitalID = context.Session["HospitalID"].ToString().Trim();
            string entranceFlag = context.Request.Form["EntranceFlag"].ToString().Trim();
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
