<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Visit_Templet_SubDetail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>组套明细</title>
</head>
<body>
    <form id="form1" runat="server">
        <yyc:SmartGridView ID="TempletGridView" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
            OnPageIndexChanging="TempletGridView_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="TSNo" HeaderText="序号" />
                <asp:BoundField DataField="TSClass" HeaderText="类别" />
                <asp:BoundField DataField="TSTempletNo" HeaderText="组套号" />
                <asp:BoundField DataField="TempletName" HeaderText="组套名称" />
            </Columns>
        </yyc:SmartGridView>
        <asp:HiddenField ID="hidTempletNO" runat="server" />
    </form>
</body>
</html>
