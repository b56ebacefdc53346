<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Visit_Templet_AdminDetail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>就诊模板明细</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
