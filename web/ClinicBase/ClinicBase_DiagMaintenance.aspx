<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.ClinicBase.ClinicBase_DiagMaintenance" EnableEventValidation="false" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>诊断模板维护</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 明细行（首行为表头），序号按次序重编
        function detailRows() { return $v('tabDetail').rows; }
        function renumber() { for (var i = 1; i < detailRows().length; i++) detailRows()[i].cells[0].innerText = i; }
        function addRow(text, code) {
            var tr = $v('tabDetail').insertRow(-1);
            tr.align = 'center';
            tr.innerHTML = '<td></td><td></td><td></td><td><label dir="ltr"><img src="../Image/Gridbutton/dot_6.gif" style="cursor:hand" onclick="Edit();"/></label></td>'
                + '<td><label dir="ltr2"><img src="../Image/Gridbutton/delete.gif" style="cursor:hand" onclick="delRow(event.srcElement.parentElement.parentElement.parentElement.rowIndex);"/></label></td>';
            tr.cells[1].innerText = text; tr.cells[2].innerText = code;
            renumber();
        }
        // 首次打开时带来的诊断 "序号,编码,名称|…" 列为明细
        function FillTab(all_tabData) {
            var a = all_tabData.split('|');
            for (var i = 0; i < a.length; i++) if (a[i] != '') { var f = a[i].split(','); addRow(f[2] || '', f[1] || ''); }
        }
        // 修改：行载入输入框并移出明细，改好后“添加”放回
        function Edit() {
            var tr = event.target.closest('tr');
            $v('txtDiagText').value = tr.cells[1].innerText; $v('txtDiagCode').value = tr.cells[2].innerText;
            delRow(tr.rowIndex);
        }
        function delRow(rowIndex) { $v('tabDetail').deleteRow(rowIndex); renumber(); }
        function AddDiag() {
            var t = $v('txtDiagText').value.trim(), c = $v('txtDiagCode').value.trim();
            if (t == '') { alert('请输入诊断名称'); return false; }
            if (/[,|]/.test(t + c)) { alert('诊断中不能含有逗号或竖线'); return false; }
            addRow(t, c);
            $v('txtDiagText').value = ''; $v('txtDiagCode').value = '';
            return false;
        }
        // 保存模板：模板号空为新增；个人模板记科室与医生，科室模板只记科室，全院模板皆空
        function SaveTemplet() {
            var d = [];
            for (var i = 1; i < detailRows().length; i++) { var c = detailRows()[i].cells; d.push([i, c[2].innerText, c[1].innerText].join(',')); }
            if ($v('txtTempletText').value.trim() == '') { alert('请输入模板名称'); return false; }
            if (d.length == 0) { alert('请添加诊断'); return false; }
            var f = { TempletNo: $v('hidTempletNo').value, TempletText: $v('txtTempletText').value.trim(),
                Dept: $v('rbtnAll').checked ? '' : $v('hidDept').value, Doctor: $v('rbtnPer').checked ? $v('hidDoctor').value : '',
                PhoneticCode: $v('hidPhoneticCode').value, WangCode: $v('hidWangCode').value, HospitalID: $v('hidHospitalID').value, templetDetail: d.join('|') };
            var x = new XMLHttpRequest(), b = [];
            for (var k in f) b.push(k + '=' + encodeURIComponent(f[k]));
            x.open('POST', 'ClinicBase_DiagMaintenance1.ashx', false);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.send(b.join('&'));
            alert(x.responseText.split('$')[0]);
            if (x.responseText.indexOf('操作成功') >= 0) location.href = location.pathname;
            return false;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="hidDept" runat="server" />
        <asp:HiddenField ID="hidDoctor" runat="server" />
        <asp:HiddenField ID="hidHospitalID" runat="server" />
        <asp:HiddenField ID="hidTempletNo" runat="server" />
        <asp:HiddenField ID="hidFlag" runat="server" />
        <asp:HiddenField ID="hidPhoneticCode" runat="server" />
        <asp:HiddenField ID="hidWangCode" runat="server" />
        模板名称：<asp:TextBox ID="txtTempletText" runat="server" />
        <asp:RadioButton ID="rbtnPer" runat="server" GroupName="Scope" Text="个人" />
        <asp:RadioButton ID="rbtnDept" runat="server" GroupName="Scope" Text="科室" />
        <asp:RadioButton ID="rbtnAll" runat="server" GroupName="Scope" Text="全院" />
        <asp:Button ID="btnsSearches" runat="server" Text="查询" OnClick="btnsSearches_Click" />
        <yyc:SmartGridView ID="gvInfo" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="15" OnRowCommand="gvInfo_RowCommand" OnPageIndexChanging="gvInfo_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="TempletNo" HeaderText="模板号" />
                <asp:BoundField DataField="TempletText" HeaderText="模板名称" />
                <asp:BoundField DataField="DeptName" HeaderText="科室" />
                <asp:BoundField DataField="Name" HeaderText="医生" />
                <asp:TemplateField><ItemTemplate><asp:LinkButton ID="lbtnEdit" runat="server" Text="编辑" CommandName="EditData" CommandArgument='<%# Eval("TempletNo") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField><ItemTemplate><asp:LinkButton ID="lbtnDel" runat="server" Text="删除" CommandName="DelData" CommandArgument='<%# Eval("TempletNo") %>' /></ItemTemplate></asp:TemplateField>
            </Columns>
        </yyc:SmartGridView>
        诊断名称：<asp:TextBox ID="txtDiagText" runat="server" />
        诊断编码：<asp:TextBox ID="txtDiagCode" runat="server" />
        <input type="button" id="btnAddDiag" value="添加" onclick="AddDiag()" />
        <input type="button" id="btnSaveTemplet" value="保存模板" onclick="SaveTemplet()" />
        <table id="tabDetail">
            <tr><th>序号</th><th>诊断名称</th><th>诊断编码</th><th></th><th></th></tr>
            <%= templetDetailRow %>
        </table>
    </form>
</body>
</html>
