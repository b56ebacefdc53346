<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_OrderPriceDetail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>价表明细</title>
    <script type="text/javascript">
        function ClickRowCss(i) {
            var trs = document.querySelectorAll('#OrderPriceDetailGridView tr[id]');
            for (var k = 0; k < trs.length; k++) trs[k].style.backgroundColor = trs[k].id == String(i) ? '#c8dcff' : '';
        }
        // 双击：交回该价表项目（window.returnValue，再调用打开者的 SetPrice），关闭
        function Click(i) {
            var tr = document.getElementById(String(i)), v = { submitData: tr.getAttribute('submitData'), ComplexFlag: tr.getAttribute('ComplexFlag'),
                PerformDeptID: tr.getAttribute('PerformDeptID'), PerformDeptName: tr.getAttribute('PerformDeptName'), cells: [] };
            for (var k = 0; k < tr.cells.length; k++) v.cells.push(tr.cells[k].innerText);
            window.returnValue = v;
            if (window.opener && window.opener.SetPrice) window.opener.SetPrice(v);
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <yyc:SmartGridView ID="OrderPriceDetailGridView" runat="server" AutoGenerateColumns="false" DataSourceID="objSrcGridView" AllowPaging="true" PageSize="20" AllowSorting="true"
            OnPageIndexChanging="OrderPriceDetailGridView_PageIndexChanging" OnSorting="OrderPriceDetailGridView_Sorting" OnSorted="OrderPriceDetailGridView_Sorted" OnRowDataBound="OrderPriceDetailGridView_RowDataBound">
            <Columns>
                <asp:BoundField DataField="ClassName" HeaderText="类别" />
                <asp:BoundField DataField="Code" HeaderText="编码" SortExpression="Code" />
                <asp:BoundField DataField="Name" HeaderText="名称" SortExpression="Name" />
                <asp:BoundField DataField="Specification" HeaderText="规格" />
                <asp:BoundField DataField="Unit" HeaderText="单位" />
                <asp:BoundField DataField="Price" HeaderText="单价" SortExpression="Price" />
                <asp:BoundField DataField="PerformDeptName" HeaderText="执行科室" />
            </Columns>
        </yyc:SmartGridView>
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
