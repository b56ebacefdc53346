namespace Web.oDOCT
{
    public partial class oDoct_OrderTemplateSel
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txt_DrugName;
        protected global::System.Web.UI.WebControls.CheckBox ck_Diag;
        protected global::System.Web.UI.WebControls.TextBox txt_Diag;
        protected global::System.Web.UI.WebControls.RadioButtonList rad_TempDrug;
        protected global::System.Web.UI.WebControls.RadioButtonList rad_TempHos;
        protected global::System.Web.UI.WebControls.CheckBoxList ck_Condition;
        protected global::System.Web.UI.WebControls.Button btn_Search;
        protected global::System.Web.UI.WebControls.HiddenField h_Flag;
        protected global::YYControls.SmartGridView TempGridView;
        protected global::System.Web.UI.WebControls.ObjectDataSource objSrcGridView;
    }
}
