<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_DiagSel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>诊断模板选择</title>
    <script type="text/javascript">
        // 选择（btnSelect）后：s 为所选模板的诊断 "序号,编码,名称,拼音码,五笔码,科室,医生|…"，交回打开本页的诊断页并关闭
        function closeWin(s) {
            if (s == '') { alert('请勾选诊断模板'); return; }
            window.returnValue = s;
            if (window.opener && window.opener.SetDiag) window.opener.SetDiag(s);
            window.close();
        }
        // 点模板名称：打开该模板的诊断明细
        function openwin_TempletDetail(templetNo) {
            window.open('oDoct_DiagSelDetail.aspx?TempletNo=' + encodeURIComponent(templetNo), 'DiagSelDetail', 'width=600,height=400,resizable=yes,scrollbars=yes');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <input type="checkbox" id="chkPer" runat="server" />个人
        <input type="checkbox" id="chkDept" runat="server" />科室
        <input type="checkbox" id="chkAll" runat="server" />全院
        <asp:Button ID="btnsSearches" runat="server" Text="查询" OnClick="btnSearches_Click" />
        <asp:Button ID="btnSelect" runat="server" Text="选择" OnClick="btnSelect_Click" />
        <yyc:SmartGridView ID="gvInfo" runat="server" AutoGenerateColumns="false" DataKeyNames="TempletNo" AllowPaging="true" PageSize="15" OnPageIndexChanging="gvInfo_PageIndexChanging">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chk" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="TempletNo" HeaderText="模板号" />
                <asp:TemplateField HeaderText="模板名称"><ItemTemplate><asp:LinkButton ID="lbtnTempletText" runat="server" Text='<%# Eval("TempletText") %>' CommandArgument='<%# Eval("TempletNo") %>' OnCommand="TempletText_Command" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="PhoneticCode" HeaderText="拼音码" />
                <asp:BoundField DataField="WangCode" HeaderText="五笔码" />
                <asp:TemplateField HeaderText="科室"><ItemTemplate><asp:Label ID="lblDept" runat="server" Text='<%# Eval("Dept") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="医生"><ItemTemplate><asp:Label ID="lblDoctor" runat="server" Text='<%# Eval("Doctor") %>' /></ItemTemplate></asp:TemplateField>
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
