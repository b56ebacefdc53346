namespace Web.oDOCT
{
    public partial class oDoct_Pat_Admission_Info
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
