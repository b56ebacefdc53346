<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_DiagSelDetail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>诊断模板明细</title>
</head>
<body>
    <form id="form1" runat="server">
        <yyc:SmartGridView ID="gvInfo" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="15" OnPageIndexChanging="gvInfo_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="DiagNo" HeaderText="序号" />
                <asp:BoundField DataField="DiagCode" HeaderText="诊断编码" />
                <asp:BoundField DataField="DiagText" HeaderText="诊断名称" />
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
