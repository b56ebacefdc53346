namespace Web.oDOCT
{
    public partial class oDoct_ReferRegistSearcht
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::System.Web.UI.WebControls.LinkButton btn_Reset;
        protected global::System.Web.UI.WebControls.LinkButton btn_Fresh;
        protected global::System.Web.UI.WebControls.TextBox txt_VisitNo;
        protected global::System.Web.UI.WebControls.TextBox txt_ReceiveHospital;
        protected global::System.Web.UI.WebControls.TextBox txt_RegistDept;
        protected global::System.Web.UI.WebControls.TextBox txt_RegistDoctor;
        protected global::AjaxControlToolkit.AutoCompleteExtender acVistalDoctorName;
        protected global::System.Web.UI.WebControls.TextBox txt_TransferAim;
        protected global::System.Web.UI.WebControls.TextBox txt_TransferHospital;
        protected global::System.Web.UI.WebControls.TextBox txt_DiagDesc;
        protected global::System.Web.UI.WebControls.DropDownList drop_ReceiveFlag;
        protected global::System.Web.UI.WebControls.TextBox txt_TransferDate1;
        protected global::System.Web.UI.WebControls.TextBox txt_TransferDate2;
        protected global::System.Web.UI.WebControls.TextBox ReceiveDate1;
        protected global::System.Web.UI.WebControls.TextBox ReceiveDate2;
        protected global::System.Web.UI.WebControls.Label lb_mx;
        protected global::System.Web.UI.WebControls.TextBox txt_RegistDeptID;
        protected global::System.Web.UI.WebControls.TextBox txt_RegistDoctorID;
    }
}
