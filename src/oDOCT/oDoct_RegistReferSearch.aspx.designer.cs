namespace Web.oDOCT
{
    public partial class oDoct_ReferralRegistration
    {
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.HiddenField HiddenField1;
        protected global::System.Web.UI.WebControls.HiddenField hid_VisitDate;
        protected global::System.Web.UI.WebControls.HiddenField hid_TimeSlice;
        protected global::System.Web.UI.WebControls.HiddenField hid_VisitNo;
        protected global::System.Web.UI.WebControls.HiddenField hid_OperDate;
        protected global::System.Web.UI.WebControls.HiddenField hid_flag;
        protected global::System.Web.UI.WebControls.HiddenField hid_BackToRegist;
        protected global::System.Web.UI.WebControls.HiddenField hid_HospitalName;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell td_BackToRegist;
        protected global::System.Web.UI.WebControls.TextBox txt_TransferHospital;
        protected global::System.Web.UI.WebControls.TextBox txt_TransferDoctor;
        protected global::System.Web.UI.WebControls.TextBox txt_TransferDate;
        protected global::System.Web.UI.WebControls.TextBox txt_TransferAim;
        protected global::System.Web.UI.WebControls.TextBox txt_DiagDesc;
        protected global::AjaxControlToolkit.AutoCompleteExtender acName;
        protected global::System.Web.UI.WebControls.TextBox txt_DiagCode;
        protected global::System.Web.UI.WebControls.TextBox txt_ReceiveHospital;
        protected global::System.Web.UI.WebControls.TextBox txt_ReceiveDoctor;
        protected global::System.Web.UI.WebControls.TextBox txt_ReceiveDate;
        protected global::System.Web.UI.WebControls.TextBox txt_PatientRegistID;
        protected global::AjaxControlToolkit.AutoCompleteExtender acPatientRegistID;
        protected global::System.Web.UI.WebControls.TextBox txt_RegistDeptID;
        protected global::System.Web.UI.WebControls.TextBox txt_PatientID;
        protected global::AjaxControlToolkit.AutoCompleteExtender acPatientID;
        protected global::System.Web.UI.WebControls.DropDownList drop_FeeType;
        protected global::System.Web.UI.WebControls.TextBox txt_Name;
        protected global::System.Web.UI.WebControls.DropDownList drop_Sex;
        protected global::System.Web.UI.WebControls.TextBox txt_Age;
        protected global::System.Web.UI.WebControls.DropDownList drop_AgeUnit;
        protected global::System.Web.UI.WebControls.TextBox txt_Birthday;
        protected global::System.Web.UI.WebControls.DropDownList drop_Nation;
        protected global::System.Web.UI.WebControls.TextBox txt_Address;
        protected global::System.Web.UI.WebControls.Label lb_mx;
        protected global::System.Web.UI.WebControls.Button btnConfrim;
        protected global::System.Web.UI.WebControls.Button btnCancel;
    }
}
