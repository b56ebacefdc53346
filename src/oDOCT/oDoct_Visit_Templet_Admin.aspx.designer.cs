namespace Web.oDOCT
{
    public partial class oDoct_Visit_Templet_Admin
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm mainForm;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::System.Web.UI.WebControls.Panel PanelMain;
        protected global::YYControls.SmartGridView GriDViewVisitTemplet;
        protected global::System.Web.UI.WebControls.TextBox txtTempletMx;
        protected global::System.Web.UI.WebControls.TextBox txtClinic;
        protected global::AjaxControlToolkit.AutoCompleteExtender acName_DruName;
        protected global::System.Web.UI.WebControls.Button btnReset;
        protected global::System.Web.UI.WebControls.Button btnQuery;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.TextBox txtPhonecticCode;
        protected global::System.Web.UI.WebControls.TextBox txtWangCode;
        protected global::System.Web.UI.WebControls.DropDownList DrpZCClass;
        protected global::System.Web.UI.WebControls.TextBox txtZCTempletMx;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.WebControls.TextBox txtZCTempletNo;
        protected global::System.Web.UI.WebControls.HiddenField hidPhonecticCode;
        protected global::System.Web.UI.WebControls.HiddenField hidWangCode;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletNo;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletSubNo;
        protected global::System.Web.UI.WebControls.HiddenField hidHospitalID;
        protected global::System.Web.UI.WebControls.HiddenField hidAccountID;
        protected global::System.Web.UI.WebControls.HiddenField hidDeptCode;
        protected global::System.Web.UI.WebControls.HiddenField CheckAct;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletNoUpOrDelData;
        protected global::System.Web.UI.WebControls.HiddenField hidPageIndex;
        protected global::System.Web.UI.WebControls.HiddenField hid_AddOrUpdate;
        protected global::System.Web.UI.WebControls.HiddenField hid_DiagnosisCode;
        protected global::System.Web.UI.WebControls.HiddenField hid_ItemNo;
    }
}
