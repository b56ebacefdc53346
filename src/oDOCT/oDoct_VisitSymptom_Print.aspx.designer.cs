namespace Web.oDOCT
{
    public partial class oDoct_VisitSymptom_Print
    {
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.LinkButton btn_Query;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ddl_C_Date;
        protected global::System.Web.UI.WebControls.TextBox Txt_StartDate;
        protected global::System.Web.UI.WebControls.TextBox Txt_StopDate;
        protected global::System.Web.UI.WebControls.DropDownList ddl_Dept;
        protected global::System.Web.UI.WebControls.DropDownList ddl_Doctor;
        protected global::System.Web.UI.WebControls.CheckBox cb_HaveAll;
        protected global::System.Web.UI.WebControls.HiddenField hid_HospitalID;
    }
}
