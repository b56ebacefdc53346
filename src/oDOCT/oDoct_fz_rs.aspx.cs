/*
 * Shows a consultation statistics table in a sortable, pageable grid, filtered by an optional
 * start date, stop date and required doctor from the request. On the first request it builds SQL
 * condition fragments from those values and stores the list in ViewState, so postbacks reuse the
 * same filter. Every bind reloads the table from oDoct_Statistic.oDoct_hz_rs and applies the sort
 * kept in ViewState through a DataView.
 */
using System; 
using System.Collections;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BLL.oDoct;
using YYControls;

namespace Web.oDOCT
{
    /// <summary>
    /// oDoct_fz_rs 的摘要说明
    /// </summary>
    public partial class oDoct_fz_rs : System.Web.UI.Page
    {
        string strHospitalID = "";
        
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession();

            //设置页面不缓存
            HisControl.HisLogin.SetHeaderNoCache();
            this.strHospitalID = Session["HospitalID"].ToString();
           
            if (!IsPostBack)
            {
                #region 查询条件
                string start_date = null;
                string stop_date = null;
                string Doctor = null;
                ArrayList AL = new ArrayList();
                if (Request["start_date"] != null)
                {
                    // Single quotes are doubled so each value stays inside its quoted literal. The
                    // date bounds compare ConsultDate shifted by one against the given value, not
                    // ConsultDate itself.
                    start_date = Request["start_date"].ToString().Replace("'", "''");
                    AL.Add("ConsultDate+1>'" + start_date + "'");
                }
                if (Request["stop_date"] != null)
                {
                    stop_date = Request["stop_date"].ToString().Replace("'", "''");
                    AL.Add("ConsultDate-1<'" + stop_date + "'");
                }
                if (Request["Doctor"] != null)
                {
                    Doctor = Request["Doctor"].ToString().Replace("'", "''");
                    AL.Add("oDoct_Consultation.RequiredDoctor='" + Doctor + "'");
                }

                // "1=1" keeps the list non-empty, so a request with none of the three parameters
                // still passes one condition.
                AL.Add("1=1");
                // An ArrayList of strings can be stored in ViewState, which lets sorting and
                // paging rebuild the same query.
                ViewState["_flag"] = AL;
                #endregion
                Bind(ViewState["_flag"] as ArrayList);
            }
        }

        /// <summary>
        /// 绑定GridView
        /// </summary>
        /// <param name="AL">查询条件</param>
        private void Bind(ArrayList AL)
        {
            DataTable dt = BLL.oDoct.oDoct_Statistic.oDoct_hz_rs(AL);
            DataView dv = dt.DefaultView;
            if (ViewState["SortExpression"] != null)
            {
                // The sort is applied to a freshly loaded table's view each time; before any sort
                // click, rows keep the order the BLL returned.
                dv.Sort = ViewState["SortExpression"].ToString() + " " + ViewState["SortDirection"].ToString();
            }
            sgv1.DataSource = dv;
            sgv1.DataBind();
        }

        protected void sgv1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
        }

        protected void sgv1_Sorting(object sender, GridViewSortEventArgs e)
        {
            ViewState["SortExpression"] = e.SortExpression;
            // Direction flips on every click whatever the column, starting at asc.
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
            Bind(ViewState["_flag"] as ArrayList);
        }
        protected void sgv1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The index is set before rebinding so the new page is rendered.
            this.sgv1.PageIndex = e.NewPageIndex;
            Bind(ViewState["_flag"] as ArrayList);
        }
        protected void sgv1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }
    }
}
