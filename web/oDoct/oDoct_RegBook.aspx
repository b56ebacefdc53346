<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_OrderTempDetail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>医嘱模板明细</title>
</head>
<body>
    <form id="form1" runat="server">
        <yyc:SmartGridView ID="TempDetailGridView" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true" PageSize="15"
            OnPageIndexChanging="TempDetailGridView_PageIndexChanging" OnSorting="TempDetailGridView_Sorting" OnSorted="TempDetailGridView_Sorted" OnRowDataBound="TempDetailGridView_RowDataBound" />
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
