<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Clinic_Templet_Admin" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>诊疗项目模板维护</title>
    <script type="text/javascript">
        // 选中诊断：记下诊断编码
        function DiagSelected(s, e) { document.getElementById('hid_DiagnosisCode').value = e.get_value(); }
        // 选中诊疗项目（类别,代码,规格,单位）
        function ItemSelected(s, e) {
            var v = e.get_value().split(',');
            document.getElementById('DrpSubClass').value = v[0]; document.getElementById('hidItemClass').value = v[0]; document.getElementById('hidItemCode').value = v[1];
            document.getElementById('hidItemName').value = s.value; document.getElementById('hid_Specification').value = v[2]; document.getElementById('hid_Unit').value = v[3];
        }
        function $v(id) { return document.getElementById(id); }
        function nz(v) { return v == null ? '' : String(v); }
        function rows() { return $v('tabTemplet').rows; }
        // 明细行，与服务端 Get_ClinicTemplet_Detail 的行相同；d 的字段名同 GetData_Detail 的列
        function AddRow(d) {
            var tr = $v('tabTemplet').insertRow(-1), c = [d.ItemNo, d.ItemclassName, d.ItemCode, d.ItemCodeName, d.Specification, d.Unit];
            tr.setAttribute('submitData', [d.ItemClass, d.Specification, d.Unit, d.ItemNo].map(nz).join(','));
            for (var i = 0; i < c.length; i++) tr.insertCell(-1).innerText = nz(c[i]);
            tr.insertCell(-1).innerHTML = "<label><img onclick='DeleteTable()' alt='点击删除此行信息' src='../Image/Gridbutton/delete.gif' /></label>";
            tr.insertCell(-1).innerHTML = "<label><img onclick='Edit()' alt='点击修改此行信息' src='../Image/Gridbutton/dot_6.gif' /></label>";
        }
        function DeleteTable() { var tr = event.target.closest('tr'); tr.parentNode.removeChild(tr); }
        // 把一行装回输入框（改后再“添加”），并从表中移去
        function Edit() {
            var tr = event.target.closest('tr'), c = tr.cells, s = tr.getAttribute('submitData').split(',');
            var f = { DrpSubClass: s[0], hidItemClass: s[0], txtYZ: c[3].innerText, hidItemName: c[3].innerText, hidItemCode: c[2].innerText, hid_Specification: s[1], hid_Unit: s[2], hid_ItemNo: s[3] };
            for (var k in f) $v(k).value = f[k];
            DeleteTable();
        }
        // 添加选定的诊疗项目（hidItemCode 等由项目选择或 Edit() 填入）
        function AddData() {
            if (!$v('hidItemCode').value) { alert('请选择诊疗项目！'); return false; }
            var n = 0, s = $v('DrpSubClass');
            for (var i = 0; i < rows().length; i++) n = Math.max(n, parseInt(rows()[i].cells[0].innerText, 10) || 0);
            AddRow({ ItemNo: $v('hid_ItemNo').value || n + 1, ItemClass: s.value || $v('hidItemClass').value, ItemclassName: s.value ? s.options[s.selectedIndex].text : '',
                ItemCode: $v('hidItemCode').value, ItemCodeName: $v('txtYZ').value || $v('hidItemName').value, Specification: $v('hid_Specification').value, Unit: $v('hid_Unit').value });
            ['txtYZ', 'hidItemCode', 'hidItemName', 'hidItemClass', 'hid_ItemNo', 'hid_Specification', 'hid_Unit'].forEach(function (id) { $v(id).value = ''; });
            return false;
        }
        // 频次 → 每次数、间隔、间隔单位
        function HZ() {
            var r = Web.oDOCT.oDoct_Clinic_Templet_Admin.Get_Data_HZ($v('DrpHZ').value);
            if (r.error) { alert(r.error.Message); return; }
            var t = r.value.Rows[0] || {};
            $v('HidFreqCounter').value = nz(t.FreqCounter); $v('HidFreqInterval').value = nz(t.FreqInterval); $v('HidFreqIntervalUnit').value = nz(t.FreqIntervalUnit);
        }
        // 提交 oDoct_ClinicTemplet_Admin.ashx；范围未定时为个人模板
        function post(act) {
            var scope = $v('CheckAct').value, mz = $v('chkMZ').checked, jy = $v('chkJY').checked;
            var f = { ActMothed: act, oDoct_TempletNo: act == 'Add' ? $v('hidTempletNo').value : $v('hidTempletNoUpOrDelData').value, hospitalID: $v('hidHospitalID').value,
                Dept: scope == 'Dept' ? $v('hidDeptCode').value : '', Doctor: scope == 'Dept' || scope == 'ALL' ? '' : $v('hidAccountID').value };
            if (act != 'Delete') {
                f.oDoc_templet_Master = [$v('txtTempletName').value, $v('DrpClass').value, $v('hid_DiagnosisCode').value || $v('txtClinic').value,
                    mz && jy ? 2 : mz ? 1 : jy ? 3 : '', $v('txtListNo').value, $v('txtPhonecticCode').value, $v('txtWangCode').value].join(',');
                var d = [];
                for (var i = 0; i < rows().length; i++) {
                    var c = rows()[i].cells, s = rows()[i].getAttribute('submitData').split(',');
                    d.push([c[0].innerText, s[0], c[2].innerText, s[1], s[2]].join(','));
                }
                f.data = d.join('|');
            }
            var x = new XMLHttpRequest(), b = [];
            for (var k in f) b.push(k + '=' + encodeURIComponent(f[k]));
            x.open('POST', 'oDoct_ClinicTemplet_Admin.ashx', false);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.send(b.join('&'));
            alert(x.responseText.split('$')[0]);
            if (x.responseText.indexOf('成功') >= 0) location.href = location.pathname + location.search;
            return false;
        }
        function Delete_Visit_Templet() { if (confirm('确定删除此模板？')) post('Delete'); }
        // 点击模板行：读入模板主表与明细；'1' 为修改此模板
        function TR_ondblclick(f) {
            var no = event.target.closest('tr').cells[0].innerText, h = $v('hidHospitalID').value;
            var m = Web.oDOCT.oDoct_Clinic_Templet_Admin.GetData_Master(no, h), d = Web.oDOCT.oDoct_Clinic_Templet_Admin.GetData_Detail(no, h);
            if (m.error || d.error) { alert((m.error || d.error).Message); return; }
            var r = m.value.Rows[0];
            if (!r) return;
            $v('txtTempletName').value = r.TempletName; $v('DrpClass').value = nz(r.ItemClass); $v('txtClinic').value = nz(r.DiagName); $v('hid_DiagnosisCode').value = nz(r.DiagCode);
            $v('txtListNo').value = nz(r.ListNo); $v('txtPhonecticCode').value = nz(r.PhoneticCode); $v('txtWangCode').value = nz(r.WangCode);
            $v('chkMZ').checked = r.OutInFlag == 1 || r.OutInFlag == 2; $v('chkJY').checked = r.OutInFlag == 2 || r.OutInFlag == 3;
            $v('CheckAct').value = r.DeptCode ? 'Dept' : r.Doctor ? 'Person' : 'ALL';
            $v('hidTempletNoUpOrDelData').value = no;
            if (f == '1') $v('hid_AddOrUpdate').value = 'Update';
            $v('tabTemplet').innerHTML = '';
            d.value.Rows.forEach(AddRow);
        }
    </script>
</head>
<body>
    <form id="mainForm" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:Panel ID="PanelMain" runat="server">
        类别：<asp:DropDownList ID="DrpClass" runat="server" />
        模板名称：<asp:TextBox ID="txtTempletName" runat="server" />
        <asp:CheckBox ID="CheckClinic" runat="server" Text="诊断" /><asp:TextBox ID="txtClinic" runat="server" oninput="$v('hid_DiagnosisCode').value = ''" />
        <cc1:AutoCompleteExtender ID="acName_Diag" runat="server" TargetControlID="txtClinic" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetDiagnosis" MinimumPrefixLength="1" OnClientItemSelected="DiagSelected" />
        <asp:CheckBox ID="chkMZ" runat="server" Text="门诊" /><asp:CheckBox ID="chkJY" runat="server" Text="住院" />
        排序号：<asp:TextBox ID="txtListNo" runat="server" />
        拼音码：<asp:TextBox ID="txtPhonecticCode" runat="server" />
        五笔码：<asp:TextBox ID="txtWangCode" runat="server" />
        <asp:Button ID="btnQuery" runat="server" Text="查询" OnClick="btnQuery_Click" />
        <asp:Button ID="btnReset" runat="server" Text="重置" OnClick="btnReset_Click" />
        <asp:Button ID="btnSave" runat="server" Text="保存" OnClientClick="return post($v('hid_AddOrUpdate').value)" />
        <br />
        子类：<asp:DropDownList ID="DrpSubClass" runat="server" />
        项目：<asp:TextBox ID="txtYZ" runat="server" />
        <cc1:AutoCompleteExtender ID="acName_Item" runat="server" TargetControlID="txtYZ" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetClinicItem" MinimumPrefixLength="1" OnClientItemSelected="ItemSelected" />
        数量：<asp:TextBox ID="txtStartLian" runat="server" />
        <asp:DropDownList ID="DrpYYFunction" runat="server" />
        <asp:DropDownList ID="DrpJLUnit" runat="server" />
        时长：<asp:TextBox ID="txtStartTime" runat="server" />
        <asp:DropDownList ID="DrpTimeUnit" runat="server" />
        <asp:DropDownList ID="DrpHZ" runat="server" onchange="HZ()" />
        付数：<asp:TextBox ID="txtFU" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="添加" OnClick="btnAdd_Click" OnClientClick="return AddData()" />
        <table id="tabTemplet"></table>
        <yyc:SmartGridView ID="GriDViewClinicTemplet" runat="server" AutoGenerateColumns="false" OnRowDataBound="GriDViewVisitTemplet_RowDataBound">
            <Columns>
                <asp:BoundField DataField="TempletNo" HeaderText="模板号" />
                <asp:BoundField DataField="TempletName" HeaderText="模板名称" />
                <asp:BoundField DataField="ClassName" HeaderText="类别" />
                <asp:BoundField DataField="DiagName" HeaderText="诊断" />
                <asp:BoundField DataField="DeptCode" HeaderText="科室" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:ImageButton ID="ImgBDel" runat="server" AlternateText="删除" CommandArgument='<%# Eval("TempletNo") %>' OnCommand="ImgBDel_Command" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField><ItemTemplate>修改</ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Doctor" HeaderText="医生" />
            </Columns>
        </yyc:SmartGridView>
        </asp:Panel>
        <asp:HiddenField ID="hidPhonecticCode" runat="server" />
        <asp:HiddenField ID="hidWangCode" runat="server" />
        <asp:HiddenField ID="hidTempletNo" runat="server" />
        <asp:HiddenField ID="hidTempletSubNo" runat="server" />
        <asp:HiddenField ID="hidHospitalID" runat="server" />
        <asp:HiddenField ID="hidAccountID" runat="server" />
        <asp:HiddenField ID="hidDeptCode" runat="server" />
        <asp:HiddenField ID="CheckAct" runat="server" />
        <asp:HiddenField ID="hidTempletNoUpOrDelData" runat="server" />
        <asp:HiddenField ID="hidItemName" runat="server" />
        <asp:HiddenField ID="hidItemCode" runat="server" />
        <asp:HiddenField ID="hidItemClass" runat="server" />
        <asp:HiddenField ID="hidPageIndex" runat="server" />
        <asp:HiddenField ID="hid_AddOrUpdate" runat="server" />
        <asp:HiddenField ID="hid_DiagnosisCode" runat="server" />
        <asp:HiddenField ID="hid_ItemNo" runat="server" />
        <asp:HiddenField ID="hid_Specification" runat="server" />
        <asp:HiddenField ID="hid_Unit" runat="server" />
        <asp:HiddenField ID="hid_AdminFlag" runat="server" />
        <asp:HiddenField ID="HidFreqCounter" runat="server" />
        <asp:HiddenField ID="HidFreqInterval" runat="server" />
        <asp:HiddenField ID="HidFreqIntervalUnit" runat="server" />
    </form>
</body>
</html>
