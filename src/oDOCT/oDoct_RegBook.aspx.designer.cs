namespace Web.oDOCT
{
    public partial class oDoct_OrderTempDetail
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::YYControls.SmartGridView TempDetailGridView;
        protected global::System.Web.UI.WebControls.ObjectDataSource objSrcGridView;
    }
}
