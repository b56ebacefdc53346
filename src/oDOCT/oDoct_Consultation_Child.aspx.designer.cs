namespace Web.oDOCT
{
    public partial class oDoct_Consultation_Child
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
