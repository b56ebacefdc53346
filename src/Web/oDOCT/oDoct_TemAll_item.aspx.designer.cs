namespace Web.oDOCT
{
    public partial class oDoct_TemAll_item
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::YYControls.SmartGridView sgv1;
    }
}
