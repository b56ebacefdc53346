<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Templet_PreVisit" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>病人原就诊</title>
    <script type="text/javascript">
        // 双击就诊行：交回该次就诊的就诊号（开医嘱页以 GetPreVisitTemplet 取其医嘱），关闭
        function SetCheck() {
            var visitNo = event.target.closest('tr').getAttribute('VisitNo');
            window.returnValue = visitNo;
            if (window.opener && window.opener.SetPreVisit) window.opener.SetPreVisit(visitNo);
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <yyc:SmartGridView ID="grv" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true" PageSize="15"
            OnPageIndexChanging="grv_PageIndexChanging" OnSorting="grv_Sorting" OnSorted="grv_Sorted" OnRowDataBound="grv_RowDataBound">
            <Columns>
                <asp:BoundField DataField="RegistType" HeaderText="挂号类别" SortExpression="RegistType" />
                <asp:BoundField DataField="Dept" HeaderText="科室" SortExpression="Dept" />
                <asp:BoundField DataField="DeptSpecial" HeaderText="专科" SortExpression="DeptSpecial" />
                <asp:BoundField DataField="Doctor" HeaderText="医生" SortExpression="Doctor" />
                <asp:BoundField DataField="VisitDate" HeaderText="就诊日期" SortExpression="VisitDate" />
                <asp:BoundField DataField="DiagDesc" HeaderText="诊断" SortExpression="DiagDesc" />
            </Columns>
        </yyc:SmartGridView>
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
