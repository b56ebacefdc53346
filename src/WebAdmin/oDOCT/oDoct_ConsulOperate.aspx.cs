/*
 * Builds the list of consultation requests for one visit, raised by the logged-in doctor and their
 * department, as HTML table rows in the public string strConsultation, and fills a doctor
 * drop-down. Page_Load reads the hospital and worker IDs from the session and VisitNo from the
 * query string. On first load only, it sets the drop-down selection, binds the worker list and
 * builds the rows. An AjaxPro method returns the medical-record keys the current doctor has in use
 * for the visit, joined with "、".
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
    public partial class oDoct_ConsulOperate : System.Web.UI.Page
    {
        public string sesHID = "";
        public string strConsultation = "";
        public string sVisitNo = "";
        public string WorkerID = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_ConsulOperate));

            sesHID = Session["HospitalID"].ToString();
            hidHospitalID.Value = sesHID;
            WorkerID = Session["WorkerID"].ToString();
            if (Request.QueryString["VisitNo"] != null)
            {
                sVisitNo = Request.QueryString["VisitNo"].ToString();
            }
            if (!IsPostBack)
            {
                // The selection is assigned before the list is bound; the list control keeps the
                // value and applies it once DataBind adds the items.
                ddlRequiredDoctor.SelectedValue = WorkerID;
                BindG_B_Worker();
                Bind_oDoct_Consultation();
            }
        }

        /// <summary>
        /// 绑定病人申请会诊信息
        /// </summary>
        protected void Bind_oDoct_Consultation()
        {
            ArrayList strSqlParaList = new ArrayList();
            // The visit number comes from the query string and goes through SqlText; the
            // department, doctor and hospital values come from the session.
            strSqlParaList.Add("con.VisitNo='" + SqlText(sVisitNo) + "'");
            strSqlParaList.Add("con.RequiredDept ='" + Session["DeptID"] + "'");
            strSqlParaList.Add("con.RequiredDoctor ='" + Session["WorkerID"] + "'");
            strSqlParaList.Add("con.HospitalID ='" + sesHID + "'");
            DataTable dt =BLL.oDoct.oDoct_Consultation_Main.oDoct_Consultation_GetInfo(strSqlParaList);
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each empty column becomes &nbsp; so the cell still renders, and non-empty
                    // text is HTML-encoded before it goes into the markup.
                    string VisitNo = dt.Rows[i]["VisitNo"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["VisitNo"].ToString());
                    string RequiredDept = dt.Rows[i]["RequiredDept"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["RequiredDept"].ToString());
                    string DeptName = dt.Rows[i]["DeptName"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["DeptName"].ToString());
                    string TitleName = dt.Rows[i]["TitleName"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["TitleName"].ToString());
                    string ApplyDate = dt.Rows[i]["ApplyDate"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["ApplyDate"].ToString());
                    string ConsultRspFlag = dt.Rows[i]["ConsultRspFlag"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["ConsultRspFlag"].ToString());
                    string DoctorName = dt.Rows[i]["Name"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["Name"].ToString());
                    string ConsultFlag = dt.Rows[i]["ConsultFlag"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["ConsultFlag"].ToString());
                    string ConsultDate = dt.Rows[i]["ConsultDate"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["ConsultDate"].ToString());
                    string Memo = dt.Rows[i]["Memo"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["Memo"].ToString());
                    string Revert = "";
                    // A consultation already marked done gets a disabled reply button; any other
                    // flag gets an active one that calls the client Revert function.
                    if (ConsultFlag == "已会诊")
                    {
                        Revert = "<input type='button' id='btn_Change' value='回复' onclick='Revert();' disabled='true'/>";
                    }
                    else
                    {
                        Revert = "<input type='button' id='btn_Change' value='回复' onclick='Revert();'/>";
                    }
                    string RequiredDoctor = dt.Rows[i]["RequiredDoctor"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["RequiredDoctor"].ToString());
                    // Appends one row per record; the visit number, department ID and required
                    // doctor sit in cells hidden with display:none, present in the markup but not
                    // shown.
                    strConsultation += "<tr align='center'><td>" + DeptName + "</td><td>" + TitleName + "</td><td>" + ApplyDate + "</td><td>" + ConsultRspFlag + "</td><td>"
                        + DoctorName + "</td><td>" + ConsultFlag + "</td><td>" + ConsultDate + "</td><td>" + Memo + "</td><td style='display: none'>"
                        + VisitNo + "</td><td style='display: none'>" + RequiredDept + "</td><td><label dir='ltr'>" + Revert + "</label></td><td style='display:none'><label dir='ltr'>" + RequiredDoctor + "</label></td></tr>";
                }
            }
        }

        protected void BindG_B_Worker()
        {
            ArrayList strSqlParaList = new ArrayList();
            strSqlParaList.Add("HospitalID='" + sesHID + "'");
            DataSet ds = BLL.Admin.Person.GetPersonInfo(strSqlParaList);
            // If the first table has no rows, the drop-down is left unbound and gets no
            // placeholder item.
            if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
            {
                this.ddlRequiredDoctor.DataSource = ds;
                this.ddlRequiredDoctor.DataTextField = "Name";
                this.ddlRequiredDoctor.DataValueField = "WorkerID";
                this.ddlRequiredDoctor.DataBind();
                // The placeholder is inserted after DataBind, because binding replaces the items
                // and would drop it.
                this.ddlRequiredDoctor.Items.Insert(0, new ListItem("请选择", ""));
            }
        }

        /// <summary>
        /// 根据医院编号、医生编号、就诊号，返回该医生在用的病历编号
        /// </summary>
        /// <param name="HospitalID">医院编号（取登录者的）</param>
        /// <param name="WorkerID">医生编号（取登录者的）</param>
        /// <param name="VisitNo">就诊号</param>
        /// <returns>以“、”分隔的病历编号</returns>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string GetUsedMrFile(string HospitalID,string WorkerID,string VisitNo)
        {
            // The client's hospital and worker values are replaced by the session ones before the
            // query is built.
            HospitalID = Session["HospitalID"].ToString();
            WorkerID = Session["WorkerID"].ToString();
            // Selects the keys of records in use (a null UsedState counts as 0) that this worker
            // has checked out for the visit, under fixed class and admission filters.
            string strSql = @"select MRKey1 from MR_File_Index where MrClass=2 and VisitNo='" + SqlText(VisitNo) + "' and isnull(UsedState,0)=1 and CheckoutID='" + SqlText(WorkerID) + "'  and AdmissionID =0 and HospitalID='" + SqlText(HospitalID) + "'";

            DataTable dt = DAL.CBase.myDataTable(strSql);
            // No rows gives an empty string, and this return also keeps the Substring below from
            // getting a length of -1.
            if (dt.Rows.Count == 0)
            {
                return "";
            }
            string MRKey = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            { 
                MRKey += dt.Rows[i]["MRKey1"] +"、";
            }
            // Drops the trailing separator; for example, keys 12 and 15 build "12、15、", which
            // becomes "12、15".
            return MRKey.Substring(0,MRKey.Length-1);
        }

        private static string SqlText(string value)
        {
            // Doubles single quotes so the value can sit inside the quoted literals above; null is
            // returned as null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
