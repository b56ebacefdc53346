<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_OperateDetail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>医生工作区</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hidXMLEMR" runat="server" />
        <asp:HiddenField ID="hidWordMR" runat="server" />
    </form>
</body>
</html>
