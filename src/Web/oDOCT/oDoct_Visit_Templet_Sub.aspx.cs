/*
 * Lets a user search visit templates and pick some of them. Page_Load takes the hospital,
 * department and account from the session. The query and paging handlers both rebuild the
 * condition list through GridViewDataBind and bind the grid. The OK button stores the checked
 * rows' template numbers in hidReturnMainNO, and a row command stores one encoded template number
 * and starts a client script.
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
using BLL.oDoct;
using DAL;

namespace Web.oDOCT
{
    public partial class oDoct_Visit_Templet_Sub : System.Web.UI.Page
    {
        public string strTempRow = "";
        private string sesHID = "";
        private string DeptID = "";
        private string AccountID = "";
        /// <summary>
        /// The page object is new on each request, so this list starts empty every time and
        /// conditions do not pile up across postbacks.
        /// </summary>
        private ArrayList Arr = new ArrayList();
        private ArrayList Aup = new ArrayList();
        private ArrayList ADel = new ArrayList();
        private DataSet ds;
        private DataTable dt;

        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();

            // If any of the three keys is missing, a script alert is written. The return leaves
            // only Page_Load, so the rest of the page lifecycle still runs with empty fields.
            if (Session["HospitalID"] == null || Session["AccountID"] == null || Session["DeptID"] == null)
            {
                Response.Write("<script>alert('你长时间没有登录，请重新登录！');top.close();</script>");
                return;
            }

            sesHID = Session["HospitalID"].ToString();
            DeptID = Session["DeptID"].ToString();
            AccountID = Session["AccountID"].ToString();
        }

        /// <summary>
        /// 分页
        /// </summary>
        protected void TempletGridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The grid keeps no data between requests, so paging has to query and bind again.
            TempletGridView.PageIndex = e.NewPageIndex;
            GridViewDataBind();
        }

        /// <summary>
        /// Joins the template number in cell 1 of each checked row, each followed by "|". Two
        /// checked rows A and B give "A|B|"; no checked rows give "".
        /// </summary>
        public string returnTempletDetail()
        {
            string str_rv = "";
            int countRow = TempletGridView.Rows.Count;
            for (int i = 0; i < countRow; i++)
            {
                CheckBox chk = (CheckBox)TempletGridView.Rows[i].FindControl("cb_item");
                if (chk.Checked == true)
                {
                    str_rv = str_rv + TempletGridView.Rows[i].Cells[1].Text;  //返回模板单号
                    str_rv = str_rv + "|";  
                }
            }
            return str_rv;
        }

        /// <summary>
        /// 查询
        /// </summary>

        private DataSet Get_VisitTemplet_Master(ArrayList AL)
        {
            return oDoct_Templet_Admin.GetData_VisitTemplet_Master(AL);
        }

        protected void btnQuery_Click(object sender, EventArgs e)
        {
            GridViewDataBind();
        }

        protected void GridViewDataBind()
        {
            // The hospital condition is always added. The name is matched exactly, and the person,
            // department and common-template filters are each added only when their radio button
            // is checked.
            Arr.Add("HospitalID='" + sesHID + "'");
            if (txtTempletName.Text != null && txtTempletName.Text != "") Arr.Add("TempletName='" + txtTempletName.Text.Replace("'", "''") + "'");

            if (chkPerson.Checked == true) Arr.Add("Doctor='" + AccountID + "'");

            if (chkDept.Checked == true) Arr.Add("DeptCode='" + DeptID + "'");

            if (chkAll.Checked == true) Arr.Add("( Doctor='' AND DeptCode='')");

            ds = Get_VisitTemplet_Master(Arr);
            TempletGridView.DataSource = ds.Tables[0].DefaultView;
            TempletGridView.DataBind();
            TempletGridView.Visible = true;
        }

        protected void btnSelOK_Click(object sender, EventArgs e)
        {
            hidReturnMainNO.Value = returnTempletDetail();
        }

        protected void ReturnRegistOperator_ShowModel(object sender, CommandEventArgs e)
        {
            // The template number is URL-encoded so client script can put it into a URL.
            hidTempletNO.Value = Server.UrlEncode(e.CommandArgument.ToString());
            Page.RegisterStartupScript("跳转", "<script> OpenZCMXSel();</script>");
        }
    }
}
