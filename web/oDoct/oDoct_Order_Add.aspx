<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Order_Add" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>门诊医嘱</title>
    <script type="text/javascript">
        // 选中医嘱项目（类别,代码,规格,单位）：类别与代码
        function ItemSelected(s, e) { var v = e.get_value().split(','); document.getElementById('drop_ClinicClass').value = v[0]; document.getElementById('h_ClinicCode').value = v[1]; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_VisitNo" runat="server" />
        <asp:HiddenField ID="h_PatientID" runat="server" />
        <asp:HiddenField ID="h_FeeType" runat="server" />
        <asp:HiddenField ID="h_HospitalID" runat="server" />
        <asp:HiddenField ID="h_OrderDoctorID" runat="server" />
        <asp:HiddenField ID="h_OrderDeptID" runat="server" />
        <asp:HiddenField ID="h_OrderDeptName" runat="server" />
        <asp:HiddenField ID="h_SessDoctorID" runat="server" />
        <asp:HiddenField ID="h_SessDeptID" runat="server" />
        <asp:HiddenField ID="h_MaxRecipeNo" runat="server" />
        <asp:HiddenField ID="h_MaxOrderNo" runat="server" />
        <asp:HiddenField ID="h_ClinicDept" runat="server" />
        <asp:HiddenField ID="h_DrugDept" runat="server" />
        <asp:HiddenField ID="h_System_Money" runat="server" />
        <asp:HiddenField ID="h_AdministrationFlag" runat="server" />
        <asp:HiddenField ID="hid_OrderSave_PrintFlag" runat="server" />
        <asp:HiddenField ID="hid_InsurRecipeJiaBing" runat="server" />
        <asp:HiddenField ID="hidRecipeParam" runat="server" />
        <asp:HiddenField ID="hidDrugPassFlag" runat="server" />
        <asp:HiddenField ID="hidAgedAge" runat="server" />
        <asp:HiddenField ID="hidChildAge" runat="server" />
        <asp:HiddenField ID="hidServerUrl" runat="server" />
        <asp:HiddenField ID="hidInvoiceNum" runat="server" />
        <asp:HiddenField ID="hidInsuranceFeeType" runat="server" />
        <input type="hidden" id="h_DrugFeeOneSelf" value="<%= DrugFeeOneSelf %>" />
        费别：<asp:Label ID="lb_FeeType" runat="server" />
        医嘱号：<input type="text" id="txt_OrderNo" runat="server" />
        处方号：<asp:TextBox ID="txt_RecipeNo" runat="server" />
        类别：<asp:DropDownList ID="drop_ClinicClass" runat="server" />
        医嘱：<asp:TextBox ID="txt_OrderDetails" runat="server" /><cc1:AutoCompleteExtender ID="acName" runat="server" TargetControlID="txt_OrderDetails" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetClinicItem" MinimumPrefixLength="1" OnClientItemSelected="ItemSelected" />
        <asp:HiddenField ID="h_ClinicCode" runat="server" />
        剂量单位：<asp:DropDownList ID="drop_Dosage_Unit" runat="server" />
        频次：<asp:DropDownList ID="drop_Order_Frequency" runat="server" />
        用法<asp:Label ID="lb_Administration" runat="server" />：<asp:DropDownList ID="drop_Administration" runat="server" />
        执行时间：<asp:DropDownList ID="drop_DefaultTime" runat="server" />
    </form>
</body>
</html>
