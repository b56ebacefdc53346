namespace Web.oDOCT
{
    public partial class WebForm1
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField hidVisitNo;
        protected global::System.Web.UI.WebControls.HiddenField hidHospitalID;
        protected global::System.Web.UI.WebControls.HiddenField hidDeptID;
        protected global::System.Web.UI.WebControls.HiddenField hidDoctorID;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletNo;
        protected global::System.Web.UI.WebControls.HiddenField hidInsuranceFeeType;
        protected global::System.Web.UI.WebControls.HiddenField h_FeeType;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.TextBox txtDiagNo;
        protected global::System.Web.UI.WebControls.Label Label5;
        protected global::System.Web.UI.WebControls.CheckBox chk;
        protected global::System.Web.UI.WebControls.TextBox txtDiagDesc;
        protected global::System.Web.UI.WebControls.Label Label7;
        protected global::System.Web.UI.WebControls.CheckBox ck_Diagnosis;
        protected global::AjaxControlToolkit.AutoCompleteExtender acName;
        protected global::System.Web.UI.WebControls.TextBox txtDiagCode;
        protected global::System.Web.UI.WebControls.Label Label6;
        protected global::System.Web.UI.WebControls.TextBox txtDept;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.TextBox txtDoctor;
    }
}
