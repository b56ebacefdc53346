namespace Web.oDOCT
{
    public partial class oDoct_Statistic_Index
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton1;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton2;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton3;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton4;
        protected global::System.Web.UI.WebControls.TextBox txtGHStartTime;
        protected global::System.Web.UI.WebControls.TextBox txtGHStopTime;
        protected global::System.Web.UI.WebControls.CheckBox ckb_isused;
        protected global::System.Web.UI.WebControls.Panel Pl_Auto;
        protected global::YYControls.SmartGridView sgv1;
        protected global::Microsoft.Reporting.WebForms.ReportViewer rept_Doct;
    }
}
