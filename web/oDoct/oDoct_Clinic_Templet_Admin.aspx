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
    </script>
</head>
<body>
    <form id="mainForm" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:Panel ID="PanelMain" runat="server">
        类别：<asp:DropDownList ID="DrpClass" runat="server" />
        模板名称：<asp:TextBox ID="txtTempletName" runat="server" />
        <asp:CheckBox ID="CheckClinic" runat="server" Text="诊断" /><asp:TextBox ID="txtClinic" runat="server" />
        <cc1:AutoCompleteExtender ID="acName_Diag" runat="server" TargetControlID="txtClinic" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetDiagnosis" MinimumPrefixLength="1" OnClientItemSelected="DiagSelected" />
        <asp:CheckBox ID="chkMZ" runat="server" Text="门诊" /><asp:CheckBox ID="chkJY" runat="server" Text="住院" />
        排序号：<asp:TextBox ID="txtListNo" runat="server" />
        拼音码：<asp:TextBox ID="txtPhonecticCode" runat="server" />
        五笔码：<asp:TextBox ID="txtWangCode" runat="server" />
        <asp:Button ID="btnQuery" runat="server" Text="查询" />
        <asp:Button ID="btnReset" runat="server" Text="重置" OnClick="btnReset_Click" />
        <asp:Button ID="btnSave" runat="server" Text="保存" />
        <br />
        子类：<asp:DropDownList ID="DrpSubClass" runat="server" />
        项目：<asp:TextBox ID="txtYZ" runat="server" />
        <cc1:AutoCompleteExtender ID="acName_Item" runat="server" TargetControlID="txtYZ" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetClinicItem" MinimumPrefixLength="1" OnClientItemSelected="ItemSelected" />
        数量：<asp:TextBox ID="txtStartLian" runat="server" />
        <asp:DropDownList ID="DrpYYFunction" runat="server" />
        <asp:DropDownList ID="DrpJLUnit" runat="server" />
        时长：<asp:TextBox ID="txtStartTime" runat="server" />
        <asp:DropDownList ID="DrpTimeUnit" runat="server" />
        <asp:DropDownList ID="DrpHZ" runat="server" />
        付数：<asp:TextBox ID="txtFU" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="添加" OnClick="btnAdd_Click" />
        <yyc:SmartGridView ID="GriDViewClinicTemplet" runat="server" AutoGenerateColumns="false" OnRowDataBound="GriDViewVisitTemplet_RowDataBound">
            <Columns>
                <asp:BoundField DataField="TempletNo" HeaderText="模板号" />
                <asp:BoundField DataField="TempletName" HeaderText="模板名称" />
                <asp:BoundField DataField="ClassName" HeaderText="类别" />
                <asp:BoundField DataField="DiagName" HeaderText="诊断" />
                <asp:BoundField DataField="DeptCode" HeaderText="科室" />
                <asp:BoundField DataField="Doctor" HeaderText="医生" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:ImageButton ID="ImgBDel" runat="server" AlternateText="删除" CommandArgument='<%# Eval("TempletNo") %>' OnCommand="ImgBDel_Command" />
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
