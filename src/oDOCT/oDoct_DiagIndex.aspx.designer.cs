namespace Web.oDOCT
{
    public partial class oDoct_DiagIndex
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
