/*
 * Shows and manages consultation requests for one patient visit. Page_Load reads the hospital,
 * department and worker IDs from the session and registers the class with AjaxPro so that its two
 * AjaxMethod members can be called from client script. On the first request it also fills the date
 * boxes, the department and title lists, and strConsultation, a string of HTML table rows for the
 * visit's requests. Deleting goes from oDoctConsultation_Delete through oDisp_station_Delete to
 * DataOper.DeleteTable, with a condition that keeps the delete to this hospital, doctor and
 * department.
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

using AjaxPro;
using DAL;
using BLL;

namespace Web.oDOCT
{
    /// <summary>
    /// 会诊申请
    /// </summary>
    public partial class oDoct_ConsulApplication : System.Web.UI.Page
    {
        /// <summary>
        /// Hospital ID copied from the session at the start of Page_Load; BindG_B_Dept and
        /// Bind_oDoct_Consultation put it into their conditions, so they must run after it is set.
        /// </summary>
        private string sesHID = "";
        /// <summary>
        /// HTML rows built by Bind_oDoct_Consultation. The page object is new on each request and
        /// the rows are built only when it is not a postback, so this field is empty on postbacks
        /// and when no rows match.
        /// </summary>
        public string strConsultation = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();

            sesHID = Session["HospitalID"].ToString();
            hidHospitalID.Value = sesHID;
            // Runs on every request, postbacks included, so client script can always reach the
            // AjaxMethod members of this class.
            Utility.RegisterTypeForAjax(typeof(oDoct_ConsulApplication));
            // VisitNo is optional. Without it, hidVisitNo keeps whatever value was posted back, or
            // empty, and the list is then filtered on that value.
            if (Request.QueryString["VisitNo"] != null)
            {
                hidVisitNo.Value = Request.QueryString["VisitNo"].ToString();
            }
            // First load only: both date boxes get today's date as a four-digit year, a two-digit
            // month and a two-digit day joined by dashes. The query string must carry PatientID at
            // this point.
            if (!IsPostBack)
            {
                txtRequiredDate.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
                txtApplyDate.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
                h_PaitentID.Value = Request.QueryString["PatientID"].ToString();
                BindG_B_Dept();
                BindG_S_Title();

                // Must come after hidVisitNo is set above, because the list is filtered by that
                // visit number.
                Bind_oDoct_Consultation();

            }
            // Set on every request, so the hidden fields always hold the current login's
            // department and worker.
            h_Dept.Value = Session["DeptID"].ToString();
            h_Doctor.Value = Session["WorkerID"].ToString();
        }

        /// <summary>
        /// Doubles each single quote so that a value stays inside a quoted SQL literal, for example
        /// a'b becomes a''b. Null becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Passes four condition fragments to oDoct_Consultation_GetInfoByDoctor2: this visit, the
        /// logged-in doctor, the logged-in department and the hospital. For each returned row it
        /// appends one table row to strConsultation. A null or empty table adds nothing.
        /// </summary>
        protected void Bind_oDoct_Consultation()
        {
            ArrayList arrTemp = new ArrayList();
            arrTemp.Add("con.VisitNo='" + EscapeSql(hidVisitNo.Value.Trim()) + "'");
            arrTemp.Add("x.Doctor='" + Session["WorkerID"] + "'");
            arrTemp.Add("x.Dept='" + Session["DeptID"] + "'");
            arrTemp.Add("con.HospitalID ='" + sesHID + "'");

            DataTable dt = BLL.oDoct.oDoct_Consultation_Main.oDoct_Consultation_GetInfoByDoctor2(arrTemp);
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each column is HTML-encoded before it goes into the markup. An empty value
                    // becomes &nbsp; so that the table cell still renders.
                    string DeptName = (dt.Rows[i]["DeptName"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["DeptName"].ToString());
                    string TitleName = (dt.Rows[i]["TitleName"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["TitleName"].ToString());
                    string Name = (dt.Rows[i]["Name"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["Name"].ToString());
                    string RequiredDate = (dt.Rows[i]["RequiredDate"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["RequiredDate"].ToString());
                    string ApplyDate = (dt.Rows[i]["ApplyDate"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["ApplyDate"].ToString());
                    string ConsultRspFlag = (dt.Rows[i]["ConsultRspFlag"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["ConsultRspFlag"].ToString());
                    string ConsultDoctor = (dt.Rows[i]["ConsultDoctor"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["ConsultDoctor"].ToString());
                    string ConsultFlag = (dt.Rows[i]["ConsultFlag"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["ConsultFlag"].ToString());
                    string ConsultDate = (dt.Rows[i]["ConsultDate"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["ConsultDate"].ToString());
                    string Memo = (dt.Rows[i]["Memo"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["Memo"].ToString());
                    string VisitNo = (dt.Rows[i]["VisitNo"].ToString() == "") ? "" : HttpUtility.HtmlEncode(dt.Rows[i]["VisitNo"].ToString());
                    string RequiredDept = (dt.Rows[i]["RequiredDept"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["RequiredDept"].ToString());
                    string RequiredTitle = (dt.Rows[i]["RequiredTitle"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["RequiredTitle"].ToString());
                    string RequiredDoctor = (dt.Rows[i]["RequiredDoctor"].ToString() == "") ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["RequiredDoctor"].ToString());
                    string strMdy = "";     //修改
                    string strDel = "";     //删除
                    // The comparison is made against the encoded status text. When it equals this
                    // consulted value, both buttons are rendered with disabled set, so that
                    // request cannot be edited or deleted from the list. Any other status,
                    // including an empty one, gets active buttons.
                    if (ConsultFlag == "已会诊")     //当会诊状态为已会诊时，不能进行修改，删除操作
                    {
                        strMdy = "<input type='button' id='btn_Change' value='修改' onclick='Edit();' disabled='true'/>";
                        strDel = "<input type='button' id='btnDel' value='删除' onclick='DelData() 'disabled='true'/>";
                    }
                    else
                    {
                        strMdy = "<input type='button' id='btn_Change' value='修改' onclick='Edit();'/>";
                        strDel = "<input type='button' id='btnDel' value='删除' onclick='DelData() '/>";
                    }
                    // Each row has eight visible cells, then five hidden cells (consult date,
                    // memo, required department, title and doctor), then the edit and delete
                    // button cells: fifteen in all.
                    strConsultation +=
                        "<tr align='center'><td>" +
                        DeptName +
                        "</td><td>" +
                        TitleName +
                        "</td><td>" +
                        Name +
                        "</td><td>" +
                        RequiredDate +
                        "</td><td>" +
                        ApplyDate +
                        "</td><td>" +
                        ConsultRspFlag +
                        "</td><td>" +
                        ConsultDoctor +
                        "</td><td>" +
                        ConsultFlag +
                        "</td><td style='display: none'>" +
                        ConsultDate +
                        "</td><td style='display: none'>" +
                        Memo +
                        "</td><td style='display: none'>" +
                        RequiredDept +
                        "</td><td style='display: none'>" +
                        RequiredTitle +
                        "</td><td style='display: none'>" +
                        RequiredDoctor +
                        "</td><td><label dir='ltr'>" +
                        strMdy +
                       "</label></td><td><label dir='ltr'>" +
                       strDel +
                       "</label></td></tr>";
                }
            }
        }

        /// <summary>
        /// 删除操作（只删本医生本科室就诊的、未会诊的申请，同列表所示）
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public bool oDoctConsultation_Delete(string VisitNo, string RequiredDept)
        {
            // Returns whatever oDisp_station_Delete returns. Its exceptions are not caught here,
            // so they reach the AJAX caller.
            bool bol = false;
            string tb = "oDoct_Consultation";
            // The single condition requires all of these: the visit number and department match,
            // the hospital is the session's, ConsultFlag is not '1' (null counts as '0', so
            // requests with no flag can be deleted), and the visit is registered to the session's
            // doctor and department.
            string[] strArr = new string[1] { "VisitNo='" + EscapeSql(VisitNo) + "' and RequiredDept='" + EscapeSql(RequiredDept) + "' and HospitalID='" + Session["HospitalID"].ToString() + "' and isnull(ConsultFlag,'0')<>'1'"
                + " and VisitNo in (select VisitNo from Regist_Visit where HospitalID='" + Session["HospitalID"] + "' and Doctor='" + Session["WorkerID"] + "' and Dept='" + Session["DeptID"] + "')" };
            if (oDisp_station_Delete(tb, strArr))
            {
                bol = true;
            }
            return bol;
        }


        /// <summary>
        /// 通过选择会诊科室获取会诊医生(通过会诊科室和领导小组职称查询改为直接查询医务人员信息表)
        /// </summary>
        /// <param name="DeptID">会诊科室</param>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public DataTable GetWorker_DeptID(string DeptID, string title, string HospitalID)
        {
            // Looks up people whose DeptIDBelongTo matches the chosen department. The title filter
            // is added only when title is not the empty string; a null title passes the check and
            // EscapeSql turns it into title=''.
            ArrayList arrTemp = new ArrayList();
            arrTemp.Add("DeptIDBelongTo='" + EscapeSql(DeptID) + "'");
            if (title != "")
            {
                arrTemp.Add("title='" + EscapeSql(title) + "'");
            }

            arrTemp.Add("HospitalID='" + Session["HospitalID"].ToString() + "'");    //医院取登录者的

            // Only the first table of the returned DataSet goes back to the AJAX caller.
            return BLL.Admin.Person.GetPersonInfo(arrTemp).Tables[0];
        }

        /// <summary>
        /// 绑定可会诊科室（门诊、急诊非平诊）
        /// </summary>
        protected void BindG_B_Dept()
        {
            // Departments are limited to ClinicFlag 1, 2 or 3 and OutInFlag 2 or 3, within the
            // session's hospital.
            ArrayList DeptArr = new ArrayList();
            DeptArr.Add("ClinicFlag in (1,2,3)");
            DeptArr.Add("OutInFlag in (2,3)");
            DeptArr.Add("HospitalID='" + sesHID + "'");

            DataTable dtDept = BLL.Admin.Dept.GetDeptInfo(DeptArr);
            // If the result is null or has no rows, the list is left unbound and gets no
            // placeholder item.
            if (dtDept != null)
            {
                if (dtDept.Rows.Count > 0)
                {
                    ddlRequiredDept.DataSource = dtDept;
                    ddlRequiredDept.DataTextField = "DeptName";
                    ddlRequiredDept.DataValueField = "DeptID";
                    ddlRequiredDept.DataBind();

                    // The placeholder is inserted after DataBind because binding replaces the item
                    // list. Its empty value means that nothing has been chosen.
                    ddlRequiredDept.Items.Insert(0, new ListItem("请选择", ""));
                }
            }
        }

        /// <summary>
        /// 绑定领导小组职称
        /// </summary>
        protected void BindG_S_Title()
        {
            DataSet Ds = BLL.Admin.Person.Get_G_S_Title();
            if (Ds.Tables[0] != null)
            {
                if (Ds.Tables[0].Rows.Count > 0)
                {
                    // The whole DataSet is bound; with no DataMember set, the list reads its first
                    // table, the same one checked above.
                    ddlRequiredTitle.DataSource = Ds;
                    ddlRequiredTitle.DataTextField = "TitleName";
                    ddlRequiredTitle.DataValueField = "TitleCode";
                    ddlRequiredTitle.DataBind();

                    ddlRequiredTitle.Items.Insert(0, new ListItem("请选择", ""));
                }
            }
        }

        /// <summary>
        /// Returns DataOper.DeleteTable's result. Any exception is rethrown as an
        /// ApplicationException whose message joins a fixed prefix, the original message, "$\n" and
        /// the inner exception's text, and the original exception is kept as the inner one.
        /// </summary>
        public static bool oDisp_station_Delete(string tb, string[] strArr)
        {
            try
            {
                return DataOper.DeleteTable(tb, strArr);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("中科友情提示：" + ex.Message + "$\n" + ex.InnerException, ex);
            }
        }
    }
}
