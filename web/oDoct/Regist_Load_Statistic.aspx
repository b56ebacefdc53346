<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.Regist_Load_Statistic" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>挂号负荷统计</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
