<%@ Page Language="C#" AutoEventWireup="true" Inherits="oDOCT.oDoct_Fee_Affirm_Detail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>费用确认</title>
    <script type="text/javascript">
        // 类别单元格：打开该处方所在就诊的医嘱；挂号费等无医嘱（OrderFlag 为空）的处方不打开
        function OpenOrder() {
            var tr = event.target.closest('tr');
            if (tr.getAttribute('OrderFlag') == '') return;
            window.open('oDoct_Order_Detail.aspx?VisitNo=' + encodeURIComponent(tr.getAttribute('VisitNo')));
        }
        // 扣费单元格：把该行交给框住本列表的预交金扣款页（oDoct_Fee_Affirm 的 Deduct）
        function Deduct() {
            if (window.parent != window && window.parent.Deduct) window.parent.Deduct(event.target.closest('tr'));
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="Hidden_VisitNo" runat="server" />
        <yyc:SmartGridView ID="grv" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true" PageSize="10" DataSourceID="objSrcGridView"
            OnRowDataBound="grv_RowDataBound" OnPageIndexChanging="grv_PageIndexChanging" OnSorting="grv_Sorting" OnSorted="grv_Sorted">
            <Columns>
                <asp:TemplateField HeaderText="扣费"><ItemTemplate><span onclick="Deduct()" style="cursor:pointer">扣费</span></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="VisitNo" HeaderText="就诊号" SortExpression="VisitNo" />
                <asp:BoundField DataField="PatientID" HeaderText="病人ID" SortExpression="PatientID" />
                <asp:BoundField DataField="Name" HeaderText="姓名" SortExpression="Name" />
                <asp:BoundField DataField="Sex" HeaderText="性别" />
                <asp:BoundField DataField="FeeType" HeaderText="费别" />
                <asp:BoundField DataField="RecipeNo" HeaderText="处方号" SortExpression="RecipeNo" />
                <asp:BoundField DataField="Class" HeaderText="类别" />
                <asp:BoundField DataField="Cost" HeaderText="费用" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Fee" HeaderText="实收" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="OrderDeptName" HeaderText="开单科室" />
                <asp:BoundField DataField="OrderDoctorName" HeaderText="开单医生" />
                <asp:BoundField DataField="InvoiceClassName" HeaderText="发票分类" />
                <asp:BoundField DataField="InsuranceNo" HeaderText="医保结算号" />
            </Columns>
        </yyc:SmartGridView>
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
