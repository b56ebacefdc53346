/*
 * Lists the price-table entries linked to one clinic item in a sortable, pageable grid backed by
 * an ObjectDataSource. On first load the clinic class and code come from the query string and are
 * kept in ViewState. Get_SQL turns them into a query, and Bind stores that query, a sort column
 * and a direction as parameters of the data source's GetOnePageData select method, which runs when
 * the grid binds. Sorting toggles the direction in ViewState and rebuilds those parameters. Each
 * data row is tagged with attributes that client script reads on click and double-click.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

namespace Web.oDOCT
{
    public partial class oDoct_OrderPriceDetail : System.Web.UI.Page
    {
        /// <summary>
        /// Counts data rows bound in this request, giving the rows on the rendered page ids 0, 1, 2
        /// and so on; a new page object starts it at 0 each time.
        /// </summary>
        private int rowIndex = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession();  //护士站通过session验证是否登陆
            HisControl.HisLogin.SetHeaderNoCache();             //设置页面不缓存

            if (this.Page.IsPostBack != true)
            {
                string sClinicClass = Request.QueryString["ClinicClass"].ToString().Trim();
                string sClinicCode = Request.QueryString["ClinicCode"].ToString().Trim();
                // The key is spelled CliniClass, and the Sorting handler reads it back with that
                // same spelling.
                this.ViewState["CliniClass"] = sClinicClass;
                this.ViewState["ClinicCode"] = sClinicCode;
                string sSql = "";
                sSql = Get_SQL(sClinicClass, sClinicCode);
                string order = "Code";
                string orderType = "asc";
                Bind(sSql, order, orderType);

                // Page index starts at 0 and is remembered so the Sorted handler can restore it.
                this.ViewState["Page_Index"] = 0;
                this.OrderPriceDetailGridView.PageIndex = (int)this.ViewState["Page_Index"];
            }
        }

        /// <summary>
        /// 绑定GridView
        /// </summary>
        /// <param name="strSQL">查询的SQL语句</param>
        /// <param name="order">排序的字段</param>
        /// <param name="orderType">排序类型</param>
        public void Bind(string strSQL, string order, string orderType)
        {
            CreateObjSrcPara(this.objSrcGridView, strSQL, order, orderType);
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="objSrc">绑定GridView的数据表示器</param>
        public void CreateObjSrcPara(ObjectDataSource objSrc, string strSQL,
                string order, string orderType)
        {
            // Clearing first keeps repeated calls from adding a second set of parameters with the
            // same names.
            objSrc.SelectParameters.Clear();
            objSrc.SelectMethod = "GetOnePageData";
            Parameter parStrSQL = new Parameter("strSQL", TypeCode.String);
            Parameter parOrderBy = new Parameter("order", TypeCode.String);
            Parameter parOrderType = new Parameter("orderType", TypeCode.String);

            objSrc.SelectParameters.Add(parStrSQL);
            objSrc.SelectParameters.Add(parOrderBy);
            objSrc.SelectParameters.Add(parOrderType);
            // Values are set as defaults so the data source hands them to GetOnePageData at select
            // time.
            parStrSQL.DefaultValue = strSQL;
            parOrderBy.DefaultValue = order;
            parOrderType.DefaultValue = orderType;
        }

        protected void OrderPriceDetailGridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Only records the index; the Sorted handler puts it back after a sort.
            this.ViewState["Page_Index"] = e.NewPageIndex;

        }

        /// <summary>
        /// GridView排序后事件
        /// </summary>
        protected void OrderPriceDetailGridView_Sorted(object sender, EventArgs e)
        {

            if (this.ViewState["Page_Index"] != null)
            {
                this.OrderPriceDetailGridView.PageIndex = (int)this.ViewState["Page_Index"];
            }
            else
            {
                this.OrderPriceDetailGridView.PageIndex = 0;
            }
        }

        #region "排序"
        protected void OrderPriceDetailGridView_Sorting(object sender, GridViewSortEventArgs e)
        {
            this.ViewState["SortExpression"] = e.SortExpression;

            // Direction flips on every sort click whatever the column: first click asc, then desc,
            // then asc. Clicking a new column after an asc sort therefore sorts it desc.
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

            string sSql = "";
            sSql = Get_SQL(this.ViewState["CliniClass"] as string, this.ViewState["ClinicCode"] as string);
            string order = this.ViewState["SortExpression"].ToString();
            string orderType = this.ViewState["SortDirection"].ToString();
            Bind(sSql, order, orderType);

        }
        #endregion

        /// <summary>
        /// 根据诊疗项目类别和编码返回价表明细的查询语句
        /// </summary>
        /// <param name="ClinicClass">诊疗项目类别</param>
        /// <param name="ClinicCode">诊疗项目编码</param>
        /// <returns></returns>
        public static string Get_SQL(string ClinicClass, string ClinicCode)
        {
            // PerformDeptName is '+' when PerformDept is '+' or empty. Otherwise it is the
            // matching G_B_Dept name, or '+' when no department matches. Both inputs pass through
            // SqlText before being placed in quotes.
            string sql = "select Class,Code,ClassName,Name,Specification,Unit,Price,outpInvoiceClass,PerformDept,case PerformDept when '+' then '+' when '' then '+' else isnull( (select DeptName from G_B_Dept where DeptID=PerformDept),'+') end as PerformDeptName,ComplexFlag,tempRowNumber from Price_List inner join Price_VS_Clinic on price_list.Class=Price_VS_Clinic.PriceClass  and  Price_List.Code=Price_VS_Clinic.PriceCode inner join G_B_Clinic_Class on Price_List.Class = G_B_Clinic_Class.ClassCode where Price_Vs_Clinic.ClinicClass='" + SqlText(ClinicClass) + "' ";
            // An empty code leaves only the class filter, listing every price entry linked to that
            // clinic class.
            if (ClinicCode != "")
            {
                sql = sql + "and  Price_Vs_Clinic.ClinicCode='" + SqlText(ClinicCode) + "' ";
            }
            return sql;
        }

        private static string SqlText(string value)
        {
            // Doubles each single quote so the value stays inside its SQL literal, e.g. O'Neil
            // becomes O''Neil; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        protected void OrderPriceDetailGridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // submitData joins Class, Code, outpInvoiceClass and PerformDept with commas, e.g.
                // "A,001,X,+", for client script to read.
                e.Row.Attributes.Add("submitData", drv["Class"].ToString() + "," + drv["Code"].ToString() + "," + drv["outpInvoiceClass"] + "," + drv["PerformDept"]);
                e.Row.Attributes.Add("id", rowIndex.ToString());
                // Click and double-click call page script functions with this row's index, which
                // matches the id set above.
                e.Row.Attributes.Add("onClick", "ClickRowCss(" + rowIndex.ToString() + ");");
                e.Row.Attributes.Add("ondblclick", "Click(" + rowIndex.ToString() + ")");
                e.Row.Attributes.Add("ComplexFlag", drv["ComplexFlag"].ToString());
                e.Row.Attributes.Add("PerformDeptID", drv["PerformDept"].ToString());
                e.Row.Attributes.Add("PerformDeptName", drv["PerformDeptName"].ToString());
                rowIndex++;
            }
        }

    }
}
