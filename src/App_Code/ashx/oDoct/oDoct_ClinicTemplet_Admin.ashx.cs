/*
 * Adds, updates or deletes a clinic template through one posted form. ActMothed picks the
 * operation, the template number and the master and detail data come from the form, and the
 * hospital comes from the session. Each operation is one business-layer call whose boolean result
 * becomes a success or failure message. Any exception's text is written back to the client and
 * logged with the session's worker name and account.
 */
using System;
using log4net;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using System.Reflection;
namespace Web.oDOCT
{
    /// <summary>
    /// oDoct_ClinicTemplet_Admin 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_ClinicTemplet_Admin : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {
        /// <summary>
        /// One logger per class, named after the declaring type found by reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public bool IsReusable
        {
            get
            {

                return false;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            // Plain text with caching turned off, so each post's message comes from the server
            // rather than a cache.
            context.Response.ContentType = "text/plain";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            string detail_Data =context.Request.Form["data"];
            
            string master_Data = context.Request.Form["oDoc_templet_Master"];
            string tmpNo = context.Request.Form["oDoct_TempletNo"];
            string hID = context.Session["HospitalID"].ToString();//医院取登录者的，不取客户端所传
            string Dep = context.Request.Form["Dept"];
            string Doc = context.Request.Form["Doctor"];
            // The three checks below are separate ifs, but act holds one value, so at most one
            // operation runs per request; any other value writes nothing.
            string act = context.Request.Form["ActMothed"];  //操作方法
            
            try
            {
                   #region 插入检验模版
                
                // Adding needs the detail data; tmpNo may be null here and is passed through as
                // is.
                if (act == "Add" &&  detail_Data!= null)
                    {
                       if (InsertTempletInfo(tmpNo, hID, master_Data, Doc,Dep,detail_Data))
                          {
                           context.Response.Write("添加操作成功！ "); 
                           }
                        else
                            {
                            context.Response.Write("添加操作失败！");
                            }
                    }
               // Update and delete need a template number; hID comes from the session and is not
               // null once the ToString above has succeeded.
               if (act == "Update" && tmpNo != null && hID != null)
                    {
                       if (UpdateTempletInfo(tmpNo,hID,master_Data, Doc, Dep, detail_Data))
                           {
                           context.Response.Write(" 更新操作成功！ "); 
                           }
                        else
                            {
                            context.Response.Write("更新操作失败！");
                            }
                    }
               if (act == "Delete" && tmpNo != null && hID != null)
                   {
                       if(DeleteTempletInfo(tmpNo,hID))
                          {
                           context.Response.Write(" 删除操作成功！ "); 
                           }
                        else
                            {
                            context.Response.Write("删除操作失败！");
                            }
                       
                   }
                #endregion
            }
            catch (Exception ex)
            {
                // The full message goes to the client, while the log keeps only the text before
                // the first '$'.
                string[] strErrArray = ex.Message.Split('$');
                context.Response.Write(ex.Message);
                if (log.IsErrorEnabled)
                {
                    log.Error("错误日志:\n错误信息:" + strErrArray[0] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + System.DateTime.Now + ";操作页面：oDoct_ClinicTemplet_Admin.ashx");
                }
            }
            

        }
        #region 插入模版
        /// <summary>
        /// The helper takes Doc before Dep, but the call passes Dep before Doc, so the business
        /// method receives the department first and then the doctor.
        /// </summary>
        protected bool InsertTempletInfo(string tmpNo,string hID,string master_Data,string Doc,string Dep,string detail_Data)
        {
            return BLL.oDoct.oDoct_Templet_Admin.InsertInto_Clinic_Templet(tmpNo, hID, master_Data, Dep, Doc, detail_Data);
            
                   
        }
        #endregion
        #region 更新模版
        protected bool UpdateTempletInfo(string tmpNo, string hID, string master_Data, string Doc, string Dep, string detail_Data)
        {
            return BLL.oDoct.oDoct_Templet_Admin.Update_Clinic_MasterAndDetail(tmpNo, hID, master_Data, Dep, Doc, detail_Data);
        }
        #endregion

        #region 删除模版
        /// <summary>
        /// Deletion needs only the template number and the hospital.
        /// </summary>
        protected bool DeleteTempletInfo(string tmpNo, string hID)
        {
            return BLL.oDoct.oDoct_Templet_Admin.Delete_Clinic_MasterAndDetail(tmpNo, hID);
        }
        #endregion
    }
}
