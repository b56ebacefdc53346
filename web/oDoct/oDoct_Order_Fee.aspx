<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Order_Fee" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>医嘱费用</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        function at(tr, n) { return tr.getAttribute(n); }
        // 增：在价表明细（oDoct_OrderPriceDetail.aspx）中选同类别的价表项目，经 SetPrice 交回
        function Update() {
            if (event.target.getAttribute('disabled')) return;
            window.open('oDoct_OrderPriceDetail.aspx?ClinicClass=' + encodeURIComponent(at(event.target.closest('tr'), 'PriceClass')) + '&ClinicCode=', 'OrderPrice', 'width=800,height=500');
        }
        // 选中的价表项目加为新的费用行（数量 1）
        function SetPrice(v) {
            var d = v.submitData.split(','), c = v.cells, tr = $v('grv').tBodies[0].insertRow(-1);
            tr.setAttribute('NewRow', 'Yes');
            tr.setAttribute('Added', '1');
            tr.setAttribute('PriceClass', d[0]);
            tr.setAttribute('PriceCode', d[1]);
            tr.setAttribute('OutpInvoiceClass', d[2]);
            tr.setAttribute('PerformDeptID', d[3] == '+' || d[3] == '' ? $v('h_SessDept').value : d[3]);
            tr.setAttribute('ComplexFlag', v.ComplexFlag);
            tr.setAttribute('FeePrice', c[5]);
            tr.innerHTML = '<td><img name="btn_Up" onclick="Update()" src="../Image/Gridbutton/add.gif" /></td><td><img name="btn_Del" onclick="Delete()" src="../Image/Gridbutton/delete.gif" /></td>';
            [c[2], c[3], c[4], c[5], '1', c[5], c[5], v.PerformDeptName].forEach(function (x) { tr.insertCell(-1).innerText = x; });
        }
        // 删：已保存的费用经 Delete 删除，新加的行直接去掉
        function Delete() {
            var tr = event.target.closest('tr');
            if (event.target.getAttribute('disabled') || !confirm('确定删除该费用？')) return;
            if (!at(tr, 'Added')) {
                var r = Web.oDOCT.oDoct_Order_Fee.Delete(at(tr, 'VisitNo'), at(tr, 'OrderNo'), at(tr, 'OrderSubNo'), at(tr, 'OrderItemNo'), $v('h_HospitalID').value);
                if (r.error) { alert(r.error.Message); return; }
                if (r.value != '1') { alert(r.value); return; }
            }
            tr.parentNode.removeChild(tr);
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_EntrFlag" runat="server" />
        <asp:HiddenField ID="h_SessDept" runat="server" />
        <input type="hidden" id="h_HospitalID" value="<%= Session["HospitalID"] %>" />
        <yyc:SmartGridView ID="grv" runat="server" AutoGenerateColumns="false" OnRowDataBound="grv_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="增"><ItemTemplate><img name="btn_Up" onclick="Update()" src="../Image/Gridbutton/add.gif" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="删"><ItemTemplate><img name="btn_Del" onclick="Delete()" src="../Image/Gridbutton/delete.gif" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="PriceName" HeaderText="名称" />
                <asp:BoundField DataField="PriceSpec" HeaderText="规格" />
                <asp:BoundField DataField="Unit" HeaderText="单位" />
                <asp:BoundField DataField="FeePrice" HeaderText="单价" />
                <asp:BoundField DataField="Amount" HeaderText="数量" />
                <asp:BoundField DataField="Cost" HeaderText="金额" />
                <asp:BoundField DataField="Fee" HeaderText="应收" />
                <asp:BoundField DataField="PerformDeptName" HeaderText="执行科室" />
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
