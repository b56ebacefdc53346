<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_jz_fzsq" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>会诊申请</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Panel ID="Panel1" runat="server">
            <yyc:SmartGridView ID="sgv1" runat="server" AllowSorting="true" AllowPaging="true" PageSize="20" OnRowCommand="sgv1_RowCommand"
                OnSorting="sgv1_Sorting" OnPageIndexChanging="sgv1_PageIndexChanging" OnRowDataBound="sgv1_RowDataBound" />
        </asp:Panel>
    </form>
</body>
</html>
