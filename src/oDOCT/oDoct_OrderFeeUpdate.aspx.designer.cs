namespace Web.oDOCT
{
    public partial class oDoct_OrderFeeUpdate
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.DropDownList drop_PriceClass;
        protected global::System.Web.UI.WebControls.TextBox txt_PriceName;
        protected global::AjaxControlToolkit.AutoCompleteExtender acName;
        protected global::System.Web.UI.WebControls.HiddenField h_System_Money;
        protected global::System.Web.UI.WebControls.HiddenField h_DrugDept;
        protected global::System.Web.UI.WebControls.HiddenField h_ClinicDept;
        protected global::System.Web.UI.WebControls.HiddenField h_OrderDeptID;
        protected global::System.Web.UI.WebControls.HiddenField h_OrderDeptName;
        protected global::System.Web.UI.WebControls.HiddenField h_oDoct_OrderFeeUpdate;
        protected global::System.Web.UI.WebControls.DropDownList drop_PerformDept;
    }
}
