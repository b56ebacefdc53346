namespace Web.oDOCT
{
    public partial class oDoct_Visit_Templet_AdminDetail
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
