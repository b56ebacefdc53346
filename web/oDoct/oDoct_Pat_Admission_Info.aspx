<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Pat_Admission_Info" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>入院信息</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
