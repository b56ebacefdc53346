/*
 * Shows three paged grids of lab, exam and surgery requests for one visit, and exposes AjaxPro
 * methods that delete or cancel those requests. Page_Load takes the hospital ID from the session
 * and VisitNo and PatientID from the query string, and copies them into public fields and hidden
 * fields. When a visit number is present it rebinds all three grids on every request. The paging
 * handlers reuse those fields, so they depend on Page_Load having filled them earlier in the same
 * request. The Ajax methods replace the client's hospital ID with the session one, and the exam
 * and lab methods look up patient and admission IDs before calling the business layer.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Web.oDOCT
{
    public partial class oDoct_Apply : System.Web.UI.Page
    {
        /// <summary>
        /// Filled by Page_Load and read again by the paging handlers, which take no IDs of their
        /// own.
        /// </summary>
        public string strHospitalID = "";
        public string strVisitNo = "";
        public string strPatientID = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // The session check and no-cache headers come first; registering the type lets client
            // script call the members marked AjaxMethod.
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Apply));

            #region chekc session
            // With no hospital ID in the session, the response gets a script that alerts and
            // closes the top window, and the method stops so nothing below runs without an ID.
            if (Session["HospitalID"] == null)
            {
                Response.Write("<script>alert('您长时间没有登录，请重新登录！');top.close();</script>");
                return;
            }
            strHospitalID = Session["HospitalID"].ToString();
            hid_HospitalID.Value = strHospitalID;
            // A missing query value leaves the field as an empty string, which later decides
            // whether the grids are bound.
            if (Request.QueryString["VisitNo"] != null)
            {
                strVisitNo = Request.QueryString["VisitNo"].ToString();
                hid_VisitNo.Value = strVisitNo;
            }
            if (Request.QueryString["PatientID"] != null)
            {
                strPatientID = Request.QueryString["PatientID"].ToString();
                hid_PatientID.Value = strPatientID;
            }
            #endregion

            // This runs on postbacks too, so each request reloads the three lists; with no visit
            // number none of the grids is bound.
            if (strVisitNo != "")
            {
                //绑定检验申请信息
                BindgvLisInfo(strHospitalID, strVisitNo, strPatientID);
                //绑定检查申请信息
                BindgvExamInfo(strHospitalID, strVisitNo, strPatientID);

                //绑定手术申请信息
                gvSurgryInfoDataBind(strHospitalID, strVisitNo, strPatientID);
            }

            // Read only on first load, because the hidden field's value comes back with each
            // postback; if the parameter is absent it defaults to "0".
            if (!IsPostBack)
            {
                //读取参数“检查计费方式”
                Hashtable htPar = BLL.Admin.Parameter.getParameterInfo("oDOCT", "", hid_HospitalID.Value);
                hidsParameter.Value = htPar["检查计费方式"] == null ? "0" : htPar["检查计费方式"].ToString();
            }

        }

        //检验列表
        private void BindgvLisInfo(string strHospitalID, string strVisitNo, string strPatientID)
        {
            DataTable dt = BLL.oDoct.oDoct_Apply.GetLisInfo(strHospitalID, strVisitNo, strPatientID);
            // A null or empty result binds null, so the grid shows no rows instead of keeping
            // earlier ones.
            if (dt != null && dt.Rows.Count > 0)
            {
                gvLisInfo.DataSource = dt;
                gvLisInfo.DataBind();
            }
            else
            {
                gvLisInfo.DataSource = null;
                gvLisInfo.DataBind();
            }

        }

        /// <summary>
        /// 页码改变事件
        /// </summary>
        protected void gvLisInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new page index must be set before rebinding, and the rows are fetched again
            // rather than cached.
            gvLisInfo.PageIndex = e.NewPageIndex;
            BindgvLisInfo(strHospitalID, strVisitNo, strPatientID);
        }

        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public bool DelLisInfo(string strLisNo, string strHospitalID, string sParameter)
        {
            // The session hospital replaces whatever the client sent; the result is whatever
            // Delete_LAB reports.
            strHospitalID = Session["HospitalID"].ToString();   //医院取登录者的，不取客户端所传
            return BLL.oDOCTBLL.ExamLis_Apply.Delete_LAB(strLisNo, strHospitalID, "oDOCT");
        }

        /// <summary>
        /// 页码改变事件
        /// </summary>
        protected void gvExamInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gvExamInfo.PageIndex = e.NewPageIndex;
            BindgvExamInfo(strHospitalID, strVisitNo, strPatientID);
        }

        //检查列表
        private void BindgvExamInfo(string strHospitalID, string strVisitNo, string strPatientID)
        {
            DataTable dt = BLL.oDoct.oDoct_Apply.GetExamInfo(strHospitalID, strVisitNo, strPatientID);
            if (dt != null && dt.Rows.Count > 0)
            {
                gvExamInfo.DataSource = dt;
                gvExamInfo.DataBind();
            }
            else
            {
                gvExamInfo.DataSource = null;
                gvExamInfo.DataBind();
            }

        }


        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public bool DelExamInfo(string strExamNo, string strHospitalID, string sParameter)
        {
            strHospitalID = Session["HospitalID"].ToString();   //医院取登录者的，不取客户端所传
            //步骤：1.先查询出医嘱号、医嘱子号，根据医嘱号查询出医嘱状态
            //      2.依次往检查申请表和医嘱表（若已经不在医嘱表则需转入到转储表）
            ArrayList strSqlParaList = new ArrayList();
            // Each condition is a SQL fragment; SqlText doubles single quotes in the values that
            // pass through it.
            strSqlParaList.Add("a.ExamNo='" + SqlText(strExamNo) + "'");
            strSqlParaList.Add("a.HospitalID='" + SqlText(strHospitalID) + "'");
            DataTable dt = BLL.oDOCTBLL.ExamLis_Apply.Get_ExamApply(strSqlParaList);
            string PatientID = "";
            string AdmissionID = "";
            string strOrderNo = "";//医嘱号
            string strOrderSubNo = "";//医嘱子号
            string strOrderStatus = "";//医嘱状态
            string strRecipeID = "";//诊疗单号
            string strVisitNo = "";//诊疗号
            // Only the first matching row is used; with no match every ID stays empty and is
            // passed on that way.
            if (dt != null && dt.Rows.Count > 0)
            {
                PatientID = dt.Rows[0]["病人ID"].ToString();
                AdmissionID = dt.Rows[0]["住院ID"].ToString();
                strOrderNo = dt.Rows[0]["医嘱号"].ToString();
                strOrderSubNo = dt.Rows[0]["医嘱子号"].ToString();
                strRecipeID = dt.Rows[0]["处方号"].ToString();
                strVisitNo = dt.Rows[0]["就诊号"].ToString();
            }
            //判断医嘱状态
            if (strOrderNo != "" && strOrderSubNo != "")
            {
                // The list is cleared and reused for the order lookup, which runs only when both
                // order number and sub-number were found; otherwise the status stays empty.
                strSqlParaList.Clear();
                strSqlParaList.Add("a.PatientID='" + PatientID + "'");
                strSqlParaList.Add("a.AdmissionID='" + AdmissionID + "'");
                strSqlParaList.Add("a.OrderNo='" + strOrderNo + "'");
                strSqlParaList.Add("a.OrderSubNo='" + strOrderSubNo + "'");
                strSqlParaList.Add("a.HospitalID='" + SqlText(strHospitalID) + "'");
                dt = BLL.oDOCTBLL.ExamLis_Apply.Get_Order_Doctor(strSqlParaList);
                if (dt != null && dt.Rows.Count > 0)
                {
                    strOrderStatus = dt.Rows[0]["OrderStatus"].ToString();
                }
            }
            // Delete_Exam receives every looked-up value, including empty ones when a lookup found
            // nothing.
            return BLL.oDOCTBLL.ExamLis_Apply.Delete_Exam(strExamNo, strHospitalID, PatientID, AdmissionID, "oDOCT", strOrderStatus, strRecipeID, strVisitNo, strOrderNo, strOrderSubNo);
        }
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public bool CancelExam(string strExamNo, string strHospitalID, string sParameter)
        {
            strHospitalID = Session["HospitalID"].ToString();   //医院取登录者的，不取客户端所传
            //步骤：1.先查询出病人ID与住院ID
            //      2.撤销检查申请
            ArrayList strSqlParaList = new ArrayList();
            strSqlParaList.Add("a.ExamNo='" + SqlText(strExamNo) + "'");
            strSqlParaList.Add("a.HospitalID='" + SqlText(strHospitalID) + "'");
            DataTable dt = BLL.oDOCTBLL.ExamLis_Apply.Get_ExamApply(strSqlParaList);
            string PatientID = "";
            string AdmissionID = "";
            if (dt != null && dt.Rows.Count > 0)
            {
                PatientID = dt.Rows[0]["病人ID"].ToString();
                AdmissionID = dt.Rows[0]["住院ID"].ToString();
            }
            // sParameter is passed through unchanged, and the session worker ID is sent as the
            // operator.
            return BLL.oDOCTBLL.ExamLis_Apply.CancelExam(strExamNo, PatientID, AdmissionID, sParameter, strHospitalID, Session["WorkerID"].ToString(), "oDOCT");
        }

        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public bool CancelLAB(string strLisNo, string strHospitalID, string sParameter)
        {
            strHospitalID = Session["HospitalID"].ToString();   //医院取登录者的，不取客户端所传
            //步骤：1.先查询出病人ID与住院ID
            //      2.撤销检验申请

            string PatientID = "";
            string AdmissionID = "";
            ArrayList strSqlParaList = new ArrayList();
            // The lab request is looked up by its number and hospital, the same way CancelExam
            // looks up exam requests.
            strSqlParaList.Add("a.LisNo='" + SqlText(strLisNo) + "'");
            strSqlParaList.Add("a.HospitalID='" + SqlText(strHospitalID) + "'");
            DataTable dt = BLL.oDOCTBLL.ExamLis_Apply.Get_LABApply(strSqlParaList);
            if (dt != null && dt.Rows.Count > 0)
            {
                PatientID = dt.Rows[0]["病人ID"].ToString();
                AdmissionID = dt.Rows[0]["住院ID"].ToString();
            }
            // As with exams, empty patient and admission IDs are passed on when no lab request row
            // matched.
            return BLL.oDOCTBLL.ExamLis_Apply.CancelLAB(strLisNo, PatientID, AdmissionID, sParameter, strHospitalID, Session["WorkerID"].ToString(), "oDOCT");
        }

        //手术列表
        protected void gvSurgryInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // This follows the same pattern as the other grids: set the page, then fetch and bind
            // again.
            gvSurgryInfo.PageIndex = e.NewPageIndex;
            gvSurgryInfoDataBind(strHospitalID, strVisitNo, strPatientID);
        }

        private void gvSurgryInfoDataBind(string strHospitalID, string strVisitNo, string strPatientID)
        {
            DataTable dt = BLL.oDoct.oDoct_Apply.GetSurgryInfo(strHospitalID, strVisitNo, strPatientID);
            // An empty or null result binds null so the surgery grid is cleared.
            if (dt != null && dt.Rows.Count > 0)
            {
                gvSurgryInfo.DataSource = dt;
                gvSurgryInfo.DataBind();
            }
            else
            {
                gvSurgryInfo.DataSource = null;
                gvSurgryInfo.DataBind();
            }

        }

        /// <summary>
        /// 删除手术
        /// </summary>
        /// <param name="strPatientID">病人编号</param>
        /// <param name="strAdmissionID">住院编号</param>
        /// <param name="strVisitNo">就诊号</param>
        /// <param name="strApplyID">手术申请编号</param>
        /// <param name="strHospitalID">医院编号（取登录者的）</param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public bool DeleteOperation(string strPatientID, string strAdmissionID, string strVisitNo,
            string strApplyID, string strHospitalID)
        {
            strHospitalID = Session["HospitalID"].ToString();   //医院取登录者的，不取客户端所传
            // Only the hospital ID is taken from the session; the patient, admission, visit and
            // apply IDs come from the client as given.
            return BLL.oDOCTBLL.ExamLis_Apply.boolDeleteOperation(strPatientID, strAdmissionID,
            strVisitNo, strApplyID, strHospitalID);
        }

        private static string SqlText(string value)
        {
            // Doubles each single quote so the value fits inside a quoted SQL literal; for
            // example, O'Neil becomes O''Neil, and null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
