namespace Web.oDOCT
{
    public partial class oDoct_Regist
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txt_PatientID;
        protected global::AjaxControlToolkit.AutoCompleteExtender acPatientID;
        protected global::System.Web.UI.WebControls.TextBox txt_Name;
        protected global::System.Web.UI.WebControls.DropDownList drop_Sex;
        protected global::System.Web.UI.WebControls.TextBox txt_Age;
        protected global::System.Web.UI.WebControls.DropDownList drop_AgeUnit;
        protected global::System.Web.UI.WebControls.TextBox txtPayFee;
        protected global::System.Web.UI.WebControls.DropDownList ddlNation;
        protected global::System.Web.UI.WebControls.HiddenField h_KeyDeptID;
        protected global::System.Web.UI.WebControls.DropDownList drop_FeeType;
        protected global::System.Web.UI.WebControls.DropDownList drop_InsurType;
        protected global::System.Web.UI.WebControls.TextBox txtAddress;
    }
}
