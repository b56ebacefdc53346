/*
 * Lists daily drug order templates in a paged grid and returns template details to client script.
 * On first load, Page_Load stores the fee type from the query string and runs the search.
 * lb_Search_Click turns the filters into condition strings, Get_SQL builds a query from them, and
 * Bind hands that query to the ObjectDataSource, which calls GetOnePageData for each page. Values
 * from each bound row are copied into row attributes for client script, and GetTemplateDetail
 * returns template detail over AJAX using the session worker and hospital.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxPro;
using HisControl;
using BLL.oDoct;
namespace Web.oDOCT
{
    public partial class oDoct_Drug_DailyTemplete : System.Web.UI.Page
    {
        #region 按钮事件

        protected void Page_Load(object sender, EventArgs e)
        {
            HisLogin.ChkSession("");
            HisLogin.SetHeaderNoCache();
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Drug_DailyTemplete));
            Response.Expires = -1;
            if (!this.Page.IsPostBack)
            {
                // FeeType must be in the query string on first load, since ToString is called on
                // it directly. It is kept in a hidden field across postbacks.
                h_FeeType.Value = Request.QueryString["FeeType"].ToString().Trim();
                lb_Search_Click(sender, e);//加载显示
            }
        }

        #region//数据绑定，分割线
        //以下分割线之间是数据绑定操作，主要包括：
        //1.对照上表将数据绑定到服务器控件
        //2.ObjectDataSource的各种设置
        //3.GridView的设置
        /// <summary>
        /// 数据绑定
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="order"></param>
        /// <param name="orderType"></param>
        public void Bind(string strSQL, string order, string orderType)
        {
            // Any error while setting the data source parameters sends the user to the error page
            // with the exception message.
            try
            {
                //Bind to Server Controls
                //objSrcGridView  ObjectDataSource
                //grv  GridView
                CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);//objSrccontrol  数据源id
            }
            catch (Exception ex)
            {
                ErrorManager myErrorManager = new ErrorManager();
                myErrorManager.GoToErrorPage(1, ex.Message);
            }
        }

        /// <summary>
        /// 得到动态SQL
        /// </summary>
        /// <param name="al"></param>
        /// <returns></returns>
        public string Get_SQL(ArrayList al)
        {
            string[] _tableName;// 查询的表和视图的名称
            string[] _strField;// 需要被查询的表的字段

            _tableName = new string[] { "Doct_Drug_Templet_Daily" };
            // ClassName is looked up per row as the first matching clinic class. The case compares
            // OrderClass with itself, so it yields the name whenever OrderClass is not null.
            // Dosage is cast to decimal(8,2) so it comes back with two decimal places.
            _strField = new string[] { "ItemNo,OrderClass,case OrderClass when OrderClass then (select top 1 ClassName from G_B_Clinic_Class where ClassCode= OrderClass) end as 'ClassName',OrderCode,OrderText,Specification,Unit,'Dosage'=cast(Dosage as decimal(8,2)),DosageUnit,Administration,Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,ItemSet", "tempRowNumber" };
            return BLL.DBSelect.GetSqlByCondition(_tableName, _strField, al);
        }

        /// <summary>
        /// 创建绑定控制数据
        /// 此方法用于ObjectDataSource控件的各种参数设置
        /// </summary>
        /// <param name="objSrc"></param>
        /// <param name="strSQL"></param>
        /// <param name="order"></param>
        /// <param name="orderType"></param>
        public void CreateObjSrcPara(ObjectDataSource objSrc, string strSQL, string order, string orderType)
        {
            // Parameters are cleared first, so each search replaces the previous set instead of
            // adding to it. The data source passes the three default values to GetOnePageData
            // whenever the grid binds.
            objSrc.SelectParameters.Clear();
            objSrc.SelectMethod = "GetOnePageData";//实现了分页的查询方法

            Parameter paraSQL = new Parameter("strSQL", TypeCode.String);
            Parameter paraOrder = new Parameter("order", TypeCode.String);
            Parameter paraOrderType = new Parameter("orderType", TypeCode.String);

            objSrc.SelectParameters.Add(paraSQL);
            objSrc.SelectParameters.Add(paraOrder);
            objSrc.SelectParameters.Add(paraOrderType);

            paraSQL.DefaultValue = strSQL;//设置所有查询时的默认查询条件，对于关系数据库来说，在WebService类中编写方法和文档为ObjectDataSource的配置提供了极大的便利
            paraOrder.DefaultValue = order;
            paraOrderType.DefaultValue = orderType;
        }

        #endregion//数据绑定

        #region//GridView事件
        /// <summary>
        /// GridView页面编号改变时激发事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void grv_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Only the index changes; the grid is bound through the ObjectDataSource, which
            // fetches the new page with the stored query.
            grv.PageIndex = e.NewPageIndex;
        }

        /// <summary>
        /// 绑定时触发的GridVIew的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void grv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Only data rows get values. Every field except ItemNo is trimmed before it is
                // stored as a row attribute.
                DataRowView row = (DataRowView)e.Row.DataItem;
                e.Row.Attributes.Add("ItemNo", row["ItemNo"].ToString());
                e.Row.Attributes.Add("OrderClass", row["OrderClass"].ToString().Trim());
                e.Row.Attributes.Add("OrderCode", row["OrderCode"].ToString().Trim());
                e.Row.Attributes.Add("Dosage", row["Dosage"].ToString().Trim());
                e.Row.Attributes.Add("DosageUnit", row["DosageUnit"].ToString().Trim());
                e.Row.Attributes.Add("Duration", row["Duration"].ToString().Trim());
                e.Row.Attributes.Add("DurationUnit", row["DurationUnit"].ToString().Trim());
                e.Row.Attributes.Add("FreqCounter", row["FreqCounter"].ToString().Trim());
                e.Row.Attributes.Add("FreqInterval", row["FreqInterval"].ToString().Trim());
                e.Row.Attributes.Add("FreqIntervalUnit", row["FreqIntervalUnit"].ToString().Trim());
                e.Row.Attributes.Add("Specification", row["Specification"].ToString().Trim());
                e.Row.Attributes.Add("Unit", row["Unit"].ToString().Trim());
            }
        }
        #endregion


        #region 按钮点击事件
        /// <summary>
        /// 查询
        /// </summary>
        protected void lb_Search_Click(object sender, EventArgs e)
        {
            //检索条件
            ArrayList al = new ArrayList();
            if (h_TempNo.Value != "")
            {
                al.Add("ItemNo='" + h_TempNo.Value.Replace("'", "''") + "'");
            }
            // Index 0 of the scope list adds no filter; 1 keeps OutInFlag below 3 and 2 keeps it
            // above 1, so a value of 2 matches both.
            if (drop_TempHos.SelectedIndex == 1)
            {
                al.Add("OutInFlag<3");
            }
            else if (drop_TempHos.SelectedIndex == 2)
            {
                al.Add("OutInFlag>1");
            }
            // With nothing ticked, the group starts as 1=1 and matches every row. Any tick turns
            // it into 1=0, so only the ticked owners match: ticking only the first box gives ( 1=0
            // or (Doctor='worker id') ).
            string FilterStr = "( 1=" + (ck_Condition.SelectedIndex < 0 ? "1" : "0") + " ";//勾了个人/科室/全院时只取所勾的
            if (ck_Condition.Items[0].Selected)
            {
                FilterStr += " or (Doctor='" + Session["WorkerID"].ToString().Trim() + "') ";
            }
            if (ck_Condition.Items[1].Selected)
            {
                // Department templates are those with this department and no doctor; hospital-wide
                // ones have neither a department nor a doctor.
                FilterStr += " or (DeptCode='" + Session["DeptID"].ToString().Trim() + "' and isnull(Doctor,'')='') ";
            }
            if (ck_Condition.Items[2].Selected)
            {
                FilterStr += " or (isnull(DeptCode,'')='' and isnull(Doctor,'')='') ";
            }
            FilterStr += ")";
            al.Add(FilterStr);

            if (txt_Code.Value.Trim() != "")
            {
                al.Add("OrderCode='" + txt_Code.Value.Trim().Replace("'", "''") + "'");
            }
            // The hospital condition is always added, whatever filters are set.
            al.Add("HospitalID='" + Session["HospitalID"].ToString().Trim() + "'");

            //绑定
            //获得SQL
            string SQLstr = Get_SQL(al);
            //排序条件
            string orderCol = "ItemNo";
            //排序方式：降序还是升序
            string orderType = "asc";
            //绑定数据
            Bind(SQLstr, orderCol, orderType);

            // Each new search starts on the first page.
            this.ViewState["Page_Index"] = 0;
            this.grv.PageIndex = (int)this.ViewState["Page_Index"];
        }
        #endregion

        #endregion 按钮事件



        #region Ajax方法

        /// <summary>
        /// 依据医嘱单号查询医嘱明细信息
        /// </summary>
        /// <param name="TempNo">医嘱单号</param>
        /// <param name="FeeType">费别</param>
        /// <returns></returns>
        [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
        public string GetTemplateDetail(string TempNo, string FeeType)
        {
            // The session hospital ID is passed twice, to two separate parameters of
            // GetDrugDailyFee.
            return BLL.oDoct.oDoct_Template.GetDrugDailyFee(TempNo, FeeType, System.Web.HttpContext.Current.Session["WorkerID"].ToString(), System.Web.HttpContext.Current.Session["HospitalID"].ToString(), System.Web.HttpContext.Current.Session["HospitalID"].ToString());
        }
        #endregion
    }

}
