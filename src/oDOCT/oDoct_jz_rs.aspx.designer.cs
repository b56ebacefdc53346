namespace Web.oDOCT
{
    public partial class oDoct_jz_rs
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Panel Panel1;
        protected global::YYControls.SmartGridView sgv1;
    }
}
