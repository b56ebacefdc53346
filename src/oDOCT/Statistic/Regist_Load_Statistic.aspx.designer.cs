namespace Web.oDOCT
{
    public partial class Regist_Load_Statistic
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
