/*
 * Shows the fee lines of one visit in a sortable, paged grid that gets its rows through an
 * ObjectDataSource. Page_Load checks the session and reads HospitalID. On the first load it also
 * saves VisitNo and HospitalID in ViewState and runs the refresh handler. Get_SQL asks the
 * business layer for the query text. Bind hands that text, a sort column and a direction to the
 * data source as parameters of GetOnePageData. Sorting flips the direction kept in ViewState and
 * binds again, and Sorted puts back the saved page index.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


using BLL;
using YYControls;


namespace Web.oDOCT
{
    /// <summary>
    /// 门（急）诊费用信息查询
    ///获取费用数据
    /// </summary>
    public class oDoct_Fee_Child : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected SmartGridView grv;
        protected ObjectDataSource objSrcGridView;
        protected TextBox txt_Cost;
        protected TextBox txt_Fee;
        protected Button btn_Flush;

        private string HospitalID = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            #region session,httpheader
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            #endregion
            // Read on every request, postbacks included, because btn_Flush_Click uses this field
            // rather than the ViewState copy; ToString throws if the session has no HospitalID.
            HospitalID = Session["HospitalID"].ToString().Trim();
            if (!Page.IsPostBack)
            {
                // ToString throws if the query string has no VisitNo; the value goes into
                // ViewState so later sort postbacks can rebuild the same query.
                string VisitNo = Request.QueryString["VisitNo"].ToString().Trim();
                ViewState["VisitNo"] = VisitNo;
                ViewState["HospitalID"] = HospitalID;
                // The first load reuses the refresh handler, so the initial view is sorted by
                // FeeFlag ascending and shows page 0.
                btn_Flush_Click(sender, e);
            }

        }

        #region  CE数据源

        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="strSQL">sql语句</param>
        /// <param name="order">字段</param>
        public void Bind(string strSQL, string order, string orderType)
        {
            CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);
        }

        /// <summary>
        /// 创建ObjectDataSource数据源参数
        /// </summary>   
        public void CreateObjSrcPara(ObjectDataSource objSrc, string strSQL, string order, string orderType)
        {
            // Clearing first means repeated calls from refresh and sorting replace the three
            // parameters instead of adding a second set with the same names.
            objSrc.SelectParameters.Clear();

            objSrc.SelectMethod = "GetOnePageData";

            Parameter P1 = new Parameter("strSQL", TypeCode.String);

            Parameter P2 = new Parameter("order", TypeCode.String);

            Parameter P3 = new Parameter("orderType", TypeCode.String);

            objSrc.SelectParameters.Add(P1);
            objSrc.SelectParameters.Add(P2);
            objSrc.SelectParameters.Add(P3);
            // The values go in as DefaultValue, and the data source passes them by name to
            // GetOnePageData's strSQL, order and orderType arguments.
            P1.DefaultValue = strSQL;
            P2.DefaultValue = order;
            P3.DefaultValue = orderType;
        }
        protected void grv_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
             // Only the index changes here and Bind is not called, so the select parameters from
             // the last refresh or sort stay in force.
             grv.PageIndex= e.NewPageIndex;
        }
        protected void grv_Sorting(object sender, GridViewSortEventArgs e)
        {
            ViewState["SortExpression"] = e.SortExpression;
            // The direction alternates on every click whatever column is clicked: the first click
            // gives asc, and a click on a different column next gives desc.
            if (ViewState["SortDirection"] == null)
            {
                ViewState["SortDirection"] = "asc";
            }
            else if (ViewState["SortDirection"].ToString() == "asc")
            {
                ViewState["SortDirection"] = "desc";
            }
            else
            {
                ViewState["SortDirection"] = "asc";
            }

            string SQL = "";

            // The query is rebuilt from the ViewState copies, so a sort postback does not depend
            // on the query string.
            SQL = Get_SQL(ViewState["VisitNo"].ToString(), ViewState["HospitalID"].ToString());

            string order = ViewState["SortExpression"].ToString();
            string orderType = ViewState["SortDirection"].ToString();
            Bind(SQL, order, orderType);
        }
        protected void grv_Sorted(object sender, EventArgs e)
        {
            // In this class Page_Index is only ever set to 0, by btn_Flush_Click, so after a sort
            // the grid goes back to the first page.
            if (ViewState["Page_Index"] != null)
            {
                grv.PageIndex = (int)ViewState["Page_Index"];
            }
            else
            {
                grv.PageIndex = 0;
            }
        }

        protected void grv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The first cell shows a 1-based running number; RowIndex counts within the
                // rendered page, so each page starts again at 1.
                e.Row.Cells[0].Text = (e.Row.RowIndex + 1).ToString();
            }
        }

        #endregion

        #region 自定义函数

        /// <summary>
        /// 拼接筛选条件
        /// </summary>
        /// <param name="VisitNo"></param>
        /// <param name="HospitalID"></param>
        /// <returns></returns>
        public string Get_SQL(string VisitNo, string HospitalID)
        {
            string SQL = "";
            try
            {
                System.Collections.ArrayList sql = new System.Collections.ArrayList();
                sql.Add("VisitNo='" + VisitNo + "'");
                sql.Add("HospitalID='" + HospitalID + "'");
                // Whatever GetOrderFee returns becomes the strSQL parameter for GetOnePageData.
                SQL = BLL.oDoct.oDoct_Fee.GetOrderFee(VisitNo, HospitalID);
            }
            catch (Exception ex)
            {
                ErrorManager Msg = new ErrorManager();
                // On failure the user is sent to the error page with code 1 and the message; if
                // control comes back, an empty string is returned.
                Msg.GoToErrorPage(1, ex.Message);
            }
            return SQL;
        }
        #endregion

      
        protected void btn_Flush_Click(object sender, EventArgs e)
        {
            // Here HospitalID comes from the field set from the session on this request, not from
            // ViewState.
            string SQL = Get_SQL(ViewState["VisitNo"].ToString(), HospitalID);

           
            string SortExpression = "FeeFlag";
            string sortDirection = "asc";
            Bind(SQL, SortExpression, sortDirection);
            // The refresh resets the saved index to 0, and grv_Sorted later restores it.
            ViewState["Page_Index"] = 0;
            grv.PageIndex = (int)ViewState["Page_Index"];
        }

    }
}
