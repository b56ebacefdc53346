namespace Web.oDOCT
{
    public partial class oDoct_SelectOriginalVisit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::YYControls.SmartGridView OrigVisitGridView;
        protected global::System.Web.UI.WebControls.ObjectDataSource objSrcGridView;
        protected global::System.Web.UI.WebControls.HiddenField h_PatientID;
    }
}
