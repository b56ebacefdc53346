/*
 * Handles posted add, update and delete requests for drug templates and answers with a plain-text
 * status message. ProcessRequest reads the template number, master and detail payloads,
 * department, doctor and action name from the form. It takes the hospital from the session and
 * hands everything to one of three thin wrappers over oDoct_Templet_Admin. Any exception's message
 * is written to the response. When error logging is on, the part before the first '$' is also
 * logged with the operator's name and account from the session.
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
using log4net;
using System.Reflection;
using BLL.Admin;


namespace Web.oDOCT
{
    /// <summary>
    /// oDoct_DrugTemplet_Admin 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_DrugTemplet_Admin : IHttpHandler, IReadOnlySessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            // Responses are marked non-cacheable so a repeated identical post is not answered from
            // a cache with a stale status.
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.ContentType = "text/plain";
            string detail_Data = context.Request.Form["data"];
            string master_Data = context.Request.Form["oDoc_templet_Master"];
            string tmpNo = context.Request.Form["oDoct_TempletNo"];
            string hID = context.Session["HospitalID"].ToString();//医院取登录者的，不取客户端所传
            string Dep = context.Request.Form["Dept"];
            string Doc = context.Request.Form["Doctor"];
            string ActMothed = context.Request.Form["ActMothed"];

            // ActMothed can equal only one of Add, Update or Delete, so at most one branch runs;
            // any other value, or a missing one, writes nothing.
            try
            {
                //插入action
                if (ActMothed == "Add" && (detail_Data != null))
                {
                    // Add requires the detail payload but not a template number; the boolean from
                    // the BLL call picks which message is written.
                    if (InsertTempletInfo(tmpNo, hID, master_Data, Doc, Dep, detail_Data))
                    {
                        context.Response.Write(" 数据：添加操作成功！ ");
                    }
                    else
                    {
                        context.Response.Write("添加操作失败！");
                    }

                }

                //修改action
                if (ActMothed == "Update" && (tmpNo != null) && (hID != null))
                {
                    // Unlike Add, this branch does not check the detail payload for null and
                    // passes it through as posted.
                    if (UpdateTempletInfo(tmpNo, hID, master_Data, Doc, Dep, detail_Data))
                    {
                        context.Response.Write(" 更新操作成功！ ");
                    }
                    else
                    {
                        context.Response.Write("更新操作失败！");
                    }

                }

                //删除action
                if (ActMothed == "Delete" && (tmpNo != null) && (hID != null))
                {
                    if (DeleteTempletInfo(tmpNo, hID))
                    {
                        context.Response.Write(" 删除操作成功！ ");
                    }
                    else
                    {
                        context.Response.Write("删除操作失败！");
                    }

                }
            }
            catch (Exception ex)
            {
                string[] ArrStr;
                // Messages built as text, then '$', then the inner exception (the format
                // GetSystemMoney on the fee detail page throws) are split so only the text before
                // the first '$' is logged; a message with no '$' gives one element holding all of
                // it.
                ArrStr = ex.Message.Split('$');
                // The client still gets the full message, including anything after '$'.
                context.Response.Write(ex.Message);

                if(log.IsErrorEnabled)
                {
                    log.Error("错误日志:\n"+"错误信息:"+ArrStr[0]+"\n"+"操作人:"+context.Session["WorkerName"].ToString()+"\n"+"操作帐号:"+context.Session["AccountID"].ToString()+"\n"+"操作时间:"+System.DateTime.Now+";"+"操作页面：oDoct_DrugTemplet_Admin.ashx");
                }
            }

        }

        protected bool InsertTempletInfo(string tmpNo, string hID, string master_Data, string Doc, string Dep, string detail_Data)
        {
            // The BLL call takes department before doctor, the reverse of this wrapper's parameter
            // order, so callers must keep Doc and Dep in the wrapper's order.
            return oDoct_Templet_Admin.InsertInto_Drug_Templet(tmpNo, hID, master_Data, Dep, Doc,detail_Data);
            
        }      
        protected bool UpdateTempletInfo(string tmpNo, string hID, string master_Data, string Doc, string Dep, string detail_Data)
        {
            return oDoct_Templet_Admin.Update_Drug_MasterAndDetail(tmpNo, hID, master_Data, Dep, Doc, detail_Data);

        }
        protected bool DeleteTempletInfo(string tmpNo, string hID)
        {
            return oDoct_Templet_Admin.Delete_Drug_MasterAndDetail(tmpNo, hID);

        }

        #region Logger
        /// <summary>
        /// One static logger per class, named after the declaring type found through reflection.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
        
        /// <summary>
        /// False makes ASP.NET create a new handler for every request.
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
