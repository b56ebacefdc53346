<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>门诊医生站 - 登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            账号：<asp:TextBox ID="txtAccount" runat="server" />
            密码：<asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
            <asp:Button ID="btnLogin" runat="server" Text="登录" OnClick="btnLogin_Click" />
        </div>
        <asp:Label ID="lblMsg" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
