namespace oDOCT
{
    public partial class oDoct_PrePay_Deduct_ReFee
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField h_System_Money;
    }
}
