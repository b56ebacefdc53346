<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Order_Detail" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>医嘱明细</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        function call(m) {
            var r = Web.oDOCT.oDoct_Order_Detail[m].apply(null, Array.prototype.slice.call(arguments, 1));
            if (r.error) { alert(r.error.Message); throw new Error(r.error.Message); }
            return r.value;
        }
        function row() { return event.target.closest('tr'); }
        function at(tr, n) { return tr.getAttribute(n); }
        // 当前行（1 为点击医嘱内容，2 为行内按键抬起）：高亮
        var cur = null;
        function LiftQuery(n) {
            var tr = row();
            if (cur == tr && n == 2) return;
            if (cur) cur.style.backgroundColor = cur.getAttribute('sel') ? '#e0e0e0' : '';
            cur = tr;
            tr.style.backgroundColor = '#c8dcff';
        }
        // 表头“全选”：选中或取消选中全部医嘱
        function UpdteAll() {
            var trs = document.querySelectorAll('#grv tr[OrderNo]'), on = !(trs.length && trs[0].getAttribute('sel'));
            for (var i = 0; i < trs.length; i++) { if (on) trs[i].setAttribute('sel', '1'); else trs[i].removeAttribute('sel'); trs[i].style.backgroundColor = on ? '#e0e0e0' : ''; }
        }
        function Refresh() { location.reload(); }
        // 修改：已执行的医嘱改费用（处方已收费或已预交金扣费时）；新开的医嘱载入开医嘱页，处方有多条时整张处方载入
        function Update() {
            var tr = row();
            if (event.target.getAttribute('disabled')) return;
            if (at(tr, 'OrderStatus') == '3') {
                if (call('ValidReFee', at(tr, 'VisitNo'), at(tr, 'RecipeNo'), $v('h_HospitalID').value) != '1') { alert('该处方尚未收费，不能改费用！'); return; }
                window.open('oDoct_Order_Update.aspx?VisitNo=' + encodeURIComponent(at(tr, 'VisitNo')) + '&PatientID=' + encodeURIComponent(at(tr, 'PatientID')) + '&RecipeNo=' + encodeURIComponent(at(tr, 'RecipeNo'))
                    + '&OrderNo=' + at(tr, 'OrderNo') + '&OrderSubNo=' + at(tr, 'OrderSubNo'), 'OrderUpdate', 'width=900,height=600');
                return;
            }
            var trs = at(tr, 'RecipeNo') == '' ? [tr] : Array.prototype.filter.call(document.querySelectorAll('#grv tr[OrderNo]'), function (t) { return at(t, 'RecipeNo') == at(tr, 'RecipeNo') && at(t, 'OrderStatus') == '1'; });
            if (parent != window && parent.LoadOrder) parent.LoadOrder(trs);
            else window.open('oDoct_Order_Add.aspx?VisitNo=' + encodeURIComponent(at(tr, 'VisitNo')) + '&OrderNo=' + at(tr, 'OrderNo') + '&OrderSubNo=' + at(tr, 'OrderSubNo'), 'OrderAdd');
        }
        function Delete() {
            var tr = row();
            if (event.target.getAttribute('disabled') || !confirm('确定删除该医嘱？')) return;
            var r = call('DeleteOrder', at(tr, 'VisitNo'), at(tr, 'OrderNo'), at(tr, 'OrderSubNo'), $v('h_HospitalID').value);
            if (r == '1') Refresh(); else alert(r);
        }
        // 取消医生作废（处方未收费）
        function Cancel() {
            var tr = row();
            if (!confirm('确定取消作废该处方？')) return;
            var r = call('CancelOrder', at(tr, 'VisitNo'), at(tr, 'RecipeNo'), $v('h_HospitalID').value);
            if (r == '1') Refresh(); else alert(r);
        }
        // 双击行：医嘱的费用明细（只读）
        function GetOrderFeeDetail(i, entr) {
            var tr = $v('grv').rows[i];
            window.open('oDoct_Order_Fee.aspx?VisitNo=' + encodeURIComponent(at(tr, 'VisitNo')) + '&OrderNo=' + at(tr, 'OrderNo') + '&OrderSubNo=' + at(tr, 'OrderSubNo') + '&EntrFlag=' + entr, 'OrderFee', 'width=800,height=400');
        }
        // 打印处方、输液单：项目没有打印控件，以浏览器打印代替
        function PrintRecipe(kind) { window.print(); }
        function Print_SYD(kind) { window.print(); }
        // 右键查药品说明：需合理用药（PASS）客户端，项目没有；以浏览器打开合理用药服务地址查该药品代替
        function RightQuery() {
            var url = $v('hidServerUrl').value;
            if (event.button != 2 || !url) return;
            window.open(url + (url.indexOf('?') < 0 ? '?' : '&') + 'DrugCode=' + encodeURIComponent(at(row(), 'OrderCode')), 'DrugPASS');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hidServerUrl" runat="server" />
        <input type="hidden" id="h_HospitalID" value="<%= Session["HospitalID"] %>" />
        <yyc:SmartGridView ID="grv" runat="server" AutoGenerateColumns="false" OnRowDataBound="grv_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="改"><ItemTemplate><img name="btn_Up" onclick="Update()" src="../Image/Gridbutton/dot_6.gif" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="删"><ItemTemplate><img name="btn_Del" onclick="Delete()" src="../Image/Gridbutton/delete.gif" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="RecipeNo" HeaderText="处方号" />
                <asp:BoundField DataField="OrderNo" HeaderText="医嘱号" />
                <asp:BoundField DataField="OrderSubNo" HeaderText="子号" />
                <asp:BoundField DataField="ClassName" HeaderText="类别" />
                <asp:BoundField DataField="OrderText" HeaderText="医嘱内容" />
                <asp:BoundField DataField="Specification" HeaderText="规格" />
                <asp:BoundField DataField="Dosage" HeaderText="剂量" />
                <asp:BoundField DataField="DosageUnit" HeaderText="剂量单位" />
                <asp:BoundField DataField="Administration" HeaderText="用法" />
                <asp:BoundField DataField="Frequecy" HeaderText="频次" />
                <asp:BoundField DataField="Duration" HeaderText="天数" />
                <asp:BoundField DataField="Amount" HeaderText="数量" />
                <asp:BoundField DataField="Unit" HeaderText="单位" />
                <asp:BoundField DataField="DoctorName" HeaderText="医生" />
                <asp:BoundField DataField="OrderFlagName" HeaderText="状态" />
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
