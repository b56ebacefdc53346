namespace Web.oDOCT
{
    public partial class Regist_Visit_Child
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
