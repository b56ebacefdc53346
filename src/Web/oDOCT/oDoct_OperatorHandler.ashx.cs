/*
 * Handles the outpatient doctor screen's form posts. Each request carries a Flag form field, and
 * the matching branch reads its own form fields plus the caller's worker, department and hospital
 * IDs from session, calls one business-layer routine and writes that routine's string result as
 * the response body. The branches are separate if blocks on distinct Flag values, so at most one
 * runs per request, and an unmatched Flag yields an empty body. Every branch except Flag 31
 * handles failure the same way: the exception message is split on '$', the first piece goes back
 * to the browser, and the last piece is logged with the operator's name, account and time. Flag 31
 * runs its own parameterized query against regist_visit instead.
 */
using System;
using System.Web;
using System.Data;
using System.Xml.Serialization;
using System.Web.Services;
using log4net;

namespace Web.oDOCT
{
    /// <summary>
    /// Implementing IRequiresSessionState makes ASP.NET load the session before ProcessRequest
    /// runs, which every branch needs because the caller's identity is read only from session.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_OperatorHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// A single static logger named after this type is shared by all instances and requests.
        /// Each branch checks IsErrorEnabled first, so the log message is only built when error
        /// logging is on.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Reads the session identity first and then dispatches on Flag. The session values are
        /// read on every request, even by branches that never use them; for example, DeptName is
        /// used only by Flag 10.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // All four session keys must be present. Calling ToString on a missing entry throws
            // before any branch runs, and nothing in this method catches that exception.
            string WorkerID = context.Session["WorkerID"].ToString();
            string DeptID = context.Session["DeptID"].ToString();
            string HospitalID = context.Session["HospitalID"].ToString();
            string DeptName = context.Session["DeptName"].ToString().Trim();
            // Flag is trimmed, so " 6 " still matches "6". String.Equals is an exact ordinal
            // comparison, so "06" matches no branch and the response stays empty.
            string Flag = context.Request.Form["Flag"].ToString().Trim();


            if (Flag.Equals("1"))
            {
                // Only Flags 1 and 6 set a plain-text content type and turn off caching; the other
                // branches leave the response defaults as they are.
                context.Response.ContentType = "text/plain";
                context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                string VisitNo = context.Request.Form["VisitNo"].ToString().Trim();
                string EntranceFlag = context.Request.Form["EntranceFlag"].ToString().Trim();
                try
                {                  
                    // Nothing is written on success, so the client sees an empty body. Any text in
                    // the response comes from the catch block.
                    BLL.oDoct.oDoct_Fee.SetPatientState(VisitNo, WorkerID, HospitalID, EntranceFlag);
                }
                catch (Exception ex)
                {
                    // The message is read as user text and detail text joined by '$'. For example,
                    // "Cannot change state$row locked" writes "Cannot change state" and logs "row
                    // locked". A message with no '$' splits into one element, so the whole text is
                    // both shown and logged.
                    string[] strError = ex.Message.Split(new char[] { '$' });
                    context.Response.Write(strError[0]);
                    //写日志
                    if (log.IsErrorEnabled)
                    {
                        // The log entry combines the last '$' piece with WorkerName and AccountID
                        // read from session and the server's local time.
                        log.Error("错误日志:\n错误信息:" + strError[strError.Length - 1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + DateTime.Now);
                    }
                }
            }

            if (Flag.Equals("6"))
            {
                context.Response.ContentType = "text/plain";
                context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
                string VisitNo = context.Request.Form["VisitNo"].ToString().Trim();
                string EntranceFlag = context.Request.Form["EntranceFlag"].ToString().Trim();
                try
                {
                    BLL.oDoct.oDoct_Fee.CancelVisit(VisitNo, EntranceFlag, HospitalID);
                    // "1" is this branch's success marker. On failure the client receives the
                    // first '$' piece instead, so the client must compare the body with "1"
                    // exactly.
                    context.Response.Write("1");
                }
                catch (Exception ex)
                {
                    string[] strError = ex.Message.Split(new char[] { '$' });
                    context.Response.Write(strError[0]);
                    //写日志
                    if (log.IsErrorEnabled)
                    {
                        log.Error("错误日志:\n错误信息:" + strError[strError.Length - 1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + DateTime.Now);
                    }
                }
            }

            if (Flag.Equals("10"))
            {
                // These three fields are read outside the try block, unlike the business call
                // below.
                string DefaultID = context.Request.Form["DefaultID"].ToString().Trim();
                string IDClass = context.Request.Form["IDClass"].ToString().Trim();
                string FeeType = context.Request.Form["FeeType"].ToString().Trim();

                try
                {
                    // Builds a comma-joined parameter string with two fixed leading fields. For
                    // example, DefaultID "105" and IDClass "2" give "-1,-1,105,2". The values are
                    // concatenated as posted, so a comma inside DefaultID would add an extra
                    // field.
                    string strpara = "-1,-1," + DefaultID + "," + IDClass;
                    string strReturn = BLL.oDoct.oDoct_Main.GetPriceParam(strpara, FeeType, DeptID, DeptName, HospitalID, "4");
                    context.Response.Write(strReturn);
                }
                catch (Exception ex)
                {
                    string[] strError = ex.Message.Split(new char[] { '$' });
                    context.Response.Write(strError[0]);
                    //写日志
                    if (log.IsErrorEnabled)
                    {
                        log.Error("错误日志:\n错误信息:" + strError[strError.Length - 1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + DateTime.Now);
                    }
                }
            }

            if (Flag.Equals("12"))
            {
                string VisitNo = context.Request.Form["VisitNo"].ToString().Trim();
                string PatientID = context.Request.Form["PatientID"].ToString().Trim();
                // The entrance flag comes from the form field EntrFlag here, not EntranceFlag as
                // in Flags 1 and 6. Flags 16 and 17 read the same name.
                string EntranceFlag = context.Request.Form["EntrFlag"].ToString().Trim();
                string PrePayFlag = context.Request.Form["PrePayFlag"].ToString().Trim();
                string RegistID = context.Request.Form["RegistID"].ToString().Trim();
                string BeginTime = context.Request.Form["BeginVisitDate"].ToString().Trim();
                try
                {
                    // The finish time is the server's current local time, formatted yyyy-MM-dd
                    // HH:mm:ss, rather than a time sent by the client. BeginVisitDate is passed
                    // through as posted.
                    string str = BLL.oDoct.oDoct_Fee.FinishVisit(VisitNo, PatientID, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), WorkerID, DeptID, EntranceFlag, HospitalID, PrePayFlag, BeginTime);                    
                    context.Response.Write(str);
                }
                catch (Exception ex)
                {
                    string[] strError = ex.Message.Split(new char[] { '$' });
                    context.Response.Write(strError[0]);
                    //写日志
                    if (log.IsErrorEnabled)
                    {
                        log.Error("错误日志:\n错误信息:" + strError[strError.Length - 1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + DateTime.Now);
                    }
                }
            }

            if (Flag.Equals("13"))
            {
                //保存缴费信息
                string str = context.Request.Form["str"].ToString().Trim();
                string RegistID = context.Request.Form["RegistID"].ToString().Trim();
                string FeeType = context.Request.Form["FeeType"].ToString().Trim();
                string Birthday = context.Request.Form["Birthday"].ToString().Trim();
                string Nation = context.Request.Form["Nation"].ToString().Trim();
                string Address = context.Request.Form["Address"].ToString().Trim();
                try
                {
                    // The posted str is handed over unparsed, together with the registration, fee
                    // type and patient demographics, and the returned string is echoed verbatim.
                    string strReturn = BLL.oDoct.oDoct_Fee.SetoDoctVisit(str, RegistID, FeeType, WorkerID, DeptID, HospitalID,Birthday,Nation,Address);
                    context.Response.Write(strReturn);
                }
                catch (Exception ex)
                {
                    string[] strError = ex.Message.Split(new char[] { '$' });
                    context.Response.Write(strError[0]);
                    //写日志
                    if (log.IsErrorEnabled)
                    {
                        log.Error("错误日志:\n错误信息:" + strError[strError.Length - 1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + DateTime.Now);
                    }
                }
            }
            if (Flag.Equals("14"))
            {
                //读医保卡
                string CardNo = context.Request.Form["CardNo"].ToString().Trim();
                // AdmissionID is optional and defaults to "0" when the field is absent. A field
                // that is present but empty is passed on as an empty string, not as "0".
                string strAdmissionID ="0";
                if (context.Request.Form["AdmissionID"] !=null)
                {
                    strAdmissionID = context.Request.Form["AdmissionID"].ToString().Trim();
                }
                try
                {
                    // This patient lookup goes through AdminBLL rather than BLL.oDoct, with the
                    // second argument fixed at "0".
                    string strReturn = AdminBLL.oBill.oBill_Patient.GetPatByCard(CardNo, "0", HospitalID, strAdmissionID);
                    context.Response.Write(strReturn);
                }
                catch (Exception ex)
                {
                    string[] strError = ex.Message.Split(new char[] { '$' });
                    context.Response.Write(strError[0]);
                    //写日志
                    if (log.IsErrorEnabled)
                    {
                        log.Error("错误日志:\n错误信息:" + strError[strError.Length - 1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + DateTime.Now);
                    }
                }            
            }

            if (Flag.Equals("15"))
            {
                //读预存款
                string PatientID = context.Request.Form["PatientID"].ToString().Trim();
                try
                {
                    // Returns the patient's pre-payment information as a string, scoped to the
                    // session's hospital.
                    string strReturn = BLL.oDoct.oDoct_Fee.GetPrePay(PatientID, HospitalID);
                    context.Response.Write(strReturn);
                }
                catch (Exception ex)
                {
                    string[] strError = ex.Message.Split(new char[] { '$' });
                    context.Response.Write(strError[0]);
                    //写日志
                    if (log.IsErrorEnabled)
                    {
                        log.Error("错误日志:\n错误信息:" + strError[strError.Length - 1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + DateTime.Now);
                    }
                }
            }

            if (Flag.Equals("16"))
            {
                string VisitNo = context.Request.Form["VisitNo"].ToString().Trim();
                string PatientID = context.Request.Form["PatientID"].ToString().Trim();
                string EntranceFlag = context.Request.Form["EntrFlag"].ToString().Trim();
                string PrePayFlag = context.Request.Form["PrePayFlag"].ToString().Trim();
                string RegistID = context.Request.Form["RegistID"].ToString().Trim();
                string BeginTime = context.Request.Form["BeginVisitDate"].ToString().Trim();
                try
                {
                    // Flag 16 takes the same fields as Flags 12 and 17 and differs from them only
                    // in calling SaveFee_Card.
                    string str = BLL.oDoct.oDoct_Fee.SaveFee_Card(VisitNo, PatientID, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), WorkerID, DeptID, EntranceFlag, HospitalID, PrePayFlag, BeginTime);
                    context.Response.Write(str);
                }
                catch (Exception ex)
                {
                    string[] strError = ex.Message.Split(new char[] { '$' });
                    context.Response.Write(strError[0]);
                    //写日志
                    if (log.IsErrorEnabled)
                    {
                        log.Error("错误日志:\n错误信息:" + strError[strError.Length - 1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + DateTime.Now);
                    }
                }
            }

            if (Flag.Equals("17"))
            {
                string VisitNo = context.Request.Form["VisitNo"].ToString().Trim();
                string PatientID = context.Request.Form["PatientID"].ToString().Trim();
                string EntranceFlag = context.Request.Form["EntrFlag"].ToString().Trim();
                string PrePayFlag = context.Request.Form["PrePayFlag"].ToString().Trim();
                string RegistID = context.Request.Form["RegistID"].ToString().Trim();
                string BeginTime = context.Request.Form["BeginVisitDate"].ToString().Trim();
                try
                {
                    // Same inputs and server-side timestamp as Flag 16, but this branch calls
                    // FinishVisit_Card.
                    string str = BLL.oDoct.oDoct_Fee.FinishVisit_Card(VisitNo, PatientID, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), WorkerID, DeptID, EntranceFlag, HospitalID, PrePayFlag, BeginTime);
                    context.Response.Write(str);
                }
                catch (Exception ex)
                {
                    string[] strError = ex.Message.Split(new char[] { '$' });
                    context.Response.Write(strError[0]);
                    //写日志
                    if (log.IsErrorEnabled)
                    {
                        log.Error("错误日志:\n错误信息:" + strError[strError.Length - 1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + DateTime.Now);
                    }
                }
            }

            if (Flag.Equals("21"))
            {
                string PatientID = context.Request.Form["PatientID"].ToString().Trim();  
                try
                {
                    // Looks up the patient by PatientID within the session's hospital and writes
                    // the result unchanged.
                    String strReturn = BLL.oDoct.oDoct_Operator.GetPatInfo(PatientID, HospitalID);
                    context.Response.Write(strReturn);
                }
                catch (Exception ex)
                {
                    string[] strError = ex.Message.Split(new char[] { '$' });
                    context.Response.Write(strError[0]);
                    //写日志
                    if (log.IsErrorEnabled)
                    {
                        log.Error("错误日志:\n错误信息:" + strError[strError.Length - 1] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + DateTime.Now);
                    }
                }
            }

            if (Flag.Equals("31"))
            {
                try
                {
                    // Defaults to empty, so the client receives an empty body unless exactly one
                    // row matches.
                    string RegistStatus = "";//挂号状态
                    // Unlike the other branches, VisitNo is not trimmed here, so any surrounding
                    // spaces reach the query.
                    string VisitNo = context.Request.Form["VisitNo"].ToString();
                    string strSql = "select RegistStatus from regist_visit where VisitNo=@VisitNo and HospitalID=@HospitalID";
                    // VisitNo and HospitalID are bound as SqlParameters rather than concatenated
                    // into the SQL text. Filtering by HospitalID limits the lookup to the caller's
                    // hospital.
                    DataTable dt = DAL.CBase.myDataTable(strSql, new System.Data.SqlClient.SqlParameter("@VisitNo", VisitNo), new System.Data.SqlClient.SqlParameter("@HospitalID", HospitalID));
                    // A visit number that matches no rows, or more than one row, leaves
                    // RegistStatus empty.
                    if (dt.Rows.Count == 1)
                    {
                        RegistStatus = dt.Rows[0]["RegistStatus"].ToString();
                    }
                    context.Response.Write(RegistStatus);
                }
                catch (Exception ex)
                {
                    // Writes the whole exception through ToString, including its type and stack
                    // trace, instead of the '$' split, and this branch logs nothing.
                    context.Response.Write(ex);
                }
            }
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request
                // instead of reusing one.
                return false;
            }
        }
    }
}
