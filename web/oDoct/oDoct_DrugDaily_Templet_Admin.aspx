<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_DrugDaily_Templet_Admin" EnableEventValidation="false" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>常用药模板维护</title>
    <script type="text/javascript">
        // 选中诊断：记下诊断编码
        function DiagSelected(s, e) { document.getElementById('hid_DiagnosisCode').value = e.get_value(); }
        // 选中药品（类别,代码,规格,单位）
        function DrugSelected(s, e) {
            var v = e.get_value().split(',');
            document.getElementById('DrpClass').value = v[0]; document.getElementById('hid_OrderCode_Drug').value = v[1]; document.getElementById('hid_OrderText_Drug').value = s.value;
            document.getElementById('txtOrderSpec1').value = v[2]; document.getElementById('txtOrderUnit1').value = v[3];
        }
        function $v(id) { return document.getElementById(id); }
        function nz(v) { return v == null ? '' : String(v); }
        // 频次 → 每次数、间隔、间隔单位
        function HZ() {
            var r = Web.oDOCT.oDoct_DrugDaily_Templet_Admin.Get_Data_HZ($v('DrpHZ').value);
            if (r.error) { alert(r.error.Message); return; }
            var t = r.value.Rows[0] || {};
            $v('HidFreqCounter').value = nz(t.FreqCounter); $v('HidFreqInterval').value = nz(t.FreqInterval); $v('HidFreqIntervalUnit').value = nz(t.FreqIntervalUnit);
        }
        // 点击列表中的一条：作为“修改”的对象
        function PickRow() {
            var tr = event.target.closest('tr');
            if (!tr || !tr.cells[0] || tr.cells[0].tagName != 'TD' || isNaN(parseInt(tr.cells[0].innerText, 10))) return;
            $v('hid_UpdateNo').value = tr.cells[0].innerText;
            [].forEach.call(tr.parentNode.rows, function (r) { r.style.background = r == tr ? '#ffd' : ''; });
        }
        // 保存（Add，序号 hid_templetNo）或修改（Update，序号 hid_UpdateNo）：提交 oDoct_DrugDaily_Templet_Admin.ashx
        function Save(act) {
            var mz = $v('CheckMZ').checked, jy = $v('CheckJY').checked, dept = $v('radDept').checked, all = $v('radAll').checked;
            var f = { ActMothed: act, ItemNo: act == 'Add' ? $v('hid_templetNo').value : $v('hid_UpdateNo').value, OrderClass: $v('DrpClass').value, OrderCode: $v('hid_OrderCode_Drug').value,
                OrderText: $v('txtTempletName').value, Dosage: $v('txtDosage').value, DosageUnit: $v('DrpDosageUnit').value, Administration: $v('DrpAdministration').value,
                Duration: $v('txtDuration').value, DurationUnit: $v('DrpDurationUnit').value, Frequecy: $v('DrpHZ').value, FreqCounter: $v('HidFreqCounter').value,
                FreqInterVal: $v('HidFreqInterval').value, FreqIntervalUnit: $v('HidFreqIntervalUnit').value, ItemSet: $v('txtItemSet').value,
                DiagCode: $v('hid_DiagnosisCode').value || $v('txtClinicCode').value, DeptCode: dept ? $v('hidDeptCode').value : null, Doctor: dept || all ? null : $v('hidAccountID').value,
                ListNo: $v('txtListNo').value, OutInFlag: mz && jy ? 2 : mz ? 1 : jy ? 3 : '', Specification: $v('txtOrderSpec1').value, Unit: $v('txtOrderUnit1').value,
                PhoneticCode: $v('txtPhonecticCode').value, WangCode: $v('txtWangCode').value, HospitalID: $v('hidHospitalID').value };
            var need = { ItemNo: '要修改的常用药（点击列表中的一条）', OrderCode: '药品', Dosage: '剂量', Duration: '时长', Frequecy: '频次', ItemSet: '付数', ListNo: '排序号', OutInFlag: '门诊或住院' };
            for (var k in need) if (f[k] === '') { alert('请选择或输入' + need[k] + '！'); return false; }
            var x = new XMLHttpRequest(), b = [];
            // 所选范围没有的科室、医生不提交：存为 NULL（全院模板两者皆无），同用药模板选择页的查法
            for (var k in f) if (f[k] != null) b.push(k + '=' + encodeURIComponent(f[k]));
            x.open('POST', 'oDoct_DrugDaily_Templet_Admin.ashx', false);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.send(b.join('&'));
            alert(x.responseText.split('$')[0]);
            if (x.responseText.indexOf('成功') >= 0) RestPageAgain();
            return false;
        }
        // 清空输入，回到“新增”，按当前的使用范围重新列出
        function RestPageAgain() {
            var q = new URLSearchParams(location.search);
            q.set('useflag', $v('radDept').checked ? 1 : $v('radAll').checked ? 2 : 0);
            document.forms[0].reset();
            $v('hid_AddOrUpdate').value = 'Add';
            $v('hid_UpdateNo').value = '';
            location.href = location.pathname + '?' + q;
        }
    </script>
</head>
<body>
    <form id="mainForm" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:Panel ID="PanelMain" runat="server">
        类别：<asp:DropDownList ID="DrpClass" runat="server" />
        药品：<asp:TextBox ID="txtTempletName" runat="server" />
        <cc1:AutoCompleteExtender ID="acName_DrigName" runat="server" TargetControlID="txtTempletName" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetPriceItem" MinimumPrefixLength="1" OnClientItemSelected="DrugSelected" />
        <asp:TextBox ID="txtOrderSpec1" runat="server" />
        <asp:TextBox ID="txtOrderUnit1" runat="server" />
        剂量：<asp:TextBox ID="txtDosage" runat="server" />
        <asp:DropDownList ID="DrpDosageUnit" runat="server" />
        <asp:DropDownList ID="DrpAdministration" runat="server" />
        时长：<asp:TextBox ID="txtDuration" runat="server" />
        <asp:DropDownList ID="DrpDurationUnit" runat="server" />
        <asp:DropDownList ID="DrpHZ" runat="server" onchange="HZ()" />
        付数：<asp:TextBox ID="txtItemSet" runat="server" />
        <asp:CheckBox ID="CheckClinic" runat="server" Text="诊断" /><asp:TextBox ID="txtClinicCode" runat="server" oninput="$v('hid_DiagnosisCode').value = ''" />
        <cc1:AutoCompleteExtender ID="acName_Diag" runat="server" TargetControlID="txtClinicCode" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetDiagnosis" MinimumPrefixLength="1" OnClientItemSelected="DiagSelected" />
        <asp:CheckBox ID="CheckMZ" runat="server" Text="门诊" /><asp:CheckBox ID="CheckJY" runat="server" Text="住院" />
        排序号：<asp:TextBox ID="txtListNo" runat="server" />
        <asp:RadioButton ID="radPerson" runat="server" GroupName="UseFlag" Text="个人" />
        <asp:RadioButton ID="radDept" runat="server" GroupName="UseFlag" Text="科室" />
        <asp:RadioButton ID="radAll" runat="server" GroupName="UseFlag" Text="全院" />
        拼音码：<asp:TextBox ID="txtPhonecticCode" runat="server" />
        五笔码：<asp:TextBox ID="txtWangCode" runat="server" />
        <asp:LinkButton ID="btnQuery" runat="server" Text="查询" OnClick="btnQuery_Click" />
        <asp:Button ID="btnReset" runat="server" Text="重置" OnClick="btnReset_Click" />
        <asp:Button ID="btnSave" runat="server" Text="保存" OnClientClick="return Save('Add')" />
        <asp:Button ID="btnUpdate" runat="server" Text="修改" OnClientClick="return Save('Update')" />
        <asp:Label ID="Label1" runat="server" />
        <yyc:SmartGridView ID="GriDViewVisitTemplet" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="15" OnPageIndexChanging="GriDViewVisitTemplet_PageIndexChanging" onclick="PickRow()">
            <Columns>
                <asp:BoundField DataField="ItemNo" HeaderText="序号" />
                <asp:BoundField DataField="ClassName" HeaderText="类别" />
                <asp:BoundField DataField="OrderText" HeaderText="医嘱" />
                <asp:BoundField DataField="Specification" HeaderText="规格" />
                <asp:BoundField DataField="Dosage" HeaderText="剂量" />
                <asp:BoundField DataField="DosageUnit" HeaderText="剂量单位" />
                <asp:BoundField DataField="Administration" HeaderText="用法" />
                <asp:BoundField DataField="Frequecy" HeaderText="频次" />
                <asp:BoundField DataField="DiagName" HeaderText="诊断" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:ImageButton ID="ImageButton6" runat="server" AlternateText="删除" CommandArgument='<%# Eval("ItemNo") %>' OnCommand="ImageButton6_Command" />
                    </ItemTemplate>
                </asp:TemplateField>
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
        <asp:HiddenField ID="HidFreqCounter" runat="server" />
        <asp:HiddenField ID="HidFreqInterval" runat="server" />
        <asp:HiddenField ID="HidFreqIntervalUnit" runat="server" />
        <asp:HiddenField ID="hidPageIndex" runat="server" />
        <asp:HiddenField ID="hid_DiagnosisCode" runat="server" />
        <asp:HiddenField ID="hid_OrderCode_Drug" runat="server" />
        <asp:HiddenField ID="hid_OrderText_Drug" runat="server" />
        <asp:HiddenField ID="hid_AddOrUpdate" runat="server" />
        <asp:HiddenField ID="hid_UpdateNo" runat="server" />
        <asp:HiddenField ID="hid_templetNo" runat="server" />
        <asp:HiddenField ID="hid_AdminFlag" runat="server" />
    </form>
</body>
</html>
