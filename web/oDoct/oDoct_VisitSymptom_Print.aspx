<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_VisitSymptom_Print" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>门诊日志查询打印</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 换科室：列出该科室的医生（空为全部医生）
        function DeptChanged() {
            var r = Web.oDOCT.oDoct_VisitSymptom_Print.GetDoctor($v('ddl_Dept').value, $v('hid_HospitalID').value);
            if (r.error) { alert(r.error.Message); return; }
            var d = $v('ddl_Doctor'), t = r.value.Rows;
            d.options.length = 0;
            d.add(new Option('全部', ''));
            for (var i = 0; i < t.length; i++) d.add(new Option(t[i].Name, t[i].WorkerID));
        }
        // 打印门诊日志：原用打印控件按打印模板（strPrtMPath）打印 xmloDoct_LogInfo，本项目没有此控件；
        // 替代：把日志各记录列成表，交浏览器打印
        function PrintLog() {
            var recs = new DOMParser().parseFromString(xmloDoct_LogInfo, 'text/xml').documentElement.children, tab = $v('tabLog');
            tab.innerHTML = '';
            for (var i = 0; i < recs.length; i++) {
                var c = recs[i].children, j;
                if (i == 0) { var th = tab.insertRow(-1); for (j = 0; j < c.length; j++) th.insertCell(-1).innerText = c[j].tagName; }
                var tr = tab.insertRow(-1);
                for (j = 0; j < c.length; j++) tr.insertCell(-1).innerText = c[j].textContent.trim();
            }
            window.print();
            return false;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <script type="text/javascript">var xmloDoct_LogInfo = '<%= xmloDoct_LogInfo %>'; var strPrtMPath = '<%= strPrtMPath %>';</script>
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="hid_HospitalID" runat="server" />
        日期：<asp:TextBox ID="Txt_StartDate" runat="server" /> 至 <asp:TextBox ID="Txt_StopDate" runat="server" />
        科室：<asp:DropDownList ID="ddl_Dept" runat="server" onchange="DeptChanged()" />
        医生：<asp:DropDownList ID="ddl_Doctor" runat="server" />
        <asp:CheckBox ID="cb_HaveAll" runat="server" Text="全部就诊" />
        <asp:LinkButton ID="btn_Query" runat="server" Text="查询" OnClick="btn_Query_Click" />
        <input type="button" id="btnPrint" value="打印" onclick="PrintLog()" />
        <table id="tabLog" border="1"></table>
    </form>
</body>
</html>
