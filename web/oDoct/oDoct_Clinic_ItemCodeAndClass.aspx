<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Clinic_ItemCodeAndClass" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>诊疗项目</title>
    <script type="text/javascript">
        function ClickRowCss(i) {
            var trs = document.querySelectorAll('#GridViewDrug tr[id]');
            for (var k = 0; k < trs.length; k++) trs[k].style.backgroundColor = trs[k].id == String(i) ? '#c8dcff' : '';
        }
        // 交回所选诊疗项目：window.returnValue，再调用打开者的 SetClinicItem（门诊医嘱页）
        function CloseWin() {
            var v = { ItemName: document.getElementById('hidItemName').value, ItemCode: document.getElementById('hidItemCode').value,
                ItemClass: document.getElementById('hidItemClass').value, No: document.getElementById('hidNo').value };
            window.returnValue = v;
            if (window.opener && window.opener.SetClinicItem) window.opener.SetClinicItem(v);
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_EntranceFlag" runat="server" />
        <asp:HiddenField ID="hidItemName" runat="server" />
        <asp:HiddenField ID="hidItemCode" runat="server" />
        <asp:HiddenField ID="hidItemClass" runat="server" />
        <asp:HiddenField ID="hidYZ" runat="server" />
        <asp:HiddenField ID="hidNo" runat="server" />
        <asp:HiddenField ID="hidQueryString" runat="server" />
        <yyc:SmartGridView ID="GridViewDrug" runat="server" AutoGenerateColumns="false" DataKeyNames="ClinicNo" AllowPaging="true" PageSize="20" Visible="false"
            OnPageIndexChanging="GridViewDrug_PageIndexChanging" OnRowCommand="GridViewDrug_RowCommand" OnRowDataBound="GridViewDrug_RowDataBound">
            <Columns>
                <asp:ButtonField CommandName="DoubleClick" Text="选择" />
                <asp:BoundField DataField="ClassName" HeaderText="类别" />
                <asp:BoundField DataField="ClinicCode" HeaderText="编码" />
                <asp:BoundField DataField="ClinicName" HeaderText="名称" />
                <asp:BoundField DataField="Specification" HeaderText="规格" />
                <asp:BoundField DataField="Unit" HeaderText="单位" />
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
