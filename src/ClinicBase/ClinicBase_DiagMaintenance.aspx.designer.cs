namespace Web.ClinicBase
{
    public partial class ClinicBase_DiagMaintenance
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::YYControls.SmartGridView gvInfo;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.TextBox txtTempletText;
        protected global::System.Web.UI.WebControls.Label Label5;
        protected global::System.Web.UI.WebControls.RadioButton rbtnPer;
        protected global::System.Web.UI.WebControls.RadioButton rbtnAll;
        protected global::System.Web.UI.WebControls.Button btnsSearches;
        protected global::System.Web.UI.WebControls.RadioButton rbtnDept;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.TextBox txtDiagText;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::AjaxControlToolkit.AutoCompleteExtender acName;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.TextBox txtDiagCode;
        protected global::System.Web.UI.WebControls.HiddenField hidDept;
        protected global::System.Web.UI.WebControls.HiddenField hidDoctor;
        protected global::System.Web.UI.WebControls.HiddenField hidPhoneticCode;
        protected global::System.Web.UI.WebControls.HiddenField hidWangCode;
        protected global::System.Web.UI.WebControls.HiddenField hidHospitalID;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletNo;
        protected global::System.Web.UI.WebControls.HiddenField hidFlag;
        protected global::System.Web.UI.WebControls.Label lblMsg;
    }
}
