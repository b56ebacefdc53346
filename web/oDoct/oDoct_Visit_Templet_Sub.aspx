<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Visit_Templet_Sub" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>就诊模板选择</title>
    <script type="text/javascript">
        function OpenZCMXSel() { window.open('oDoct_Visit_Templet_SubDetail.aspx?DeTemplentNo=' + document.getElementById('hidTempletNO').value, 'ZCMX', 'width=600,height=400'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        模板名称：<asp:TextBox ID="txtTempletName" runat="server" />
        <asp:Button ID="btnQuery" runat="server" Text="查询" OnClick="btnQuery_Click" />
        <asp:CheckBox ID="chkClinic" runat="server" Text="诊断" />
        <asp:TextBox ID="txtClinic" runat="server" />
        <asp:Button ID="btnSelOK" runat="server" Text="确定" OnClick="btnSelOK_Click" />
        <asp:RadioButton ID="chkPerson" runat="server" GroupName="Scope" Text="个人" />
        <asp:RadioButton ID="chkAll" runat="server" GroupName="Scope" Text="全院" />
        <asp:RadioButton ID="chkDept" runat="server" GroupName="Scope" Text="科室" />
        <yyc:SmartGridView ID="TempletGridView" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
            OnPageIndexChanging="TempletGridView_PageIndexChanging">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:CheckBox ID="cb_item" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="TempletNo" HeaderText="模板号" />
                <asp:BoundField DataField="TempletName" HeaderText="模板名称" />
                <asp:BoundField DataField="DiagName" HeaderText="诊断" />
                <asp:TemplateField HeaderText="组套明细"><ItemTemplate><asp:LinkButton ID="lbDetail" runat="server" Text="明细" CommandArgument='<%# Eval("TempletNo") %>' OnCommand="ReturnRegistOperator_ShowModel" /></ItemTemplate></asp:TemplateField>
            </Columns>
        </yyc:SmartGridView>
        <asp:HiddenField ID="hidTempletNO" runat="server" />
        <asp:HiddenField ID="hidReturnMainNO" runat="server" />
    </form>
</body>
</html>
