namespace Web.oDOCT
{
    public partial class oDoct_Order_Update
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField h_VisitNo;
        protected global::System.Web.UI.WebControls.HiddenField h_PatientID;
        protected global::System.Web.UI.WebControls.HiddenField h_OrderNo;
        protected global::System.Web.UI.WebControls.HiddenField h_OrderSubNo;
        protected global::System.Web.UI.WebControls.HiddenField h_RecipeNo;
        protected global::System.Web.UI.WebControls.HiddenField h_HospitalID;
        protected global::System.Web.UI.WebControls.HiddenField h_DrugFlag;
        protected global::System.Web.UI.WebControls.HiddenField h_System_Money;
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::YYControls.SmartGridView grv_Order;
        protected global::YYControls.SmartGridView grv_Fee;
    }
}
