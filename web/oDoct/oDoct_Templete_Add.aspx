<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Templete_Add" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>医嘱模板</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="h_FeeType" runat="server" />
        <asp:HiddenField ID="h_DeptID" runat="server" />
        <asp:HiddenField ID="h_DoctorID" runat="server" />
        <asp:HiddenField ID="h_EntrFlag" runat="server" />
        类别：<asp:DropDownList ID="drop_TempClass" runat="server" />
        <asp:DropDownList ID="drop_TempHos" runat="server">
            <asp:ListItem Value="1">门诊</asp:ListItem>
            <asp:ListItem Value="2">通用</asp:ListItem>
            <asp:ListItem Value="3">住院</asp:ListItem>
        </asp:DropDownList>
        <asp:RadioButtonList ID="ck_Condition" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Selected="True">个人模板</asp:ListItem>
            <asp:ListItem>科室模板</asp:ListItem>
            <asp:ListItem>全院模板</asp:ListItem>
        </asp:RadioButtonList>
        模板名称：<asp:TextBox ID="txt_TempName" runat="server" />
        诊断：<asp:TextBox ID="txt_Disage" runat="server" />
    </form>
</body>
</html>
