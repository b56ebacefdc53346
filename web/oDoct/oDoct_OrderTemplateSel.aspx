<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_OrderTemplateSel" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>医嘱模板选择</title>
    <script type="text/javascript">
        // 双击模板行：“模板号,类别”（1 药品、2 诊疗项目）交回开医嘱页 SetOrderTemplet(模板号, 类别)
        function SetOrder() {
            var no = event.target.closest('tr').cells[0].innerText, flag = document.getElementById('rad_TempDrug_0').checked ? '1' : '2';
            window.returnValue = no + ',' + flag;
            if (window.opener && window.opener.SetOrderTemplet) window.opener.SetOrderTemplet(no, flag);
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        检索码：<asp:TextBox ID="txt_DrugName" runat="server" />
        <asp:CheckBox ID="ck_Diag" runat="server" Text="诊断" /><asp:TextBox ID="txt_Diag" runat="server" />
        <asp:RadioButtonList ID="rad_TempDrug" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Selected="True">药品</asp:ListItem>
            <asp:ListItem>项目</asp:ListItem>
        </asp:RadioButtonList>
        <asp:RadioButtonList ID="rad_TempHos" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Value="1">门诊</asp:ListItem>
            <asp:ListItem Value="3">住院</asp:ListItem>
        </asp:RadioButtonList>
        <asp:CheckBoxList ID="ck_Condition" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem>个人模板</asp:ListItem>
            <asp:ListItem>科室模板</asp:ListItem>
            <asp:ListItem>全院模板</asp:ListItem>
        </asp:CheckBoxList>
        <asp:Button ID="btn_Search" runat="server" Text="查询" OnClick="btn_Search_Click" />
        <asp:HiddenField ID="h_Flag" runat="server" />
        <yyc:SmartGridView ID="TempGridView" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true" PageSize="15"
            OnPageIndexChanging="TempGridView_PageIndexChanging" OnSorting="TempGridView_Sorting" OnSorted="TempGridView_Sorted" OnRowDataBound="TempGridView_RowDataBound">
            <Columns>
                <asp:BoundField DataField="TempletNo" HeaderText="模板号" SortExpression="TempletNo" />
                <asp:BoundField DataField="Class" HeaderText="类别" SortExpression="Class" />
                <asp:BoundField DataField="TempletName" HeaderText="模板名称" SortExpression="TempletName" />
                <asp:BoundField DataField="DeptName" HeaderText="科室" SortExpression="DeptName" />
                <asp:BoundField DataField="Doctor" HeaderText="医生" SortExpression="Doctor" />
                <asp:BoundField DataField="DiagCode" HeaderText="诊断" SortExpression="DiagCode" />
            </Columns>
        </yyc:SmartGridView>
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
