namespace oDOCT
{
    public partial class oDoct_Fee_Affirm_Detail
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField Hidden_VisitNo;
        protected global::YYControls.SmartGridView grv;
        protected global::System.Web.UI.WebControls.ObjectDataSource objSrcGridView;
    }
}
