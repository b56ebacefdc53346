<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_VisitSymptom" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>主诉</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hid_VisitNo" runat="server" />
        <asp:HiddenField ID="hid_Patientid" runat="server" />
        <asp:HiddenField ID="hid_Hospitalid" runat="server" />
        <asp:HiddenField ID="hid_Operator" runat="server" />
        <asp:HiddenField ID="hid_deptid" runat="server" />
        <asp:HiddenField ID="hid_SymptomID" runat="server" />
    </form>
</body>
</html>
