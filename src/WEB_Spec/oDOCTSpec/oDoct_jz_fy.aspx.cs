/*
 * Reports each department doctor's fees over a visit date range. On the first load, each present
 * start_date, stop_date, isused and Doctor value becomes one SQL condition string. The list is
 * saved in ViewState and passed to the fee statistics query. Sorting and paging postbacks rebind
 * from that saved list, applying any saved sort through the result's DataView.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using YYControls;

namespace Web.oDOCT
{
    /// <summary>
    /// 各科室医生的各项费用、
    ///语法
    ///oDoct_jz_fy.aspx?start_date=date&stop_date=date&isused=和类型
    /// </summary>
    public class oDoct_jz_fy : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Panel Panel1;
        protected SmartGridView sgv1;

        private string strHospitalID = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            #region session,httpheader
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            #endregion
            strHospitalID = Session["HospitalID"].ToString();
            
            // These locals are filled only on the first load; postbacks work entirely from the
            // list saved in ViewState.
            string start_date = null; //开始时间
            string stop_date = null; //结束时间
            string Doctor = null; //医生     
            string isused = null;  //fromtype后期如果有多个领域程序员可以重复使用


            if (!IsPostBack)
            {
                System.Collections.ArrayList _list = new System.Collections.ArrayList();
                // Request[] checks form, cookie and server variable values as well as the query
                // string; quotes are doubled before each value is embedded.
                if (Request["start_date"] != null)
                {
                    start_date = Request["start_date"].ToString();
                    // VisitDate+1 > start lets through values up to one unit before start_date:
                    // with start 10, a VisitDate of 9.5 qualifies.
                    _list.Add("VisitDate+1>'" + start_date.Replace("'", "''") + "'");
                }
                if (Request["stop_date"] != null)
                {
                    stop_date = Request["stop_date"].ToString();
                    // Symmetrically, a VisitDate up to one unit past stop_date qualifies: with
                    // stop 20, 20.5 passes because 19.5 < 20.
                    _list.Add("VisitDate-1<'" + stop_date.Replace("'", "''") + "'");
                }
                if (Request["isused"] != null)
                {
                    isused = Request["isused"].ToString();
                    // The isused value filters on registStatus by exact string match.
                    _list.Add("registStatus='" + isused.Replace("'", "''") + "'");
                }
                if (Request["Doctor"] != null)
                {
                    Doctor = Request["Doctor"].ToString();
                    // The doctor filter names its table because the statistics query may involve
                    // more than one table with a Doctor column.
                    _list.Add("oDoct_Order.Doctor='" + Doctor.Replace("'", "''") + "'");
                }

                // Adding "1=1" last guarantees at least one condition, one that matches every row.
                _list.Add("1=1");

                this.ViewState["_flag"] = _list;
                Bind(this.ViewState["_flag"] as System.Collections.ArrayList);
            }
        }



        private void Bind(System.Collections.ArrayList AL)
        {

            DataTable dt = BLL.oDoct.oDoct_Statistic.oDoct_jz_fy(AL);
            DataView dv = dt.DefaultView;
            // 列排序
            if (this.ViewState["SortExpression"] != null)
            {
                // SortDirection is set in the same handler as SortExpression, so it is never null
                // here; the result looks like "Doctor desc".
                dv.Sort = this.ViewState["SortExpression"].ToString() + " " + this.ViewState["SortDirection"].ToString();
            }


            sgv1.DataSource = dv;
            sgv1.DataBind();
        }


        protected void sgv1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
        }

        protected void sgv1_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Sorting re-queries with the saved conditions and then applies the new expression and
            // direction in Bind.
            this.ViewState["SortExpression"] = e.SortExpression;
            if (this.ViewState["SortDirection"] == null)
            {
                // The first sort is ascending, and each later click flips the direction even when
                // the column changes.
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

            Bind(this.ViewState["_flag"] as System.Collections.ArrayList);
        }

        protected void sgv1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new page index is set before rebinding so DataBind shows the requested page with
            // the current sort.
            this.sgv1.PageIndex = e.NewPageIndex;
            Bind(this.ViewState["_flag"] as System.Collections.ArrayList);
        }
        protected void sgv1_RowDataBound(object sender, GridViewRowEventArgs e)
        {

        }

    }
}
