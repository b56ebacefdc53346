namespace Web.oDOCT
{
    public partial class oDoct_Order_Child
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
