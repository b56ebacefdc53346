<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Drug_TemplateDetail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>模板明细</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label1" runat="server" />
        <yyc:SmartGridView ID="gvInfo" runat="server" AutoGenerateColumns="true" AllowPaging="true" AllowSorting="true" PageSize="15"
            OnPageIndexChanging="gvInfo_PageIndexChanging" OnSorting="gvInfo_Sorting" />
    </form>
</body>
</html>
