namespace Web.oDOCT
{
    public partial class oDoct_Drug_TemplateDetail
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::YYControls.SmartGridView gvInfo;
    }
}
