<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_ReferRegist_List" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>转诊记录</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lab_Msg" runat="server" />
        <yyc:SmartGridView ID="sgv1" runat="server" AutoGenerateColumns="false" AllowSorting="true" AllowPaging="true" PageSize="20"
            OnSorting="sgv1_Sorting" OnPageIndexChanging="sgv1_PageIndexChanging" OnRowDataBound="sgv1_RowDataBound1">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:ImageButton ID="btnDel" runat="server" AlternateText="删除" CommandArgument='<%# Container.DataItemIndex %>' OnCommand="btnDel_Command" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="PatientName" HeaderText="姓名" SortExpression="PatientName" />
                <asp:BoundField DataField="VisitNo" HeaderText="就诊号" SortExpression="VisitNo" />
                <asp:BoundField DataField="TransferHospital" HeaderText="转出医院" />
                <asp:BoundField DataField="TransferDoctor" HeaderText="转出医生" />
                <asp:BoundField DataField="TransferAim" HeaderText="转诊目的" />
                <asp:BoundField DataField="TransferDate" HeaderText="转出日期" SortExpression="TransferDate" />
                <asp:BoundField DataField="DiagDesc" HeaderText="诊断" />
                <asp:BoundField DataField="DeptName" HeaderText="科室" />
                <asp:BoundField DataField="doctor" HeaderText="医生" />
                <asp:BoundField DataField="ReceiveHospital" HeaderText="接收医院" />
                <asp:BoundField DataField="ReceiveDate" HeaderText="接收日期" />
                <asp:BoundField DataField="ReceiveFlag" HeaderText="接收状态" />
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
