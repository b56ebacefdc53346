namespace Web.oDOCT
{
    public partial class oDoct_OrderPriceUpdate
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.DropDownList drop_PriceClass;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txt_PriceName;
        protected global::System.Web.UI.WebControls.DropDownList drop_PerformDept;
        protected global::System.Web.UI.WebControls.HiddenField txt_PriceClass;
        protected global::System.Web.UI.WebControls.HiddenField h_PerformDeptID;
        protected global::System.Web.UI.WebControls.HiddenField txt_PriceCode;
        protected global::System.Web.UI.WebControls.HiddenField txt_OrderDept;
        protected global::System.Web.UI.WebControls.HiddenField h_DeptID;
        protected global::System.Web.UI.WebControls.HiddenField h_InvoiceClass;
    }
}
