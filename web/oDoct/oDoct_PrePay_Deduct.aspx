<%@ Page Language="C#" AutoEventWireup="true" Inherits="oDOCT.oDoct_PrePay_Deduct" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>门诊扣款作废</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        病人ID：<asp:TextBox ID="txt_PatientID" runat="server" />
        就诊号：<asp:TextBox ID="txt_VisitNo" runat="server" />
    </form>
</body>
</html>
