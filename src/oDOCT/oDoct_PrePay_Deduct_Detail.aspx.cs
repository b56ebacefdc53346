/*
 * Lists prepayment deductions in a paged, sortable grid. On the first request Page_Load turns the
 * query-string filters into SQL condition strings, adds fixed conditions from the session, stores
 * the list in view state and hands the SQL built from it to the ObjectDataSource. Sorting rebuilds
 * the SQL from that stored list with the clicked column and a toggled direction, while the paging
 * and sorting events keep the page index in view state. Each data row carries its deduction keys
 * as HTML attributes.
 */
namespace oDOCT
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    /// <summary>
    /// 类
    /// </summary>
    public class oDoct_PrePay_Deduct_Detail : System.Web.UI.Page
    {
        #region  临时变量
        //医院编码变量
        private string HospitalID = "";
        //病历号
        private string PatientID;
        //就诊次数
        private string VisitNo;
        //患者名称
        private string Name;
        //患者性别
        private string Sex;
        //开始日期
        private string StartDate;
        //结束日期
        private string EndDate;
        #endregion

        protected HtmlForm form1;
        protected YYControls.SmartGridView grv;
        /// <summary>
        /// Its SelectMethod and parameters are set in CreateObjSrcPara; the query runs when the
        /// grid binds, not when they are set.
        /// </summary>
        protected ObjectDataSource objSrcGridView;

        /// <summary>
        /// Page_Load方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            #region 初始化医院编码

            // Read on every request, including postbacks, since the field is not kept between
            // them.
            this.HospitalID = Session["HospitalID"].ToString().Trim();
            #endregion
            if (!this.Page.IsPostBack)
            {
                // Each entry is one SQL condition; the list goes to Get_SQL and into view state so
                // sorting can rebuild the same query.
                ArrayList arrCondLst = new ArrayList();
                #region 取得查询条件

                // Each filter is added only when its query value is present and not blank, and it
                // is escaped first.
                if (Request.QueryString["PatientID"] != null && Request.QueryString["PatientID"].ToString().Trim() != "")
                {
                    this.PatientID = Request.QueryString["PatientID"].ToString().Trim();
                    arrCondLst.Add("Prepay_Deduction.PatientID='" + SqlEscape(PatientID) + "'");
                }

                if (Request.QueryString["VisitNo"] != null && Request.QueryString["VisitNo"].ToString().Trim() != "")
                {
                    this.VisitNo = Request.QueryString["VisitNo"].ToString().Trim();
                    arrCondLst.Add("Prepay_Deduction.VisitNo='" + SqlEscape(VisitNo) + "'");
                }

                if (Request.QueryString["Name"] != null && Request.QueryString["Name"].ToString().Trim() != "")
                {
                    this.Name = Request.QueryString["Name"].ToString().Trim();
                    arrCondLst.Add("m.Name='" + SqlEscape(Name) + "'");
                }

                if (Request.QueryString["Sex"] != null && Request.QueryString["Sex"].ToString().Trim() != "")
                {
                    this.Sex = Request.QueryString["Sex"].ToString().Trim();
                    arrCondLst.Add("m.Sex='" + SqlEscape(Sex) + "'");
                }

                // Date filters apply only when both StartDate and EndDate keys are in the URL,
                // even if one is blank; style 120 turns DeductionDate into yyyy-mm-dd text, so the
                // bounds are compared as strings and must use that form.
                if (Request.QueryString["StartDate"] != null && Request.QueryString["EndDate"] != null)
                {
                    if (Request.QueryString["StartDate"].ToString().Trim() != "" && Request.QueryString["EndDate"].ToString().Trim() != "")
                    {
                        this.StartDate = Request.QueryString["StartDate"].ToString().Trim();
                        this.EndDate = Request.QueryString["EndDate"].ToString().Trim();
                        arrCondLst.Add("convert(varchar(10),DeductionDate,120) >= '" + SqlEscape(StartDate) + "'");
                        arrCondLst.Add("convert(varchar(10),DeductionDate,120) <= '" + SqlEscape(EndDate) + "'");
                    }
                    if (Request.QueryString["StartDate"].ToString().Trim() != "" && Request.QueryString["EndDate"].ToString().Trim() == "")
                    {
                        this.StartDate = Request.QueryString["StartDate"].ToString().Trim();
                        arrCondLst.Add("convert(varchar(10),DeductionDate,120) >= '" + SqlEscape(StartDate) + "'");
                    }
                    if (Request.QueryString["StartDate"].ToString().Trim() == "" && Request.QueryString["EndDate"].ToString().Trim() != "")
                    {
                        this.EndDate = Request.QueryString["EndDate"].ToString().Trim();
                        arrCondLst.Add("convert(varchar(10),DeductionDate,120) <= '" + SqlEscape(EndDate) + "'");
                    }
                }

                if (Request.QueryString ["CardNo"] != null )
                {
                    string CardNo = Request.QueryString["CardNo"].ToString().Trim();
                    if (CardNo != "")
                    {
                        arrCondLst.Add("f.cardNo='" + SqlEscape(CardNo) + "'");
                    }
                }
                #endregion
                //缺省条件：今天（未给扣费日期时）
                if (this.StartDate == null && this.EndDate == null)
                {
                    // Runs when neither date field was set, which covers both keys blank or either
                    // key missing; a day difference of 0 keeps only rows dated today.
                    arrCondLst.Add("datediff(dd,getdate(),DeductionDate)=0");
                }
                //非划价子系统只显示操作员自己的扣费
                if (Session["SubSysID"].ToString().ToUpper() != "OBILL")
                {
                    // ToUpper makes the OBILL check case-insensitive; any other subsystem sees
                    // only deductions whose OperatorNo is the session's WorkerID.
                    arrCondLst.Add("Prepay_Deduction.OperatorNo='" + Session["WorkerID"].ToString() + "'");
                }
                // These conditions are always added: the session hospital, HandleType below 5, no
                // ReturnDeductionNo, and sourceFlag other than 1 with null treated as 0.
                arrCondLst.Add("Prepay_Deduction.HospitalID='" + HospitalID + "'");
                arrCondLst.Add("Prepay_Deduction.HandleType < 5");
                arrCondLst.Add("isnull(ReturnDeductionNo,'')=''");
                //过滤掉所有护士医生个人模块扣费的费用
                arrCondLst.Add("isnull(Prepay_Deduction.sourceFlag,0)<>1");
                // Stored so grv_Sorting can rebuild the filter on a postback, when this block does
                // not run.
                this.ViewState["conn"] = arrCondLst;

                string strSQL = Get_SQL(arrCondLst);
                //排序列，不要变
                string order = "DeductionDate";
                //排序顺序，不要变
                string orderType = "asc";
                // The first listing is sorted by DeductionDate ascending; Bind only sets data
                // source parameters.
                this.Bind(strSQL, order, orderType);
                // The page index starts at 0 and is kept in view state for grv_Sorted.
                this.ViewState["Page_Index"] = 0;
                this.grv.PageIndex = (int)this.ViewState["Page_Index"];
            }
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside one SQL literal; null becomes an empty
        /// string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// gridview数据绑定
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="order"></param>
        /// <param name="orderType"></param>
        public void Bind(string strSQL, string order, string orderType)
        {
            CreateObjSrcPara(objSrcGridView , strSQL , order , orderType);
        }

        //用存储过程分页
        public void CreateObjSrcPara(ObjectDataSource objSrc , string strSQL , string order , string orderType)
        {
            // Clearing first matters because Bind runs again on each sort; without it the three
            // parameters would be added a second time.
            objSrc.SelectParameters.Clear();
            objSrc.SelectMethod = "GetOnePageData";
            Parameter p1 = new Parameter("strSQL" , TypeCode.String);
            Parameter p2 = new Parameter("order" , TypeCode.String);
            Parameter p3 = new Parameter("orderType" , TypeCode.String);
            objSrc.SelectParameters.Add(p1);
            objSrc.SelectParameters.Add(p2);
            objSrc.SelectParameters.Add(p3);
            // The values go in as DefaultValue, so the ObjectDataSource passes these fixed strings
            // to GetOnePageData on every select.
            p1.DefaultValue = strSQL;
            p2.DefaultValue = order;
            p3.DefaultValue = orderType;
        }

        /// <summary>
        /// 索引改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void grv_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Records the requested index so grv_Sorted can restore it after a sort.
            this.ViewState["Page_Index"] = e.NewPageIndex;
        }

        /// <summary>
        /// 排序后的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void grv_Sorted(object sender, EventArgs e)
        {
            // Puts the grid back on the last recorded page after sorting, or on page 0 when none
            // was recorded.
            if (this.ViewState["Page_Index"] != null)
            {
                this.grv.PageIndex = (int)this.ViewState["Page_Index"];
            }
            else
            {
                this.grv.PageIndex = 0;
            }
        }

        /// <summary>
        /// 该事件在点击“排序”链接时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void grv_Sorting(object sender, GridViewSortEventArgs e)
        {
            // The direction toggles on every sort click, whatever the column: the first click
            // gives asc, the next desc, so clicking column X and then column Y sorts Y descending.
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
            string strSQL = "";
            //按原有条件取得完整的SQL
            strSQL = Get_SQL(this.ViewState["conn"] as ArrayList);
            //排序列，类似这种格式：“日期、科室” 
            string order = this.ViewState["SortExpression"].ToString();
            //排序顺序：asc或desc
            string orderType = this.ViewState["SortDirection"].ToString();
            //重新绑定GridView
            Bind(strSQL, order, orderType);
        }

        /// <summary>
        /// 该类方法负责将已有条件加进sql
        /// </summary>
        /// <param name="al"></param>
        /// <returns></returns>
        public static string Get_SQL(ArrayList al)
        {
            return BLL.oDOCTBLL.oDoct_Deduc.GetPraPayDeducDetail(al);
        }

        /// <summary>
        /// 在每一行被绑定数据时被调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void grv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The row's keys and flags are rendered as attributes on its tr element.
                DataRowView row = (DataRowView)e.Row.DataItem;
                e.Row.Attributes.Add("VisitNo", row["VisitNo"].ToString());
                e.Row.Attributes.Add("RecipeNo", row["RecipeNo"].ToString());
                e.Row.Attributes.Add("PatientID", row["PatientID"].ToString());
                e.Row.Attributes.Add("DeductionNo", row["DeductionNo"].ToString());
                e.Row.Attributes.Add("HandleFlag0", row["HandleFlag0"].ToString());
                e.Row.Attributes.Add("HandleFlag1", row["HandleFlag1"].ToString());
                e.Row.Attributes.Add("HandleFlag2", row["HandleFlag2"].ToString());
                
                e.Row.Attributes.Add("HandleType", row["HandleType"].ToString());
                e.Row.Attributes.Add("InvoiceNo" , row["InvoiceNo"].ToString());
                e.Row.Attributes.Add ("Name",row ["Name"].ToString ());
                // Rows with HandleType 3 lose the content of their first two cells, and cell 9 is
                // drawn red.
                if (row["HandleType"].ToString().Trim() == "3")
                {
                    e.Row.Cells[0].Text = "";
                    e.Row.Cells[1].Text = "";
                    e.Row.Cells[9].ForeColor = System.Drawing.Color.Red;
                }
                // Cell 6 shows a hand cursor and calls GetDetail when clicked.
                e.Row.Cells[6].Style.Value = "cursor:hand"; 
                e.Row.Cells[6].Attributes["onclick"] = "GetDetail()"; 
            }
        }
    }
}
