<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_VisitExtenData" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>就诊扩展信息</title>
</head>
<body>
    <form id="form1" runat="server">
        发热开始时间：<asp:TextBox ID="txt_TimeStart" runat="server" />
        <asp:Button ID="btn_Add" runat="server" Text="保存" />
    </form>
</body>
</html>
