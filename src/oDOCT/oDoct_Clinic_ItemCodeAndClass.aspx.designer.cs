namespace Web.oDOCT
{
    public partial class oDoct_Clinic_ItemCodeAndClass
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::YYControls.SmartGridView GridViewDrug;

        protected global::System.Web.UI.WebControls.HiddenField h_EntranceFlag;

        protected global::System.Web.UI.WebControls.HiddenField hidItemName;

        protected global::System.Web.UI.WebControls.HiddenField hidItemCode;

        protected global::System.Web.UI.WebControls.HiddenField hidItemClass;

        protected global::System.Web.UI.WebControls.HiddenField hidYZ;

        protected global::System.Web.UI.WebControls.HiddenField hidNo;

        protected global::System.Web.UI.WebControls.HiddenField hidQueryString;
    }
}
