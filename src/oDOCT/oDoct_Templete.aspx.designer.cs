namespace oDOCT
{
    public partial class oDoct_Templete
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
