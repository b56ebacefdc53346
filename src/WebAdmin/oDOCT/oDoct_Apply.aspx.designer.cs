namespace Web.oDOCT
{
    public partial class oDoct_Apply
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.CheckBox cb_Lis;
        protected global::YYControls.SmartGridView gvLisInfo;
        protected global::System.Web.UI.WebControls.CheckBox cb_Exam;
        protected global::YYControls.SmartGridView gvExamInfo;
        protected global::System.Web.UI.WebControls.CheckBox cb_Surgry;
        protected global::YYControls.SmartGridView gvSurgryInfo;
        protected global::System.Web.UI.WebControls.HiddenField hid_HospitalID;
        protected global::System.Web.UI.WebControls.HiddenField hid_PatientID;
        protected global::System.Web.UI.WebControls.HiddenField hid_VisitNo;
        protected global::System.Web.UI.WebControls.HiddenField hidsParameter;
    }
}
