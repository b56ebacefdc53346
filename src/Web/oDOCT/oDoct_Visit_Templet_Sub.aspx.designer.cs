namespace Web.oDOCT
{
    public partial class oDoct_Visit_Templet_Sub
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txtTempletName;
        protected global::System.Web.UI.WebControls.Button btnQuery;
        protected global::System.Web.UI.WebControls.CheckBox chkClinic;
        protected global::System.Web.UI.WebControls.TextBox txtClinic;
        protected global::System.Web.UI.WebControls.Button btnSelOK;
        protected global::System.Web.UI.WebControls.RadioButton chkPerson;
        protected global::System.Web.UI.WebControls.RadioButton chkAll;
        protected global::System.Web.UI.WebControls.RadioButton chkDept;
        protected global::YYControls.SmartGridView TempletGridView;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletNO;
        protected global::System.Web.UI.WebControls.HiddenField hidReturnMainNO;
    }
}
