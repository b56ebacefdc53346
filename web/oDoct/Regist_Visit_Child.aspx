<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.Regist_Visit_Child" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>挂号就诊</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
