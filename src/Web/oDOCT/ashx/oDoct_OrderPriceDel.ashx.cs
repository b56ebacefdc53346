/*
 * Sets an uncached plain-text reply, reads the trimmed SubmitData form field and answers every
 * request with "Hello World".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Services;
using System.Web.Services.Protocols;
namespace Web.oDOCT
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_OrderPriceDelHandler: IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);//不缓存，下次访问时返回新数据
            // A request without SubmitData makes ToString throw before any reply is written.
            string submitData = context.Request.Form["SubmitData"].ToString().Trim();
            context.Response.Write("Hello World");
        }
        
        /// <summary>
        /// A new handler instance serves each request.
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
