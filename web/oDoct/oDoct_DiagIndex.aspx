<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_DiagIndex" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>诊断</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
