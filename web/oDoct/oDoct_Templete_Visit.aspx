<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Templete_Visit" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>就诊模板</title>
    <script type="text/javascript">
        // 选中模板：记下模板号（查询按 h_TempNo）
        function TempSelected(s, e) { document.getElementById('h_TempNo').value = e.get_value(); }
        function SetCheck() {
            var r = Web.oDOCT.oDoct_Templete_Visit.GetTemplateDetail(event.target.closest('tr').getAttribute('TempletNo'));
            if (r.error) { alert(r.error.Message); return; }
            window.returnValue = r.value;
            if (window.opener && window.opener.SetVisitTemplet) window.opener.SetVisitTemplet(r.value, document.getElementById('h_FeeType').value);
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_FeeType" runat="server" />
        <asp:HiddenField ID="h_DeptID" runat="server" />
        <asp:HiddenField ID="h_DoctorID" runat="server" />
        <asp:HiddenField ID="h_EntrFlag" runat="server" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        模板：<asp:TextBox ID="txt_TempName" runat="server" />
        <cc1:AutoCompleteExtender ID="acTemp" runat="server" TargetControlID="txt_TempName" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetTemplate" MinimumPrefixLength="1" UseContextKey="true" ContextKey="Visit" OnClientItemSelected="TempSelected" />
        <asp:HiddenField ID="h_TempNo" runat="server" />
        诊断：<asp:TextBox ID="txt_Disage" runat="server" />
        <asp:CheckBoxList ID="ck_Condition" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Text="本人" Value="0" Selected="True" />
            <asp:ListItem Text="本科室" Value="1" />
            <asp:ListItem Text="全院" Value="2" />
        </asp:CheckBoxList>
        <asp:LinkButton ID="lb_Search" runat="server" Text="查询" OnClick="lb_Search_Click" />
        <yyc:SmartGridView ID="grv" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" DataSourceID="objSrcGridView"
            OnPageIndexChanging="grv_PageIndexChanging" OnRowDataBound="grv_RowDataBound">
            <Columns>
                <asp:BoundField DataField="TempletNo" HeaderText="模板号" />
                <asp:BoundField DataField="TempletName" HeaderText="模板名称" />
                <asp:BoundField DataField="DiagName" HeaderText="诊断" />
                <asp:BoundField DataField="DeptName" HeaderText="科室" />
                <asp:BoundField DataField="DoctorName" HeaderText="医生" />
            </Columns>
        </yyc:SmartGridView>
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
