/*
 * Shows the detail rows of one order template in a paged, sortable grid fed by an
 * ObjectDataSource. On first load the Type query value picks the drug template table ("0") or the
 * clinic item template table (any other value), and the template number becomes a single WHERE
 * condition kept in ViewState. Get_SQL turns that condition into a SELECT for the chosen table,
 * and CreateObjSrcPara passes the SQL, an order column and a direction to the data source's
 * GetOnePageData method. Bind then adds the matching grid columns. Sorting rebuilds those
 * parameters from the saved condition, and paging remembers the page index so Sorted can restore
 * it.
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
using HisControl;
using YYControls;

namespace Web.oDOCT
{
    public partial class oDoct_OrderTempDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, before the page reads its query string.
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            if (!IsPostBack)
            {
                // The Type parameter must be present, because Equals is called on the QueryString
                // value. Only the exact string "0" selects the drug layout; any other value,
                // including an empty one, selects the clinic layout.
                if (Request.QueryString["Type"].Equals("0"))
                {
                    // Type is stored as an int, but Bind and Get_SQL compare its ToString() to
                    // "0", so the stored type makes no difference to them.
                    ViewState["Type"] = 0;
                }
                else
                {
                    ViewState["Type"] = 1;
                }
                System.Collections.ArrayList al = new System.Collections.ArrayList();
                string templetNo = Request.QueryString["TempletNo"];
                // Single quotes are doubled so the template number can sit inside the quoted
                // literal, e.g. ab'c becomes TempletNo='ab''c'. A missing parameter gives
                // TempletNo='' because a null string concatenates as empty.
                al.Add("TempletNo='" + (templetNo == null ? null : templetNo.Replace("'", "''")) + "'");
                // Kept in ViewState so Sorting can rebuild the same SQL on later postbacks without
                // the query string.
                ViewState["Condition"] = al;
                string strSQL = "";
                strSQL = Get_SQL(ViewState["Condition"] as System.Collections.ArrayList);
                // Set before Bind so the grid pulls its rows through objSrcGridView and its
                // GetOnePageData select method rather than through a DataSource assigned in code.
                TempDetailGridView.DataSourceID = "objSrcGridView";
                string order = "TempletNo";
                string orderType = "asc";
                // The first order is TempletNo ascending. Since the condition fixes TempletNo,
                // every returned row has the same value in that column.
                Bind(strSQL, order, orderType);
            }
        }

        /// <summary>
        /// Sets up the data source and then appends the columns for the current Type. Columns are
        /// appended on every call, and in this page Bind is called only from the first-load branch.
        /// </summary>
        public void Bind(string strSQL, string order, string orderType)
        {
            CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);
            if (ViewState["Type"].ToString().Equals("0"))
            {
                BindFieldDrug();
            }
            else
            {
                BindFieldClinic();
            }
        }

        /// <summary>
        /// Clears the old select parameters first, so repeated calls from Sorting replace the
        /// parameters instead of adding duplicates. The three parameter names must match the
        /// arguments of GetOnePageData, and the values go in as DefaultValue, so they are passed on
        /// each select.
        /// </summary>
        public void CreateObjSrcPara(ObjectDataSource objSrc, string strSQL, string order, string orderType)
        {
            objSrc.SelectParameters.Clear();
            objSrc.SelectMethod = "GetOnePageData";
            Parameter paraSQL = new Parameter("strSQL", TypeCode.String);
            Parameter paraOrder = new Parameter("order", TypeCode.String);
            Parameter paraOrderType = new Parameter("orderType", TypeCode.String);
            objSrc.SelectParameters.Add(paraSQL);
            objSrc.SelectParameters.Add(paraOrder);
            objSrc.SelectParameters.Add(paraOrderType);
            paraSQL.DefaultValue = strSQL;
            paraOrder.DefaultValue = order;
            paraOrderType.DefaultValue = orderType;
        }
        /// <summary>
        /// Records the requested page so Sorted can put the grid back on it.
        /// </summary>
        protected void TempDetailGridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            ViewState["Page_Index"] = e.NewPageIndex;
        }

        /// <summary>
        /// After a sort the grid returns to the last page recorded by PageIndexChanging, or to page
        /// 0 if none was recorded. The int cast matches the int stored from NewPageIndex.
        /// </summary>
        protected void TempDetailGridView_Sorted(object sender, EventArgs e)
        {
            if (ViewState["Page_Index"] != null)
            {
                TempDetailGridView.PageIndex = ((int)ViewState["Page_Index"]);
            }
            else
            {
                TempDetailGridView.PageIndex = 0;
            }
        }

        /// <summary>
        /// One page-wide direction is toggled on each click, starting at asc, no matter which
        /// column is clicked: clicking column A gives asc, and then clicking column B gives desc.
        /// </summary>
        protected void TempDetailGridView_Sorting(object sender, GridViewSortEventArgs e)
        {
            ViewState["SortExpression"] = e.SortExpression;
            if (ViewState["SortDirection"] == null)
            {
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

            string strSQL = "";
            strSQL = Get_SQL(ViewState["Condition"] as System.Collections.ArrayList);
            string order = ViewState["SortExpression"].ToString();
            string orderType = ViewState["SortDirection"].ToString();
            // The rebuilt parameters take effect when the grid next selects from the data source.
            CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);//列已在视图状态中，不再添加
        }

        /// <summary>
        /// Chooses the table join and column list by Type and lets BLL.DBSelect.GetSqlByCondition
        /// combine them with the condition list. The result is the strSQL that GetOnePageData
        /// receives.
        /// </summary>
        public string Get_SQL(System.Collections.ArrayList al)
        {
            if (ViewState["Type"].ToString().Equals("0"))
            {
                string[] tableName = new string[] { "Doct_Drug_Templet_Detail left join G_B_Clinic_Class on Doct_Drug_Templet_Detail.OrderClass = G_B_Clinic_Class.ClassCode" };
                // The list must contain every DataField that BindFieldDrug binds. Memo is a
                // constant '-' aliased as a column, so the last grid column shows a dash on every
                // row.
                string[] fieldInfo = new string[] { "TempletNo", "ItemNo", "ItemSubNo", "OrderClass", "OrderCode", "OrderText"
                , "ClassName", "Dosage", "DosageUnit", "Administration", "Frequecy", "FreqCounter", "FreqInterval"
                ,"FreqIntervalUnit", "ItemSet", "'-' as Memo" };
                return BLL.DBSelect.GetSqlByCondition(tableName, fieldInfo, al);
            }
            else
            {
                // The left joins keep template rows whose class or item code has no match;
                // ClassName or ClinicName is then null for that row.
                string[] tableName = new string[] { "Doct_Clinic_Templet_Detail  left join G_B_Clinic_Class on Doct_Clinic_Templet_Detail.ItemClass = G_B_Clinic_Class.ClassCode left join Clinic_Item on Doct_Clinic_Templet_Detail.ItemCode = Clinic_Item.ClinicCode" };
                // ClinicName is selected with its table prefix, and BindFieldClinic binds it by
                // the plain column name ClinicName.
                string[] fieldInfo = new string[] { "TempletNo", "ItemNo", "ItemClass", "ItemCode"
                , "ClassName", "Clinic_Item.ClinicName" };
                return BLL.DBSelect.GetSqlByCondition(tableName, fieldInfo, al);
            }
        }
        /// <summary>
        /// Appends the drug template columns in display order, with Wrap turned off so each header
        /// stays on one line. Every DataField here must be in Get_SQL's drug field list.
        /// </summary>
        public void BindFieldDrug()
        {
            BoundField field = null;
            field = new BoundField();
            field.DataField = "ItemNo";
            field.HeaderText = "序号";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "ItemSubNo";
            field.HeaderText = "子号";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "ClassName";
            field.HeaderText = "类别";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "OrderText";
            field.HeaderText = "医嘱";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "Dosage";
            field.HeaderText = "一次剂量";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "DosageUnit";
            field.HeaderText = "剂量单位";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "Administration";
            field.HeaderText = "用药方法";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "Frequecy";
            field.HeaderText = "执行时间";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "FreqIntervalUnit";
            field.HeaderText = "时间单位";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "Frequecy";
            field.HeaderText = "频次";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "ItemSet";
            field.HeaderText = "付";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "Memo";
            field.HeaderText = "说明";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
        }

        /// <summary>
        /// Appends the four clinic template columns; the first one binds TempletNo.
        /// </summary>
        public void BindFieldClinic()
        {
            BoundField field = null;
            field = new BoundField();
            field.DataField = "TempletNo";
            field.HeaderText = "序号";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "ClassName";
            field.HeaderText = "医嘱分类";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "ItemCode";
            field.HeaderText = "医嘱代码";
            field.HeaderStyle.Wrap = false;
            TempDetailGridView.Columns.Add(field);
            field = new BoundField();
            field.DataField = "ClinicName";
            field.HeaderText = "医嘱名称";
            field.HeaderStyle.Wrap = false;            
            TempDetailGridView.Columns.Add(field);
        }

        protected void TempDetailGridView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                System.Data.DataRowView drv = (System.Data.DataRowView)e.Row.DataItem;
            }
        }
    }
}
