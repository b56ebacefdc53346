<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_VisitExtenData" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>就诊扩展信息</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 添加发热登记：就诊号、病人ID 由地址栏参数带来，医院与操作员为登录者
        function AddExtenData() {
            var q = new URLSearchParams(location.search);
            var f = { Flag: 'Add', PatientID: q.get('PatientID') || '', VisitNo: q.get('VisitNo') || '', HeatStartDate: $v('txt_TimeStart').value.trim(),
                VisitHeat: $v('txtVisitHeat').value.trim(), LaxDesc: $v('txtLaxDesc').value.trim(), ContactDesc: $v('txtContactDesc').value.trim(),
                Memo: $v('txtMemo').value.trim(), OperatorNo: $v('hidOperatorNo').value, HospitalID: $v('hidHospitalID').value };
            if (f.VisitNo == '') { alert('没有就诊号'); return false; }
            var x = new XMLHttpRequest(), b = [];
            for (var k in f) b.push(k + '=' + encodeURIComponent(f[k]));
            x.open('POST', 'oDoct_VisitExtenData_Add.ashx', false);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.send(b.join('&'));
            alert(x.responseText.split('$')[0]);
            return false;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <input type="hidden" id="hidHospitalID" value="<%: Session["HospitalID"] %>" />
        <input type="hidden" id="hidOperatorNo" value="<%: Session["WorkerID"] %>" />
        发热开始时间：<asp:TextBox ID="txt_TimeStart" runat="server" />
        体温：<input type="text" id="txtVisitHeat" size="5" />
        排便：<input type="text" id="txtLaxDesc" />
        接触史：<input type="text" id="txtContactDesc" />
        备注：<input type="text" id="txtMemo" />
        <asp:Button ID="btn_Add" runat="server" Text="添加" OnClientClick="return AddExtenData();" />
    </form>
</body>
</html>
