/*
 * Shows a sortable, pageable grid of consultation statistics, filtered by the optional start_date,
 * stop_date and Doctor query-string values. The first load builds a list of SQL condition
 * fragments and keeps it in ViewState. Every later rebind for sorting or paging reuses that list,
 * with the sort column and direction also held in ViewState.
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
    public partial class oDoct_fz_fy : System.Web.UI.Page
    {
        private string strHospitalID = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            // HospitalID is read without a null check, so the session must already hold it or
            // ToString throws.
            strHospitalID = Session["HospitalID"].ToString();
            if (!IsPostBack)
            {
                string start_date = null;
                string stop_date = null;
                string Doctor = null;
                System.Collections.ArrayList al = new System.Collections.ArrayList();
                if (Request["start_date"] != null)
                {
                    start_date = Request["start_date"].ToString();
                    // Single quotes are doubled before the value goes inside the quoted literal.
                    // ConsultDate is shifted by one day, +1 here and -1 for the stop bound, before
                    // it is compared.
                    al.Add(string.Format("ConsultDate+1>'{0}'", start_date.Replace("'", "''")));
                }
                if (Request["stop_date"] != null)
                {
                    stop_date = Request["stop_date"].ToString();

                    al.Add(string.Format("ConsultDate-1<'{0}'", stop_date.Replace("'", "''")));
                }
                if (Request["Doctor"] != null)
                {
                    Doctor = Request["Doctor"].ToString();
                    al.Add(string.Format("oDoct_Consultation.RequiredDoctor='{0}'", Doctor.Replace("'", "''")));
                }
                // 1=1 keeps the list non-empty even when no query-string filter is given.
                al.Add("1=1");
                // Kept in ViewState so sort and page postbacks rebuild the grid with the first
                // request's filters, without reading the query string again.
                this.ViewState["_flag"] = al;

                Bind(this.ViewState["_flag"] as System.Collections.ArrayList);
            }

        }

        private void Bind(ArrayList AL)
        {
            System.Data.DataTable Dt = BLL.oDoct.oDoct_Statistic.oDoct_hz_fy(AL);

            System.Data.DataView Dv = Dt.DefaultView;

            //添加排序表达式 
            if (this.ViewState["SortExpression"] != null)
            {
                // Sorting is applied in memory on the DataView, not in the query.
                Dv.Sort = this.ViewState["SortExpression"].ToString() + " " + this.ViewState["SortDirection"].ToString();
            }

            sgv1.DataSource = Dv;
            sgv1.DataBind();
        }

        protected void sgv1_RowCommand(object sender, GridViewCommandEventArgs e)
        {

        }

        protected void sgv1_Sorting(object sender, GridViewSortEventArgs e)
        {
            this.ViewState["SortExpression"] = e.SortExpression;
            // The direction toggles on every sort click, whichever column is clicked: the first
            // click gives asc, then desc, then asc again.
            if (this.ViewState["SortDirection"] == null)
                this.ViewState["SortDirection"] = "asc";
            else if (this.ViewState["SortDirection"].ToString() == "asc")
                this.ViewState["SortDirection"] = "desc";
            else
                this.ViewState["SortDirection"] = "asc";
            Bind(this.ViewState["_flag"] as System.Collections.ArrayList);
        }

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
