<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_OrderPriceUpdate" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>医嘱价表项目修改</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="txt_OrderDept" runat="server" />
        <asp:HiddenField ID="h_DeptID" runat="server" />
        价表类别：<asp:DropDownList ID="drop_PriceClass" runat="server" />
    </form>
</body>
</html>
