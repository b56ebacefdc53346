namespace Web.oDOCT
{
    public partial class oDoct_Clinic_Templet_Admin
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm mainForm;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::System.Web.UI.WebControls.Panel PanelMain;
        protected global::YYControls.SmartGridView GriDViewClinicTemplet;
        protected global::System.Web.UI.WebControls.DropDownList DrpClass;
        protected global::System.Web.UI.WebControls.TextBox txtTempletName;
        protected global::System.Web.UI.WebControls.Button btnReset;
        protected global::System.Web.UI.WebControls.CheckBox CheckClinic;
        protected global::System.Web.UI.WebControls.TextBox txtClinic;
        protected global::AjaxControlToolkit.AutoCompleteExtender acName_Diag;
        protected global::System.Web.UI.WebControls.Button btnQuery;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.CheckBox chkMZ;
        protected global::System.Web.UI.WebControls.CheckBox chkJY;
        protected global::System.Web.UI.WebControls.TextBox txtListNo;
        protected global::System.Web.UI.WebControls.TextBox txtPhonecticCode;
        protected global::System.Web.UI.WebControls.TextBox txtWangCode;
        protected global::System.Web.UI.WebControls.DropDownList DrpSubClass;
        protected global::System.Web.UI.WebControls.TextBox txtYZ;
        protected global::AjaxControlToolkit.AutoCompleteExtender acName_Item;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.WebControls.HiddenField hidPhonecticCode;
        protected global::System.Web.UI.WebControls.HiddenField hidWangCode;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletNo;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletSubNo;
        protected global::System.Web.UI.WebControls.HiddenField hidHospitalID;
        protected global::System.Web.UI.WebControls.HiddenField hidAccountID;
        protected global::System.Web.UI.WebControls.HiddenField hidDeptCode;
        protected global::System.Web.UI.WebControls.HiddenField CheckAct;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletNoUpOrDelData;
        protected global::System.Web.UI.WebControls.HiddenField hidItemName;
        protected global::System.Web.UI.WebControls.HiddenField hidItemCode;
        protected global::System.Web.UI.WebControls.HiddenField hidItemClass;
        protected global::System.Web.UI.WebControls.HiddenField hidPageIndex;
        protected global::System.Web.UI.WebControls.HiddenField hid_AddOrUpdate;
        protected global::System.Web.UI.WebControls.HiddenField hid_DiagnosisCode;
        protected global::System.Web.UI.WebControls.HiddenField hid_ItemNo;
        protected global::System.Web.UI.WebControls.HiddenField hid_Specification;
        protected global::System.Web.UI.WebControls.HiddenField hid_Unit;
        protected global::System.Web.UI.WebControls.HiddenField hid_AdminFlag;
        protected global::System.Web.UI.WebControls.TextBox txtStartLian;
        protected global::System.Web.UI.WebControls.DropDownList DrpYYFunction;
        protected global::System.Web.UI.WebControls.DropDownList DrpJLUnit;
        protected global::System.Web.UI.WebControls.TextBox txtStartTime;
        protected global::System.Web.UI.WebControls.DropDownList DrpTimeUnit;
        protected global::System.Web.UI.WebControls.DropDownList DrpHZ;
        protected global::System.Web.UI.WebControls.TextBox txtFU;
        protected global::System.Web.UI.WebControls.HiddenField HidFreqCounter;
        protected global::System.Web.UI.WebControls.HiddenField HidFreqInterval;
        protected global::System.Web.UI.WebControls.HiddenField HidFreqIntervalUnit;
    }
}
