<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_ConsulOperate" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>会诊回复</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 回复该行的会诊（隐藏列 8 就诊号、9 会诊科室）：先提醒借出未还的病历，再提交给 oDoct_ConsulOperate.ashx
        function Revert() {
            var c = event.target.closest('tr').cells, doctor = $v('ddlRequiredDoctor').value, h = $v('hidHospitalID').value, visitNo = c[8].innerText.trim();
            var flag = $v('rbtnAgree').checked ? '1' : $v('rbtnNoAgree').checked ? '2' : $v('rbtnPonder').checked ? '3' : '';
            if (!doctor) { alert('请选择会诊医生！'); return; }
            if (!flag) { alert('请选择会诊意见！'); return; }
            var m = Web.oDOCT.oDoct_ConsulOperate.GetUsedMrFile(h, doctor, visitNo);
            if (m.error) { alert(m.error.Message); return; }
            if (m.value) alert('您借出的病历 ' + m.value + ' 尚未归还，请及时归还！');
            var f = { VisitNo: visitNo, RequiredDept: c[9].innerText.trim(), RequiredDoctor: doctor, ConsultRspFlag: flag, Memo: $v('txtMemo').value, HospitalID: h }, x = new XMLHttpRequest(), b = [];
            for (var k in f) b.push(k + '=' + encodeURIComponent(f[k]));
            x.open('POST', 'oDoct_ConsulOperate.ashx', false);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.send(b.join('&'));
            alert(x.responseText);
            location.href = location.href;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tbConsultation">
            <tr><th>会诊科室</th><th>职称</th><th>申请日期</th><th>会诊意见</th><th>会诊医生</th><th>会诊状态</th><th>会诊时间</th><th>备注</th><th></th></tr>
            <%= strConsultation %>
        </table>
        <asp:Label ID="Label1" runat="server" Text="会诊医生：" /><asp:DropDownList ID="ddlRequiredDoctor" runat="server" />
        <asp:Label ID="Label12" runat="server" Text="*" />
        <asp:Label ID="Label2" runat="server" Text="会诊意见：" />
        <asp:RadioButton ID="rbtnAgree" runat="server" GroupName="Rsp" Text="同意" />
        <asp:RadioButton ID="rbtnNoAgree" runat="server" GroupName="Rsp" Text="不同意" />
        <asp:RadioButton ID="rbtnPonder" runat="server" GroupName="Rsp" Text="考虑" />
        <asp:Label ID="Label4" runat="server" Text="备注：" /><asp:Label ID="label3" runat="server" Text="" />
        <asp:TextBox ID="txtMemo" runat="server" TextMode="MultiLine" />
        <asp:HiddenField ID="hidHospitalID" runat="server" />
    </form>
</body>
</html>
