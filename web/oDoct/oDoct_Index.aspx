<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Index" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>门诊医生工作站</title>
    <script type="text/javascript">
        function SetScriptStyle() { }
        function Flush() { document.getElementById("ifrQueue").contentWindow.location.reload(); return false; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="h_VisitNo" runat="server" />
        <asp:HiddenField ID="h_PatientID" runat="server" />
        <asp:HiddenField ID="h_Gather" runat="server" />
        <asp:HiddenField ID="h_FeeType" runat="server" />
        <asp:HiddenField ID="h_EntranceFlag" runat="server" />
        <asp:HiddenField ID="h_RegistID" runat="server" />
        <asp:HiddenField ID="h_System_Money" runat="server" />
        <asp:HiddenField ID="h_Chronic" runat="server" />
        <asp:HiddenField ID="h_FeeRights" runat="server" />
        <asp:HiddenField ID="h_OtherVisitNo" runat="server" />
        病人ID：<asp:TextBox ID="txt_PatientID" runat="server" />
        <cc1:AutoCompleteExtender ID="acPatientID" runat="server" TargetControlID="txt_PatientID" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetPatient" MinimumPrefixLength="1" />
        费别：<asp:DropDownList ID="drop_FeeType" runat="server" />
        医保类型：<asp:DropDownList ID="drop_InsurType" runat="server" />
        民族：<asp:DropDownList ID="ddlNation" runat="server" />
        <asp:LinkButton ID="btn_Reflush" runat="server" Text="刷新" OnClick="btn_Reflush_Click" />
        <iframe id="ifrQueue" src="<%= PatientQueueSrc %>" width="100%" height="400"></iframe>
    </form>
</body>
</html>
