<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_OrderDrugTempsSel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>用药模板选择</title>
    <script type="text/javascript">
        // 双击常用药行：“序号,类别,编码,医嘱,剂量,剂量单位,用法,频次,每次数,间隔,间隔单位,付数”交回开医嘱页 SetDailyDrug(值)
        function GetDrug() {
            var tr = event.target.closest('tr'), c = tr.cells, a = function (n) { return tr.getAttribute(n); };
            var v = [c[0].innerText, a('OrderClass'), a('OrderCode'), c[2].innerText, c[3].innerText, c[4].innerText, c[5].innerText, c[6].innerText,
                a('FreqCounter'), a('FreqInterval'), a('FreqIntervalUnit'), c[7].innerText].join(',');
            window.returnValue = v;
            if (window.opener && window.opener.SetDailyDrug) window.opener.SetDailyDrug(v);
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        检索码：<asp:TextBox ID="txt_DrugName" runat="server" />
        诊断：<asp:TextBox ID="txt_Diag" runat="server" />
        <asp:RadioButtonList ID="rad_Out" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Selected="True">门诊</asp:ListItem>
            <asp:ListItem >住院</asp:ListItem>
        </asp:RadioButtonList>
        <asp:CheckBoxList ID="ck_Condition" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem>个人模板</asp:ListItem>
            <asp:ListItem>科室模板</asp:ListItem>
            <asp:ListItem>全院模板</asp:ListItem>
        </asp:CheckBoxList>
        <asp:Button ID="btn_Search" runat="server" Text="查询" OnClick="btn_Search_Click" />
        <asp:HiddenField ID="h_Dept" runat="server" />
        <asp:HiddenField ID="h_Doctor" runat="server" />
        <asp:HiddenField ID="h_Flag" runat="server" />
        <yyc:SmartGridView ID="DrugTempGridView" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true" PageSize="15"
            OnPageIndexChanging="DrugTempGridView_PageIndexChanging" OnSorting="DrugTempGridView_Sorting" OnSorted="DrugTempGridView_Sorted" OnRowDataBound="DrugTempGridView_RowDataBound">
            <Columns>
                <asp:BoundField DataField="ItemNo" HeaderText="序号" SortExpression="ItemNo" />
                <asp:BoundField DataField="ClassName" HeaderText="类别" SortExpression="ClassName" />
                <asp:BoundField DataField="OrderText" HeaderText="医嘱" SortExpression="OrderText" />
                <asp:BoundField DataField="Dosage" HeaderText="剂量" SortExpression="Dosage" />
                <asp:BoundField DataField="DosageUnit" HeaderText="剂量单位" SortExpression="DosageUnit" />
                <asp:BoundField DataField="Administration" HeaderText="用法" SortExpression="Administration" />
                <asp:BoundField DataField="Frequecy" HeaderText="频次" SortExpression="Frequecy" />
                <asp:BoundField DataField="ItemSet" HeaderText="付数" SortExpression="ItemSet" />
                <asp:BoundField DataField="Memo" HeaderText="说明" SortExpression="Memo" />
            </Columns>
        </yyc:SmartGridView>
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
