<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Drug_Template" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>模版选择</title>
    <script type="text/javascript">
        // 选中模板（类别 1 药品 2 诊疗,模板号）：模板类别与模板号（查询按 drop_TempClass、h_TempNo）
        function TempSelected(s, e) { var v = e.get_value().split(','); document.getElementById('drop_TempClass').value = v[0]; document.getElementById('h_TempNo').value = v[1]; }
        function $v(id) { return document.getElementById(id); }
        // 模板明细（点击第 3 列）
        function GetTempSubDetail() {
            var tr = event.target.closest('tr'), no = tr.getAttribute('TempletNo');
            if (!no) return;
            window.open('oDoct_Drug_TemplateDetail.aspx?TempletNo=' + no + '&TempletName=' + encodeURIComponent(tr.cells[1].innerText) + '&TabFlag=' + $v('drop_TempClass').value, 'TempDetail', 'width=700,height=400');
        }
        // 双击模板行：“明细@费用”交回开医嘱页 SetTempletDetail(值, TabFlag)；药房取门诊药房的库存类别（oDoct_Order_Add 同此）
        function SetTemplet() {
            var tr = event.target.closest('tr[TempletNo]');
            if (!tr) return;
            var flag = $v('drop_TempClass').value;
            var r = Web.oDOCT.oDoct_Drug_Template.GetTemplateDetail(flag, tr.getAttribute('TempletNo'), '', $v('h_FeeType').value, $v('ck_TempFee').checked ? '1' : '0', '1,2,4,7');
            if (r.error) { alert(r.error.Message); return; }
            if (r.value.indexOf('友情提示') >= 0 && r.value.indexOf('友情提示') < r.value.indexOf('@')) { alert(r.value.split('@')[0]); return; }
            window.returnValue = r.value;
            if (window.opener && window.opener.SetTempletDetail) window.opener.SetTempletDetail(r.value, flag);
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="h_FeeType" runat="server" />
        <asp:HiddenField ID="h_Doctor" runat="server" />
        <asp:HiddenField ID="h_PriceList" runat="server" />
        <asp:HiddenField ID="h_OrderList" runat="server" />
        <asp:HiddenField ID="h_TempNo" runat="server" />
        <asp:HiddenField ID="h_EntrFlag" runat="server" />
        <asp:DropDownList ID="drop_TempClass" runat="server">
            <asp:ListItem Value="1">药品模板</asp:ListItem>
            <asp:ListItem Value="2">诊疗模板</asp:ListItem>
        </asp:DropDownList>
        <asp:DropDownList ID="drop_TempHos" runat="server">
            <asp:ListItem Value="0">全部</asp:ListItem>
            <asp:ListItem Value="1">门诊</asp:ListItem>
            <asp:ListItem Value="3">住院</asp:ListItem>
        </asp:DropDownList>
        <asp:CheckBoxList ID="ck_Condition" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Selected="True">个人模板</asp:ListItem>
            <asp:ListItem Selected="True">科室模板</asp:ListItem>
            <asp:ListItem Selected="True">全院模板</asp:ListItem>
        </asp:CheckBoxList>
        模板：<asp:TextBox ID="txt_TempName" runat="server" />
        <cc1:AutoCompleteExtender ID="acTemp" runat="server" TargetControlID="txt_TempName" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetTemplate" MinimumPrefixLength="1" UseContextKey="true" ContextKey="Order" OnClientItemSelected="TempSelected" />
        <asp:CheckBox ID="ck_TempFee" runat="server" Text="带入费用" Checked="true" />
        <asp:LinkButton ID="lb_Search" runat="server" Text="查询" OnClick="lb_Search_Click" />
        <yyc:SmartGridView ID="grv" runat="server" DataSourceID="objSrcGridView" AutoGenerateColumns="false" AllowPaging="true" PageSize="15"
            OnPageIndexChanging="grv_PageIndexChanging" OnRowDataBound="grv_RowDataBound" ondblclick="SetTemplet()">
            <Columns>
                <asp:BoundField DataField="TempletNo" HeaderText="模板号" SortExpression="TempletNo" />
                <asp:BoundField DataField="TempletName" HeaderText="模板名称" SortExpression="TempletName" />
                <asp:BoundField DataField="DeptName" HeaderText="科室" SortExpression="DeptName" />
                <asp:BoundField DataField="DoctorName" HeaderText="医生" SortExpression="DoctorName" />
                <asp:BoundField DataField="DiagName" HeaderText="诊断" SortExpression="DiagName" />
            </Columns>
        </yyc:SmartGridView>
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
