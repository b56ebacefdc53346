namespace Web.oDOCT
{
    public partial class oDoct_ConsulApplication
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField h_Dept;
        protected global::System.Web.UI.WebControls.HiddenField h_Doctor;
        protected global::System.Web.UI.WebControls.HiddenField h_PaitentID;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.DropDownList ddlRequiredDept;
        protected global::System.Web.UI.WebControls.CheckBox ck_Dept;
        protected global::System.Web.UI.WebControls.Label Label7;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.DropDownList ddlRequiredTitle;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.DropDownList ddlRequiredDoctor;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.TextBox txtRequiredDate;
        protected global::System.Web.UI.WebControls.Label Label11;
        protected global::System.Web.UI.WebControls.Label Label5;
        protected global::System.Web.UI.WebControls.TextBox txtApplyDate;
        protected global::System.Web.UI.WebControls.Label Label12;
        protected global::System.Web.UI.WebControls.Label Label6;
        protected global::System.Web.UI.WebControls.TextBox txtMemo;
        protected global::System.Web.UI.WebControls.Label Label10;
        protected global::System.Web.UI.WebControls.HiddenField hidVisitNo;
        protected global::System.Web.UI.WebControls.HiddenField hidHospitalID;
    }
}
