namespace Web.oDOCT
{
    public partial class oDoct_Templet_PreVisit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::YYControls.SmartGridView grv;
        protected global::System.Web.UI.WebControls.ObjectDataSource objSrcGridView;
    }
}
