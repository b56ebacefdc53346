<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.ClinicBase.ClinicBase_DiagMaintenance" EnableEventValidation="false" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>诊断模板维护</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="hidDept" runat="server" />
        <asp:HiddenField ID="hidDoctor" runat="server" />
        <asp:HiddenField ID="hidHospitalID" runat="server" />
        <asp:HiddenField ID="hidTempletNo" runat="server" />
        <asp:HiddenField ID="hidFlag" runat="server" />
        模板名称：<asp:TextBox ID="txtTempletText" runat="server" />
        <asp:RadioButton ID="rbtnPer" runat="server" GroupName="Scope" Text="个人" />
        <asp:RadioButton ID="rbtnDept" runat="server" GroupName="Scope" Text="科室" />
        <asp:RadioButton ID="rbtnAll" runat="server" GroupName="Scope" Text="全院" />
        <asp:Button ID="btnsSearches" runat="server" Text="查询" OnClick="btnsSearches_Click" />
        <yyc:SmartGridView ID="gvInfo" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="15" OnRowCommand="gvInfo_RowCommand" OnPageIndexChanging="gvInfo_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="TempletNo" HeaderText="模板号" />
                <asp:BoundField DataField="TempletText" HeaderText="模板名称" />
                <asp:BoundField DataField="DeptName" HeaderText="科室" />
                <asp:BoundField DataField="Name" HeaderText="医生" />
                <asp:TemplateField><ItemTemplate><asp:LinkButton ID="lbtnEdit" runat="server" Text="编辑" CommandName="EditData" CommandArgument='<%# Eval("TempletNo") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField><ItemTemplate><asp:LinkButton ID="lbtnDel" runat="server" Text="删除" CommandName="DelData" CommandArgument='<%# Eval("TempletNo") %>' /></ItemTemplate></asp:TemplateField>
            </Columns>
        </yyc:SmartGridView>
        <table id="tabDetail">
            <tr><th>序号</th><th>诊断名称</th><th>诊断编码</th><th></th><th></th></tr>
            <%= templetDetailRow %>
        </table>
    </form>
</body>
</html>
