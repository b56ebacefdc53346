/*
 * Shows the detail lines of one template in a sortable, paged grid that is bound by hand from a
 * DataTable. The first load stores the filter list in ViewState. Every sort or page change reloads
 * the table with that same list and applies the stored sort to its DataView before binding.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Web.oDOCT
{
    public partial class oDoct_TemAll_item : System.Web.UI.Page
    {
        String strHospitalID = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();

            this.strHospitalID = Session["HospitalID"].ToString();
            if (!IsPostBack)
            {
                ArrayList ar = new ArrayList();
                // A missing TempletNo query value is treated as an empty string, and its quotes
                // are doubled so it stays inside the SQL literal.
                ar.Add("TempletNo='" + (Request["TempletNo"] ?? "").Replace("'", "''") + "'");
                ar.Add("a.HospitalID='" + strHospitalID + "'");//加入医院编号过滤条件
                ViewState["arr_AL"] = ar;
                Bind(ViewState["arr_AL"] as ArrayList);
            }
        }
        /// <summary>
        /// 绑定视图
        /// </summary>
        private void Bind(ArrayList AL)
        {
            DataTable dt = BLL.oDoct.oDoct_Diag_Templet_Main.Get_oDoct_Visit_Templet_Detail(AL);
            DataView dv = dt.DefaultView;
            if (ViewState["SortExpression"] != null)
            {
                // Sorting is done in memory on the DataView, using the stored expression and
                // direction joined by a space; until a header is clicked the table's own order is
                // kept.
                dv.Sort = ViewState["SortExpression"].ToString() + " " + ViewState["SortDirection"].ToString();
            }
            sgv1.DataSource = dv;
            sgv1.DataBind();
        }
        protected void sgv1_Sorting(object sender, GridViewSortEventArgs e)
        {
            ViewState["SortExpression"] = e.SortExpression;
            // Direction toggles on each click whatever the column: first asc, then desc, then asc.
            if (ViewState["SortDirection"] == null)
            {
                ViewState["SortDirection"] = "asc";
            }
            else
            {
                if (ViewState["SortDirection"].ToString() == "asc")
                {
                    ViewState["SortDirection"] = "desc";
                }
                else
                {
                    ViewState["SortDirection"] = "asc";
                }
            }
            Bind(ViewState["arr_AL"] as ArrayList);
        }
        protected void sgv1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Because the grid is bound by hand, the new index must be set and the data rebound
            // here, or the page change would not show.
            sgv1.PageIndex = e.NewPageIndex;
            Bind(ViewState["arr_AL"] as ArrayList);
        }
        protected void sgv1_RowDataBound(object sender, GridViewRowEventArgs e)
        {

        }
    }
}
