/*
 * Answers a form POST with Flag "1A" by writing a plain-text range "start|end", where end is today
 * and start is RegistDate days earlier, both formatted yyyy-MM-dd; any other Flag gets an empty
 * response.
 */
using System;
using System.Web;
using System.Web.Services;

namespace oDOCT
{
    /// <summary>
    /// New_Time_ValidTime 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class New_Time_ValidTime : IHttpHandler
    {
        /// <summary>
        /// 生成有效时间范围
        /// </summary>
        /// <param name="context"></param>
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string Flag = context.Request.Form["Flag"];

            if (Flag == "1A")
            {
                //传入该患者的初诊时间范围
                string RegistDays = context.Request.Form["RegistDate"];
                DateTime CurrentDT = System.DateTime.Now;

                // With RegistDate "30", the output is the date 30 days ago, then "|", then today.
                // A missing RegistDate converts to 0, giving today|today, and non-numeric text
                // throws FormatException.
                context.Response.Write(CurrentDT.AddDays(-System.Convert.ToInt64(RegistDays)).ToString("yyyy-MM-dd") + "|" + CurrentDT.ToString("yyyy-MM-dd"));
            }
        }

        public bool IsReusable
        {
            get
            {
                // False means a new handler instance serves each request.
                return false;
            }
        }
    }
}
