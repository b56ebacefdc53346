<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_ConsulApplication" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>会诊申请</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 表单提交给 oDoct_ConsulApplication1.ashx，提示其答复
        function post(f) {
            var x = new XMLHttpRequest(), b = [];
            f.VisitNo = $v('hidVisitNo').value; f.HospitalID = $v('hidHospitalID').value;
            for (var k in f) b.push(k + '=' + encodeURIComponent(f[k]));
            x.open('POST', 'oDoct_ConsulApplication1.ashx', false);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.send(b.join('&'));
            alert(x.responseText);
            return x.responseText.trim() == '操作成功！';
        }
        // 所选会诊科室（及职称；勾选“全科”则不限职称）的医生
        function BindDoctor() {
            var d = $v('ddlRequiredDoctor'), r = Web.oDOCT.oDoct_ConsulApplication.GetWorker_DeptID($v('ddlRequiredDept').value, $v('ck_Dept').checked ? '' : $v('ddlRequiredTitle').value, $v('hidHospitalID').value);
            if (r.error) { alert(r.error.Message); return; }
            d.options.length = 0;
            d.options.add(new Option('请选择', ''));
            for (var i = 0; i < r.value.Rows.length; i++) d.options.add(new Option(r.value.Rows[i].Name, r.value.Rows[i].WorkerID));
        }
        // 隐藏列：8 会诊时间 9 备注 10 会诊科室 11 职称 12 会诊医生
        function cells() { var c = event.target.closest('tr').cells, t = []; for (var i = 0; i < c.length; i++) t.push(c[i].innerText.trim()); return t; }
        // 修改：把该申请载入表单，再提交即替换该科室未会诊的申请
        function Edit() {
            var c = cells();
            $v('ddlRequiredDept').value = c[10]; $v('ddlRequiredTitle').value = c[11];
            BindDoctor();
            $v('ddlRequiredDoctor').value = c[12];
            $v('txtRequiredDate').value = c[3]; $v('txtApplyDate').value = c[4]; $v('txtMemo').value = c[9];
        }
        function DelData() {
            var tr = event.target.closest('tr'), c = cells();
            if (!confirm('确定删除对' + c[0] + '的会诊申请？')) return;
            var r = Web.oDOCT.oDoct_ConsulApplication.oDoctConsultation_Delete($v('hidVisitNo').value, c[10]);
            if (r.error) { alert(r.error.Message); return; }
            if (r.value) tr.parentNode.removeChild(tr); else alert('删除失败！');
        }
        // 提交会诊申请（本页无远程会诊选项：Remote 为 0）
        function Submit() {
            if (!$v('ddlRequiredDept').value) { alert('请选择会诊科室！'); return; }
            if (!$v('txtRequiredDate').value || !$v('txtApplyDate').value) { alert('请填写要求日期和申请日期！'); return; }
            var data = [$v('ddlRequiredDept').value, $v('ddlRequiredTitle').value, $v('ddlRequiredDoctor').value, $v('txtRequiredDate').value, $v('txtApplyDate').value, $v('h_Doctor').value, $v('txtMemo').value].join('|');
            if (post({ Flag: 1, consultationData: data, Remote: 0 })) location.href = location.href;
        }
        // 转出：记下本次就诊的转诊（转出）记录
        function Transfer() {
            if (confirm('确定登记该病人转出？')) post({ Flag: 2, PatientID: $v('h_PaitentID').value, Dept: $v('h_Dept').value, WorkerID: $v('h_Doctor').value, ApplyDate: $v('txtApplyDate').value });
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_Dept" runat="server" />
        <asp:HiddenField ID="h_Doctor" runat="server" />
        <asp:HiddenField ID="h_PaitentID" runat="server" />
        <asp:HiddenField ID="hidVisitNo" runat="server" />
        <asp:HiddenField ID="hidHospitalID" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="会诊科室：" /><asp:DropDownList ID="ddlRequiredDept" runat="server" onchange="BindDoctor()" />
        <asp:CheckBox ID="ck_Dept" runat="server" onclick="BindDoctor()" /><asp:Label ID="Label7" runat="server" Text="全科" />
        <asp:Label ID="Label2" runat="server" Text="职称：" /><asp:DropDownList ID="ddlRequiredTitle" runat="server" onchange="BindDoctor()" />
        <asp:Label ID="Label3" runat="server" Text="会诊医生：" /><asp:DropDownList ID="ddlRequiredDoctor" runat="server" />
        <asp:Label ID="Label4" runat="server" Text="要求日期：" /><asp:TextBox ID="txtRequiredDate" runat="server" /><asp:Label ID="Label11" runat="server" Text="*" />
        <asp:Label ID="Label5" runat="server" Text="申请日期：" /><asp:TextBox ID="txtApplyDate" runat="server" /><asp:Label ID="Label12" runat="server" Text="*" />
        <asp:Label ID="Label6" runat="server" Text="备注：" /><asp:TextBox ID="txtMemo" runat="server" TextMode="MultiLine" />
        <input type="button" id="btnSubmit" value="提交申请" onclick="Submit()" />
        <input type="button" id="btnTransfer" value="转出" onclick="Transfer()" />
        <asp:Label ID="Label10" runat="server" Text="会诊申请记录" />
        <table id="tbConsultation">
            <tr><th>会诊科室</th><th>职称</th><th>会诊医生</th><th>要求日期</th><th>申请日期</th><th>会诊意见</th><th>会诊医生</th><th>会诊状态</th><th></th><th></th></tr>
            <%= strConsultation %>
        </table>
    </form>
</body>
</html>
