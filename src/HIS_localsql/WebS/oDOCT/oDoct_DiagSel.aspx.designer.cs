namespace Web.oDOCT
{
    public partial class oDoct_DiagSel
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox chkPer;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox chkDept;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox chkAll;
        protected global::System.Web.UI.WebControls.Button btnsSearches;
        protected global::System.Web.UI.WebControls.Button btnSelect;
        protected global::YYControls.SmartGridView gvInfo;
    }
}
