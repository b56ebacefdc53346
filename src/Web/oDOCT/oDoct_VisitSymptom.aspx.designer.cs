namespace Web.oDOCT
{
    public partial class oDoct_VisitSymptom
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.HiddenField hid_VisitNo;

        protected global::System.Web.UI.WebControls.HiddenField hid_Patientid;

        protected global::System.Web.UI.WebControls.HiddenField hid_Hospitalid;

        protected global::System.Web.UI.WebControls.HiddenField hid_Operator;

        protected global::System.Web.UI.WebControls.HiddenField hid_deptid;

        protected global::System.Web.UI.WebControls.HiddenField hid_SymptomID;

        protected global::System.Web.UI.WebControls.CheckBox chd_Auto_No;
    }
}
