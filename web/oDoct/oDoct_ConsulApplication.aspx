<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_ConsulApplication" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>会诊申请</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_Dept" runat="server" />
        <asp:HiddenField ID="h_Doctor" runat="server" />
        <asp:HiddenField ID="h_PaitentID" runat="server" />
        <asp:HiddenField ID="hidVisitNo" runat="server" />
        <asp:HiddenField ID="hidHospitalID" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="会诊科室：" /><asp:DropDownList ID="ddlRequiredDept" runat="server" />
        <asp:CheckBox ID="ck_Dept" runat="server" /><asp:Label ID="Label7" runat="server" Text="全科" />
        <asp:Label ID="Label2" runat="server" Text="职称：" /><asp:DropDownList ID="ddlRequiredTitle" runat="server" />
        <asp:Label ID="Label3" runat="server" Text="会诊医生：" /><asp:DropDownList ID="ddlRequiredDoctor" runat="server" />
        <asp:Label ID="Label4" runat="server" Text="要求日期：" /><asp:TextBox ID="txtRequiredDate" runat="server" /><asp:Label ID="Label11" runat="server" Text="*" />
        <asp:Label ID="Label5" runat="server" Text="申请日期：" /><asp:TextBox ID="txtApplyDate" runat="server" /><asp:Label ID="Label12" runat="server" Text="*" />
        <asp:Label ID="Label6" runat="server" Text="备注：" /><asp:TextBox ID="txtMemo" runat="server" TextMode="MultiLine" />
        <asp:Label ID="Label10" runat="server" Text="会诊申请记录" />
        <table id="tbConsultation">
            <tr><th>会诊科室</th><th>职称</th><th>会诊医生</th><th>要求日期</th><th>申请日期</th><th>会诊意见</th><th>会诊医生</th><th>会诊状态</th><th></th><th></th></tr>
            <%= strConsultation %>
        </table>
    </form>
</body>
</html>
