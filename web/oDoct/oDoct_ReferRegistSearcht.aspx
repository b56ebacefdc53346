<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_ReferRegistSearcht" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>转诊转出查询</title>
    <script type="text/javascript">
        // 选中医生：工号填入 txt_RegistDoctorID（查询按之）
        function DoctorSelected(s, e) { document.getElementById('txt_RegistDoctorID').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:LinkButton ID="btn_Reset" runat="server" Text="重置" OnClientClick="document.forms[0].reset();return false;" />
        <asp:LinkButton ID="btn_Fresh" runat="server" Text="查询" OnClick="btn_Fresh_Click" />
        就诊号：<asp:TextBox ID="txt_VisitNo" runat="server" />
        接收医院：<asp:TextBox ID="txt_ReceiveHospital" runat="server" />
        科室：<asp:TextBox ID="txt_RegistDept" runat="server" /><asp:TextBox ID="txt_RegistDeptID" runat="server" />
        医生：<asp:TextBox ID="txt_RegistDoctor" runat="server" /><asp:TextBox ID="txt_RegistDoctorID" runat="server" />
        <cc1:AutoCompleteExtender ID="acVistalDoctorName" runat="server" TargetControlID="txt_RegistDoctor" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetDoctor" MinimumPrefixLength="1" OnClientItemSelected="DoctorSelected" />
        转诊目的：<asp:TextBox ID="txt_TransferAim" runat="server" />
        转出医院：<asp:TextBox ID="txt_TransferHospital" runat="server" />
        诊断：<asp:TextBox ID="txt_DiagDesc" runat="server" />
        接收状态：<asp:DropDownList ID="drop_ReceiveFlag" runat="server"><asp:ListItem Value="" Text="全部" /><asp:ListItem Value="1" Text="已接收" /><asp:ListItem Value="0" Text="未接收" /></asp:DropDownList>
        转出日期：<asp:TextBox ID="txt_TransferDate1" runat="server" />—<asp:TextBox ID="txt_TransferDate2" runat="server" />
        接收日期：<asp:TextBox ID="ReceiveDate1" runat="server" />—<asp:TextBox ID="ReceiveDate2" runat="server" />
        <asp:Label ID="lb_mx" runat="server" />
        <iframe id="frmList" src="oDoct_ReferRegist_List.aspx" width="100%" height="400"></iframe>
    </form>
</body>
</html>
