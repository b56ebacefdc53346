namespace Web.oDOCT
{
    public partial class oDoct_Entrance
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField h_CurrentDate;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Label lblTitle;
        protected global::System.Web.UI.WebControls.ImageButton img_btn_Close;
        protected global::System.Web.UI.WebControls.TextBox txt_Doctor;
        protected global::System.Web.UI.WebControls.TextBox txt_Dept;
        protected global::System.Web.UI.WebControls.TextBox txt_VisitDate;
        protected global::System.Web.UI.WebControls.DropDownList drop_TimeSlice;
        protected global::System.Web.UI.WebControls.DropDownList drop_RegistID;
        protected global::System.Web.UI.WebControls.DropDownList drop_Station;
        protected global::System.Web.UI.WebControls.Button btn_Disp;
        protected global::System.Web.UI.WebControls.TextBox txt_DirectDoct;
        protected global::System.Web.UI.WebControls.TextBox txt_DirectDept;
        protected global::System.Web.UI.WebControls.DropDownList drop_DirectRegistID;
        protected global::System.Web.UI.WebControls.Button btn_DirectButton;
        protected global::System.Web.UI.WebControls.HiddenField h_EntranceFlag;
        protected global::System.Web.UI.WebControls.HiddenField h_RegistValidDay;
    }
}
