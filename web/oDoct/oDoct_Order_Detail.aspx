<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Order_Detail" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>医嘱明细</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hidServerUrl" runat="server" />
        <yyc:SmartGridView ID="grv" runat="server" AutoGenerateColumns="false" OnRowDataBound="grv_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="改"><ItemTemplate><img name="btn_Up" onclick="Update()" src="../Image/Gridbutton/dot_6.gif" /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="删"><ItemTemplate><img name="btn_Del" onclick="Delete()" src="../Image/Gridbutton/delete.gif" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="RecipeNo" HeaderText="处方号" />
                <asp:BoundField DataField="OrderNo" HeaderText="医嘱号" />
                <asp:BoundField DataField="OrderSubNo" HeaderText="子号" />
                <asp:BoundField DataField="ClassName" HeaderText="类别" />
                <asp:BoundField DataField="OrderText" HeaderText="医嘱内容" />
                <asp:BoundField DataField="Specification" HeaderText="规格" />
                <asp:BoundField DataField="Dosage" HeaderText="剂量" />
                <asp:BoundField DataField="DosageUnit" HeaderText="剂量单位" />
                <asp:BoundField DataField="Administration" HeaderText="用法" />
                <asp:BoundField DataField="Frequecy" HeaderText="频次" />
                <asp:BoundField DataField="Duration" HeaderText="天数" />
                <asp:BoundField DataField="Amount" HeaderText="数量" />
                <asp:BoundField DataField="Unit" HeaderText="单位" />
                <asp:BoundField DataField="DoctorName" HeaderText="医生" />
                <asp:BoundField DataField="OrderFlagName" HeaderText="状态" />
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
