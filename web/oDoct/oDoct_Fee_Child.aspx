<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Fee_Child" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>门（急）诊费用信息查询</title>
</head>
<body>
    <form id="form1" runat="server">
        金额：<asp:TextBox ID="txt_Cost" runat="server" />
        应收：<asp:TextBox ID="txt_Fee" runat="server" />
        <asp:Button ID="btn_Flush" runat="server" Text="刷新" OnClick="btn_Flush_Click" />
        <yyc:SmartGridView ID="grv" runat="server" AutoGenerateColumns="false" DataSourceID="objSrcGridView" AllowPaging="true" PageSize="20" AllowSorting="true"
            OnPageIndexChanging="grv_PageIndexChanging" OnSorting="grv_Sorting" OnSorted="grv_Sorted" OnRowDataBound="grv_RowDataBound">
            <Columns>
                <asp:BoundField HeaderText="序号" />
                <asp:BoundField DataField="RecipeNo" HeaderText="处方号" SortExpression="RecipeNo" />
                <asp:BoundField DataField="PriceClassName" HeaderText="类别" />
                <asp:BoundField DataField="PriceName" HeaderText="名称" SortExpression="PriceName" />
                <asp:BoundField DataField="PriceSpec" HeaderText="规格" />
                <asp:BoundField DataField="Unit" HeaderText="单位" />
                <asp:BoundField DataField="Price" HeaderText="单价" />
                <asp:BoundField DataField="Amount" HeaderText="数量" />
                <asp:BoundField DataField="Cost" HeaderText="金额" SortExpression="Cost" />
                <asp:BoundField DataField="Fee" HeaderText="应收" SortExpression="Fee" />
                <asp:BoundField DataField="PerformDeptName" HeaderText="执行科室" />
                <asp:BoundField DataField="FeeFlagName" HeaderText="状态" SortExpression="FeeFlag" />
            </Columns>
        </yyc:SmartGridView>
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
