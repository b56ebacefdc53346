/*
 * Maintains visit templates for the logged-in doctor. It lists the templates the doctor can see,
 * loads one into the edit form, and hands edit and delete actions to client script. Page_Load
 * copies the hospital, department and worker IDs from the session into fields, rebinds the grid on
 * every request, and refreshes hidden fields for the client, including a template number taken
 * from the master table. btnSave and btnAdd first run client functions, and their server click
 * handlers do nothing. Paging uses hidPageIndex to choose between the plain list and the last
 * query.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Caching;
using System.Web.Security;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using BLL;
using BLL.oDoct;

namespace Web.oDOCT
{
    public partial class oDoct_Visit_Templet_Admin : System.Web.UI.Page
    {
        /// <summary>
        /// Detail table rows built when a template is opened for editing. The field is public so
        /// the page markup can read it.
        /// </summary>
        public string strTempRow = "";
        private string sesHID = "";
        private string DeptID = "";
        private string AccountID = "";
        /// <summary>
        /// These filter lists are instance fields, so each request starts them empty. A second bind
        /// within the same request appends its conditions to the same list again.
        /// </summary>
        ArrayList Arr = new ArrayList();
        ArrayList Aup = new ArrayList();
        ArrayList Aquery = new ArrayList();
        ArrayList ADel = new ArrayList();
        private DataSet ds;
        private DataTable dt;

        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();

            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Visit_Templet_Admin));
            // If any of the three session keys is missing, a script that alerts and closes the
            // window is written. The rest of the load still runs with empty IDs.
            if (Session["HospitalID"] == null || Session["WorkerID"] == null || Session["DeptID"] == null)
            {
                HttpContext.Current.Response.Write("<script>alert('你长时间没有登录，请重新登录！');top.close();</script>");
            }
            else
            {
                this.sesHID = Session["HospitalID"].ToString();
                this.DeptID = Session["DeptID"].ToString();
                this.AccountID = Session["WorkerID"].ToString();
            }

            TitleTool1.Add("就诊模板维护", "alert('这是就诊模板维护页面！');");
            // Returning the client function's result lets that function cancel the postback by
            // returning false.
            btnSave.Attributes.Add("onClick", "javascript:return Insert_Visit_Templet()");
            btnAdd.Attributes.Add("onClick", "javascript:return  AddData()");
            if (!IsPostBack)
            {
                Drp_ClininCode_Class_Bind();
                hid_AddOrUpdate.Value = "Add";
            }
            // This runs before any event handler, so handlers that rebind later replace this
            // binding.
            GridViewDATABind();
            hidHospitalID.Value = sesHID;
            hidTempletNo.Value = BLL.oDoct.oDoct_Templet_Admin.GetTempletNoFromMaster(sesHID);
            hidAccountID.Value = AccountID;
            hidDeptCode.Value = DeptID;
            btnSave.Visible = true;
        }

        protected void GridViewDATABind()
        {
            this.Arr.Add("HospitalID='" + sesHID + "'");
            // Visible templates are the doctor's own, hospital-wide ones with no doctor and no
            // department, or those of the doctor's department.
            this.Arr.Add("( doctor='" + AccountID + "' OR (doctor='' And DeptCode='') Or( DeptCode='" + DeptID + "' ) )");
            ds = this.Get_VisitTemplet_Master(Arr);
            GriDViewVisitTemplet.DataSource = ds.Tables[0].DefaultView;
            GriDViewVisitTemplet.DataBind();
            this.GriDViewVisitTemplet.Visible = true;
        }
        protected void GriDViewVisitTemplet_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            this.GriDViewVisitTemplet.PageIndex = e.NewPageIndex;
            // btnQuery sets hidPageIndex to "QueryClick", so later paging keeps the query filters.
            // An empty value means the plain list.
            if (hidPageIndex.Value == null || hidPageIndex.Value == "")
            {
                GridViewDATABind();
            }
            else
            {
                QueryGridViewDB();
            }
        }
        protected void ImgBEdit_Command(object sender, CommandEventArgs e)
        {
            this.hidTempletNoUpOrDelData.Value = e.CommandArgument.ToString();
            this.Aup.Add("HospitalID='" + sesHID + "'");
            this.Aup.Add("TempletNo='" + e.CommandArgument.ToString() + "'");
            ds = this.Get_VisitTemplet_Master(Aup);
            // Expects the lookup to return at least one row, and the first row fills the form.
            this.txtTempletMx.Text = ds.Tables[0].Rows[0]["TempletName"].ToString();
            this.txtClinic.Text = ds.Tables[0].Rows[0]["DiagName"].ToString();
            this.hid_DiagnosisCode.Value = ds.Tables[0].Rows[0]["DiagCode"].ToString();
            // The scope comes from the row. No department and no doctor is 'ALL', a doctor only is
            // 'Person', and a department only is 'Dept'. When both are set, no scope script is
            // registered.
            if (ds.Tables[0].Rows[0]["DeptCode"].ToString() == "" && ds.Tables[0].Rows[0]["Doctor"].ToString() == "")
            {
                Page.RegisterStartupScript("跳转", "<script> AddtextToHidAct('ALL');</script>");
            }
            if (ds.Tables[0].Rows[0]["DeptCode"].ToString() == "" && ds.Tables[0].Rows[0]["Doctor"].ToString() != "")
            {
                Page.RegisterStartupScript("跳转", "<script> AddtextToHidAct('Person');</script>");
            }
            if (ds.Tables[0].Rows[0]["DeptCode"].ToString() != "" && ds.Tables[0].Rows[0]["Doctor"].ToString() == "")
            {
                Page.RegisterStartupScript("跳转", "<script> AddtextToHidAct('Dept');</script>");
            }
            this.txtPhonecticCode.Text = ds.Tables[0].Rows[0]["PhoneticCode"].ToString();
            this.txtWangCode.Text = ds.Tables[0].Rows[0]["WangCode"].ToString();
            // Aup still holds the hospital and template conditions, so the detail query uses the
            // same filter.
            this.strTempRow = this.Get_VisitTemplet_Detail(Aup);
            // hid_AddOrUpdate is set to "Add" on first load and switches to "Update" here.
            Page.RegisterStartupScript("js", "<script> Edit_Sub_No();</script>");
            btnSave.Visible = true;
            hid_AddOrUpdate.Value = "Update";
        }

        protected void ImgBDel_Command(object sender, CommandEventArgs e)
        {
            this.hidTempletNoUpOrDelData.Value = e.CommandArgument.ToString();
            btnSave.Visible = true;
            // The server only records the template number in hidTempletNoUpOrDelData. The client
            // function Delete_Visit_Templet, run on page load, does the rest.
            Page.RegisterStartupScript("跳转", "<script> Delete_Visit_Templet();</script>");
        }

        private DataSet Get_VisitTemplet_Master(ArrayList AL)
        {
            return oDoct_Templet_Admin.GetData_VisitTemplet_Master(AL);
        }

        private string Get_VisitTemplet_Detail(ArrayList AL)
        {
            // Rows are built into a local variable that hides the field of the same name; the
            // caller assigns the result to the field.
            string strTempRow = "";
            ds = oDoct_Templet_Admin.GetData_FromDetail_ForTemplet(AL);
            dt = ds.Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string TSNo = dt.Rows[i]["TSNo"].ToString();
                string TSClass = dt.Rows[i]["TSClass"].ToString();
                string STSClass = dt.Rows[i]["STSClass"].ToString();
                string TSTempletNo = dt.Rows[i]["TSTempletNo"].ToString();
                string TempletName = dt.Rows[i]["TempletName"].ToString();
                string Editimgbtn = "<img id='btn_Change' onclick='Edit()'" +
                                        "alt='点击修改此行信息' src='../Image/Gridbutton/dot_6.gif'  style='cursor:hand'></img>";

                string Delimgbtn = "<img id='btn_Delete' onclick='DeleteTable()' " +
                                        "alt='点击删除此行信息' src='../Image/Gridbutton/delete.gif'  style='cursor:hand'/>";

                // Each row keeps STSClass in a submitData attribute, and every cell value is
                // HTML-encoded. The delete image goes in the label with dir 'Updatelal' and the
                // edit image in 'Deletelab'.
                strTempRow = strTempRow + "<tr submitData='" + HttpUtility.HtmlEncode(STSClass) + "'><td >" + HttpUtility.HtmlEncode(TSNo) + "</td>"
                    + "<td>" + HttpUtility.HtmlEncode(TSClass) + "</td>"
                    + "<td>" + HttpUtility.HtmlEncode(TSTempletNo) + "</td>"
                    + "<td><span>" + HttpUtility.HtmlEncode(TempletName) + "</span></td>"
                    + "<td><label dir='Updatelal'>" + Delimgbtn + "</label></td>"
                    + "<td><label dir='Deletelab'>" + Editimgbtn + "</label></td></tr>";

            }
            return strTempRow;
        }

        protected void btnReset_Click(object sender, EventArgs e)
        {
            this.txtTempletMx.Text = "";
            this.txtClinic.Text = "";
            this.txtPhonecticCode.Text = "";
            this.txtWangCode.Text = "";
            this.GridViewDATABind();
        }
        protected void btnQuery_Click(object sender, EventArgs e)
        {
            this.QueryGridViewDB();
            hidPageIndex.Value = "QueryClick";
        }
        protected void btnSave_Click(object sender, EventArgs e)
        {

        }
        protected void btnAdd_Click(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Option values are "", 1, 2, 3 and 9, with the diagnosis entry using 9 rather than 4.
        /// </summary>
        protected void Drp_ClininCode_Class_Bind()
        {
            ListItem LC_0 = new ListItem("=请选择=", "");
            ListItem LC_1 = new ListItem("药品", "1");
            ListItem LC_2 = new ListItem("诊疗项目", "2");
            ListItem LC_3 = new ListItem("病历", "3");
            ListItem LC_4 = new ListItem("诊断", "9");
            DrpZCClass.Items.Insert(0, LC_0);
            DrpZCClass.Items.Insert(1, LC_1);
            DrpZCClass.Items.Insert(2, LC_2);
            DrpZCClass.Items.Insert(3, LC_3);
            DrpZCClass.Items.Insert(4, LC_4);
        }

        protected void QueryGridViewDB()
        {

            Aquery.Add("HospitalID='" + sesHID + "'");
            Aquery.Add("( doctor='" + AccountID + "' OR (doctor='' And DeptCode='') Or( DeptCode='" + DeptID + "' ) )");
            if (txtTempletMx.Text != "")
            {
                // No wildcards are added, so LIKE matches the typed name exactly unless the user
                // types % or _ themselves.
                Aquery.Add("TempletName LIKE '" + this.txtTempletMx.Text.Trim().Replace("'", "''") + "'");
            }
            if (txtClinic.Text != "")
            {
                // Uses the diagnosis code in hid_DiagnosisCode when it is set, and falls back to
                // the typed text when it is empty.
                Aquery.Add("DiagCode = '" + (this.hid_DiagnosisCode.Value != "" ? this.hid_DiagnosisCode.Value : this.txtClinic.Text.Trim()).Replace("'", "''") + "'");
            }
            // CheckAct narrows the scope further: Person means this doctor with no department,
            // Dept means this department with no doctor, and ALL means neither. Any other value
            // adds no condition.
            if (this.CheckAct.Value == "Person")
            {
                Aquery.Add("DeptCode = ''");
                Aquery.Add("Doctor = '" + this.AccountID + "'");
            }
            if (this.CheckAct.Value == "Dept")
            {
                Aquery.Add("DeptCode = '" + DeptID + "'");
                Aquery.Add("Doctor = ''");
            }
            if (this.CheckAct.Value == "ALL")
            {
                Aquery.Add("DeptCode = ''");
                Aquery.Add("Doctor = ''");
            }
            ds = this.Get_VisitTemplet_Master(Aquery);
            GriDViewVisitTemplet.DataSource = ds.Tables[0].DefaultView;
            GriDViewVisitTemplet.DataBind();
            GriDViewVisitTemplet.Visible = true;
        }

        protected void GriDViewVisitTemplet_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            ImageButton btn = e.Row.FindControl("ImgBDel") as ImageButton;
            if (btn != null)
            {
                // Only rows holding an ImgBDel button get handlers, and the last cell is skipped.
                // Cell 8 calls TR_ondblclick('1'), and every other cell calls TR_ondblclick('2').
                for (int i = 0; i < e.Row.Cells.Count - 1; i++)
                {
                    if (i == 8)
                    {
                        e.Row.Cells[i].Attributes.Add("onclick", "TR_ondblclick('1')");
                    }
                    else
                    {
                        e.Row.Cells[i].Attributes.Add("onclick", "TR_ondblclick('2')");
                    }
                    e.Row.Cells[i].Style.Value = "cursor:hand";
                    e.Row.Cells[i].ToolTip = "点击行即可查看模板明细信息！";
                }
            }
        }

        /// <summary>
        /// Filters detail rows by template number and the session hospital, with a null number
        /// treated as "". The local Arr hides the field of the same name.
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public DataTable GetData_Detail(string str_TempletNo, string Hid)
        {
            ArrayList Arr = new ArrayList();
            Arr.Add("TempletNo='" + (str_TempletNo ?? "").Replace("'", "''") + "'");
            Arr.Add("HospitalID='" + HttpContext.Current.Session["HospitalID"].ToString().Replace("'", "''") + "'");//只取本院（登录会话）的模板
            return BLL.oDoct.oDoct_Templet_Admin.GetData_FromDetail_ForTemplet(Arr).Tables[0];
        }
    }
}
