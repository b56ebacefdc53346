namespace Web.oDOCT
{
    public partial class oDoct_Drug_DailyTemplete
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField h_EntrFlag;
        protected global::System.Web.UI.WebControls.HiddenField h_FeeType;
        protected global::System.Web.UI.WebControls.HiddenField h_Doctor;
        protected global::System.Web.UI.WebControls.HiddenField h_PriceList;
        protected global::System.Web.UI.WebControls.HiddenField h_OrderList;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::System.Web.UI.WebControls.LinkButton lb_Search;
        protected global::System.Web.UI.WebControls.TextBox txt_TempName;
        protected global::AjaxControlToolkit.AutoCompleteExtender acTemp;
        protected global::System.Web.UI.WebControls.HiddenField h_TempNo;
        protected global::System.Web.UI.WebControls.DropDownList drop_TempHos;
        protected global::System.Web.UI.WebControls.CheckBoxList ck_Condition;
        protected global::YYControls.SmartGridView grv;
        protected global::System.Web.UI.WebControls.ObjectDataSource objSrcGridView;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txt_Code;
    }
}
