namespace Web.oDOCT
{
    public partial class oDoct_Visit_Templet_SubDetail
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::YYControls.SmartGridView TempletGridView;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletNO;
    }
}
