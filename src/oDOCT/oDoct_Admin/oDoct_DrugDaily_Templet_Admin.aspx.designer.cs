namespace Web.oDOCT
{
    public partial class oDoct_DrugDaily_Templet_Admin
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm mainForm;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::System.Web.UI.WebControls.Panel PanelMain;
        protected global::System.Web.UI.WebControls.DropDownList DrpClass;
        protected global::System.Web.UI.WebControls.TextBox txtTempletName;
        protected global::AjaxControlToolkit.AutoCompleteExtender acName_DrigName;
        protected global::System.Web.UI.WebControls.TextBox txtOrderSpec1;
        protected global::System.Web.UI.WebControls.TextBox txtOrderUnit1;
        protected global::System.Web.UI.WebControls.TextBox txtDosage;
        protected global::System.Web.UI.WebControls.DropDownList DrpDosageUnit;
        protected global::System.Web.UI.WebControls.DropDownList DrpAdministration;
        protected global::System.Web.UI.WebControls.Button btnReset;
        protected global::System.Web.UI.WebControls.TextBox txtDuration;
        protected global::System.Web.UI.WebControls.DropDownList DrpDurationUnit;
        protected global::System.Web.UI.WebControls.DropDownList DrpHZ;
        protected global::System.Web.UI.WebControls.TextBox txtItemSet;
        protected global::System.Web.UI.WebControls.LinkButton btnQuery;
        protected global::System.Web.UI.WebControls.CheckBox CheckClinic;
        protected global::System.Web.UI.WebControls.TextBox txtClinicCode;
        protected global::AjaxControlToolkit.AutoCompleteExtender acName_Diag;
        protected global::System.Web.UI.WebControls.CheckBox CheckMZ;
        protected global::System.Web.UI.WebControls.CheckBox CheckJY;
        protected global::System.Web.UI.WebControls.TextBox txtListNo;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.Button btnUpdate;
        protected global::System.Web.UI.WebControls.RadioButton radPerson;
        protected global::System.Web.UI.WebControls.RadioButton radDept;
        protected global::System.Web.UI.WebControls.RadioButton radAll;
        protected global::System.Web.UI.WebControls.TextBox txtPhonecticCode;
        protected global::System.Web.UI.WebControls.TextBox txtWangCode;
        protected global::YYControls.SmartGridView GriDViewVisitTemplet;
        protected global::System.Web.UI.WebControls.HiddenField hidPhonecticCode;
        protected global::System.Web.UI.WebControls.HiddenField hidWangCode;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletNo;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletSubNo;
        protected global::System.Web.UI.WebControls.HiddenField hidHospitalID;
        protected global::System.Web.UI.WebControls.HiddenField hidAccountID;
        protected global::System.Web.UI.WebControls.HiddenField hidDeptCode;
        protected global::System.Web.UI.WebControls.HiddenField CheckAct;
        protected global::System.Web.UI.WebControls.HiddenField hidTempletNoUpOrDelData;
        protected global::System.Web.UI.WebControls.HiddenField HidFreqCounter;
        protected global::System.Web.UI.WebControls.HiddenField HidFreqInterval;
        protected global::System.Web.UI.WebControls.HiddenField HidFreqIntervalUnit;
        protected global::System.Web.UI.WebControls.HiddenField hidPageIndex;
        protected global::System.Web.UI.WebControls.HiddenField hid_DiagnosisCode;
        protected global::System.Web.UI.WebControls.HiddenField hid_OrderCode_Drug;
        protected global::System.Web.UI.WebControls.HiddenField hid_OrderText_Drug;
        protected global::System.Web.UI.WebControls.HiddenField hid_AddOrUpdate;
        protected global::System.Web.UI.WebControls.HiddenField hid_UpdateNo;
        protected global::System.Web.UI.WebControls.HiddenField hid_templetNo;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.HiddenField hid_AdminFlag;
    }
}
