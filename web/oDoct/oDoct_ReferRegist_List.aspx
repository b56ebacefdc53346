<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_ReferRegist_List" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>转诊记录</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 修改：能删除的行（病人未就诊）带“修改”，在转诊查询的窗口打开转诊登记修改，保存后回到转诊查询重新列出
        function Change(a) { parent.location.href = 'oDoct_ReferralRegistration.aspx?do=RegistReferSearch&VisitNo=' + encodeURIComponent(a.closest('tr').cells[2].innerText.trim()); return false; }
        window.addEventListener('load', function () {
            document.querySelectorAll('#sgv1 input[name$=btnDel]').forEach(function (b) { b.insertAdjacentHTML('afterend', '<a href="#" onclick="return Change(this)">修改</a>'); });
        });
        // 刷新：以 Get_DataTable 重列已接收的转诊（科室、医生为编码）；服务器列出过的行保留其删除按钮
        function Refresh() {
            var r = Web.oDOCT.oDoct_ReferRegist_List.Get_DataTable();
            if (r.error) { alert(r.error.Message); return; }
            var t = $v('sgv1'), del = {};
            if (!t) {
                t = document.createElement('table'); t.id = 'sgv1'; t.border = 1;
                t.insertRow(-1).innerHTML = '<th></th><th>姓名</th><th>就诊号</th><th>转出医院</th><th>转出医生</th><th>转诊目的</th><th>转出日期</th><th>诊断</th><th>科室</th><th>医生</th><th>接收医院</th><th>接收日期</th><th>接收状态</th>';
                $v('form1').appendChild(t);
            }
            while (t.rows.length > 1) { var c = t.rows[1].cells; if (c.length > 2) del[c[2].innerText.trim()] = c[0].innerHTML; t.deleteRow(1); }
            var f = ['PatientName', 'VisitNo', 'TransferHospital', 'TransferDoctor', 'TransferAim', 'TransferDate', 'DiagDesc', 'RegistDept', 'RegistDoctor', 'ReceiveHospital', 'ReceiveDate'];
            for (var i = 0; i < r.value.Rows.length; i++) {
                var d = r.value.Rows[i], tr = t.insertRow(-1);
                tr.insertCell(-1).innerHTML = del[d.VisitNo] || '';
                for (var j = 0; j < f.length; j++) tr.insertCell(-1).innerText = d[f[j]] == null ? '' : String(d[f[j]]).replace(/^(\d{4}-\d\d-\d\d)T00:00:00$/, '$1');
                tr.insertCell(-1).innerText = d.ReceiveFlag == 1 ? '已接收' : '未接收';
            }
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lab_Msg" runat="server" />
        <input type="button" id="btnRefresh" value="刷新" onclick="Refresh()" />
        <yyc:SmartGridView ID="sgv1" runat="server" AutoGenerateColumns="false" AllowSorting="true" AllowPaging="true" PageSize="20"
            OnSorting="sgv1_Sorting" OnPageIndexChanging="sgv1_PageIndexChanging" OnRowDataBound="sgv1_RowDataBound1">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:ImageButton ID="btnDel" runat="server" AlternateText="删除" CommandArgument='<%# Container.DataItemIndex %>' OnCommand="btnDel_Command" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="PatientName" HeaderText="姓名" SortExpression="PatientName" />
                <asp:BoundField DataField="VisitNo" HeaderText="就诊号" SortExpression="VisitNo" />
                <asp:BoundField DataField="TransferHospital" HeaderText="转出医院" />
                <asp:BoundField DataField="TransferDoctor" HeaderText="转出医生" />
                <asp:BoundField DataField="TransferAim" HeaderText="转诊目的" />
                <asp:BoundField DataField="TransferDate" HeaderText="转出日期" SortExpression="TransferDate" />
                <asp:BoundField DataField="DiagDesc" HeaderText="诊断" />
                <asp:BoundField DataField="DeptName" HeaderText="科室" />
                <asp:BoundField DataField="doctor" HeaderText="医生" />
                <asp:BoundField DataField="ReceiveHospital" HeaderText="接收医院" />
                <asp:BoundField DataField="ReceiveDate" HeaderText="接收日期" />
                <asp:BoundField DataField="ReceiveFlag" HeaderText="接收状态" />
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
