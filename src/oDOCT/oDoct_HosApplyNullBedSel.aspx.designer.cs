namespace Web.oDOCT
{
    public partial class oDoct_HosApplyNullBedSel
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::YYControls.SmartGridView gvInfo;
    }
}
