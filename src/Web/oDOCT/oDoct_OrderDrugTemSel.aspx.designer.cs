namespace Web.oDOCT
{
    public partial class oDoct_OrderDrugTemSel
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txt_DrugName;
        protected global::System.Web.UI.WebControls.Button btn_Search;
        protected global::System.Web.UI.WebControls.TextBox txt_Diag;
        protected global::System.Web.UI.WebControls.RadioButtonList rad_Out;
        protected global::System.Web.UI.WebControls.CheckBoxList ck_Condition;
        protected global::YYControls.SmartGridView DrugTempGridView;
        protected global::System.Web.UI.WebControls.ObjectDataSource objSrcGridView;
        protected global::System.Web.UI.WebControls.HiddenField h_Dept;
        protected global::System.Web.UI.WebControls.HiddenField h_Doctor;
    }
}
