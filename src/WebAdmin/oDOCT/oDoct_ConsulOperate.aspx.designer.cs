namespace Web.oDOCT
{
    public partial class oDoct_ConsulOperate
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.DropDownList ddlRequiredDoctor;
        protected global::System.Web.UI.WebControls.Label Label12;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.RadioButton rbtnAgree;
        protected global::System.Web.UI.WebControls.RadioButton rbtnNoAgree;
        protected global::System.Web.UI.WebControls.RadioButton rbtnPonder;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.Label label3;
        protected global::System.Web.UI.WebControls.TextBox txtMemo;
        protected global::System.Web.UI.WebControls.HiddenField hidHospitalID;
    }
}
