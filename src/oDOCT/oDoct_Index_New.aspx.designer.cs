namespace Web.oDOCT
{
    public partial class oDoct_Index_New
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.DropDownList drop_TimeSlice;
        protected global::System.Web.UI.WebControls.DropDownList drp_Station;
        protected global::System.Web.UI.WebControls.DropDownList drp_RegistType;
        protected global::System.Web.UI.WebControls.TextBox txt_VisitDateStart;
        protected global::System.Web.UI.WebControls.TextBox txt_VisitDateEnd;
        protected global::System.Web.UI.WebControls.DropDownList drp_Regist_RegistType;
        protected global::System.Web.UI.WebControls.TextBox txt_Regist_Patientid;
        protected global::AjaxControlToolkit.AutoCompleteExtender acPatientID;
        protected global::System.Web.UI.WebControls.DropDownList drop_AgeUnit;
        protected global::System.Web.UI.WebControls.DropDownList drp_Regist_FeeType;
        protected global::System.Web.UI.WebControls.DropDownList drp_Regist_Nation;
        protected global::System.Web.UI.WebControls.HiddenField h_workerid;
        protected global::System.Web.UI.WebControls.HiddenField h_deptid;
        protected global::System.Web.UI.WebControls.HiddenField h_hospitalid;
        protected global::System.Web.UI.WebControls.HiddenField h_RegistValidDate;
        protected global::System.Web.UI.WebControls.HiddenField h_reqdeptid;
        protected global::System.Web.UI.WebControls.HiddenField h_reqdoctor;
        protected global::System.Web.UI.WebControls.HiddenField h_Rights;
        protected global::System.Web.UI.WebControls.DropDownList drop_FeeType_Refer;
        protected global::System.Web.UI.WebControls.DropDownList drop_Nation_Refer;
        protected global::System.Web.UI.WebControls.DropDownList Drop_PatientRegistID_Refer;
    }
}
