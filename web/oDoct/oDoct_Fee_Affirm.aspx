<%@ Page Language="C#" AutoEventWireup="true" Inherits="oDOCT.oDoct_Fee_Affirm" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>预交金扣款</title>
    <script type="text/javascript">
        // 选中开单医生、科室：记下工号、科室编号（查询按 h_DoctorID、h_DeptID）
        function DoctorSelected(s, e) { document.getElementById('h_DoctorID').value = e.get_value(); }
        function DeptSelected(s, e) { document.getElementById('h_DeptID').value = e.get_value(); }
        function $v(id) { return document.getElementById(id); }
        // 扣费：处方列表（fraDetail 中的 oDoct_Fee_Affirm_Detail）点“扣费”时交来该行。
        // 预约患者挂收费（ModuleFlag=1）时先查挂号是否已扣费，已扣费则停止；否则取病人的预交金余额，列出本次费用。
        // 扣款本身（收费、发票打印、医保 FCS）由收费组件完成，本项目没有该组件：此处只做浏览器的部分，列出待扣费用。
        function Deduct(tr) {
            var visitNo = tr.getAttribute('VisitNo'), feeType = tr.getAttribute('FeeType');
            if ($v('hidModuleFlag').value == '1') {
                var visitFlag = oDOCT.oDoct_Fee_Affirm.GetVisitFlag(visitNo, tr.getAttribute('RecipeNo'), feeType, $v('hidHospitalID').value);
                if (visitFlag.error) { alert(visitFlag.error.Message); return; }
                if (visitFlag.value == '1') { alert('该患者已挂号完成，不允许重复挂号扣费！'); return; }
                var prePayFee = oDOCT.oDoct_Fee_Affirm.GetPrePayFee(tr.getAttribute('PatientID'), $v('hidHospitalID').value);
                if (prePayFee.error) { alert(prePayFee.error.Message); return; }
                $v('txt_InActMoney').value = prePayFee.value;
            }
            $v('txt_VisitNo').value = visitNo;
            $v('h_FeeType').value = feeType;
            $v('drop_FeeType').value = feeType;
            $v('txt_AllCost').value = tr.cells[8].innerText;
            $v('txt_AllFee').value = tr.cells[9].innerText;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server" target="fraDetail">
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="hidHospitalID" runat="server" />
        <asp:HiddenField ID="hidPatientID" runat="server" />
        <asp:HiddenField ID="hidFlag" runat="server" />
        <asp:HiddenField ID="hidModuleFlag" runat="server" />
        <asp:HiddenField ID="h_FeeRight" runat="server" />
        <asp:HiddenField ID="hidRegist" runat="server" />
        <asp:HiddenField ID="h_System_Money" runat="server" />
        <asp:HiddenField ID="h_InvoiceNoFlag" runat="server" />
        <asp:HiddenField ID="h_InsurServiceList" runat="server" />
        <asp:HiddenField ID="h_HISYBPath" runat="server" />
        <asp:HiddenField ID="hidInvoiceNum" runat="server" />
        <asp:HiddenField ID="hidDrugFlag" runat="server" />
        <asp:HiddenField ID="hidItemFlag" runat="server" />
        <asp:HiddenField ID="h_HaveInvoice" runat="server" />
        <asp:HiddenField ID="h_FCSURL" runat="server" />
        <asp:HiddenField ID="h_FCSUSEFlag" runat="server" />
        <asp:HiddenField ID="h_More" runat="server" Value="1" /><%-- 第二行查询条件总显示：总按之查询 --%>
        <asp:HiddenField ID="h_DoctorID" runat="server" />
        <asp:HiddenField ID="h_DeptID" runat="server" />
        <asp:HiddenField ID="txt_VisitNo" runat="server" />
        <asp:HiddenField ID="h_FeeType" runat="server" />
        <table>
            <tr id="trSearchInfo" runat="server">
                <td>就诊号：<asp:TextBox ID="txt_VisitNos" runat="server" />
                    病人ID：<asp:TextBox ID="txt_PatientID" runat="server" />
                    <asp:LinkButton ID="lb_Search" runat="server" Text="查询" OnClick="lb_Search_Click" PostBackUrl="oDoct_Fee_Affirm_Detail.aspx?ModuleFlag=1" /></td>
            </tr>
            <tr id="trSearchInfo2" runat="server">
                <td>就诊日期：<asp:TextBox ID="txt_FirstVisitDate" runat="server" />至<asp:TextBox ID="txt_LastVisitDate" runat="server" />
                    就诊号：<asp:TextBox ID="txt_FirstVisitNo" runat="server" />至<asp:TextBox ID="txt_LastVisitNo" runat="server" />
                    费别：<asp:DropDownList ID="drop_FeeTypes" runat="server" />
                    医生：<asp:TextBox ID="txt_OrderDoctor" runat="server" /><cc1:AutoCompleteExtender ID="acDoctorName" runat="server" TargetControlID="txt_OrderDoctor" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetDoctor" MinimumPrefixLength="1" OnClientItemSelected="DoctorSelected" />
                    科室：<asp:TextBox ID="txt_OrderDept" runat="server" /><cc1:AutoCompleteExtender ID="acDeptName" runat="server" TargetControlID="txt_OrderDept" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetDept" MinimumPrefixLength="1" OnClientItemSelected="DeptSelected" />
                    姓名：<asp:TextBox ID="txt_PatientNames" runat="server" /></td>
            </tr>
            <tr>
                <td>费别：<asp:DropDownList ID="drop_FeeType" runat="server" />
                    支付方式：<asp:DropDownList ID="drop_PayType" runat="server" />
                    预交金余额：<input id="txt_InActMoney" type="text" runat="server" />
                    费用：<asp:TextBox ID="txt_AllCost" runat="server" ReadOnly="true" />
                    实收：<asp:TextBox ID="txt_AllFee" runat="server" ReadOnly="true" /></td>
            </tr>
            <tr>
                <td>当前发票号：<asp:Label ID="lb_CurrentNo" runat="server" />
                    起始号：<asp:Label ID="lb_FirstNo" runat="server" />
                    终止号：<asp:Label ID="lb_LastNo" runat="server" /></td>
            </tr>
        </table>
        <iframe id="fraDetail" name="fraDetail" style="width:100%;height:400px" src="<%= ModuleFlag == "1" ? "" : "oDoct_Fee_Affirm_Detail.aspx" + Request.Url.Query %>"></iframe>
    </form>
</body>
</html>
