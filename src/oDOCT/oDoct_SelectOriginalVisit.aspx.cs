/*
 * Lists one patient's earlier visits through an ObjectDataSource that calls GetOnePageData with a
 * SQL string, an order column and a direction. Get_SQL joins visits to their DiagNo '1' diagnosis
 * and to the department table, then applies a list of predicate strings. The first load builds
 * those predicates from the patient hidden field and the session hospital and stores them in
 * ViewState. Sorting postbacks read them back, toggle the sort direction and rebind, and the page
 * index is kept in ViewState and reapplied after each sort.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using HisControl;



namespace Web.oDOCT
{
    public partial class oDoct_SelectOriginalVisit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {            
            //验证是否登录
            HisLogin.ChkSession("");
            //设置页面不缓存
            HisLogin.SetHeaderNoCache ();

            string sesHID = Session["HospitalID"].ToString().Trim();
            
            if (!this.Page.IsPostBack)
            {
                // On the first request the hidden field holds only the value set in the markup.
                string patientID = h_PatientID.Value.ToString().Trim();
                ArrayList Condition = new ArrayList();
                Condition.Add("temp.PatientID='" + patientID + "'");
                Condition.Add("G_B_Dept.HospitalID='" + sesHID + "'");

                // The ArrayList of strings is kept in ViewState so the Sorting handler can rebuild
                // the same SQL later.
                ViewState["Condition"] = Condition;

                string strSQL = "";
                strSQL = Get_SQL(Condition);
                string order = "VisitDate";
                string orderType = "asc";
                // The default order is oldest visit first.
                Bind(strSQL, order, orderType);

                //绑定表格
                this.ViewState["Page_Index"] = 0;
                // The grid starts on the first page; Sorted later reapplies whatever index is
                // stored here.
                this.OrigVisitGridView.PageIndex = (int)this.ViewState["Page_Index"];
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="strSQL">SQL</param>
        /// <param name="order">排序字段</param>
        /// <param name="orderType">排序类型</param>
        public void Bind(string strSQL, string order, string orderType)
        {
            CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);
        }

        /// <summary>
        /// 加载数据至数据源
        /// </summary>
        /// <param name="objSrc"></param>
        /// <param name="strSQL"></param>
        /// <param name="order"></param>
        /// <param name="orderType"></param>
        public void CreateObjSrcPara(ObjectDataSource objSrc, String strSQL, String order, String orderType)
        {
            // Clearing the parameters first lets repeated Bind calls replace the previous
            // parameters instead of adding duplicates.
            objSrc.SelectParameters.Clear();
            objSrc.SelectMethod = "GetOnePageData";

            // ObjectDataSource matches these names to the parameters of GetOnePageData, so they
            // must match that method.
            Parameter strSQLPara = new Parameter("strSQL", TypeCode.String);
            Parameter orderPara = new Parameter("order", TypeCode.String);
            Parameter orderTypePara = new Parameter("orderType", TypeCode.String);

            objSrc.SelectParameters.Add(strSQLPara);
            objSrc.SelectParameters.Add(orderPara);
            objSrc.SelectParameters.Add(orderTypePara);

            // The defaults are set after adding, on the same Parameter objects, so the collection
            // sees the values.
            strSQLPara.DefaultValue = strSQL;
            orderPara.DefaultValue = order;
            orderTypePara.DefaultValue = orderType;
        }

        protected void OrigVisitGridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The index is only recorded here; Sorted applies it.
            this.ViewState["Page_Index"] = e.NewPageIndex;
        }

        protected void OrigVisitGridView_Sorted(object sender, EventArgs e)
        {
            // After a sort the grid returns to the stored page, or to page 0 if none was stored.
            if (this.ViewState["Page_Index"] != null)
            {
                OrigVisitGridView.PageIndex = (int)this.ViewState["Page_Index"];
            }
            else
            {
                OrigVisitGridView.PageIndex = 0;
            }
        }

        protected void OrigVisitGridView_Sorting(object sender, GridViewSortEventArgs e)
        {
            this.ViewState["SortExpression"] = e.SortExpression;
            // The direction toggles on every sort, whatever the column: the first sort is asc, the
            // next desc, then asc again, even if the second click was on another column.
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
            string strSQL = "";
            // The predicates saved on the first load, so the patient and hospital filter survives
            // sorting.
            ArrayList Condition = this.ViewState["Condition"] as ArrayList;
            strSQL = Get_SQL(Condition);
            string order = this.ViewState["SortExpression"].ToString();
            string orderType = this.ViewState["SortDirection"].ToString();
            Bind(strSQL, order, orderType);
        }


        public static string Get_SQL(ArrayList al)
        {
            // The derived table keeps, for each visit, only its diagnosis row with DiagNo '1',
            // then joins the department table on the visit's Dept to get DeptName.
            string[] from = new string[] { "(select RegistType,DeptSpecial,regist_visit.Dept,regist_visit.Doctor,RegistStatus,VisitDate,DiagDesc,PatientID from regist_visit inner join oDoct_Diag on regist_visit.VisitNo=oDoct_Diag.VisitNo where oDoct_Diag.DiagNo='1' ) temp inner join G_B_Dept on G_B_Dept.DeptID=temp.Dept" };
            // RegistStatus codes 0, 1, 2, 3 and 9 are turned into display labels; any other code
            // gives NULL.
            string[] select = new string[] { "temp.RegistType",
				"G_B_Dept.DeptName",
				"temp.DeptSpecial",
				"temp.Doctor",
				"temp.PatientID",
                "case temp.RegistStatus when '1' then '已确认' when '0' then '预约' when '2' then '就诊中' when '3' then '已就诊' when '9' then '已退号' end as 'RegistStatus'",
				"temp.VisitDate",
				"temp.DiagDesc", };

            // The business layer builds the final query text from the FROM clause, the column list
            // and the predicates.
            return BLL.DBSelect.GetSqlByCondition(from, select, al);
        }
    }
}
