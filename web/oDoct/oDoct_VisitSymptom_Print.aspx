<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_VisitSymptom_Print" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>门诊日志查询打印</title>
</head>
<body>
    <form id="form1" runat="server">
        <script type="text/javascript">var xmloDoct_LogInfo = '<%= xmloDoct_LogInfo %>'; var strPrtMPath = '<%= strPrtMPath %>';</script>
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="hid_HospitalID" runat="server" />
        日期：<asp:TextBox ID="Txt_StartDate" runat="server" /> 至 <asp:TextBox ID="Txt_StopDate" runat="server" />
        科室：<asp:DropDownList ID="ddl_Dept" runat="server" />
        医生：<asp:DropDownList ID="ddl_Doctor" runat="server" />
        <asp:CheckBox ID="cb_HaveAll" runat="server" Text="全部就诊" />
        <asp:LinkButton ID="btn_Query" runat="server" Text="查询" OnClick="btn_Query_Click" />
    </form>
</body>
</html>
