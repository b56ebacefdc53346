<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_VisitSymptom" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>主诉</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 就诊号、病人ID 由地址栏参数带来
        window.onload = function () {
            var q = new URLSearchParams(location.search);
            $v('hid_VisitNo').value = q.get('VisitNo') || ''; $v('hid_Patientid').value = q.get('PatientID') || '';
        };
        // 添加（Add）、修改（Update）、删除（Delete）本次就诊序号为 txtSerialNo 的主诉
        function Symptom(flag) {
            if ($v('hid_VisitNo').value == '') { alert('没有就诊号'); return false; }
            if (flag != 'Delete' && $v('txtSymptomName').value.trim() == '') { alert('请输入症状'); return false; }
            if (flag == 'Delete' && !confirm('确定删除序号为 ' + $v('txtSerialNo').value + ' 的主诉？')) return false;
            var f = { Flag: flag, PatientID: $v('hid_Patientid').value, VisitNo: $v('hid_VisitNo').value, serialno: $v('txtSerialNo').value.trim(),
                SymptomID: $v('hid_SymptomID').value, SymptomName: $v('txtSymptomName').value.trim(), SymptomDesc: $v('txtSymptomDesc').value.trim(),
                Dept: $v('hid_deptid').value, OperatorNo: $v('hid_Operator').value, HospitalID: $v('hid_Hospitalid').value };
            var x = new XMLHttpRequest(), b = [];
            for (var k in f) b.push(k + '=' + encodeURIComponent(f[k]));
            x.open('POST', 'oDoct_VisitSymptom_Add.ashx', false);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.send(b.join('&'));
            alert(x.responseText.split('$')[0]);
            return false;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hid_VisitNo" runat="server" />
        <asp:HiddenField ID="hid_Patientid" runat="server" />
        <asp:HiddenField ID="hid_Hospitalid" runat="server" />
        <asp:HiddenField ID="hid_Operator" runat="server" />
        <asp:HiddenField ID="hid_deptid" runat="server" />
        <asp:HiddenField ID="hid_SymptomID" runat="server" />
        序号：<input type="text" id="txtSerialNo" size="4" />
        症状：<input type="text" id="txtSymptomName" />
        描述：<input type="text" id="txtSymptomDesc" size="60" />
        <input type="button" id="btnAdd" value="添加" onclick="Symptom('Add')" />
        <input type="button" id="btnUpdate" value="修改" onclick="Symptom('Update')" />
        <input type="button" id="btnDelete" value="删除" onclick="Symptom('Delete')" />
    </form>
</body>
</html>
