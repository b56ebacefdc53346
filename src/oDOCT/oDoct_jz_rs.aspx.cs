/*
 * Lists the visit records behind one statistics figure for one doctor, opened from the statistics
 * page links. First load turns the query-string values into filter conditions, keeps the list in
 * ViewState and hands it to Bind. Sorting and paging rebind from that stored list, so the filters
 * survive postbacks without the query string.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BLL;
using BLL.oDoct;
using System.Data;

namespace Web.oDOCT
{
    public partial class oDoct_jz_rs : System.Web.UI.Page
    {
        private string strHospitalID = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            strHospitalID = Session["HospitalID"].ToString();

            if (!IsPostBack)
            {
                string start_date = null;
                string stop_date = null;
                string isused = null;
                string doctor = null;
                System.Collections.ArrayList al = new System.Collections.ArrayList();
                // Each parameter is optional, and a missing one adds no condition. Single quotes
                // are doubled before a value is placed inside quoted text.
                if (Request["start_date"] != null)
                {
                    start_date = Request["start_date"].ToString();
                    al.Add("VisitDate+1>'" + start_date.Replace("'", "''") + "'");
                }
                if (Request["stop_date"] != null)
                {
                    stop_date = Request["stop_date"].ToString();
                    al.Add("VisitDate-1<'" + stop_date.Replace("'", "''") + "'");
                }
                if (Request["isused"] != null)
                {
                    isused = Request["isused"].ToString();
                    al.Add("registStatus='" + isused.Replace("'", "''") + "'");
                }
                if (Request["Doctor"] != null)
                {
                    doctor = Request["Doctor"].ToString();
                    al.Add("Doctor='" + doctor.Replace("'", "''") + "'");
                }
                // This ensures the list always holds at least one condition, even when no
                // parameters arrive.
                al.Add("1=1");
                // Stored so later postbacks can rebuild the same query.
                ViewState["_flag"] = al;
                Bind(this.ViewState["_flag"] as System.Collections.ArrayList);
            }
        }

        /// <summary>
        /// Runs the query with the stored conditions and binds the grid to the DefaultView,
        /// applying any saved sort first.
        /// </summary>
        private void Bind(System.Collections.ArrayList AL)
        {
            DataTable dt = oDoct_Statistic.oDoct_jz_rs(AL);
            DataView dv = dt.DefaultView;
            if (this.ViewState["SortExpression"] != null)
            {
                dv.Sort = this.ViewState["SortExpression"].ToString() + " " + this.ViewState["SortDirection"].ToString();
            }
            this.sgv1.DataSource = dv;
            this.sgv1.DataBind();
        }

        protected void sgv1_RowCommand(object sender, GridViewCommandEventArgs e)
        {

        }

        /// <summary>
        /// Uses one direction for all columns: asc the first time, then flipped on every click.
        /// </summary>
        protected void sgv1_Sorting(object sender, GridViewSortEventArgs e)
        {
            this.ViewState["SortExpression"] = e.SortExpression;
            if (this.ViewState["SortDirection"] == null)
            {
                this.ViewState["SortDirection"] = "asc";
            }
            else if (this.ViewState["SortDirection"].ToString().Equals("asc"))
            {
                this.ViewState["SortDirection"] = "desc";
            }
            else
            {
                this.ViewState["SortDirection"] = "asc";
            }
            Bind(this.ViewState["_flag"] as System.Collections.ArrayList);
        }

        /// <summary>
        /// The page index is set before rebinding so the grid shows the requested page.
        /// </summary>
        protected void sgv1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            sgv1.PageIndex = e.NewPageIndex;
            Bind(this.ViewState["_flag"] as System.Collections.ArrayList);
        }

        protected void sgv1_RowDataBound(object sender, GridViewRowEventArgs e)
        {

        }
    }
}
