/*
 * Page for searching a doctor's drug order templates and picking one. The search button turns the
 * drug keyword, the diagnosis keyword, the outpatient or inpatient choice and the authorization
 * checkboxes into a list of SQL conditions. It saves that list in view state and hands a query
 * built from it to the ObjectDataSource. Sorting later rebuilds the query from the saved list with
 * the toggled direction. Each grid row carries order attributes and a double-click hook, so client
 * script can read the chosen template.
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


using BLL;
using DAL;
using AjaxPro;

using HisControl;


namespace Web.oDOCT
{
    public class oDoct_OrderDrugTempsSel : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TextBox txt_DrugName;
        protected System.Web.UI.WebControls.TextBox txt_Diag;
        protected System.Web.UI.WebControls.RadioButtonList rad_Out;
        protected System.Web.UI.WebControls.CheckBoxList ck_Condition;
        protected System.Web.UI.WebControls.Button btn_Search;
        protected System.Web.UI.WebControls.HiddenField h_Dept;
        protected System.Web.UI.WebControls.HiddenField h_Doctor;
        protected System.Web.UI.WebControls.HiddenField h_Flag;
        protected YYControls.SmartGridView DrugTempGridView;
        protected System.Web.UI.WebControls.ObjectDataSource objSrcGridView;

        /// <summary>
        /// Both are refilled from the session on every load, so they keep their empty defaults when
        /// the session has no hospital.
        /// </summary>
        public string Doctor = "";
        public string HospitalID = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // The session check and the no-cache headers run before any control is touched.
            HisLogin.ChkSession("");
            HisLogin.SetHeaderNoCache();

            // Worker and department are copied into the fields and hidden controls only when a
            // hospital is in the session.
            if (Session["HospitalID"] != null)
            {
                Doctor = Session["WorkerID"].ToString().Trim();
                HospitalID = Session["HospitalID"].ToString().Trim();
                this.h_Dept.Value = Session["DeptID"].ToString();
                this.h_Doctor.Value = Session["WorkerID"].ToString();
            }

            if (!this.Page.IsPostBack)
            {
                // On first load the query string picks the scope: Flag "1" selects the first radio
                // item, outpatient, and any other value selects the second, inpatient.
                if (Request.QueryString["Flag"].ToString().Trim() == "1")
                {
                    this.rad_Out.SelectedIndex = 0;
                }
                else
                {
                    this.rad_Out.SelectedIndex = 1;
                }
                
            }
        }

        /// <summary>
        /// 绑定医嘱模板信息到表格
        /// </summary>
        /// <param name="strSQL">Sql查询语句</param>
        /// <param name="order">排序字段</param>
        /// <param name="orderType">排序规则</param>
        public void Bind(string strSQL, string order, string orderType)
        {
            // Sets only the data source's select parameters; the rows are fetched when the grid
            // next binds.
            CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);   
        }

        /// <summary>
        /// 添加检索参数
        /// </summary>
        /// <param name="objSrc"></param>
        /// <param name="strSQL"></param>
        /// <param name="order"></param>
        /// <param name="orderType"></param>
        public void CreateObjSrcPara(System.Web.UI.WebControls.ObjectDataSource objSrc, string strSQL, string order, string orderType)
        {
            // Clearing first keeps repeated searches or sorts from stacking a second set of
            // same-named parameters.
            objSrc.SelectParameters.Clear();
            // The data source calls GetOnePageData with these three parameters, matched by name.
            objSrc.SelectMethod = "GetOnePageData";
            Parameter strSQLP = new Parameter("strSQL", System.TypeCode.String);
            Parameter orderP = new Parameter("order", System.TypeCode.String);
            Parameter orderTypeP = new Parameter("orderType", System.TypeCode.String);

            objSrc.SelectParameters.Add(strSQLP);
            objSrc.SelectParameters.Add(orderP);
            objSrc.SelectParameters.Add(orderTypeP);

            // The values are held as defaults, so the data source passes exactly these strings on
            // each select.
            strSQLP.DefaultValue = strSQL;
            orderP.DefaultValue = order;
            orderTypeP.DefaultValue = orderType;
        }

        /// <summary>
        /// 翻页事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void DrugTempGridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The page index is remembered here and read back in the Sorted handler.
            ViewState["Page_Index"] = e.NewPageIndex;
        }

        /// <summary>
        /// 翻页后的显示事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void DrugTempGridView_Sorted(object sender, EventArgs e)
        {
            // After a sort the grid returns to the page saved by PageIndexChanging, or to the
            // first page when none was saved.
            if (ViewState["Page_Index"] != null)
            {
                this.DrugTempGridView.PageIndex = (int)ViewState["Page_Index"];
            }
            else
            {
                this.DrugTempGridView.PageIndex = 0;
            }
            
        }

        /// <summary>
        /// 排序处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void DrugTempGridView_Sorting(object sender, GridViewSortEventArgs e)
        {
            //保存排序后的表达式
            ViewState["SortExpression"] = e.SortExpression;
            //设置方向字段
            if (ViewState["SortDirection"] == null)
            {
                // The first sort is ascending, and each later sort flips the direction whatever
                // column is clicked, so clicking a new column after an ascending sort gives
                // descending.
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

            //获取sql语句

            string strSQL = "";
            // Reuses the conditions saved by the last search, so sorting keeps the same filter.
            strSQL = Get_SQL(ViewState["Condition"] as ArrayList);
            string order = ViewState["SortExpression"].ToString();
            string orderType = ViewState["SortDirection"].ToString();
            Bind(strSQL, order, orderType);
            
        }

        /// <summary>
        /// 取得查询条件
        /// </summary>
        /// <param name="al">构造条件的数组</param>
        /// <returns>取得的Sql语句</returns>
        public static string Get_SQL(ArrayList al)
        {
            string strSQL="";

            try
            {
                // Each template row is joined to its order class to show the class name.
                string[] tables = { "Doct_Drug_Templet_Daily inner join G_B_Clinic_Class on Doct_Drug_Templet_Daily.OrderClass = G_B_Clinic_Class.ClassCode" };
                // Memo is the constant '-' for every row.
                string[] fields = { "ItemNo", "OrderClass", "OrderCode", "G_B_Clinic_Class.ClassName", "OrderText", "Dosage", "DosageUnit","Duration","DurationUnit", "Administration", "Frequecy", "FreqCounter", "FreqInterval", "FreqIntervalUnit","ItemSet", "'-' as Memo" };

                strSQL = BLL.DBSelect.GetSqlByCondition(tables, fields, al);
            }
            catch (Exception e)
            {
                // On failure the error manager is given the message and strSQL stays empty.
                ErrorManager err = new ErrorManager();
                err.GoToErrorPage(1, e.Message); ;
            }

            return strSQL;
        }

        /// <summary>
        /// 行数据绑定时附加医嘱属性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void DrugTempGridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Header, footer and pager rows have no data item, so only data rows get attributes.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView DrugDv = (DataRowView)e.Row.DataItem;

                // These custom attributes and the ondblclick call to GetDrug let the page's script
                // read the chosen order without another request.
                e.Row.Attributes.Add("OrderClass", DrugDv["OrderClass"].ToString().Trim());
                e.Row.Attributes.Add("OrderCode", DrugDv["OrderCode"].ToString().Trim());
                e.Row.Attributes.Add("FreqCounter", DrugDv["FreqCounter"].ToString().Trim());
                e.Row.Attributes.Add("FreqInterval", DrugDv["FreqInterval"].ToString().Trim());
                e.Row.Attributes.Add("FreqIntervalUnit", DrugDv["FreqIntervalUnit"].ToString().Trim());
                e.Row.Attributes.Add("ondblclick", "GetDrug()");

            }
        }
        protected void btn_Search_Click(object sender, EventArgs e)
        {
            ArrayList al = new ArrayList();

            // Single quotes are doubled so the keyword stays inside the quoted LIKE pattern.
            string InputDrugKeyWords = this.txt_DrugName.Text.ToString().Trim().Replace("'", "''");//药品检索词
            if (!InputDrugKeyWords.Equals(""))
            {
                // h_Flag "1" matches the keyword against PhoneticCode; any other value matches it
                // against WangCode.
                if (this.h_Flag.Value.Equals("1"))//拼音
                {
                    al.Add("Doct_Drug_Templet_Daily.PhoneticCode like '%" + InputDrugKeyWords + "%'");
                }
                else//五笔
                {
                    al.Add("Doct_Drug_Templet_Daily.WangCode like '%" + InputDrugKeyWords + "%'");
                }

            }

            string DiseaseKeyWords = this.txt_Diag.Text.ToString().Trim().Replace("'", "''");//诊断检索词
            if (!DiseaseKeyWords.Equals(""))
            {
                al.Add("DiagCode like '%" + DiseaseKeyWords + "%'");
            }

            // Outpatient templates have OutInFlag below 3, and inpatient ones have exactly 3.
            if (this.rad_Out.SelectedIndex == 0)  //门诊
            {
                al.Add("OutInFlag<3");
            }
            if (this.rad_Out.SelectedIndex == 1)  //住院
            {
                al.Add("OutInFlag=3");
            }

            //授权
            string strCondition = "";
            // Checked authorization options are combined with OR into a single parenthesized
            // condition.
            ArrayList arrCondition = new ArrayList();
            if (this.ck_Condition.Items[0].Selected)
            {
                arrCondition.Add("(Doctor='" + Session["WorkerID"].ToString().Trim() + "')");
            }
            if (this.ck_Condition.Items[1].Selected)
            {
                arrCondition.Add("((Doctor='" + Session["WorkerID"].ToString().Trim() + "') and (DeptCode='" + Session["DeptID"].ToString().Trim() + "'))");
            }
            if (this.ck_Condition.Items[2].Selected)
            {
                arrCondition.Add("(Doctor is null and DeptCode is null)");
            }

            if (arrCondition.Count > 0)
            {
                strCondition = "(";

                for (int i = 0; i < arrCondition.Count; i++)
                {
                    strCondition = strCondition + arrCondition[i].ToString() + "  or ";
                }
                // Example: items 0 and 2 checked for worker W give "((Doctor='W')  or (Doctor is
                // null and DeptCode is null)  or "; dropping four characters leaves one trailing
                // space, and then ")" closes the group.
                strCondition = strCondition.Substring(0, strCondition.Length - 4);
                strCondition = strCondition + ")";
            }
            // With no option checked nothing is added, so doctor and department do not narrow the
            // search.
            if (strCondition != "")
            {
                al.Add(strCondition);
            }
            // The hospital condition is always added, limiting results to the session hospital.
            al.Add("Doct_Drug_Templet_Daily.HospitalID='" + HospitalID + "'");
            // Saved for the Sorting handler, which rebuilds the query from it.
            ViewState["Condition"] = al;
            try
            {
                string strSQL = "";
                strSQL = Get_SQL(al);
                // Binding the grid to the data source here lets later postbacks page and sort
                // through it.
                DrugTempGridView.DataSourceID = "objSrcGridView";
                string order = "ItemNo";
                string orderType = "asc";
                Bind(strSQL, order, orderType);
                // A new search starts on the first page and resets the page remembered for
                // sorting.
                ViewState["Page_Index"] = 0;
                this.DrugTempGridView.PageIndex = (int)ViewState["Page_Index"];    ////点击查询 回到首页
            }
            catch (Exception err)
            {
                ErrorManager error = new ErrorManager();
                error.GoToErrorPage(1, err.Message); ;
            }
            
        }
    }
}
