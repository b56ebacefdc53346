namespace Web.oDOCT
{
    public partial class oDoct_Visit_TempletZCMX
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::YYControls.SmartGridView GridViewDrug;
        protected global::YYControls.SmartGridView GridViewClinic;
        protected global::YYControls.SmartGridView GridViewFile;
        protected global::YYControls.SmartGridView GridViewDiag;
        protected global::System.Web.UI.WebControls.HiddenField hidTSZCTempletNo;
        protected global::System.Web.UI.WebControls.HiddenField hidTSZCTempletName;
        protected global::System.Web.UI.WebControls.HiddenField hidZCClassValue;
    }
}
