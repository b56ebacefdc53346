/*
 * For Flag "1A", returns two labelled date ranges as plain text in the form
 * "label|start|end@label|start|end". The first runs from today to today, and the second from
 * RegistDate days back up to today.
 */
using System;
using HisControl;



using System.Data.SqlClient;
using System.Web.Services;
using System.Web;

namespace oDOCT
{
    /// <summary>
    /// oDoct_Defind_Time 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_Defind_Time : IHttpHandler {

        public void ProcessRequest(HttpContext context) 
        {
            context.Response.ContentType = "text/plain";
            string Flag = context.Request.Form["Flag"];
            if (Flag == "1A")
            {
                string RegistDays = context.Request.Form["RegistDate"];
                DateTime dtNow = DateTime.Now;
                string DateRangeToday = dtNow.ToString("yyyy-MM-dd") + "|" + dtNow.ToString("yyyy-MM-dd");
                // With RegistDate "3" and today D, the range is D minus 3 days to D. A missing
                // field converts to 0, giving today to today, while non-numeric text throws.
                string DateRangeR = dtNow.AddDays(-System.Convert.ToInt64(RegistDays)).ToString("yyyy-MM-dd") + "|" + dtNow.ToString("yyyy-MM-dd");
                context.Response.Write("本日|" + DateRangeToday + "@挂号有效期内|" + DateRangeR);
            }
        }

        public bool IsReusable {
            get {
                return false;
            }
        }
    }
}
