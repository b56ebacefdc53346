/*
 * Lists visit order statistics filtered by optional request values, with sorting and paging kept
 * across postbacks. On first load, Page_Load builds a condition list from start_date, stop_date,
 * isused and Doctor, stores it in view state under "_flag", and binds. The sorting and paging
 * handlers reuse that stored list, and Bind applies any saved sort before binding sgv1.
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
    public partial class oDoct_jz_yz : System.Web.UI.Page
    {
        private string strHospitalID = "";
        protected void Page_Load(object sender, EventArgs e)
        {

            //判断是否登陆系统
            HisControl.HisLogin.ChkSession("");
            //设置页面不缓存
            HisControl.HisLogin.SetHeaderNoCache();

            strHospitalID = Session["HospitalID"].ToString();

            //第一次加载页面


            if (!IsPostBack)
            {
                string start_date = null;
                string stop_date = null;
                string isused = null;
                string Doctor = null;

                ArrayList al = new ArrayList();
                // Each filter is added only when its value is present. VisitDate+1 > start keeps
                // visits later than one day before the start value.
                if (Request["start_date"] != null)
                {
                    start_date = Request["start_date"].ToString();

                    al.Add("VisitDate+1>'" + SqlText(start_date) + @"'");
                }
                if (Request["stop_date"] != null)
                {
                    stop_date = Request["stop_date"].ToString();
                    // VisitDate-1 < stop keeps visits earlier than one day after the stop value.
                    al.Add("VisitDate-1<'" + SqlText(stop_date) + @"'");
                }
                if (Request["isused"] != null)
                {
                    isused = Request["isused"].ToString();
                    al.Add("registStatus='" + SqlText(isused) + @"'");
                }
                if (Request["Doctor"] != null)
                {
                    Doctor = Request["Doctor"].ToString();
                    al.Add("oDoct_Order.Doctor='" + SqlText(Doctor) + @"'");
                }
                // "1=1" makes sure the list is never empty, even with no filters.
                al.Add("1=1");
                // The list is kept in view state so sorting and paging postbacks query with the
                // same filter.
                this.ViewState["_flag"] = al;
                Bind(this.ViewState["_flag"] as ArrayList);


            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="AL">就诊信息</param>
        private void Bind(ArrayList AL)
        {
            DataTable dt = BLL.oDoct.oDoct_Statistic.oDoct_jz_yz(AL);
            DataView dv = dt.DefaultView;
            // SortDirection is always set together with SortExpression by sgv1_Sorting, so both
            // exist whenever this branch runs.
            if (this.ViewState["SortExpression"] != null)
            {
                dv.Sort = this.ViewState["SortExpression"].ToString() + " " + this.ViewState["SortDirection"].ToString();
            }
            this.sgv1.DataSource = dv;
            this.sgv1.DataBind();
        }


        /// <summary>
        /// 单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void sgv1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
        }
        /// <summary>
        /// 排序事件
        /// </summary>
        /// <param name="sender">排序对象</param>
        /// <param name="e">排序参数</param>
        protected void sgv1_Sorting(object sender, GridViewSortEventArgs e)
        {
            // The direction flips on every click, whatever the column: after A ascending, clicking
            // B sorts B descending.
            this.ViewState["SortExpression"] = e.SortExpression;
            if (this.ViewState["SortDirection"] == null)
            {
                this.ViewState["SortDirection"] = "asc";
            }
            else if (this.ViewState["SortDirection"].ToString() == "asc")
            {
                this.ViewState["SortDirection"] = "desc";
            }
            else
            {
                this.ViewState["SortDirection"] = "asc";
            }
            Bind(this.ViewState["_flag"] as ArrayList);
        }

        /// <summary>
        /// 分页事件
        /// </summary>
        /// <param name="sender">分页对象</param>
        /// <param name="e">分页参数</param>
        protected void sgv1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Sets the new page before rebinding so the grid shows that page from the stored
            // filter and sort.
            this.sgv1.PageIndex = e.NewPageIndex;
            Bind(this.ViewState["_flag"] as ArrayList);
        }


        protected void sgv1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }
    }


}
