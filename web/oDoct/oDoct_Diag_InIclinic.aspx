<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.WebForm1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>诊断</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hidVisitNo" runat="server" />
        <asp:HiddenField ID="hidHospitalID" runat="server" />
        <asp:HiddenField ID="hidDeptID" runat="server" />
        <asp:HiddenField ID="hidDoctorID" runat="server" />
        <asp:HiddenField ID="hidTempletNo" runat="server" />
        <asp:HiddenField ID="hidInsuranceFeeType" runat="server" />
        <asp:HiddenField ID="h_FeeType" runat="server" />
        科室：<asp:TextBox ID="txtDept" runat="server" />
        医生：<asp:TextBox ID="txtDoctor" runat="server" />
        <table id="tabDiag">
            <tr><th>序号</th><th>诊断编码</th><th>诊断名称</th><th>科室</th><th>医生</th><th></th><th></th></tr>
            <%= oDoct_DiagRow %>
        </table>
    </form>
</body>
</html>
