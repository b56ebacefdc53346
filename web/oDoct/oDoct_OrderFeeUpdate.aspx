<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_OrderFeeUpdate" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>医嘱费用修改</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_System_Money" runat="server" />
        <asp:HiddenField ID="h_DrugDept" runat="server" />
        <asp:HiddenField ID="h_ClinicDept" runat="server" />
        <asp:HiddenField ID="h_OrderDeptID" runat="server" />
        <asp:HiddenField ID="h_OrderDeptName" runat="server" />
        价表类别：<asp:DropDownList ID="drop_PriceClass" runat="server" />
        项目：<asp:TextBox ID="txt_PriceName" runat="server" /><cc1:AutoCompleteExtender ID="acName" runat="server" TargetControlID="txt_PriceName" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetPriceItem" MinimumPrefixLength="1" />
    </form>
</body>
</html>
