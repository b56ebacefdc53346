<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_PatientQueue" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>候诊队列</title>
    <script type="text/javascript">
        function Hide() { document.getElementById("divFilter").style.display = "none"; }
        // 点击队列行：选中该行，工作站（oDoct_Index.aspx）据其 VisitNo 属性接诊、取消、结束
        document.addEventListener("click", function (e) {
            var tr = e.target.closest("tr[VisitNo]");
            if (!tr) return;
            var rows = document.querySelectorAll("tr[picked]");
            for (var i = 0; i < rows.length; i++) { rows[i].removeAttribute("picked"); rows[i].style.backgroundColor = ""; }
            tr.setAttribute("picked", "1");
            tr.style.backgroundColor = "#cde";
        });
        // 自动刷新：勾选时每 10 秒取一次服务器时间（GetDate）并刷新队列
        var flushTimer = null;
        function AutoFlush() {
            clearTimeout(flushTimer);
            if (!document.getElementById("ck_Reflush").checked) return;
            flushTimer = setTimeout(function () {
                var r = Web.oDOCT.oDoct_PatientQueue.GetDate();
                if (r.error) { alert(r.error.Message); return; }
                document.getElementById("sp_Time").innerHTML = r.value;
                document.getElementById("btn_Reflush").click();
            }, 10000);
        }
        window.addEventListener("load", function () {
            document.getElementById("ck_Reflush").onclick = AutoFlush;
            AutoFlush();
        });
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_EntranceFlag" runat="server" />
        <asp:HiddenField ID="h_RegistID" runat="server" />
        <asp:HiddenField ID="h_CardFlag" runat="server" />
        <asp:HiddenField ID="h_PatientID" runat="server" />
        <asp:HiddenField ID="hidInsuranceFeeType" runat="server" />
        <asp:HiddenField ID="h_OtherVisitNo" runat="server" />
        <asp:RadioButtonList ID="rad_VisitCondition" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rad_VisitCondition_SelectedIndexChanged">
            <asp:ListItem Value="1">候诊</asp:ListItem><asp:ListItem Value="2">就诊中</asp:ListItem><asp:ListItem Value="3">已就诊</asp:ListItem>
        </asp:RadioButtonList>
        <div id="divFilter">
            <asp:RadioButtonList ID="rad_RegistCondition" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rad_RegistCondition_SelectedIndexChanged">
                <asp:ListItem Value="1">本医生</asp:ListItem><asp:ListItem Value="2">本号别</asp:ListItem>
            </asp:RadioButtonList>
            <asp:RadioButtonList ID="rad_AllCondition" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rad_AllCondition_SelectedIndexChanged">
                <asp:ListItem Value="1">全部</asp:ListItem><asp:ListItem Value="2">普通</asp:ListItem><asp:ListItem Value="3">优先</asp:ListItem>
            </asp:RadioButtonList>
        </div>
        <asp:CheckBox ID="ck_Reflush" runat="server" Text="自动刷新" />
        <span id="sp_Time"></span>
        <asp:Button ID="btn_Reflush" runat="server" Text="刷新" OnClick="btn_Reflush_Click" />
        <yyc:SmartGridView ID="grv" runat="server" DataSourceID="objSrcGridView" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true" PageSize="20"
            OnPageIndexChanging="grv_PageIndexChanging" OnSorted="grv_Sorted" OnSorting="grv_Sorting" OnRowCreated="grv_RowCreated" OnRowDataBound="grv_RowDataBound">
            <Columns>
                <asp:BoundField DataField="QueueNo" HeaderText="序号" SortExpression="QueueNo" />
                <asp:BoundField DataField="PriorityName" HeaderText="优先" />
                <asp:BoundField DataField="PatientID" HeaderText="病人ID" SortExpression="PatientID" />
                <asp:BoundField DataField="PatientName" HeaderText="姓名" SortExpression="PatientName" />
                <asp:BoundField DataField="Sex" HeaderText="性别" />
                <asp:BoundField DataField="Age" HeaderText="年龄" />
                <asp:BoundField DataField="FeeType" HeaderText="费别" />
                <asp:BoundField DataField="RegistID" HeaderText="号别" />
                <asp:BoundField DataField="RegistDate" HeaderText="挂号时间" SortExpression="RegistDate" />
                <asp:BoundField DataField="VisitStatus" HeaderText="状态" />
                <asp:BoundField DataField="DoctorName" HeaderText="医生" />
                <asp:BoundField DataField="VisitNo" HeaderText="就诊号" SortExpression="VisitNo" />
                <asp:BoundField DataField="RegistStatus" HeaderText="挂号状态" />
            </Columns>
        </yyc:SmartGridView>
        <asp:ObjectDataSource ID="objSrcGridView" runat="server" TypeName="BLL.DBSelect" SelectMethod="GetOnePageData" />
    </form>
</body>
</html>
