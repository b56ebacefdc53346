<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Visit_Templet_Admin" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>就诊模板维护</title>
    <script type="text/javascript">
        // 选中诊断：记下诊断编码
        function DiagSelected(s, e) { document.getElementById('hid_DiagnosisCode').value = e.get_value(); }
        function $v(id) { return document.getElementById(id); }
        function rows() { return $v('tbDetail').tBodies[0].rows; }
        function post(act) {
            var f = { ActMothed: act, oDoct_TempletNo: act == 'Add' ? $v('hidTempletNo').value : $v('hidTempletNoUpOrDelData').value,
                hospitalID: $v('hidHospitalID').value, Dept: $v('hidDeptCode').value, Doctor: $v('hidAccountID').value, AddAct: $v('CheckAct').value,
                oDoc_templet_Master: [$v('txtTempletMx').value, $v('hid_DiagnosisCode').value || $v('txtClinic').value, $v('txtPhonecticCode').value, $v('txtWangCode').value].join('|') };
            var d = [];
            // 序号按行的次序重编：改动、删除过的行号会重复
            for (var i = 0; i < rows().length; i++) { var c = rows()[i].cells; d.push([i + 1, c[1].innerText, rows()[i].getAttribute('submitData'), c[2].innerText, c[3].innerText].join('|')); }
            if (act != 'Delete') f.data = d.join('^');
            var x = new XMLHttpRequest(), b = [];
            for (var k in f) b.push(k + '=' + encodeURIComponent(f[k]));
            x.open('POST', 'oDoct_Templet_Admin.ashx', false);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.send(b.join('&'));
            alert(x.responseText.split('$')[0]);
            if (x.responseText.indexOf('成功') >= 0) location.href = location.pathname;
            return false;
        }
        function Insert_Visit_Templet() { return post($v('hid_AddOrUpdate').value); }
        function Delete_Visit_Templet() { if (confirm('确定删除此模板？')) post('Delete'); }
        function AddtextToHidAct(v) { $v('CheckAct').value = v; $v('rd' + v).checked = true; }
        function Edit_Sub_No() { $v('hidTempletSubNo').value = rows().length + 1; }
        function AddData() {
            var s = $v('DrpZCClass'), tr = $v('tbDetail').tBodies[0].insertRow(-1), no = rows().length;
            tr.setAttribute('submitData', s.value);
            tr.innerHTML = '<td>' + no + '</td><td>' + s.options[s.selectedIndex].text + '</td><td>' + $v('txtZCTempletNo').value + '</td><td><span>' + $v('txtZCTempletMx').value + '</span></td><td><label onclick="DeleteTable()">删除</label></td><td></td>';
            Edit_Sub_No();
            return false;
        }
        function DeleteTable() { var tr = event.target.closest('tr'); tr.parentNode.removeChild(tr); }
        function Edit() { var tr = event.target.closest('tr'), c = tr.cells; $v('DrpZCClass').value = tr.getAttribute('submitData'); $v('txtZCTempletNo').value = c[2].innerText; $v('txtZCTempletMx').value = c[3].innerText; DeleteTable(); }
        // 点击模板行：在 tbDetail 中列出该模板的组套（GetData_Detail）
        function TR_ondblclick(f) {
            var r = Web.oDOCT.oDoct_Visit_Templet_Admin.GetData_Detail(event.target.closest('tr').cells[0].innerText, $v('hidHospitalID').value);
            if (r.error) { alert(r.error.Message); return; }
            var b = $v('tbDetail').tBodies[0], t = r.value.Rows;
            b.innerHTML = '';
            for (var i = 0; i < t.length; i++) {
                var tr = b.insertRow(-1);
                tr.setAttribute('submitData', t[i].STSClass);
                tr.innerHTML = '<td>' + t[i].TSNo + '</td><td>' + t[i].TSClass + '</td><td>' + t[i].TSTempletNo + '</td><td><span>' + t[i].TempletName + '</span></td>'
                    + '<td><label><img onclick="DeleteTable()" alt="点击删除此行信息" src="../Image/Gridbutton/delete.gif" /></label></td><td><label><img onclick="Edit()" alt="点击修改此行信息" src="../Image/Gridbutton/dot_6.gif" /></label></td>';
            }
        }
    </script>
</head>
<body>
    <form id="mainForm" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:Panel ID="PanelMain" runat="server">
            <yyc:SmartGridView ID="GriDViewVisitTemplet" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
                OnPageIndexChanging="GriDViewVisitTemplet_PageIndexChanging" OnRowDataBound="GriDViewVisitTemplet_RowDataBound">
                <Columns>
                    <asp:BoundField DataField="TempletNo" HeaderText="模板号" />
                    <asp:BoundField DataField="TempletName" HeaderText="模板名称" />
                    <asp:BoundField DataField="DiagCode" HeaderText="诊断编码" />
                    <asp:BoundField DataField="DiagName" HeaderText="诊断" />
                    <asp:BoundField DataField="DeptName" HeaderText="科室" />
                    <asp:BoundField DataField="DoctorName" HeaderText="医生" />
                    <asp:BoundField DataField="PhoneticCode" HeaderText="拼音码" />
                    <asp:BoundField DataField="WangCode" HeaderText="五笔码" />
                    <asp:TemplateField HeaderText="修改"><ItemTemplate><asp:ImageButton ID="ImgBEdit" runat="server" AlternateText="修改" CommandArgument='<%# Eval("TempletNo") %>' OnCommand="ImgBEdit_Command" /></ItemTemplate></asp:TemplateField>
                    <asp:TemplateField HeaderText="删除"><ItemTemplate><asp:ImageButton ID="ImgBDel" runat="server" AlternateText="删除" CommandArgument='<%# Eval("TempletNo") %>' OnCommand="ImgBDel_Command" /></ItemTemplate></asp:TemplateField>
                </Columns>
            </yyc:SmartGridView>
        </asp:Panel>
        模板名称：<asp:TextBox ID="txtTempletMx" runat="server" />
        诊断：<asp:TextBox ID="txtClinic" runat="server" oninput="$v('hid_DiagnosisCode').value = ''" />
        <cc1:AutoCompleteExtender ID="acName_DruName" runat="server" TargetControlID="txtClinic" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetDiagnosis" MinimumPrefixLength="1" OnClientItemSelected="DiagSelected" />
        <asp:Button ID="btnReset" runat="server" Text="重置" OnClick="btnReset_Click" />
        <asp:Button ID="btnQuery" runat="server" Text="查询" OnClick="btnQuery_Click" />
        <asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" />
        拼音码：<asp:TextBox ID="txtPhonecticCode" runat="server" />
        五笔码：<asp:TextBox ID="txtWangCode" runat="server" />
        范围：<input type="radio" id="rdPerson" name="rdAct" onclick="AddtextToHidAct('Person')" />个人
        <input type="radio" id="rdDept" name="rdAct" onclick="AddtextToHidAct('Dept')" />科室
        <input type="radio" id="rdALL" name="rdAct" onclick="AddtextToHidAct('ALL')" />全院
        <br />
        组套类别：<asp:DropDownList ID="DrpZCClass" runat="server" onchange="if (this.value) window.open('oDoct_Visit_TempletZCMX.aspx?OrderClass=' + this.value, 'ZCMX', 'width=600,height=400')" />
        组套名称：<asp:TextBox ID="txtZCTempletMx" runat="server" />
        组套号：<asp:TextBox ID="txtZCTempletNo" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="添加组套" OnClick="btnAdd_Click" />
        <table id="tbDetail"><thead><tr><th>序号</th><th>类别</th><th>组套号</th><th>组套名称</th><th></th><th></th></tr></thead>
            <tbody><%= strTempRow %></tbody></table>
        <asp:HiddenField ID="hidPhonecticCode" runat="server" />
        <asp:HiddenField ID="hidWangCode" runat="server" />
        <asp:HiddenField ID="hidTempletNo" runat="server" />
        <asp:HiddenField ID="hidTempletSubNo" runat="server" />
        <asp:HiddenField ID="hidHospitalID" runat="server" />
        <asp:HiddenField ID="hidAccountID" runat="server" />
        <asp:HiddenField ID="hidDeptCode" runat="server" />
        <asp:HiddenField ID="CheckAct" runat="server" />
        <asp:HiddenField ID="hidTempletNoUpOrDelData" runat="server" />
        <asp:HiddenField ID="hidPageIndex" runat="server" />
        <asp:HiddenField ID="hid_AddOrUpdate" runat="server" />
        <asp:HiddenField ID="hid_DiagnosisCode" runat="server" />
        <asp:HiddenField ID="hid_ItemNo" runat="server" />
    </form>
</body>
</html>
