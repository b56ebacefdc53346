<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Consultation_Child" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>会诊</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
