<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Order_Update" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>门诊医嘱修改</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 金额按门诊收费舍入原则（小数位数）取整
        function money(n) { var d = parseInt($v('h_System_Money').value, 10), k = Math.pow(10, isNaN(d) ? 2 : d); return Math.round(n * k) / k; }
        // 新数量不超过可退余量；金额、应收按比例重算
        function SetCost(inp) {
            var tr = inp.closest('tr'), count = parseFloat(tr.getAttribute('Count')), n = parseFloat(inp.value);
            if (isNaN(n) || n < 0 || n > count) { alert('新数量应在 0 到 ' + count + ' 之间！'); inp.value = count; n = count; }
            tr.cells[9].innerText = count ? money(tr.getAttribute('LeftCost') * n / count) : 0;
            tr.cells[10].innerText = count ? money(tr.getAttribute('LeftFee') * n / count) : 0;
        }
        // 保存：各医嘱的新频次、天数与各费用的新数量（SaveUpdate），数量有改动时退药
        function SaveUpdate() {
            var orders = [], fees = [], changed = false;
            document.querySelectorAll('#grv_Order tr[OrderNo]').forEach(function (tr) {
                var freqDrop = tr.querySelector('select'), freq = freqDrop && freqDrop.options[freqDrop.selectedIndex], duration = tr.querySelector('input[name=txtDuration]');
                var freqAttr = function (n) { return freq ? freq.getAttribute(n) : tr.getAttribute(n); };
                orders.push([tr.getAttribute('OrderNo'), tr.getAttribute('OrderSubNo'), freq ? freq.value : tr.getAttribute('Frequecy'), freqAttr('FreqCounter'), freqAttr('FreqInterval'), freqAttr('FreqIntervalUnit'), duration ? duration.value : tr.getAttribute('Duration')].join(','));
            });
            document.querySelectorAll('#grv_Fee tr[OrderNo]').forEach(function (tr) {
                var amount = tr.querySelector('input[name=txtNewAmount]').value;
                if (parseFloat(amount) != parseFloat(tr.getAttribute('Count'))) changed = true;
                fees.push([tr.getAttribute('OrderNo'), tr.getAttribute('OrderSubNo'), tr.getAttribute('OrderItemNo'), amount].join(','));
            });
            var q = new URLSearchParams(location.search);
            var r = Web.oDOCT.oDoct_Order_Update.SaveUpdate($v('h_VisitNo').value, $v('h_PatientID').value, $v('h_RecipeNo').value, q.get('Flag') == '1' ? 1 : 0, '0',
                orders.join('|') + '|', fees.join('|') + '|', '', changed ? '1' : '0');
            if (r.error) { alert(r.error.Message); return; }
            if (r.value != '1') { alert(r.value); return; }
            alert('保存成功！');
            window.returnValue = '1';
            if (window.opener && window.opener.Refresh) window.opener.Refresh();
            window.close();
        }
        // 各药品行的新频次先选中医嘱原来的频次
        window.onload = function () {
            document.querySelectorAll('#grv_Order tr[OrderNo] select').forEach(function (s) { s.value = s.closest('tr').getAttribute('Frequecy'); });
        };
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="h_VisitNo" runat="server" />
        <asp:HiddenField ID="h_PatientID" runat="server" />
        <asp:HiddenField ID="h_OrderNo" runat="server" />
        <asp:HiddenField ID="h_OrderSubNo" runat="server" />
        <asp:HiddenField ID="h_RecipeNo" runat="server" />
        <asp:HiddenField ID="h_HospitalID" runat="server" />
        <asp:HiddenField ID="h_System_Money" runat="server" />
        <yyc:SmartGridView ID="grv_Order" runat="server" AutoGenerateColumns="false" OnRowDataBound="grv_Order_RowDataBound">
            <Columns>
                <asp:BoundField DataField="RecipeNo" HeaderText="处方号" />
                <asp:BoundField DataField="OrderNo" HeaderText="医嘱号" />
                <asp:BoundField DataField="OrderSubNo" HeaderText="子号" />
                <asp:BoundField DataField="ClassName" HeaderText="类别" />
                <asp:BoundField DataField="OrderText" HeaderText="医嘱内容" />
                <asp:BoundField DataField="Dosage" HeaderText="剂量" />
                <asp:BoundField DataField="DosageUnit" HeaderText="剂量单位" />
                <asp:BoundField DataField="Administration" HeaderText="用法" />
                <asp:TemplateField HeaderText="新频次"><ItemTemplate><asp:DropDownList ID="drop_NewFrequecy" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Frequecy" HeaderText="频次" />
                <asp:BoundField DataField="Duration" HeaderText="天数" />
                <asp:BoundField DataField="DeptName" HeaderText="科室" />
                <asp:BoundField DataField="DoctorName" HeaderText="医生" />
                <asp:BoundField DataField="OrderFlagName" HeaderText="状态" />
                <asp:BoundField DataField="BillFlagName" HeaderText="计费" />
            </Columns>
        </yyc:SmartGridView>
        <yyc:SmartGridView ID="grv_Fee" runat="server" AutoGenerateColumns="false" OnRowDataBound="grv_Fee_RowDataBound">
            <Columns>
                <asp:BoundField DataField="RecipeSubNo" HeaderText="子号" />
                <asp:BoundField DataField="ClassName" HeaderText="类别" />
                <asp:BoundField DataField="PriceName" HeaderText="名称" />
                <asp:BoundField DataField="PriceSpec" HeaderText="规格" />
                <asp:BoundField DataField="Amount" HeaderText="数量" />
                <asp:BoundField HeaderText="新数量" />
                <asp:BoundField DataField="Unit" HeaderText="单位" />
                <asp:BoundField DataField="Price" HeaderText="单价" />
                <asp:BoundField DataField="PerformDeptName" HeaderText="执行科室" />
                <asp:BoundField HeaderText="金额" />
                <asp:BoundField HeaderText="应收" />
                <asp:BoundField DataField="FeeFlagName" HeaderText="状态" />
            </Columns>
        </yyc:SmartGridView>
        <input type="button" id="btnSave" value="保存" onclick="SaveUpdate()" />
    </form>
</body>
</html>
