/*
 * Shows the detail rows of one template in a grid that can be paged and sorted. Page_Load checks
 * the session and reads TempletNo, TempletName and TabFlag from the query string. TabFlag "1"
 * selects drug-template detail and any other value selects clinic-template detail. The sort column
 * and direction are kept in ViewState, so they survive postbacks. Because Page_Load fills the
 * fields and rebinds on every request, and it runs before the grid's postback events, the paging
 * and sorting handlers can rebind with the same values.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using log4net;

using HisControl;
using DAL;
using BLL.oDoct;

namespace Web.oDOCT
{
    public partial class oDoct_Drug_TemplateDetail : System.Web.UI.Page
    {
        /// <summary>
        /// Filled from the session on each load. It stays empty when any of the three query values
        /// is missing.
        /// </summary>
        private string HospitalID = "";
        private string TempletNo = "";
        private string TempletName = "";
        private string TabFlag = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            // When the session has no hospital, the page writes a script that alerts the user to
            // log in again and closes the top window. The rest of Page_Load still runs after this.
            if (Session["HospitalID"] == null)
            {
                Response.Write("<script>alert('您长时间未登录，请重新登陆！');top.close();</script>");
            }
            // All three query values must be present. If any one is absent, nothing is bound and
            // the grid is left as the markup defines it.
            if (Request.QueryString["TempletNo"] != null && Request.QueryString["TempletName"] != null && Request.QueryString["TabFlag"] != null)
            {
                HospitalID = Session["HospitalID"].ToString();
                TempletNo = Request.QueryString["TempletNo"].ToString();
                TempletName = Request.QueryString["TempletName"].ToString();
                TabFlag = Request.QueryString["TabFlag"].ToString();

                // The template name comes from the URL, so it is HTML-encoded before it is shown
                // in the label.
                Label1.Text = HttpUtility.HtmlEncode(TempletName);
                if (TabFlag == "1")
                {
                    Title = "药品模板明细";
                }
                else
                {
                    Title = "诊疗模板明细";
                }
                gvInfoDataBind(HospitalID, TempletNo, TabFlag);
            }
        }
        private void gvInfoDataBind(string HospitalID, string TempletNo, string TabFlag)
        {
            DataTable dt = new DataTable();
            if (TabFlag == "1")
            {
                dt = oDoct_Template.Get_DrugTemplate_Detail(HospitalID, TempletNo);
            }
            else
            {
                dt = oDoct_Template.Get_ClinicTemplate_Detail(HospitalID, TempletNo);
            }
            // A null or empty result binds the grid to null, which clears any rows shown earlier.
            if (dt != null && dt.Rows.Count > 0)
            {
                DataView dv;
                dv = dt.DefaultView;

                if (this.ViewState["SortExpression"] != null)
                {
                    // The stored column and direction are joined into one DataView sort string.
                    // For example, column "Price" with direction "desc" gives "Price desc".
                    String sortExpression = this.ViewState["SortExpression"].ToString() + " " + this.ViewState["SortDirection"].ToString();
                    dv.Sort = sortExpression;
                }
                gvInfo.DataSource = dv;
                gvInfo.DataBind();
            }
            else
            {
                gvInfo.DataSource = null;
                gvInfo.DataBind();
            }
        }

        protected void gvInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gvInfo.PageIndex = e.NewPageIndex;
            gvInfoDataBind(HospitalID, TempletNo, TabFlag);
        }

        /// <summary>
        /// The direction toggles on every sort click, whichever column is clicked. The first click
        /// sorts ascending, the next descending, and so on, even if the second click is on a
        /// different column.
        /// </summary>
        protected void gvInfo_Sorting(object sender, GridViewSortEventArgs e)
        {
            this.ViewState["SortExpression"] = e.SortExpression;
            if (this.ViewState["SortDirection"] == null)
            {
                this.ViewState["SortDirection"] = "asc";
            }
            else
            {
                if (this.ViewState["SortDirection"].ToString() == "asc")
                {
                    this.ViewState["SortDirection"] = "desc";
                }
                else
                {
                    this.ViewState["SortDirection"] = "asc";
                }
            }
            gvInfoDataBind(HospitalID, TempletNo, TabFlag);
        }

    }
}
