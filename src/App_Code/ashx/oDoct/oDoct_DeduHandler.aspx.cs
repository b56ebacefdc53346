/*
 * Serves several outpatient billing requests from one endpoint, chosen by the posted Flag. These
 * cover looking up a patient by card number, refunding a deduction, and two pre-refund checks: one
 * for recipes marked by HandleFlag and one delegated to the business layer. Worker and hospital
 * come from the session, and each branch writes its result as the response. Every catch splits the
 * exception message on '$', sending the first part to the client and logging the second with the
 * session's worker name and account.
 */
using System;
using System.Data;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Services;
using AjaxPro;
using log4net;

namespace oDOCT
{
    /// <summary>
    /// oDoct_DeduHandler.aspx摘要说明 门诊就诊病人扣费管理
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_DeduHandler : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {
        /// <summary>
        /// One logger per class, named after the declaring type found by reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// No-cache is set first, so every branch's response is fetched fresh.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            context.Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);

            // These are read before the switch, so every branch, including an unknown Flag, needs
            // WorkerID and HospitalID in the session.
            string workerID = context.Session["WorkerID"].ToString();
            string hospitalid = context.Session["HospitalID"].ToString();

            // A Flag that matches no case falls out of the switch and leaves the response empty.
            string Flag = context.Request.Form["Flag"].ToString().Trim();
            switch (Flag)
            {
                case "1"://绑定病人信息
                    {
                        
                        // Only this branch sets an HTML content type; branch 14 runs the same
                        // lookup and keeps the default.
                        context.Response.ContentType = "text/html";
                        string CardNo = context.Request.Form["CardNo"].ToString().Trim();
                        try
                        {
                            // The lookup result is written unchanged, so its format is whatever
                            // the business layer returns.
                            string result = AdminBLL.oBill.oBill_Patient.GetPatByCard(CardNo, "0", hospitalid);
                            context.Response.Write(result);
                        }
                        catch (Exception ex)
                        {
                            // Index 0 is the text before the first '$', which the client receives;
                            // index 1, the text after it, goes to the log.
                            string[] strErrArray = ex.Message.Split('$');
                            context.Response.Write(strErrArray[0]);
                            if (log.IsErrorEnabled)
                            {
                                log.Error("错误日志:\n错误信息:" + strErrArray[1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + System.DateTime.Now);
                            }
                        }
                        break;
                    }
                case "14"://绑定病人信息
                    {

                        string CardNo = context.Request.Form["CardNo"].ToString().Trim();
                        try
                        {
                            string result = AdminBLL.oBill.oBill_Patient.GetPatByCard(CardNo, "0", hospitalid);
                            context.Response.Write(result);
                        }
                        catch (Exception ex)
                        {
                            string[] strErrArray = ex.Message.Split('$');
                            context.Response.Write(strErrArray[0]);
                            if (log.IsErrorEnabled)
                            {
                                log.Error("错误日志:\n错误信息:" + strErrArray[1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + System.DateTime.Now);
                            }
                        }
                        break;
                    }
                case "21"://扣费原因添加退费
                    {
                        // All five form fields are trimmed and, together with the session worker
                        // and hospital, go to the refund call; its returned string is the
                        // response.
                        string PatientID = context.Request.Form["PatientID"].ToString().Trim();
                        string VisitNo = context.Request.Form["VisitNo"].ToString().Trim();

                        string DeductionNo = context.Request.Form["deductionNo"].ToString().Trim();
                        string RecipeNo = context.Request.Form["RecipeNo"].ToString().Trim();

                        string DeductionInfo = context.Request.Form["DeductionInfo"].ToString().Trim();

                        try
                        {
                            string result = BLL.oDOCTBLL.oDoct_Deduc.DeducRefund(PatientID, VisitNo, DeductionNo, DeductionInfo, RecipeNo, workerID, hospitalid);
                            context.Response.Write(result);
                        }
                        catch (Exception ex)
                        {
                            string[] strErrArray = ex.Message.Split('$');
                            context.Response.Write(strErrArray[0]);
                            if (log.IsErrorEnabled)
                            {
                                log.Error("错误日志:\n错误信息:" + strErrArray[1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + System.DateTime.Now);
                            }
                        }
                        break;
                    }
                case "22"://退费判断是否已经发药或者配药
                    {
                        // RecipeNos is passed whole to the query, and the loop below then checks
                        // each returned row by its HandleFlag.
                        string strRecipeNos = context.Request.Form["RecipeNos"].ToString();
                        string VisitNo = context.Request.Form["VisitNo"].ToString();
                        string IsDrugTips = "";

                        try
                        {
                            DataTable dt = BLL.oDOCTBLL.oDoct_Deduc.GetRecipe_IsDrugInfo(strRecipeNos, VisitNo,hospitalid);
                            // The loop runs once per returned row, so an empty table leaves
                            // IsDrugTips empty.
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                // An empty HandleFlag or "1" puts the recipe in the refusal
                                // message; any other value leaves it out.
                                if (dt.Rows[i]["HandleFlag"].ToString() == "" || dt.Rows[i]["HandleFlag"].ToString() == "1")
                                {
                                    // Example: rows R1 with "", R2 with "2" and R3 with "1" build
                                    // "R1,R3,", and the trailing comma is cut below.
                                    IsDrugTips += dt.Rows[i]["RecipeNo"].ToString() + ",";
                                }
                            }
                            if (IsDrugTips != "")
                            {
                                IsDrugTips = IsDrugTips.Substring(0, IsDrugTips.Length - 1);
                                IsDrugTips =  "处方：" + IsDrugTips + " 已经配药或发药，不能退费。";
                            }
                            // The response is empty when no returned recipe matched; otherwise it
                            // lists the matching recipe numbers in one message.
                            context.Response.Write(IsDrugTips);
                        }
                        catch (Exception ex)
                        {
                            string[] strErrArray = ex.Message.Split('$');
                            context.Response.Write(strErrArray[0]);
                            if (log.IsErrorEnabled)
                            {
                                log.Error("错误日志:\n错误信息:" + strErrArray[1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + System.DateTime.Now);
                            }
                        }
                        break;
                    }
                case "23"://退费判断医保是否已经登记处方
                    {
                        string strRecipeNo = context.Request.Form["RecipeNo"].ToString();
                        string VisitNo = context.Request.Form["VisitNo"].ToString();                        
                        try
                        {
                            // Only VisitNo, RecipeNo and the hospital are given; the other
                            // parameters are empty strings, and the call's string result is
                            // written unchanged.
                            string result = BLL.oDOCTBLL.oDoct_Deduc.ValidDeducRefund("", VisitNo, "", strRecipeNo, "", hospitalid);

                            context.Response.Write(result);
                        }
                        catch (Exception ex)
                        {
                            string[] strErrArray = ex.Message.Split('$');
                            context.Response.Write(strErrArray[0]);
                            if (log.IsErrorEnabled)
                            {
                                log.Error("错误日志:\n错误信息:" + strErrArray[1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + System.DateTime.Now);
                            }
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// False gives each request its own handler instance.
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
