/*
 * Lists a patient's other visits with RegistStatus 6 in the logged-in hospital, leaving out the
 * current visit. The query conditions are kept in ViewState so that sorting can rebuild the same
 * SQL. Get_SQL turns them into SQL text, and CreateObjSrcPara hands that text, a sort column and a
 * direction to the ObjectDataSource's GetOnePageData. Data rows carry their VisitNo and a
 * double-click handler for client script.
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

using DAL;
using BLL;
using System.Data.SqlClient;

namespace Web.oDOCT
{
    public partial class oDoct_Templet_PreVisit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            #region session
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            #endregion
            if (Page.IsPostBack == false)
            {
                TitleTool1.Add("病人原就诊", "");

                // Both PatientID and VisitNo must be in the query string on first load; single
                // quotes in them are doubled before they go into the conditions.
                string Pat_ID = Request.QueryString["PatientID"].ToString().Trim();
                string VisitNo = Request.QueryString["VisitNo"].ToString().Trim();
                ArrayList Condition = new ArrayList();
                Condition.Add("PatientID='" + Pat_ID.Replace("'", "''") + "'");
                Condition.Add("regist_visit.VisitNo <> '" + VisitNo.Replace("'", "''") + "'");
                Condition.Add("Regist_Visit.RegistStatus = 6");
                Condition.Add("regist_visit.HospitalID='" + Session["HospitalID"].ToString().Trim() + "'");

                // Kept in ViewState so that grv_Sorting rebuilds the SQL from the same conditions
                // on later postbacks.
                this.ViewState["Condition"] = Condition;
                string strSQL = Get_SQL(this.ViewState["Condition"] as ArrayList);
                grv.DataSourceID = "objSrcGridView";
                // The default sort is newest visit first.
                string order = "VisitDate";
                string orderType = "desc";
                Bind(strSQL, order, orderType);
            }

        }

        #region 数据源参数

        public void Bind(string strSQL, string order, string orderType)
        {
            CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);
        }

        /// <summary>
        /// Clearing first stops repeated calls from sorting from adding duplicate parameters.
        /// ObjectDataSource matches parameters to the select method's arguments by name, so strSQL,
        /// order and orderType must keep these names.
        /// </summary>
        public void CreateObjSrcPara(ObjectDataSource objSrc, string strSQL, string order, string orderType)
        {
            objSrc.SelectParameters.Clear();
            objSrc.SelectMethod = "GetOnePageData";

            Parameter prmstrSQL = new Parameter("strSQL", TypeCode.String);
            Parameter prmOrder = new Parameter("order", TypeCode.String);
            Parameter prmOrderType = new Parameter("orderType", TypeCode.String);
            objSrc.SelectParameters.Add(prmstrSQL);
            objSrc.SelectParameters.Add(prmOrder);
            objSrc.SelectParameters.Add(prmOrderType);
            prmstrSQL.DefaultValue = strSQL;
            prmOrder.DefaultValue = order;
            prmOrderType.DefaultValue = orderType;
        }
        #endregion

        /// <summary>
        /// Records the new page index so that grv_Sorted can put it back after a sort.
        /// </summary>
        protected void grv_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            this.ViewState["Page_Index"] = e.NewPageIndex;
        }

        protected void grv_Sorted(object sender, EventArgs e)
        {
            // Restores the last recorded page; if the user never paged, it goes to the first page.
            if (this.ViewState["Page_Index"] != null)
            {
                grv.PageIndex = (int)this.ViewState["Page_Index"];
            }
            else
            {
                grv.PageIndex = 0;
            }
        }

        /// <summary>
        /// The direction toggles on every sort, whatever the column. For example, sorting by
        /// VisitDate and then by Dept gives asc and then desc, and a third sort gives asc again.
        /// </summary>
        protected void grv_Sorting(object sender, GridViewSortEventArgs e)
        {
            this.ViewState["SortExpression"] = e.SortExpression;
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
            ArrayList al = (ArrayList)this.ViewState["Condition"];
            strSQL = Get_SQL(al);
            string order = this.ViewState["SortExpression"].ToString();
            string orderType = this.ViewState["SortDirection"].ToString();
            Bind(strSQL, order, orderType);

        }

        protected void grv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows get the attributes; header, footer and pager rows are skipped.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv;
                drv = (DataRowView)e.Row.DataItem;
                e.Row.Attributes.Add("VisitNo", drv["VisitNo"].ToString());
                e.Row.Attributes.Add("ondblclick", "SetCheck()");
            }
        }

        /// <summary>
        /// The left join on DiagNo=1 brings in only the first diagnosis, and visits with no
        /// diagnosis still appear with an empty DiagDesc. An empty department, specialty or doctor
        /// shows as '无'. The doctor is matched by WorkerID or by Name.
        /// </summary>
        public static string Get_SQL(ArrayList al)
        {
            string[] from = new string[1] { "regist_visit left join oDoct_Diag on regist_visit.VisitNo= oDoct_Diag.VisitNo and DiagNo=1" };
            string[] fields = new string[8] { "RegistType", "case isnull(regist_visit.Dept,'') when '' then '无' else (select DeptName from  G_B_Dept where DeptID=regist_visit.Dept ) end as 'Dept'", "case isnull(DeptSpecial,'') when '' then '无' else DeptSpecial end as DeptSpecial", "case isnull(regist_visit.Doctor,'') when '' then '无' else (select Name from G_B_Worker where WorkerID=regist_visit.Doctor or Name=regist_visit.Doctor ) end  as Doctor", "VisitDate", "DiagDesc", "regist_visit.VisitNo", "tempRowNumber" };

            return DBSelect.GetSqlByCondition(from, fields, al);
        }
    }
}
