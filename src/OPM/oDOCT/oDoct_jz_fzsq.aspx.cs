/*
 * A page that lists records in a sortable, paged grid, filtered by request values. On the first
 * load it turns the start_date, stop_date, isused and Doctor values into SQL condition strings,
 * keeps that list in ViewState under "_flag" and binds the grid. The sorting and paging handlers
 * read the same list back and rebind, and the sort column and direction are also kept in
 * ViewState.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using HisControl;
using log4net;

namespace Web.oDOCT
{
    public class oDoct_jz_fzsq : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Panel Panel1;
        protected YYControls.SmartGridView sgv1;

        string strHospitalID = "";
        
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            this.strHospitalID = Session["HospitalID"].ToString(); 
            // Conditions are built only on the first load, so the filter stays the same through
            // later sorting and paging postbacks.
            if (!IsPostBack)
            {
                string StartTime = null;
                string StopTime = null;
                string isused = null;
                string Doctorcode = null;

                ArrayList al = new ArrayList();
                if (Request["start_date"] != null)
                {
                    StartTime = Request["start_date"].ToString();
                    // Each request value is escaped before it goes inside the quoted SQL literal.
                    al.Add("VisitDate+1>'" + EscapeSql(StartTime) + "'");
                }               
                if (Request["stop_date"] != null)
                {
                    StopTime = Request["stop_date"].ToString();
                    al.Add("VisitDate-1<'" + EscapeSql(StopTime) + "'");
                }
                if (Request["isused"] != null)
                {
                    isused = Request["isused"].ToString();
                    al.Add("registStatus='" + EscapeSql(isused) + "'");
                }
                if (Request["Doctor"] != null)
                {
                    Doctorcode = Request["Doctor"].ToString();
                    al.Add("oDoct_Order.Doctor='" + EscapeSql(Doctorcode) + "'");
                }               
                // Keeps the list from being empty when no filter values arrive.
                al.Add("1=1");
                this.ViewState["_flag"] = al;
                Bind(this.ViewState["_flag"] as ArrayList);

            }
        }

        /// <summary>
        /// Doubles each single quote, so a'b becomes a''b; a null value is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        /// <param name="AL">查询条件</param>
        private void Bind(ArrayList AL)
        {
            DataTable dt = BLL.oDoct.oDoct_Statistic.oDoct_jz_hzsq(AL);
            DataView view = dt.DefaultView;

            if (this.ViewState["SortExpression"] != null)
            {
                // sgv1_Sorting sets SortDirection whenever it sets SortExpression, giving text
                // such as "VisitDate asc".
                view.Sort = this.ViewState["SortExpression"].ToString() + " " + this.ViewState["SortDirection"].ToString();
            }
            this.sgv1.DataSource = view;
            this.sgv1.DataBind();
           
        }

        #region  操作

        protected void sgv1_RowCommand(object sender, GridViewCommandEventArgs e)
        {

        }
        #endregion


        protected void sgv1_Sorting(object sender, GridViewSortEventArgs e)
        {
            this.ViewState["SortExpression"] = e.SortExpression;
            // The first click sorts ascending and each later click flips the direction. The
            // direction is shared by all columns, so picking a new column continues from the last
            // direction.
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
        /// 页码改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void sgv1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new page index is set before rebinding so the grid shows that page.
            this.sgv1.PageIndex = e.NewPageIndex;
            Bind(this.ViewState["_flag"] as ArrayList);
        }

        protected void sgv1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            
        }
    }

}
