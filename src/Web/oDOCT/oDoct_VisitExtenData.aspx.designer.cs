namespace Web.oDOCT
{
    public partial class oDoct_VisitExtenData
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txt_TimeStart;
        protected global::System.Web.UI.WebControls.Button btn_Add;
    }
}
