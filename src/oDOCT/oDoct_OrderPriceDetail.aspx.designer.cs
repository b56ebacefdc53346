namespace Web.oDOCT
{
    public partial class oDoct_OrderPriceDetail
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::YYControls.SmartGridView OrderPriceDetailGridView;
        protected global::System.Web.UI.WebControls.ObjectDataSource objSrcGridView;
    }
}
