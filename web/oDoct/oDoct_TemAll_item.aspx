<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_TemAll_item" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>就诊模板项目</title>
</head>
<body>
    <form id="form1" runat="server">
        <yyc:SmartGridView ID="sgv1" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true" PageSize="10"
            OnSorting="sgv1_Sorting" OnPageIndexChanging="sgv1_PageIndexChanging" OnRowDataBound="sgv1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="TSNo" HeaderText="序号" SortExpression="TSNo" />
                <asp:BoundField DataField="TSClass" HeaderText="类别" SortExpression="TSClass" />
                <asp:BoundField DataField="TSTempletNo" HeaderText="组套号" SortExpression="TSTempletNo" />
                <asp:BoundField DataField="TempletName" HeaderText="组套名称" SortExpression="TempletName" />
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
