<%@ Page Language="C#" AutoEventWireup="true" Inherits="oDOCT.oDoct_PrePay_Deduct_Detail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>预交金扣费明细</title>
    <script type="text/javascript">
        // 处方号单元格：打开该扣费的退费对话框；退费后对话框调用 RefreshList，列表重新显示
        function GetDetail() {
            var tr = event.target.closest('tr');
            window.open('oDoct_PrePay_Deduct_ReFee.aspx?DeductionNo=' + encodeURIComponent(tr.getAttribute('DeductionNo'))
                + '&PatientID=' + encodeURIComponent(tr.getAttribute('PatientID')) + '&VisitNo=' + encodeURIComponent(tr.getAttribute('VisitNo'))
                + '&RecipeNo=' + encodeURIComponent(tr.getAttribute('RecipeNo')), 'ReFee', 'width=900,height=500');
        }
        function RefreshList() { location.href = location.href; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <yyc:SmartGridView ID="grv" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true" PageSize="10" DataSourceID="objSrcGridView"
            OnRowDataBound="grv_RowDataBound" OnPageIndexChanging="grv_PageIndexChanging" OnSorting="grv_Sorting" OnSorted="grv_Sorted">
            <Columns>
                <asp:TemplateField HeaderText="退费"><ItemTemplate>退费</ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="作废"><ItemTemplate>作废</ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DeductionNo" HeaderText="扣费单号" SortExpression="DeductionNo" />
                <asp:BoundField DataField="PatientID" HeaderText="病人ID" SortExpression="PatientID" />
                <asp:BoundField DataField="Name" HeaderText="姓名" />
                <asp:BoundField DataField="Sex" HeaderText="性别" />
                <asp:BoundField DataField="RecipeNo" HeaderText="处方号" />
                <asp:BoundField DataField="DeductionCost" HeaderText="扣费金额" DataFormatString="{0:0.00}" SortExpression="DeductionCost" />
                <asp:BoundField DataField="DeductionDate" HeaderText="扣费时间" SortExpression="DeductionDate" />
                <asp:BoundField DataField="HandleTypeName" HeaderText="状态" />
                <asp:BoundField DataField="OperatorName" HeaderText="操作员" />
            </Columns>
        </yyc:SmartGridView>
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
