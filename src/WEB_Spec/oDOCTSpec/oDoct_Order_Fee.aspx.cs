/*
 * Lists the fee items of one order sub-item and lets client script delete them through AjaxPro. On
 * the first load with a VisitNo in the query string, it reads the order keys and EntrFlag from the
 * query, copies EntrFlag and the session department into hidden fields, and binds the grid from
 * the business layer. Each data row carries its keys and price data as HTML attributes for the
 * page script. EntrFlag decides whether rows count as new or get disabled add and delete images.
 * Delete is called from the browser and returns the business layer's result string.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using YYControls;
using AjaxPro;

namespace Web.oDOCT
{
    public class oDoct_Order_Fee : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected HiddenField h_EntrFlag;
        protected HiddenField h_SessDept;
        protected SmartGridView grv;

        protected void Page_Load(object sender, EventArgs e)
        {
            #region session,httpheader
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            // Registration runs on every request so the AjaxPro client proxy for Delete is always
            // emitted.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Order_Fee));
            #endregion
            // Only VisitNo is tested; OrderNo, OrderSubNo and EntrFlag must also be present or
            // ToString throws.
            if ((!Page.IsPostBack) && (Request.QueryString["VisitNo"] != null))
            {
                string VisitNo = Request.QueryString["VisitNo"].ToString().Trim();
                string OrderNo = Request.QueryString["OrderNo"].ToString().Trim();
                string OrderSubNo = Request.QueryString["OrderSubNo"].ToString().Trim();
                string EntrFlag = Request.QueryString["EntrFlag"].ToString().Trim();
                ViewState["EntrFlag"] = EntrFlag;
                h_EntrFlag.Value = EntrFlag;
                h_SessDept.Value = Session["DeptID"].ToString().Trim();

                // The hospital comes from the session, not from the query string.
                Bind(VisitNo, OrderNo, OrderSubNo, Session["HospitalID"].ToString());
            }
        }

        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="KeyWhere">关键字</param>
        private void Bind(string KeyWhere)
        {
            DataTable dt = BLL.oDoct.oDoct_Fee.GetOrderFee(KeyWhere);
            grv.DataSource = dt;
            grv.DataBind();
        }

        private void Bind(string VisitNo, string OrderNo, string OrderSubNo, string HospitalID)
        {
            DataTable dt = BLL.oDoct.oDoct_Fee.GetOrderFee(VisitNo, OrderNo, OrderSubNo, HospitalID);
            grv.DataSource = dt;
            grv.DataBind();
        }


        protected void grv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The grid is bound to a DataTable, so each row's DataItem is a DataRowView.
                DataRowView drv = (System.Data.DataRowView)e.Row.DataItem;

                // Every named column must exist in the result or the indexer throws; PerformDept
                // is exposed as PerformDeptID and InvoiceClass as OutpInvoiceClass, and
                // FeeFlagType is always "Order".
                e.Row.Attributes.Add("PatientID", drv["PatientID"].ToString().Trim());
                e.Row.Attributes.Add("VisitNo", drv["VisitNo"].ToString().Trim());
                e.Row.Attributes.Add("OrderNo", drv["OrderNo"].ToString().Trim());
                e.Row.Attributes.Add("OrderSubNo", drv["OrderSubNo"].ToString().Trim());
                e.Row.Attributes.Add("OrderItemNo", drv["OrderItemNo"].ToString().Trim());
                e.Row.Attributes.Add("RecipeNo", drv["RecipeNo"].ToString().Trim());
                e.Row.Attributes.Add("PriceClass", drv["PriceClass"].ToString().Trim());
                e.Row.Attributes.Add("PriceCode", drv["PriceCode"].ToString().Trim());
                e.Row.Attributes.Add("DosageAmount", drv["DosageAmount"].ToString().Trim());
                e.Row.Attributes.Add("PackageAmount", drv["PackageAmount"].ToString().Trim());
                e.Row.Attributes.Add("PerformDeptID", drv["PerformDept"].ToString().Trim());
                e.Row.Attributes.Add("FeePrice", drv["FeePrice"].ToString().Trim());
                e.Row.Attributes.Add("OutpInvoiceClass", drv["InvoiceClass"].ToString().Trim());
                e.Row.Attributes.Add("FeeFlagType", "Order");



                // Only EntrFlag "1" marks rows as new and leaves the first two cells as they are;
                // any other value or a missing one sets NewRow to "No" and replaces those cells.
                if (ViewState["EntrFlag"] != null && ViewState["EntrFlag"].ToString() == "1")
                {
                    e.Row.Attributes.Add("NewRow", "Yes");
                }
                else
                {
                    e.Row.Attributes.Add("NewRow", "No");
                    // Setting Text writes raw HTML into the cell, which gives images in the
                    // disabled state wired to the client Update() and Delete() functions.
                    e.Row.Cells[0].Text = "<img name='btn_Up' onclick='Update()' src='../Image/Gridbutton/DisImg/add.gif' disabled='1'></img>";
                    e.Row.Cells[1].Text = "<img name='btn_Del' onclick='Delete()' src='../Image/Gridbutton/DisImg/delete.gif' disabled='1'></img>";
                }
            }
        }

        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string Delete(string VisitNo, string OrderNo, string OrderSubNo, string OrderItemNo,string HospitalID)
        {
            // The hospital is taken from the current session, which the Read requirement on the
            // attribute makes available to this AJAX call.
            string result = BLL.oDoct.oDoct_Fee.DeleteOrderFee(VisitNo, OrderNo, OrderSubNo, OrderItemNo, HttpContext.Current.Session["HospitalID"].ToString());
            return result;
        }






    }
}
