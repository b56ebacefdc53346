namespace oDOCT
{
    public partial class oDoct_Fee_Affirm
    {
        protected global::Web.UserCtrl.TitleTool TitleTool1;
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.HiddenField h_EntrFlag;
        protected global::System.Web.UI.WebControls.HiddenField h_HaveInvoice;
        protected global::System.Web.UI.WebControls.HiddenField h_System_Money;
        protected global::System.Web.UI.WebControls.HiddenField h_FeeType;
        protected global::System.Web.UI.WebControls.HiddenField h_FCSURL;
        protected global::System.Web.UI.WebControls.HiddenField h_FCSUSEFlag;
        protected global::System.Web.UI.WebControls.TextBox txt_CardNo;
        protected global::System.Web.UI.WebControls.HiddenField h_HISYBPath;
        protected global::System.Web.UI.WebControls.DropDownList drop_FeeType;
        protected global::System.Web.UI.WebControls.TextBox txt_AllCost;
        protected global::System.Web.UI.WebControls.TextBox txt_AllFee;
        protected global::System.Web.UI.WebControls.DropDownList drop_PayType;
        protected global::System.Web.UI.WebControls.HiddenField h_InsurServiceList;
        protected global::System.Web.UI.WebControls.HiddenField txt_VisitNo;
        protected global::System.Web.UI.WebControls.HiddenField h_InsuroBillID;
        protected global::System.Web.UI.WebControls.TextBox txt_Change;
        protected global::System.Web.UI.WebControls.Label lb_CurrentNo;
        protected global::System.Web.UI.WebControls.Label lb_FirstNo;
        protected global::System.Web.UI.WebControls.Label lb_LastNo;
        protected global::System.Web.UI.WebControls.HiddenField h_InvoiceNoFlag;
        protected global::System.Web.UI.WebControls.TextBox txt_VisitNos;
        protected global::System.Web.UI.WebControls.TextBox txt_PatientID;
        protected global::System.Web.UI.WebControls.HiddenField h_More;
        protected global::System.Web.UI.WebControls.TextBox txt_FirstVisitDate;
        protected global::System.Web.UI.WebControls.TextBox txt_LastVisitDate;
        protected global::System.Web.UI.WebControls.TextBox txt_FirstVisitNo;
        protected global::System.Web.UI.WebControls.TextBox txt_LastVisitNo;
        protected global::System.Web.UI.WebControls.DropDownList drop_FeeTypes;
        protected global::AjaxControlToolkit.AutoCompleteExtender acDoctorName;
        protected global::System.Web.UI.WebControls.TextBox txt_OrderDoctor;
        protected global::System.Web.UI.WebControls.HiddenField h_DoctorID;
        protected global::System.Web.UI.WebControls.HiddenField h_DeptID;
        protected global::System.Web.UI.WebControls.TextBox txt_OrderDept;
        protected global::AjaxControlToolkit.AutoCompleteExtender acDeptName;
        protected global::System.Web.UI.WebControls.TextBox txt_PatientNames;
        protected global::System.Web.UI.WebControls.HiddenField hidInvoiceNum;
        protected global::System.Web.UI.WebControls.HiddenField h_FeeRight;
        protected global::System.Web.UI.WebControls.HiddenField hidRegist;
        protected global::System.Web.UI.WebControls.HiddenField hidDrugFlag;
        protected global::System.Web.UI.WebControls.HiddenField hidItemFlag;
        protected global::System.Web.UI.WebControls.HiddenField hidFlag;
        protected global::System.Web.UI.WebControls.HiddenField hidPatientID;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txt_InActMoney;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr1;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trSearchInfo;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trSearchInfo2;
        protected global::System.Web.UI.WebControls.HiddenField hidModuleFlag;
        protected global::System.Web.UI.WebControls.HiddenField hidHospitalID;
    }
}
