/*
 * Lists visit templates to choose from, filtered by template number, the current doctor or
 * department, and hospital. It also serves one template's detail to page script through an AjaxPro
 * method. Searches build a list of SQL condition strings, Get_SQL turns it into a query over
 * oDoct_Visit_Templet, and Bind hands the query, sort column and direction to the
 * ObjectDataSource. The first load runs the same search once, so the grid is filled on arrival.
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
    public partial class oDoct_Templete_Visit : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            //注册AJAX方法
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Templete_Visit));
            // Registering the type above lets client script call GetTemplateDetail; an expiry of
            // -1 makes the response already stale, so browsers do not reuse a cached copy.
            Response.Expires = -1;

            if (!this.IsPostBack)
            {
                TitleTool1.Add("就诊模板", "");

                // The query string must carry FeeType on first load; it is kept in a hidden field
                // so it is posted back with the form.
                h_FeeType.Value = Request.QueryString["FeeType"].ToString().Trim();//费别

                // Calling the search handler directly fills the grid without a click.
                lb_Search_Click(sender, e);
            }
        }
        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="strSQL">sql语句</param>
        /// <param name="order">排序关键词</param>
        /// <param name="orderType">排序方式</param>
        public void Bind(string strSQL, string order, string orderType)
        {
            try
            {
                CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);
            }
            catch (Exception ex)
            {
                // Errors while setting up the data source go to the error page and are not
                // rethrown.
                ErrorManager em = new ErrorManager();
                em.GoToErrorPage(1, ex.Message);
            }
        }
        /// <summary>
        /// 取得sql
        /// </summary>
        /// <param name="al">条件集合</param>
        /// <returns>sql语句</returns>
        public string Get_SQL(ArrayList al)
        {
            string[] tables = { "oDoct_Visit_Templet t" };
            // The columns are one combined string in which DeptName, DoctorName and DiagName each
            // come from a subquery; the department and doctor lookups are also matched on the
            // row's hospital.
            string[] fileds ={"TempletNo,TempletName,case DeptCode when DeptCode then (select DeptName from G_B_Dept g where g.DeptID=t.DeptCode and g.HospitalID=t.HospitaliD) end as 'DeptName',"
                              + "case Doctor when Doctor then(select Name from G_B_Worker b where b.WorkerID=t.Doctor and b.HospitalID=t.HospitalID) end as 'DoctorName',"
                              +"case DiagCode when DiagCode then (select DiagnosisName from G_S_Diagnosis s where s.DiagnosisCode=DiagCode ) end as 'DiagName'"
                              ,"tempRowNumber"};
            return BLL.DBSelect.GetSqlByCondition(tables, fileds, al);
        }
        /// <summary>
        /// 创建objecDataSource参数
        /// </summary>
        public void CreateObjSrcPara(ObjectDataSource objSrc, string strSQL, string order, string orderType)
        {
            // Clearing stops repeated searches from adding the three parameters again.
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
        #region 排序、分页、绑定
        protected void grv_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Only the index is set; the grid gets the rows for that page from its data source.
            grv.PageIndex = e.NewPageIndex;
        }
        protected void grv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // The template number goes onto the row element together with a double-click
                // handler, SetCheck.
                e.Row.Attributes.Add("TempletNo", drv["TempletNo"].ToString());
                e.Row.Attributes.Add("ondblclick", "SetCheck()");
            }
        }
        #endregion
        protected void lb_Search_Click(object sender, EventArgs e)
        {
            ArrayList al = new ArrayList();
            // A non-empty h_TempNo narrows the search to exactly that template number, with its
            // quotes doubled.
            if (h_TempNo.Value != "")
            {
                al.Add("TempletNo='" + h_TempNo.Value.Replace("'", "''") + "'");
            }

            // Item 2 switches off both ownership filters. Otherwise items 0 and 1 add the doctor
            // and the department conditions as separate entries, and with neither ticked only the
            // hospital condition applies.
            if (!ck_Condition.Items[2].Selected)
            {
                if (ck_Condition.Items[0].Selected)
                {
                    al.Add("Doctor='" + Session["WorkerID"].ToString().Trim() + "'");
                }
                if (ck_Condition.Items[1].Selected)
                {
                    al.Add("DeptCode='" + Session["DeptID"].ToString().Trim() + "'");
                }
            }
            al.Add("HospitalID='" + Session["HospitalID"].ToString().Trim() + "'");

            string strSQL = Get_SQL(al);
            string order = "TempletNo";
            string orderType = "asc";

            Bind(strSQL, order, orderType);
            //分页
            this.ViewState["Page_Index"] = 0;
            // Each search restarts on the first page.
            this.grv.PageIndex = (int)ViewState["Page_Index"];
        }
        /// <summary>
        /// Session is read through HttpContext.Current, and the attribute asks AjaxPro for
        /// read-write session access on this call; the result is whatever text
        /// oDoct_Template.VisitTemplet builds for the template and hospital.
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string GetTemplateDetail(string TempNo)
        {
            return BLL.oDoct.oDoct_Template.VisitTemplet(TempNo, HttpContext.Current.Session["HospitalID"].ToString());
        }
    }
}
