namespace Web.oDOCT
{
    public partial class oDoct_HosApplyBedSel
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::YYControls.SmartGridView gvInfo;
    }
}
