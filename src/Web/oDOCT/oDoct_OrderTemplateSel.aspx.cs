/*
 * Lets a doctor search drug or clinic item order templates by code, diagnosis and ownership, and
 * shows them in a paged, sortable grid. The search handler stores in ViewState a flag for which
 * template table to query and the list of SQL condition strings. Get_SQL picks the table and
 * columns from that flag, and Bind passes the query to the ObjectDataSource. Sorting rebuilds the
 * query from the same stored flag and conditions and flips the stored direction. Hospital, doctor
 * and department come from session into fields on every request, before any handler uses them.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Web.oDOCT
{
    public partial class oDoct_OrderTemplateSel : System.Web.UI.Page
    {
        string HospitalID = "";
        string Doctor = "";
        string DeptID = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();

            // The three session values are read only when HospitalID is present; otherwise the
            // fields stay empty and the later conditions compare against empty strings.
            if (Session["HospitalID"] != null)
            {
                HospitalID = Session["HospitalID"].ToString().Trim();
                Doctor = Session["WorkerID"].ToString().Trim();
                DeptID = Session["DeptID"].ToString().Trim();
                
            }
            if (!this.IsPostBack)
            {
                // On first load the query string must carry Flag: "1" selects the first choice of
                // rad_TempHos and any other value the second, which the search turns into an
                // OutInFlag condition.
                if (Request.QueryString["Flag"].ToString().Trim().Equals("1"))
                    rad_TempHos.SelectedIndex = 0;
                else
                    rad_TempHos.SelectedIndex = 1;
            }
        }

        #region 绑定数据
        //绑定
        public void Bind(string strSQL, string order, string orderType)
        {
            CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);
        }
        public void CreateObjSrcPara(ObjectDataSource objSrc, string strSQL, string order, string orderType)
        {
            // Clearing keeps each search or sort from adding the three parameter names a second
            // time.
            objSrc.SelectParameters.Clear();
            objSrc.SelectMethod = "GetOnePageData";
            Parameter paraSQL = new Parameter("strSQL", TypeCode.String);
            Parameter paraOrder = new Parameter("order", TypeCode.String);
            Parameter paraType = new Parameter("orderType", TypeCode.String);
            objSrc.SelectParameters.Add(paraSQL);
            objSrc.SelectParameters.Add(paraOrder);
            objSrc.SelectParameters.Add(paraType);
            paraSQL.DefaultValue = strSQL;
            paraOrder.DefaultValue = order;
            paraType.DefaultValue = orderType;
        }
        #endregion

        #region 排序 分页 绑定
        protected void TempGridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Saved only so TempGridView_Sorted can put the grid back on this page after a sort.
            this.ViewState["Page_Index"] = e.NewPageIndex;
        }
        protected void TempGridView_Sorted(object sender, EventArgs e)
        {
            if (this.ViewState["Page_Index"] != null)
            {
                this.TempGridView.PageIndex = (int)this.ViewState["Page_Index"];
            }
            else
            {
                this.TempGridView.PageIndex = 0;
            }
        }
        protected void TempGridView_Sorting(object sender, GridViewSortEventArgs e)
        {
            this.ViewState["SortExpression"] = e.SortExpression;
            // Direction alternates on every sort click regardless of column: first asc, then desc,
            // then asc.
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
            string SQL = "";
            // Uses the flag and conditions stored by the last search; a sort before any search
            // finds no TempFlag, and Get_SQL then takes its error path.
            SQL = Get_SQL(this.ViewState["Condition"] as ArrayList);
            string order = this.ViewState["SortExpression"].ToString();
            string orderType = this.ViewState["SortDirection"].ToString();
        
            Bind(SQL, order, orderType);
        }
        #endregion

        public string Get_SQL(ArrayList al)
        {
            try
            {
                // TempFlag is stored as an int but compared as text, so 1 selects
                // Doct_Drug_Templet and any other value Doct_Clinic_Templet. Both branches return
                // the same column names, with the class column aliased to Class, so one grid
                // layout serves either table.
                if (this.ViewState["TempFlag"].ToString().Equals("1"))
                {
                    string[] tables = { "Doct_Drug_Templet" };

                    // Department and doctor names come from per-row subqueries on G_B_Dept and
                    // G_B_Worker, and DeptName, Doctor and DiagCode show 无 when the code is an
                    // empty string.
                    string[] fileds = { "TempletNo"
                                    , "OrderClass as 'Class'"
                                    , "TempletName"
                                    ,"case DeptCode when null then '无' when '' then '无' else (  select DeptName from  G_B_Dept where DeptID=DeptCode) end as DeptName"
                                    , "case Doctor when null then '无' when '' then '无' else (select top 1 Name from G_B_Worker where WorkerID=Doctor) end as Doctor"
                                    , "case DiagCode when null then '无' when '' then '无' else DiagCode end as 'DiagCode'"
                                    , "tempRowNumber" };
                    return BLL.DBSelect.GetSqlByCondition(tables, fileds, al);
                }
                else
                {
                    string[] tables = { "Doct_Clinic_Templet" };

                    string[] fileds = { "TempletNo"
                                    , "ItemClass as 'Class'"
                                    , "TempletName"
                                    ,"case DeptCode when null then '无' when '' then '无' else (  select top 1 DeptName from  G_B_Dept where DeptID=DeptCode) end as DeptName"
                                    , "case Doctor when null then '无' when '' then '无' else (select top 1 Name from G_B_Worker where WorkerID=Doctor) end as Doctor"
                                    ,"case DiagCode when null then '无' when '' then '无' else DiagCode end as 'DiagCode'"
                                    , "tempRowNumber" };
                    return BLL.DBSelect.GetSqlByCondition(tables, fileds, al);
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including an unset TempFlag, sends the user to the error page
                // and is then rethrown as an ApplicationException that keeps the original as its
                // inner exception.
                ErrorManager em = new ErrorManager();
                em.GoToErrorPage(1, ex.Message);
                throw new ApplicationException("系统友情提示：" + ex.Message + "$\n" + ex.InnerException, ex);
            }
        }
        #region RowDataBound
        protected void TempGridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // Double-clicking a data row runs the page script SetOrder; header and footer rows
                // get no handler.
                e.Row.Attributes.Add("ondblclick", "SetOrder()");
            }
        }
        #endregion

        protected void btn_Search_Click(object sender, EventArgs e)
        {
            // If neither choice is selected, TempFlag keeps the value from the previous search.
            if (rad_TempDrug.SelectedIndex == 0)//药品
            {
                this.ViewState["TempFlag"] = 1;
            }
            else if (rad_TempDrug.SelectedIndex == 1)//项目
            {
                this.ViewState["TempFlag"] = 2;
            }
            // The first condition always added is the OutInFlag range chosen by rad_TempHos's
            // selected value.
            ArrayList al = new ArrayList();
            //门诊住院模板
            if (rad_TempHos.SelectedItem.Value == "1")
                al.Add("OutInFlag <3");
            else
                al.Add("OutInFlag = 3");
            // Quotes are doubled so the text stays inside the SQL literal; h_Flag then decides
            // whether it is matched against PhoneticCode or WangCode.
            string str_DrugName = txt_DrugName.Text.Replace("'", "''");
            if (str_DrugName != "")
            {
                if (h_Flag.Value == "1")
                    al.Add("PhoneticCode like '%" + str_DrugName + "%'");
                else
                    al.Add("WangCode like '%" + str_DrugName + "%'");
            }
            // The diagnosis filter applies only when its checkbox is ticked and the text box is
            // not empty.
            if (ck_Diag.Checked)
            {
                if (txt_Diag.Text != "")
                    al.Add("DiagCode like '%" + txt_Diag.Text.Replace("'", "''") + "%'");
            }
            string strCondition = "";
            // The ownership choices are gathered apart from al because they must be joined with OR
            // into one grouped condition, while each entry of al is a separate condition.
            ArrayList arrCondition = new ArrayList();
            //我的医嘱（包括科室公用）
            if (ck_Condition.Items[0].Selected)
            {
                arrCondition.Add("(Doctor='" + Doctor + "')");
            }
            //我的医嘱
            if (ck_Condition.Items[1].Selected)
            {
                arrCondition.Add("((Doctor='" + Doctor + "') and (DeptCode='" + DeptID + "'))");
            }
            //医院公用
            if (ck_Condition.Items[2].Selected)
            {
                // Hospital-wide templates are those with neither a doctor nor a department.
                arrCondition.Add("(Doctor is null and DeptCode is null)");
            }
            if (arrCondition.Count > 0)
            {
                strCondition = "(";
                // Example: with items 0 and 2 ticked, the loop builds "((Doctor='W')  or (Doctor
                // is null and DeptCode is null)  or ".
                for (int i = 0; i < arrCondition.Count; i++)
                {
                    strCondition = strCondition + arrCondition[i].ToString() + "  or ";
                }
                // Dropping the last four characters removes the trailing "or " and one of its
                // leading spaces, giving "((Doctor='W')  or (Doctor is null and DeptCode is null)
                // )"; with no item ticked this block is skipped and no ownership filter is added.
                strCondition = strCondition.Substring(0, strCondition.Length - 4);
                strCondition += ")";
            }
            if (strCondition != "")
            {
                al.Add(strCondition);
            }
            // Uses the hospital read in Page_Load, so each search is limited to one hospital.
            al.Add("HospitalID='" + HospitalID + "'");
            // Stored for TempGridView_Sorting, which rebuilds the query from it.
            this.ViewState["Condition"] = al;
            string strSQL = "";
            strSQL = Get_SQL(al);
            // The grid is attached to the data source only here, so it stays empty until the first
            // search.
            TempGridView.DataSourceID = "objSrcGridView";
            string order = "TempletNo";
            string orderType = "asc";


            Bind(strSQL, order, orderType);
            //分页
            this.ViewState["Page_Index"] = 0;
            // Each new search returns to the first page and resets the index the Sorted handler
            // restores.
            this.TempGridView.PageIndex = (int)ViewState["Page_Index"];
        }

    }
}
