<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Index_New" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>门诊医生工作站</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 表单 POST 到处理程序，返回应答文本
        function Post(url, fields) {
            var x = new XMLHttpRequest(), body = [];
            for (var k in fields) body.push(k + "=" + encodeURIComponent(fields[k]));
            x.open("POST", url, false);
            x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            x.send(body.join("&"));
            return x.responseText;
        }
        // 号源处理程序（oDoct_Time_New.ashx）的一类数据：JSON 行数组
        function TimeData(flag) {
            var r = Post("oDoct_Time_New.ashx", { Flag: flag, DoctorID: $v("h_workerid").value, TimeStart: $v("txt_VisitDateStart").value, TimeEnd: $v("txt_VisitDateEnd").value });
            try { return JSON.parse(r); } catch (e) { alert(r); return []; }
        }
        // 以各行某列的不重复值重填下拉框
        function Refill(id, rows, col) {
            var d = $v(id), seen = {};
            d.options.length = 0;
            for (var i = 0; i < rows.length; i++) {
                if (seen[rows[i][col]]) continue;
                seen[rows[i][col]] = 1;
                d.options.add(new Option(rows[i][col], rows[i][col]));
            }
        }
        // 按就诊日期范围重填时段、诊室、号别：有本医生排班（2B01）取排班的号别与时段，否则取时段字典（3C03）、诊室（3C02）与直接就诊号别（4D01）
        function RefillSources() {
            var sche = TimeData("2B01");
            if (sche.length > 0) {
                Refill("drp_RegistType", sche, "RegistID");
                Refill("drop_TimeSlice", sche, "TimeSlice");
                return;
            }
            Refill("drop_TimeSlice", TimeData("3C03"), "TimeName");
            Refill("drp_Station", TimeData("3C02"), "Station");
            Refill("drp_RegistType", TimeData("4D01"), "RegistID");
        }
        // 选日期范围（本日、挂号有效期内）
        function DateRangeChange() {
            var d = $v("sel_DateRange").value.split("|");
            $v("txt_VisitDateStart").value = d[0];
            $v("txt_VisitDateEnd").value = d[1];
            RefillSources();
        }
        // 手填的就诊日期须在挂号有效期内（New_Time_ValidTime.ashx），超出时改回有效期的界限
        function DateChange() {
            var d = Post("New_Time_ValidTime.ashx", { Flag: "1A", RegistDate: $v("h_RegistValidDate").value }).split("|");
            if (d.length < 2) { alert(d[0]); return; }
            var s = $v("txt_VisitDateStart"), e = $v("txt_VisitDateEnd");
            if (s.value < d[0] || s.value > d[1] || e.value < d[0] || e.value > d[1]) {
                alert("就诊日期须在挂号有效期内：" + d[0] + " 至 " + d[1]);
                if (s.value < d[0] || s.value > d[1]) s.value = d[0];
                if (e.value < d[0] || e.value > d[1]) e.value = d[1];
            }
            RefillSources();
        }
        window.addEventListener("load", function () {
            // 日期范围的选项（oDoct_Defind_Time.ashx）：名称|起|止@…
            var r = Post("oDoct_Defind_Time.ashx", { Flag: "1A", RegistDate: $v("h_RegistValidDate").value }).split("@");
            for (var i = 0; i < r.length; i++) {
                var f = r[i].split("|");
                if (f.length == 3) $v("sel_DateRange").options.add(new Option(f[0], f[1] + "|" + f[2]));
            }
            $v("sel_DateRange").onchange = DateRangeChange;
            $v("txt_VisitDateStart").onchange = DateChange;
            $v("txt_VisitDateEnd").onchange = DateChange;
        });
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_workerid" runat="server" />
        <asp:HiddenField ID="h_deptid" runat="server" />
        <asp:HiddenField ID="h_hospitalid" runat="server" />
        <asp:HiddenField ID="h_RegistValidDate" runat="server" />
        <asp:HiddenField ID="h_reqdeptid" runat="server" />
        <asp:HiddenField ID="h_reqdoctor" runat="server" />
        <asp:HiddenField ID="h_Rights" runat="server" />
        时段：<asp:DropDownList ID="drop_TimeSlice" runat="server" />
        诊室：<asp:DropDownList ID="drp_Station" runat="server" />
        号别：<asp:DropDownList ID="drp_RegistType" runat="server" />
        就诊日期：<asp:TextBox ID="txt_VisitDateStart" runat="server" />－<asp:TextBox ID="txt_VisitDateEnd" runat="server" />
        <select id="sel_DateRange"></select>
        挂号号别：<asp:DropDownList ID="drp_Regist_RegistType" runat="server" />
        费别：<asp:DropDownList ID="drp_Regist_FeeType" runat="server" />
        民族：<asp:DropDownList ID="drp_Regist_Nation" runat="server" />
    </form>
</body>
</html>
