namespace Web.oDOCT
{
    public partial class oDoct_OrderFeeDetail
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField h_FeeDetail;
        protected global::System.Web.UI.WebControls.HiddenField h_System_Money;
        protected global::System.Web.UI.WebControls.HiddenField h_DrugCount;
    }
}
