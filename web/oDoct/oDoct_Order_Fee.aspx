<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Order_Fee" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>医嘱费用</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_EntrFlag" runat="server" />
        <asp:HiddenField ID="h_SessDept" runat="server" />
        <yyc:SmartGridView ID="grv" runat="server" AutoGenerateColumns="false" OnRowDataBound="grv_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="增"><ItemTemplate><img name="btn_Up" onclick="Update()" src="../Image/Gridbutton/add.gif" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="删"><ItemTemplate><img name="btn_Del" onclick="Delete()" src="../Image/Gridbutton/delete.gif" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="PriceName" HeaderText="名称" />
                <asp:BoundField DataField="PriceSpec" HeaderText="规格" />
                <asp:BoundField DataField="Unit" HeaderText="单位" />
                <asp:BoundField DataField="FeePrice" HeaderText="单价" />
                <asp:BoundField DataField="Amount" HeaderText="数量" />
                <asp:BoundField DataField="Cost" HeaderText="金额" />
                <asp:BoundField DataField="Fee" HeaderText="应收" />
                <asp:BoundField DataField="PerformDeptName" HeaderText="执行科室" />
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
