<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Order_Update" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>门诊医嘱修改</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="h_VisitNo" runat="server" />
        <asp:HiddenField ID="h_PatientID" runat="server" />
        <asp:HiddenField ID="h_OrderNo" runat="server" />
        <asp:HiddenField ID="h_OrderSubNo" runat="server" />
        <asp:HiddenField ID="h_RecipeNo" runat="server" />
        <asp:HiddenField ID="h_HospitalID" runat="server" />
        <asp:HiddenField ID="h_System_Money" runat="server" />
        <yyc:SmartGridView ID="grv_Order" runat="server" AutoGenerateColumns="false" OnRowDataBound="grv_Order_RowDataBound">
            <Columns>
                <asp:BoundField DataField="RecipeNo" HeaderText="处方号" />
                <asp:BoundField DataField="OrderNo" HeaderText="医嘱号" />
                <asp:BoundField DataField="OrderSubNo" HeaderText="子号" />
                <asp:BoundField DataField="ClassName" HeaderText="类别" />
                <asp:BoundField DataField="OrderText" HeaderText="医嘱内容" />
                <asp:BoundField DataField="Dosage" HeaderText="剂量" />
                <asp:BoundField DataField="DosageUnit" HeaderText="剂量单位" />
                <asp:BoundField DataField="Administration" HeaderText="用法" />
                <asp:TemplateField HeaderText="新频次"><ItemTemplate><asp:DropDownList ID="drop_NewFrequecy" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Frequecy" HeaderText="频次" />
                <asp:BoundField DataField="Duration" HeaderText="天数" />
                <asp:BoundField DataField="DeptName" HeaderText="科室" />
                <asp:BoundField DataField="DoctorName" HeaderText="医生" />
                <asp:BoundField DataField="OrderFlagName" HeaderText="状态" />
                <asp:BoundField DataField="BillFlagName" HeaderText="计费" />
            </Columns>
        </yyc:SmartGridView>
        <yyc:SmartGridView ID="grv_Fee" runat="server" AutoGenerateColumns="false" OnRowDataBound="grv_Fee_RowDataBound">
            <Columns>
                <asp:BoundField DataField="RecipeSubNo" HeaderText="子号" />
                <asp:BoundField DataField="ClassName" HeaderText="类别" />
                <asp:BoundField DataField="PriceName" HeaderText="名称" />
                <asp:BoundField DataField="PriceSpec" HeaderText="规格" />
                <asp:BoundField DataField="Amount" HeaderText="数量" />
                <asp:BoundField HeaderText="新数量" />
                <asp:BoundField DataField="Unit" HeaderText="单位" />
                <asp:BoundField DataField="Price" HeaderText="单价" />
                <asp:BoundField DataField="PerformDeptName" HeaderText="执行科室" />
                <asp:BoundField HeaderText="金额" />
                <asp:BoundField HeaderText="应收" />
                <asp:BoundField DataField="FeeFlagName" HeaderText="状态" />
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
