<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Statistic_Index" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>工作统计</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        开始日期：<asp:TextBox ID="txtGHStartTime" runat="server" />
        结束日期：<asp:TextBox ID="txtGHStopTime" runat="server" />
        <asp:CheckBox ID="ckb_isused" runat="server" Text="已结束就诊" />
        <asp:LinkButton ID="LinkButton1" runat="server" Text="统计" OnClick="lbtn_Stat_Click" />
        <asp:LinkButton ID="LinkButton2" runat="server" Text="打印" OnClick="lbtn_Print_Click" />
        <asp:LinkButton ID="LinkButton3" runat="server" Text="图表" OnClick="lbtn_Picture_Click" />
        <asp:LinkButton ID="LinkButton4" runat="server" Text="重置" OnClick="lbtn_Reset_Click" />
        <yyc:SmartGridView ID="sgv1" runat="server" AllowPaging="true" PageSize="20" OnRowCreated="sgv1_RowCreated" OnRowCommand="sgv1_RowCommand"
            OnSorting="sgv1_Sorting" OnPageIndexChanging="sgv1_PageIndexChanging" OnRowDataBound="sgv1_RowDataBound" />
        <rsweb:ReportViewer ID="rept_Doct" runat="server" />
    </form>
</body>
</html>
