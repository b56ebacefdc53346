<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Entrance" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>接诊入口</title>
    <script type="text/javascript">
        function HideTable() {
            var flag = document.getElementById("h_EntranceFlag").value;
            var direct = flag == "3" || flag == "4";
            document.getElementById("tbRegist").style.display = direct ? "none" : "";
            document.getElementById("tbDirect").style.display = direct ? "" : "none";
        }
        // 分诊接诊：换时段时按该时段的诊室与号别（oDoct_EntranceHandler.ashx）重填 诊室、号别
        function TimeSliceChange() {
            if (document.getElementById("h_EntranceFlag").value != "1") return;
            var x = new XMLHttpRequest();
            x.open("POST", "oDoct_EntranceHandler.ashx", false);
            x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            x.send("TimeSlice=" + encodeURIComponent(document.getElementById("drop_TimeSlice").value));
            var rows = [];
            if (x.responseText != "") {
                try { var json = JSON.parse(x.responseText); for (var k in json) rows = json[k]; }
                catch (e) { alert(x.responseText); return; }
            }
            Refill("drop_Station", rows, "Station");
            Refill("drop_RegistID", rows, "RegistID");
        }
        // 以各行某列的不重复值重填下拉框
        function Refill(id, rows, col) {
            var d = document.getElementById(id), seen = {};
            d.options.length = 0;
            for (var i = 0; i < rows.length; i++) {
                if (seen[rows[i][col]]) continue;
                seen[rows[i][col]] = 1;
                d.options.add(new Option(rows[i][col], rows[i][col]));
            }
        }
        window.addEventListener("load", function () { document.getElementById("drop_TimeSlice").onchange = TimeSliceChange; });
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_CurrentDate" runat="server" />
        <asp:HiddenField ID="h_EntranceFlag" runat="server" />
        <asp:HiddenField ID="h_RegistValidDay" runat="server" />
        <!-- 门诊医生站的菜单（原由 HIS 主界面给出，本项目没有）：各接诊方式与维护、统计页 -->
        <div id="divMenu">
            <a href="oDoct_Entrance.aspx?EntranceFlag=1">分诊接诊</a> <a href="oDoct_Entrance.aspx?EntranceFlag=2">挂号接诊</a>
            <a href="oDoct_Entrance.aspx?EntranceFlag=3">直接就诊</a> <a href="oDoct_Entrance.aspx?EntranceFlag=4">会诊就诊</a>
            <a href="oDoct_Entrance.aspx?EntranceFlag=5">转诊</a> <a href="oDoct_Index_New.aspx">医生工作站</a>
            <a href="oDoct_Fee_Affirm.aspx?ModuleFlag=1">预约患者挂收费</a> |
            <a href="oDoct_Visit_Templet_Admin.aspx">就诊模板</a> <a href="oDoct_Drug_Templet_Admin.aspx">药品模板</a>
            <a href="oDoct_Clinic_Templet_Admin.aspx">诊疗项目模板</a> <a href="oDoct_DrugDaily_Templet_Admin.aspx">常用药模板</a>
            <a href="../ClinicBase/ClinicBase_DiagMaintenance.aspx">诊断模板</a> |
            <a href="oDoct_Statistic_Index.aspx">工作统计</a> <a href="oDoct_VisitSymptom_Print.aspx">门诊日志</a>
        </div>
        <asp:ImageButton ID="img_btn_Close" runat="server" AlternateText="关闭" OnClick="img_btn_Close_Click" />
        就诊日期：<asp:TextBox ID="txt_VisitDate" runat="server" />
        <table id="tbRegist">
            <tr><td>医生：<asp:TextBox ID="txt_Doctor" runat="server" /></td><td>科室：<asp:TextBox ID="txt_Dept" runat="server" /></td></tr>
            <tr><td>时段：<asp:DropDownList ID="drop_TimeSlice" runat="server" /></td><td>号别：<asp:DropDownList ID="drop_RegistID" runat="server" /></td></tr>
            <tr><td>诊室：<asp:DropDownList ID="drop_Station" runat="server" /></td>
                <td><asp:Button ID="btn_Disp" runat="server" Text="接 诊" OnClick="btn_Disp_Click" />
                    <asp:Button ID="btn_RegistSearch" runat="server" Text="转诊查询" OnClick="btn_RegistSearch_Click" /></td></tr>
        </table>
        <table id="tbDirect">
            <tr><td>医生：<asp:TextBox ID="txt_DirectDoct" runat="server" /></td><td>科室：<asp:TextBox ID="txt_DirectDept" runat="server" /></td></tr>
            <tr><td>号别：<asp:DropDownList ID="drop_DirectRegistID" runat="server" /></td>
                <td><asp:Button ID="btn_DirectButton" runat="server" Text="接 诊" OnClick="btn_Disp_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
