/*
 * Lets a doctor search daily drug order templates and pick one from a paged, sortable grid. The
 * search button turns the form fields into a list of SQL condition strings and keeps that list in
 * ViewState. Get_SQL builds the query from the list, and Bind hands it to the ObjectDataSource
 * with a sort column and direction. Sorting later rebuilds the query from the same stored list, so
 * the grid keeps the last search's filter. Page index and sort direction also live in ViewState
 * between postbacks.
 */
using System;
using System.Collections;
using System.Data;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Web.UI;
namespace Web.oDOCT
{
    public partial class oDoct_OrderDrugTemSel : System.Web.UI.Page
    {
        public string Doctor = "";
        public string HospitalID = "11"; 
        protected void Page_Load(object sender, EventArgs e)
        {
            //用药模板

            
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            if (!this.IsPostBack)
            {
                // Only on first load are the session department and worker IDs copied into the
                // hidden fields; on postbacks the fields keep whatever value the form posts back.
                h_Dept.Value = Session["DeptID"].ToString();
                h_Doctor.Value = Session["WorkerID"].ToString();
            }
        }

        #region 绑定数据
        public void Bind(string strSQL, string order, string orderType)
        {
            // Bind only reconfigures the data source; the grid fetches its rows itself when it
            // next binds through objSrcGridView.
            CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);
        }
        public void CreateObjSrcPara(ObjectDataSource objSrc, string strSQL, string order, string orderType)
        {
            // Clearing first matters because Bind runs on every search and every sort; without it
            // the same three parameter names would be added again on each call.
            objSrc.SelectParameters.Clear();
            objSrc.SelectMethod = "GetOnePageData";
            Parameter paraSQL = new Parameter("strSQL", TypeCode.String);
            Parameter paraOrder = new Parameter("order", TypeCode.String);
            Parameter paraType = new Parameter("orderType", TypeCode.String);
            objSrc.SelectParameters.Add(paraSQL);
            objSrc.SelectParameters.Add(paraOrder);
            objSrc.SelectParameters.Add(paraType);
            // DefaultValue can be set after Add because the collection holds these same Parameter
            // objects.
            paraSQL.DefaultValue = strSQL;
            paraOrder.DefaultValue = order;
            paraType.DefaultValue = orderType;
        }
        #endregion

        #region 排序 分页 绑定
        protected void DrugTempGridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Only records the requested page; DrugTempGridView_Sorted reads it back so that a
            // re-sort puts the grid on this page again.
            this.ViewState["Page_Index"] = e.NewPageIndex;
        }
        protected void DrugTempGridView_Sorted(object sender, EventArgs e)
        {
            // Before any paging or search has stored an index, the key is absent and the grid
            // falls back to the first page.
            if (this.ViewState["Page_Index"] != null)
            {
                this.DrugTempGridView.PageIndex = (int)this.ViewState["Page_Index"];
            }
            else
            {
                this.DrugTempGridView.PageIndex = 0;
            }
        }
        protected void DrugTempGridView_Sorting(object sender, GridViewSortEventArgs e)
        {
            this.ViewState["SortExpression"] = e.SortExpression;

            // Direction toggles on every sort click and is not tied to the column: the first click
            // gives asc, the next desc, then asc again, even when the second click is on another
            // column.
            if (this.ViewState["SortDirection"] == null)
            {
                ViewState["SortDirection"] = "asc";
            }
            else if (this.ViewState["SortDirection"].ToString() == "asc")
            {
                ViewState["SortDirection"] = "desc";
            }
            else
            {
                ViewState["SortDirection"] = "asc";
            }
            string SQL = "";
            // Reuses the conditions saved by the last search, so sorting keeps the filter instead
            // of listing everything.
            SQL = Get_SQL(this.ViewState["Condition"] as ArrayList);
            string order = this.ViewState["SortExpression"].ToString();
            string orderType = this.ViewState["SortDirection"].ToString();

            Bind(SQL, order, orderType);
        }
        #endregion

        public static string Get_SQL(ArrayList al)
        {

            // The inner join adds the class name from G_B_Clinic_Class and keeps only template
            // rows whose OrderClass matches a ClassCode there.
            string[] tables = { "Doct_Drug_Templet_Daily inner join G_B_Clinic_Class on Doct_Drug_Templet_Daily.OrderClass = G_B_Clinic_Class.ClassCode" };

            // Memo is a constant "-" column in every row, not read from any table.
            string[] fileds = {"ItemNo"
                            ,"OrderClass"
                            ,"OrderCode"
                            ,"G_B_Clinic_Class.ClassName"
                            , "OrderText"
                            ,  "Dosage"
                            ,"DosageUnit"
                            ,"Administration"
                            , "Frequecy"
                            ,"FreqCounter"
                            ,"FreqInterval"
                            ,"FreqIntervalUnit"
                            ,"ItemSet"
                            ,"'-' as Memo"
                            };
            return BLL.DBSelect.GetSqlByCondition(tables, fileds, al);
        }

        #region RowDataBound
        protected void DrugTempGridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;

                // Packs five values of the row into one comma-separated attribute in a fixed
                // order: OrderClass, OrderCode, FreqCounter, FreqInterval, FreqIntervalUnit;
                // anything reading the attribute depends on that order.
                e.Row.Attributes.Add("submitData", drv["OrderClass"].ToString() + "," + drv["OrderCode"].ToString() + "," + drv["FreqCounter"].ToString() + "," + drv["FreqInterval"].ToString() + "," + drv["FreqIntervalUnit"].ToString());
            }
        }
        #endregion
        protected void btn_Search_Click(object sender, EventArgs e)
        {
            ArrayList al = new ArrayList();
            // Single quotes are doubled so the typed text stays inside the quoted SQL literal; the
            // diagnosis text below is treated the same way.
            string str_Drug = txt_DrugName.Text.ToString().Trim().Replace("'", "''");
            // The drug text may match either code column; the parentheses keep that OR grouped as
            // one condition.
            if (!str_Drug.Equals(""))
                al.Add("(Doct_Drug_Templet_Daily.PhoneticCode like '%" + str_Drug + "%' or Doct_Drug_Templet_Daily.WangCode like '%" + str_Drug + "%')");
            string str_Diag = txt_Diag.Text.ToString().Trim().Replace("'", "''");
            if (!str_Diag.Equals(""))
                al.Add("DiagCode like '%" + str_Diag + "%'");
            // Index 0 and index 1 add opposite OutInFlag conditions; with nothing selected neither
            // is added and templates of both kinds are listed.
            if (rad_Out.SelectedIndex == 0)
            {
                al.Add("OutInFlag<3");
            }
            if (rad_Out.SelectedIndex == 1)
            {
                al.Add("OutInFlag=3");
            }
            string CondString = "";
            // Item 0 limits the list to the doctor's own templates, widened to the department's as
            // well when item 1 is also ticked; item 1 alone adds nothing. Example: items 0 and 1
            // ticked give "(DeptCode='D' or Doctor='W')".
            if (ck_Condition.Items[0].Selected)
            {
                if (ck_Condition.Items[1].Selected)
                {
                    CondString = "(DeptCode='" + Session["DeptID"].ToString() + "' or Doctor='" + Session["WorkerID"].ToString() + "')";

                }
                else
                {
                    CondString = "Doctor='" + Session["WorkerID"].ToString() + "'";
                }
                al.Add(CondString);
            }
            // Item 2 overrides the first two: ArrayList.Remove takes out the condition just added,
            // and when none was added it removes nothing.
            if (ck_Condition.Items[2].Selected)
            {
                al.Remove(CondString);
                CondString = "";
            }
            // The hospital condition is always added, so each search is limited to the session's
            // hospital.
            al.Add("Doct_Drug_Templet_Daily.HospitalID='" + Session["HospitalID"].ToString() + "'");
            this.ViewState["Condition"] = al;
            string strSQL = "";
            strSQL = Get_SQL(al);
            // The grid is attached to the data source only here, so it shows no rows until the
            // first search.
            DrugTempGridView.DataSourceID = "objSrcGridView";
            string order = "ItemNo";
            string orderType = "asc";

            Bind(strSQL, order, orderType);
            //分页
            this.ViewState["Page_Index"] = 0;
            // Each new search restarts on the first page and resets the stored index that the
            // Sorted handler reads.
            this.DrugTempGridView.PageIndex = (int)ViewState["Page_Index"];
        }

    }
}
