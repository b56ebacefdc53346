<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_ConsulOperate" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>会诊回复</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tbConsultation">
            <tr><th>会诊科室</th><th>职称</th><th>申请日期</th><th>会诊意见</th><th>会诊医生</th><th>会诊状态</th><th>会诊时间</th><th>备注</th><th></th></tr>
            <%= strConsultation %>
        </table>
        <asp:Label ID="Label1" runat="server" Text="会诊医生：" /><asp:DropDownList ID="ddlRequiredDoctor" runat="server" />
        <asp:Label ID="Label12" runat="server" Text="*" />
        <asp:Label ID="Label2" runat="server" Text="会诊意见：" />
        <asp:RadioButton ID="rbtnAgree" runat="server" GroupName="Rsp" Text="同意" />
        <asp:RadioButton ID="rbtnNoAgree" runat="server" GroupName="Rsp" Text="不同意" />
        <asp:RadioButton ID="rbtnPonder" runat="server" GroupName="Rsp" Text="考虑" />
        <asp:Label ID="Label4" runat="server" Text="备注：" /><asp:Label ID="label3" runat="server" Text="" />
        <asp:TextBox ID="txtMemo" runat="server" TextMode="MultiLine" />
        <asp:HiddenField ID="hidHospitalID" runat="server" />
    </form>
</body>
</html>
