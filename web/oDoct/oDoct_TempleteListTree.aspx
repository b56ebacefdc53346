<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_TempleteListTree" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>模板</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_HospitalName" runat="server" />
    </form>
</body>
</html>
