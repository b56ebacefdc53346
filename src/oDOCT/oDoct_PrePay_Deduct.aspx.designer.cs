namespace oDOCT
{
    public partial class oDoct_PrePay_Deduct
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txt_PatientID;
        protected global::System.Web.UI.WebControls.TextBox txt_VisitNo;
        protected global::Web.UserCtrl.TitleTool TitleTool1;
    }
}
