/*
 * HTTP handler that adds, updates or deletes a doctor template's master and detail records, chosen
 * by the posted ActMothed value, and answers with a plain-text status message. The hospital ID
 * comes from the session, and every other value comes from the form. Each operation hands off to a
 * business-layer call whose boolean result picks the success or failure text. Any exception from
 * those calls is written back to the client and logged with the session worker name and account.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Web.SessionState;

using log4net;
using System.Reflection;
using AjaxPro;

namespace Web.oDOCT
{
    /// <summary>
    /// 医生模板的增加、更新、删除处理
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]

    public class oDoct_Templet_Admin : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// One logger for the class, named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET use a new handler instance for each request.
                return false;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
                #region "缓存过期"
                // Disabling caching stops a browser or proxy from reusing a status reply instead
                // of sending the POST again.
                context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                context.Response.ContentType = "text/plain";
                #endregion
                #region "获取请求数据"
                //处置内容
                string Data = context.Request.Form["data"];
                //医生模板宏
                string Oper_Macro = context.Request.Form["oDoc_templet_Master"];
                //医生模板宏的编码
                string TmpNo = context.Request.Form["oDoct_TempletNo"];
                //医院编码：取登录者的，不取客户端所传
                string hID = context.Session["HospitalID"].ToString();
                //医嘱模板宏细表的编码
                string SubNo = context.Request.Form["oDoct_SubNo"];
                //该模板所对应的科室
                string Dept = context.Request.Form["Dept"];
                //该模板所对应的操作者
                string Doctor = context.Request.Form["Doctor"];
                //医嘱模板宏里所有医嘱项目
                string strAct = context.Request.Form["AddAct"];
                //js传过来的参数，判别是增加医嘱模板宏还是更新医嘱模板宏
                string strMothed = context.Request.Form["ActMothed"];
                #endregion


            // The three blocks are independent, but ActMothed holds one value, so at most one
            // runs; an unknown or missing method writes nothing at all. Add needs only data, while
            // update and delete need a template number.
            try
            {
                
                //对医生模板宏操作细表的内容保存到数据库中
                if (strMothed == "Add" && Data != null)
                {
                    //保存到医生模板细表里
                    if (InsertTempletInfo(TmpNo,hID,Oper_Macro, Doctor, Dept, Data, strAct))
                    {
                        // The response body is just the status text, with no code or structured
                        // data.
                        context.Response.Write("数据： 添加操作成功！ ");
                    }
                    else
                    {
                        context.Response.Write("添加操作失败！");
                    }
                }
                //对医生模板宏操作细表的内容更新到数据库中
                if (strMothed == "Update" && TmpNo != null && hID != null)
                {
                    //更新到医生模板细表里
                    if (UpdateTempletInfo(TmpNo, hID, Oper_Macro,Doctor, Dept,Data, strAct))
                    {
                        context.Response.Write(" 更新操作成功！ ");
                    }
                    else
                    {
                        context.Response.Write("更新操作失败！");
                    }
                }
                //删除医生模板细表里面的内容
                if (strMothed == "Delete" && TmpNo != null && hID != null)
                {
                    //删除医生模板细表里
                    if (DeleteTempletInfo(TmpNo, hID))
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
                #region "错误日志处理"
                // The message is split on '$' and only the first part is logged, while the client
                // gets the full message; for example, "a$b" logs "a".
                string[] errorSplit = ex.Message.Split('$');
                context.Response.Write(ex.Message);
                if (log.IsErrorEnabled)
                {
                    // The worker name and account are read from the session inside the catch
                    // block, only when error logging is enabled.
                    log.Error("错误日志:\n错误信息:" + errorSplit[0] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + DateTime.Now + ";操作页面：oDoct_Templet_Admin.ashx");
                }
                #endregion
            }
        }
        /// <summary>
        /// 往医生模板主表和细表保存数据
        /// </summary>
        /// <param name="tmpNo">医生模板宏的编号</param>
        /// <param name="hID">医院编码</param>
        /// <param name="master_Data">医生模板宏</param>
        /// <param name="Doc">该模板所对应的操作者</param>
        /// <param name="Dep">该模板所对应的科室</param>
        /// <param name="detail_Data">细表数据</param>
        /// <param name="Act">医嘱模板宏里所有医嘱项目</param>
        protected bool InsertTempletInfo(string tmpNo,string hID, string master_Data, string Doc, string Dep, string detail_Data, string Act)
        {
            //添加到医生模板主表和细表
            return BLL.oDoct.oDoct_Templet_Admin.InsertInto_Visit_Templet(tmpNo, hID, master_Data, Dep, Doc, detail_Data, Act);
        }
        /// <summary>
        /// 更新医生模板主表和细表保存数据
        /// </summary>
        /// <param name="tmpNo">医生模板宏的编号</param>
        /// <param name="hID">医院编码</param>
        /// <param name="master_Data">医生模板宏</param>
        /// <param name="Doc">该模板所对应的操作者</param>
        /// <param name="Dep">该模板所对应的科室</param>
        /// <param name="detail_Data">细表数据</param>
        /// <param name="Act">医嘱模板宏里所有医嘱项目</param>
        protected bool UpdateTempletInfo(string tmpNo, string hID, string master_Data,string Doc, string Dep, string detail_Data, string Act)
        {
            //更新到医生模板主表和细表
            return BLL.oDoct.oDoct_Templet_Admin.Update_Visit_MasterAndDetail(tmpNo,hID, master_Data, Dep,Doc, Act, detail_Data);
        }
        /// <summary>
        ///删除医生模板主表和细表保存数据
        /// </summary>
        /// <param name="tmpNo">医生模板宏的编号</param>
        /// <param name="hID">医院编码</param>
        protected bool DeleteTempletInfo(string tmpNo, string hID)
        {
            //删除医生模板细表里面的内容
            return BLL.oDoct.oDoct_Templet_Admin.Delete_Visit_MasterAndDetail(tmpNo, hID);
        }
    }
    
}
