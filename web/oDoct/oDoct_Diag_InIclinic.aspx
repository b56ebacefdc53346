<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.WebForm1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>诊断</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 表单方式提交 oDoct_Diagnose.ashx，返回应答文字
        function postDiag(f) {
            f.VisitNo = $v('hidVisitNo').value; f.HospitalID = $v('hidHospitalID').value;
            var x = new XMLHttpRequest(), b = [];
            for (var k in f) b.push(k + '=' + encodeURIComponent(f[k]));
            x.open('POST', 'oDoct_Diagnose.ashx', false);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.send(b.join('&'));
            return x.responseText;
        }
        // 本次就诊的下一个诊断序号
        function NextDiagNo() { return parseInt(postDiag({ Flag: '1' }), 10); }
        // 录入诊断：rows 为 [序号, 编码, 名称]，科室、医生取本页的；成功后重新列出
        function SaveRows(rows) {
            if ($v('hidVisitNo').value == '') { alert('没有就诊号'); return false; }
            var d = [];
            for (var i = 0; i < rows.length; i++) {
                if (/[,|]/.test(rows[i].join(''))) { alert('诊断中不能含有逗号或竖线：' + rows[i].join(' ')); return false; }
                d.push(rows[i].concat([$v('hidDeptID').value, $v('hidDoctorID').value]).join(','));
            }
            var r = postDiag({ oDoct_DiagInfo: d.join('|') });
            if (r.indexOf('操作成功') < 0) { alert(r.split('$')[0]); return false; }
            location.href = location.href;
            return false;
        }
        function NewDiag() { $v('txtDiagNo').value = NextDiagNo(); $v('txtDiagCode').value = ''; $v('txtDiagDesc').value = ''; return false; }
        function SaveDiag() {
            if (!/^\d+$/.test($v('txtDiagNo').value)) $v('txtDiagNo').value = NextDiagNo();
            if ($v('txtDiagDesc').value.trim() == '') { alert('请输入诊断名称'); return false; }
            return SaveRows([[$v('txtDiagNo').value, $v('txtDiagCode').value.trim(), $v('txtDiagDesc').value.trim()]]);
        }
        // 修改：行的序号、编码、名称载入输入框，保存时按同序号覆盖
        function Edit() {
            var c = event.target.closest('tr').cells;
            $v('txtDiagNo').value = c[0].innerText.trim(); $v('txtDiagCode').value = c[1].innerText.trim(); $v('txtDiagDesc').value = c[2].innerText.trim();
        }
        // 删除：保险病人至少保留一条诊断（oDoctDiag_Delete 判断）
        function DelData() {
            var tr = event.target.closest('tr'), fee = $v('h_FeeType').value;
            if (!confirm('确定删除此诊断？')) return;
            var insur = fee != '' && (',' + $v('hidInsuranceFeeType').value + ',').indexOf(',' + fee + ',') >= 0;
            var r = Web.oDOCT.WebForm1.oDoctDiag_Delete($v('hidVisitNo').value, tr.cells[0].innerText.trim(), insur);
            if (r.error) { alert(r.error.Message); return; }
            if (r.value == '成功') tr.parentNode.removeChild(tr); else alert(r.value);
        }
        function OpenDiagSel() { window.open('oDoct_DiagSel.aspx', 'DiagSel', 'width=800,height=500,resizable=yes,scrollbars=yes'); return false; }
        // 诊断模板选择（oDoct_DiagSel.aspx closeWin）交回 "序号,编码,名称,拼音码,五笔码,科室,医生|…"：按本次就诊的序号续编后录入
        function SetDiag(s) {
            var no = NextDiagNo(), rows = [], a = s.split('|');
            for (var i = 0; i < a.length; i++) if (a[i] != '') { var f = a[i].split(','); rows.push([no++, f[1], f[2]]); }
            SaveRows(rows);
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hidVisitNo" runat="server" />
        <asp:HiddenField ID="hidHospitalID" runat="server" />
        <asp:HiddenField ID="hidDeptID" runat="server" />
        <asp:HiddenField ID="hidDoctorID" runat="server" />
        <asp:HiddenField ID="hidTempletNo" runat="server" />
        <asp:HiddenField ID="hidInsuranceFeeType" runat="server" />
        <asp:HiddenField ID="h_FeeType" runat="server" />
        科室：<asp:TextBox ID="txtDept" runat="server" />
        医生：<asp:TextBox ID="txtDoctor" runat="server" />
        <br />
        序号：<asp:TextBox ID="txtDiagNo" runat="server" Width="40" />
        编码：<asp:TextBox ID="txtDiagCode" runat="server" />
        诊断：<asp:TextBox ID="txtDiagDesc" runat="server" />
        <input type="button" id="btnNew" value="新增" onclick="NewDiag()" />
        <input type="button" id="btnSave" value="保存" onclick="SaveDiag()" />
        <input type="button" id="btnDiagSel" value="诊断模板" onclick="OpenDiagSel()" />
        <table id="tabDiag">
            <tr><th>序号</th><th>诊断编码</th><th>诊断名称</th><th>科室</th><th>医生</th><th></th><th></th></tr>
            <%= oDoct_DiagRow %>
        </table>
    </form>
</body>
</html>
