<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_OrderFeeDetail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>项目费用明细</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_FeeDetail" runat="server" />
        <asp:HiddenField ID="h_System_Money" runat="server" />
    </form>
</body>
</html>
