<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Index" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>门诊医生工作站</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 每次载入时按接诊方式与收费权限显示：直接就诊（EntranceFlag 3）才有登记区，有收费权限才有卡扣费、卡结束
        function SetScriptStyle() {
            $v("tbRegist").style.display = $v("h_EntranceFlag").value == "3" ? "" : "none";
            var fee = $v("h_FeeRights").value == "1" ? "" : "none";
            $v("btn_CardFee").style.display = fee;
            $v("btn_CardFinish").style.display = fee;
            if ($v("h_EntranceFlag").value == "3") RegistPrice();
            $v("txt_PatientID").onchange = GetPatient;
            $v("drop_FeeType").onchange = RegistPrice;
        }
        // 刷新队列：按队列页的“刷新”回发，保留其筛选条件
        function Flush() { $v("ifrQueue").contentWindow.document.getElementById("btn_Reflush").click(); return false; }
        // 工作站操作（oDoct_OperatorHandler.ashx）：表单 POST，返回应答文本
        function Operate(fields) {
            var x = new XMLHttpRequest(), body = [];
            for (var k in fields) body.push(k + "=" + encodeURIComponent(fields[k]));
            x.open("POST", "oDoct_OperatorHandler.ashx", false);
            x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            x.send(body.join("&"));
            return x.responseText;
        }
        function IsMoney(r) { return /^-?\d+(\.\d+)?$/.test(r); }
        // 队列中选中的行（VisitNo 属性）记入 h_VisitNo、h_PatientID、h_FeeType；未选时为已接诊的就诊
        function Picked() {
            var tr = $v("ifrQueue").contentWindow.document.querySelector("tr[picked]");
            if (tr) {
                $v("h_VisitNo").value = tr.getAttribute("VisitNo");
                $v("h_PatientID").value = tr.cells[2].innerText.trim();
                $v("h_FeeType").value = tr.cells[6].innerText.trim();
                $v("h_VisitNo").setAttribute("patient", tr.cells[3].innerText.trim() + "|" + tr.cells[4].innerText.trim());
            }
            if ($v("h_VisitNo").value == "") { alert("请先在队列中选择患者！"); return false; }
            return true;
        }
        // 接诊（Flag 1），打开该次就诊的医生工作区
        function Receive() {
            if (!Picked()) return false;
            var r = Operate({ Flag: "1", VisitNo: $v("h_VisitNo").value, EntranceFlag: $v("h_EntranceFlag").value });
            if (r != "") { alert(r); return false; }
            Flush();
            // 患者档案（Flag 21）中的出生日期、民族供入院申请；无档案时只带队列行的姓名、性别
            var p = Operate({ Flag: "21", PatientID: $v("h_PatientID").value }).split("|");
            if (p.length < 8) p = ["", ""].concat(($v("h_VisitNo").getAttribute("patient") || "|").split("|"), ["", "", ""]);
            var q = { VisitNo: $v("h_VisitNo").value, PatientID: $v("h_PatientID").value, FeeType: $v("h_FeeType").value, Name: p[1],
                Sex: p[2], Birthday: p[3], Nation: p[5], RegistID: $v("h_RegistID").value, EntranceFlag: $v("h_EntranceFlag").value };
            var url = [];
            for (var k in q) url.push(k + "=" + encodeURIComponent(q[k]));
            window.open("oDoct_OperateDetail.aspx?" + url.join("&"), "OperateDetail");
            return false;
        }
        // 取消接诊（Flag 6）
        function CancelVisit() {
            if (!Picked()) return false;
            var r = Operate({ Flag: "6", VisitNo: $v("h_VisitNo").value, EntranceFlag: $v("h_EntranceFlag").value });
            if (r != "1") { alert(r); return false; }
            alert("已取消接诊！");
            $v("h_VisitNo").value = "";
            Flush();
            return false;
        }
        // 结束就诊：12 现金，17 卡（预交金扣款后结束），16 卡扣费（不结束）；只结束就诊中（挂号状态 4，Flag 31）的患者
        function Finish(flag) {
            if (!Picked()) return false;
            var visitNo = $v("h_VisitNo").value;
            if (flag != "16") {
                $v("hidRegistStatus").value = Operate({ Flag: "31", VisitNo: visitNo });
                if ($v("hidRegistStatus").value != "4") { alert("该患者不在就诊中，不能结束就诊！"); return false; }
            }
            var r = Operate({ Flag: flag, VisitNo: visitNo, PatientID: $v("h_PatientID").value, EntrFlag: $v("h_EntranceFlag").value,
                PrePayFlag: flag == "12" ? "0" : "1", RegistID: $v("h_RegistID").value, BeginVisitDate: "" });
            if (flag == "12" ? r != "1" : !IsMoney(r)) { alert(r); return false; }
            alert((flag == "16" ? "扣费成功！" : "就诊结束！") + (flag == "12" ? "" : "预交金余额：" + r));
            if (flag != "16") $v("h_VisitNo").value = "";
            Flush();
            return false;
        }
        // 预交金余额（Flag 15）
        function PrePay() {
            if (!Picked()) return false;
            var r = Operate({ Flag: "15", PatientID: $v("h_PatientID").value });
            if (!IsMoney(r)) { alert(r); return false; }
            $v("sp_PrePay").innerHTML = "预交金余额：" + r;
            return false;
        }
        // 患者信息（病人ID|姓名|性别|出生日期|费别|民族|住址|卡号）填入登记区
        function FillPatient(r) {
            var p = r.split("|");
            if (p.length < 8) { alert(r); return; }
            $v("txt_PatientID").value = p[0];
            $v("txt_Name").value = p[1];
            $v("drop_Sex").value = p[2];
            var age = "";
            if (p[3] != "") age = new Date().getFullYear() - parseInt(p[3].substring(0, 4), 10);
            $v("txt_Age").value = age;
            $v("txt_Age").setAttribute("birthday", p[3]);
            if (p[4] != "") $v("drop_FeeType").value = p[4];
            $v("ddlNation").value = p[5];
            $v("txtAddress").value = p[6];
        }
        // 按病人ID取患者（Flag 21）
        function GetPatient() {
            if ($v("txt_PatientID").value.trim() != "") FillPatient(Operate({ Flag: "21", PatientID: $v("txt_PatientID").value.trim() }));
        }
        // 读卡（Flag 14）：替身，项目没有读卡器，由医生输入卡号
        function ReadCard() {
            var card = prompt("请输入卡号：", "");
            if (card) FillPatient(Operate({ Flag: "14", CardNo: card.trim() }));
            return false;
        }
        // 挂号项目的价格（Flag 10）：h_RegistFee 为“项目类别,项目编码”，按费别计价，显示应收合计
        function RegistPrice() {
            var item = $v("h_RegistFee").value.split(",");
            $v("sp_RegistFee").innerHTML = "";
            if (item.length < 2) return;
            var r = Operate({ Flag: "10", DefaultID: item[0], IDClass: item[1], FeeType: $v("drop_FeeType").value });
            var lines = r.split("|"), fee = 0;
            for (var i = 0; i < lines.length; i++) {
                var f = lines[i].split(",");
                if (f.length < 13) { if (lines[i] != "") { alert(r); return; } continue; }
                fee += parseFloat(f[12]);
            }
            $v("sp_RegistFee").innerHTML = "挂号费：" + fee.toFixed(2);
        }
        // 直接就诊登记（Flag 13）：病人ID|姓名|性别|年龄，号别取入口所选
        function Regist() {
            var age = $v("txt_Age");
            var r = Operate({ Flag: "13", str: [$v("txt_PatientID").value.trim(), $v("txt_Name").value.trim(), $v("drop_Sex").value, age.value.trim()].join("|"),
                RegistID: $v("h_RegistID").value, FeeType: $v("drop_FeeType").value, Birthday: age.getAttribute("birthday") || "", Nation: $v("ddlNation").value, Address: $v("txtAddress").value.trim() });
            if (!/^Z\d+$/.test(r)) { alert(r); return false; }
            alert("登记成功！就诊号：" + r);
            Flush();
            return false;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="h_VisitNo" runat="server" />
        <asp:HiddenField ID="h_PatientID" runat="server" />
        <asp:HiddenField ID="h_Gather" runat="server" />
        <asp:HiddenField ID="h_FeeType" runat="server" />
        <asp:HiddenField ID="h_EntranceFlag" runat="server" />
        <asp:HiddenField ID="h_RegistID" runat="server" />
        <asp:HiddenField ID="h_System_Money" runat="server" />
        <asp:HiddenField ID="h_Chronic" runat="server" />
        <asp:HiddenField ID="h_FeeRights" runat="server" />
        <asp:HiddenField ID="h_OtherVisitNo" runat="server" />
        <asp:HiddenField ID="h_RegistFee" runat="server" />
        <asp:HiddenField ID="hidRegistStatus" runat="server" />
        <input type="button" id="btn_Receive" value="接诊" onclick="Receive()" />
        <input type="button" id="btn_Cancel" value="取消接诊" onclick="CancelVisit()" />
        <input type="button" id="btn_Finish" value="结束就诊" onclick="Finish('12')" />
        <input type="button" id="btn_CardFee" value="卡扣费" onclick="Finish('16')" />
        <input type="button" id="btn_CardFinish" value="卡结束" onclick="Finish('17')" />
        <input type="button" id="btn_PrePay" value="预交金" onclick="PrePay()" />
        <span id="sp_PrePay"></span>
        病人ID：<asp:TextBox ID="txt_PatientID" runat="server" />
        <cc1:AutoCompleteExtender ID="acPatientID" runat="server" TargetControlID="txt_PatientID" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetPatient" MinimumPrefixLength="1" />
        费别：<asp:DropDownList ID="drop_FeeType" runat="server" />
        医保类型：<asp:DropDownList ID="drop_InsurType" runat="server" />
        民族：<asp:DropDownList ID="ddlNation" runat="server" />
        <asp:LinkButton ID="btn_Reflush" runat="server" Text="刷新" OnClick="btn_Reflush_Click" />
        <table id="tbRegist">
            <tr><td>姓名：<asp:TextBox ID="txt_Name" runat="server" /></td>
                <td>性别：<asp:DropDownList ID="drop_Sex" runat="server"><asp:ListItem>男</asp:ListItem><asp:ListItem>女</asp:ListItem></asp:DropDownList></td>
                <td>年龄：<asp:TextBox ID="txt_Age" runat="server" oninput="this.removeAttribute('birthday')" /></td>
                <td>住址：<asp:TextBox ID="txtAddress" runat="server" /></td>
                <td><input type="button" id="btn_Card" value="读卡" onclick="ReadCard()" />
                    <input type="button" id="btn_Regist" value="登记" onclick="Regist()" /> <span id="sp_RegistFee"></span></td></tr>
        </table>
        <iframe id="ifrQueue" src="<%= PatientQueueSrc %>" width="100%" height="400"></iframe>
    </form>
</body>
</html>
