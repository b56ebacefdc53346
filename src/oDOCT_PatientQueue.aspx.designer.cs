namespace Web.oDOCT
{
    public partial class oDoct_PatientQueue
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField h_EntranceFlag;
        protected global::System.Web.UI.WebControls.HiddenField h_RegistID;
        protected global::System.Web.UI.WebControls.HiddenField h_CardFlag;
        protected global::System.Web.UI.WebControls.HiddenField h_PatientID;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::YYControls.SmartGridView grv;
        protected global::System.Web.UI.WebControls.ObjectDataSource objSrcGridView;
        protected global::System.Web.UI.WebControls.RadioButtonList rad_VisitCondition;
        protected global::System.Web.UI.WebControls.RadioButtonList rad_RegistCondition;
        protected global::System.Web.UI.WebControls.RadioButtonList rad_AllCondition;
        protected global::System.Web.UI.WebControls.CheckBox ck_Reflush;
        protected global::System.Web.UI.WebControls.Button btn_Reflush;
        protected global::System.Web.UI.WebControls.HiddenField hidFlag;
        protected global::System.Web.UI.WebControls.HiddenField hidInsuranceFeeType;
        protected global::System.Web.UI.WebControls.HiddenField h_OtherVisitNo;
    }
}
