<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_SelectOriginalVisit" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>选择原就诊</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_PatientID" runat="server" />
        <yyc:SmartGridView ID="OrigVisitGridView" runat="server" DataSourceID="objSrcGridView" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true" PageSize="15"
            OnPageIndexChanging="OrigVisitGridView_PageIndexChanging" OnSorting="OrigVisitGridView_Sorting" OnSorted="OrigVisitGridView_Sorted">
            <Columns>
                <asp:BoundField DataField="RegistType" HeaderText="挂号类别" SortExpression="RegistType" />
                <asp:BoundField DataField="DeptName" HeaderText="科室" SortExpression="DeptName" />
                <asp:BoundField DataField="Doctor" HeaderText="医生" SortExpression="Doctor" />
                <asp:BoundField DataField="RegistStatus" HeaderText="状态" SortExpression="RegistStatus" />
                <asp:BoundField DataField="VisitDate" HeaderText="就诊日期" SortExpression="VisitDate" />
                <asp:BoundField DataField="DiagDesc" HeaderText="诊断" SortExpression="DiagDesc" />
            </Columns>
        </yyc:SmartGridView>
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
