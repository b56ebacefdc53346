namespace Web.oDOCT
{

    public partial class oDoct_Order_Add
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.HiddenField h_VisitNo;
        protected global::System.Web.UI.WebControls.HiddenField hid_OrderSave_PrintFlag;
        protected global::System.Web.UI.WebControls.HiddenField hid_InsurRecipeJiaBing;
        protected global::System.Web.UI.WebControls.HiddenField h_AdministrationFlag;
        protected global::System.Web.UI.WebControls.HiddenField h_PatientID;
        protected global::System.Web.UI.WebControls.HiddenField h_FeeType;
        protected global::System.Web.UI.WebControls.Label lb_Administration;
        protected global::System.Web.UI.WebControls.HiddenField h_System_Money;
        protected global::System.Web.UI.WebControls.HiddenField h_HospitalID;
        protected global::System.Web.UI.WebControls.HiddenField h_OrderDoctorID;
        protected global::System.Web.UI.WebControls.HiddenField h_OrderDeptID;
        protected global::System.Web.UI.WebControls.HiddenField h_OrderDeptName;
        protected global::System.Web.UI.WebControls.HiddenField h_SessDoctorID;
        protected global::System.Web.UI.WebControls.HiddenField h_SessDeptID;
        protected global::System.Web.UI.WebControls.HiddenField h_OrderPatientFlag;
        protected global::System.Web.UI.WebControls.HiddenField h_MaxRecipeNo;
        protected global::System.Web.UI.WebControls.HiddenField h_MaxOrderNo;
        protected global::System.Web.UI.WebControls.HiddenField h_PriceList;
        protected global::System.Web.UI.WebControls.HiddenField h_ClinicDept;
        protected global::System.Web.UI.WebControls.HiddenField h_DrugDept;
        protected global::System.Web.UI.WebControls.HiddenField h_ClinicVSPrice;
        protected global::System.Web.UI.WebControls.HiddenField h_TempOrderList;
        protected global::System.Web.UI.WebControls.HiddenField h_TempPriceList;
        protected global::System.Web.UI.WebControls.DropDownList drop_ClinicClass;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txt_OrderNo;
        protected global::System.Web.UI.WebControls.TextBox txt_OrderDetails;
        protected global::AjaxControlToolkit.AutoCompleteExtender acName;
        protected global::System.Web.UI.WebControls.TextBox txtOrderSpec1;
        protected global::System.Web.UI.WebControls.TextBox txtOrderUnit1;
        protected global::System.Web.UI.WebControls.TextBox txtDrugInsurClass;
        protected global::System.Web.UI.WebControls.HiddenField h_ClinicCode;
        protected global::System.Web.UI.WebControls.DropDownList drop_Dosage_Unit;
        protected global::System.Web.UI.WebControls.DropDownList drop_Order_Frequency;
        protected global::System.Web.UI.WebControls.DropDownList drop_Administration;
        protected global::System.Web.UI.WebControls.DropDownList drop_DefaultTime;
        protected global::System.Web.UI.WebControls.TextBox txt_RecipeNo;
        protected global::System.Web.UI.WebControls.HiddenField hidRecipeParam;
        protected global::System.Web.UI.WebControls.HiddenField hidDrugPassFlag;
        protected global::System.Web.UI.WebControls.HiddenField hidAgedAge;
        protected global::System.Web.UI.WebControls.HiddenField hidChildAge;
        protected global::System.Web.UI.WebControls.HiddenField hidDrugPASS_Regist;
        protected global::System.Web.UI.WebControls.HiddenField h_MaxFee;
        protected global::System.Web.UI.WebControls.HiddenField hidServerUrl;
        protected global::System.Web.UI.WebControls.DropDownList drop_PerformDept;
        protected global::System.Web.UI.WebControls.HiddenField hidInvoiceNum;
        protected global::System.Web.UI.WebControls.HiddenField hidInsuranceFeeType;
        protected global::System.Web.UI.WebControls.TextBox txt_Memo;
        protected global::System.Web.UI.WebControls.Label lb_FeeType;
    }
}
