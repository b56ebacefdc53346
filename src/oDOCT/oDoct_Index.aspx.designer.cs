namespace Web.oDOCT
{
    public partial class oDoct_Index
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lb_01;
        protected global::System.Web.UI.WebControls.Label lb_02;
        protected global::System.Web.UI.WebControls.Label lb_03;
        protected global::System.Web.UI.WebControls.Label lb_09;
        protected global::System.Web.UI.WebControls.HiddenField h_VisitNo;
        protected global::System.Web.UI.WebControls.HiddenField h_PatientID;
        protected global::System.Web.UI.WebControls.HiddenField h_Gather;
        protected global::System.Web.UI.WebControls.HiddenField h_FeeType;
        protected global::System.Web.UI.WebControls.HiddenField h_EntranceFlag;
        protected global::System.Web.UI.WebControls.HiddenField h_VisitTemplet;
        protected global::System.Web.UI.WebControls.HiddenField h_PreVisitTemp;
        protected global::System.Web.UI.WebControls.HiddenField h_RegistFee;
        protected global::System.Web.UI.WebControls.HiddenField h_RegistClinicFee;
        protected global::System.Web.UI.WebControls.HiddenField h_RegistID;
        protected global::System.Web.UI.WebControls.HiddenField h_System_Money;
        protected global::System.Web.UI.WebControls.HiddenField hidExamInfo;
        protected global::System.Web.UI.WebControls.HiddenField hidLABInfo;
        protected global::System.Web.UI.WebControls.TextBox txt_PatientID;
        protected global::AjaxControlToolkit.AutoCompleteExtender acPatientID;
        protected global::System.Web.UI.WebControls.TextBox txt_Name;
        protected global::System.Web.UI.WebControls.DropDownList drop_Sex;
        protected global::System.Web.UI.WebControls.TextBox txt_Age;
        protected global::System.Web.UI.WebControls.DropDownList drop_FeeType;
        protected global::System.Web.UI.WebControls.DropDownList drop_InsurType;
        protected global::System.Web.UI.WebControls.LinkButton btn_Reflush;
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::System.Web.UI.WebControls.DropDownList ddlNation;
        protected global::System.Web.UI.WebControls.HiddenField h_KeyDeptID;
        protected global::System.Web.UI.WebControls.TextBox txtAddress;
        protected global::System.Web.UI.WebControls.HiddenField hidEmergencyFlag;
        protected global::System.Web.UI.WebControls.HiddenField hidAddressCode;
        protected global::System.Web.UI.WebControls.HiddenField hidRegistStatus;
        protected global::System.Web.UI.WebControls.HiddenField h_Chronic;
        protected global::System.Web.UI.WebControls.HiddenField h_FeeRights;
        protected global::System.Web.UI.WebControls.HiddenField h_OtherVisitNo;
    }
}
