<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Order_Child" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>医嘱</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
