<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Drug_DailyTemplete" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>常用药模板</title>
    <script type="text/javascript">
        // 选中常用药：药品代码填入 txt_Code（查询按之）
        function TempSelected(s, e) { document.getElementById('txt_Code').value = e.get_value(); }
        // 双击常用药行：其费用串（GetTemplateDetail）交回开医嘱页 SetDailyTempletFee(值, 序号, 行的剂量、用法、频次)
        function SetDailyTemplet() {
            var tr = event.target.closest('tr[ItemNo]');
            if (!tr) return;
            var r = Web.oDOCT.oDoct_Drug_DailyTemplete.GetTemplateDetail(tr.getAttribute('ItemNo'), document.getElementById('h_FeeType').value);
            if (r.error) { alert(r.error.Message); return; }
            window.returnValue = r.value;
            if (window.opener && window.opener.SetDailyTempletFee) window.opener.SetDailyTempletFee(r.value, tr.getAttribute('ItemNo'),
                { Dosage: tr.getAttribute('Dosage'), DosageUnit: tr.getAttribute('DosageUnit'), Administration: tr.cells[6].innerText, Frequecy: tr.cells[7].innerText });
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="h_EntrFlag" runat="server" />
        <asp:HiddenField ID="h_FeeType" runat="server" />
        <asp:HiddenField ID="h_Doctor" runat="server" />
        <asp:HiddenField ID="h_PriceList" runat="server" />
        <asp:HiddenField ID="h_OrderList" runat="server" />
        <asp:HiddenField ID="h_TempNo" runat="server" />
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
        药品：<asp:TextBox ID="txt_TempName" runat="server" />
        <cc1:AutoCompleteExtender ID="acTemp" runat="server" TargetControlID="txt_TempName" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetTemplate" MinimumPrefixLength="1" UseContextKey="true" ContextKey="Daily" OnClientItemSelected="TempSelected" />
        <input type="text" id="txt_Code" runat="server" />
        <asp:LinkButton ID="lb_Search" runat="server" Text="查询" OnClick="lb_Search_Click" />
        <yyc:SmartGridView ID="grv" runat="server" DataSourceID="objSrcGridView" AutoGenerateColumns="false" AllowPaging="true" PageSize="15"
            OnPageIndexChanging="grv_PageIndexChanging" OnRowDataBound="grv_RowDataBound" ondblclick="SetDailyTemplet()">
            <Columns>
                <asp:BoundField DataField="ItemNo" HeaderText="序号" SortExpression="ItemNo" />
                <asp:BoundField DataField="ClassName" HeaderText="类别" SortExpression="ClassName" />
                <asp:BoundField DataField="OrderText" HeaderText="医嘱" SortExpression="OrderText" />
                <asp:BoundField DataField="Specification" HeaderText="规格" SortExpression="Specification" />
                <asp:BoundField DataField="Dosage" HeaderText="剂量" SortExpression="Dosage" />
                <asp:BoundField DataField="DosageUnit" HeaderText="剂量单位" SortExpression="DosageUnit" />
                <asp:BoundField DataField="Administration" HeaderText="用法" SortExpression="Administration" />
                <asp:BoundField DataField="Frequecy" HeaderText="频次" SortExpression="Frequecy" />
            </Columns>
        </yyc:SmartGridView>
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
