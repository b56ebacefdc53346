<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Visit_TempletZCMX" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>组套选择</title>
    <script type="text/javascript">
        function CloseWin() {
            var o = window.opener, no = document.getElementById('hidTSZCTempletNo').value, name = document.getElementById('hidTSZCTempletName').value;
            if (o && o.document.getElementById('txtZCTempletNo')) { o.document.getElementById('txtZCTempletNo').value = no; o.document.getElementById('txtZCTempletMx').value = name; }
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <yyc:SmartGridView ID="GridViewDrug" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" DataKeyNames="TempletNo"
            OnPageIndexChanging="GridViewDrug_PageIndexChanging" OnRowCommand="GridViewDrug_RowCommand" OnRowDataBound="GridViewDrug_RowDataBound">
            <Columns>
                <asp:BoundField DataField="TempletNo" HeaderText="药品组套号" />
                <asp:BoundField DataField="TempletName" HeaderText="药品组套名称" />
                <asp:ButtonField CommandName="DoubleClick" Text="选择" />
            </Columns>
        </yyc:SmartGridView>
        <yyc:SmartGridView ID="GridViewClinic" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" DataKeyNames="TempletNo"
            OnPageIndexChanging="GridViewClinic_PageIndexChanging" OnRowCommand="GridViewClinic_RowCommand" OnRowDataBound="GridViewClinic_RowDataBound">
            <Columns>
                <asp:BoundField DataField="TempletNo" HeaderText="诊疗组套号" />
                <asp:BoundField DataField="TempletName" HeaderText="诊疗组套名称" />
                <asp:ButtonField CommandName="DoubleClick" Text="选择" />
            </Columns>
        </yyc:SmartGridView>
        <yyc:SmartGridView ID="GridViewFile" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" DataKeyNames="TempletNo"
            OnPageIndexChanging="GridViewFile_PageIndexChanging" OnRowCommand="GridViewFile_RowCommand" OnRowDataBound="GridViewFile_RowDataBound">
            <Columns>
                <asp:BoundField DataField="TempletNo" HeaderText="病历号" />
                <asp:BoundField DataField="TempletName" HeaderText="病历名称" />
                <asp:ButtonField CommandName="DoubleClick" Text="选择" />
            </Columns>
        </yyc:SmartGridView>
        <yyc:SmartGridView ID="GridViewDiag" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" DataKeyNames="TempletNo"
            OnPageIndexChanging="GridViewDiag_PageIndexChanging" OnRowCommand="GridViewDiag_RowCommand" OnRowDataBound="GridViewDiag_RowDataBound">
            <Columns>
                <asp:BoundField DataField="TempletNo" HeaderText="诊断组套号" />
                <asp:BoundField DataField="TempletName" HeaderText="诊断组套名称" />
                <asp:ButtonField CommandName="DoubleClick" Text="选择" />
            </Columns>
        </yyc:SmartGridView>
        <asp:HiddenField ID="hidTSZCTempletNo" runat="server" />
        <asp:HiddenField ID="hidTSZCTempletName" runat="server" />
        <asp:HiddenField ID="hidZCClassValue" runat="server" />
    </form>
</body>
</html>
