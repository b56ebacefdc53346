namespace Web.oDOCT
{
    public partial class oDoct_TempleteListTree
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField h_HospitalName;
    }
}
