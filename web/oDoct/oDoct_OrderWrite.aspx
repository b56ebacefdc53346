<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_OrderWrite" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>开医嘱(窗体式)</title>
</head>
<body>
    <form id="form1" runat="server">
        类别：<asp:DropDownList ID="drop_ClinicClass" runat="server" />
        剂量单位：<asp:DropDownList ID="drop_Dosage_Unit" runat="server" />
        频次：<asp:DropDownList ID="drop_Order_Frequency" runat="server" />
        用法：<asp:DropDownList ID="drop_Administration" runat="server" />
        时间单位：<asp:DropDownList ID="drop_TimeUnit" runat="server" />
        执行时间：<asp:DropDownList ID="drop_DefaultTime" runat="server" />
        医生：<asp:TextBox ID="txt_OrderDoctor" runat="server" />
    </form>
</body>
</html>
