<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Templete_Add" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>医嘱模板</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        function nz(v) { return v == null ? '' : String(v).replace(/[,|]/g, ' '); }
        // 把开医嘱页的医嘱存为模板：开医嘱页的 TempletOrders(EntrFlag) 答 {VisitNo, Orders:[{OrderNo,OrderSubNo,OrderClass,OrderCode,OrderText,Dosage,DosageUnit,
        // Administration,Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,ItemSet}]}；规格、单位取自本次就诊已存医嘱（GetSaveTempletSpec）
        function SaveTemplet() {
            var flag = $v('h_EntrFlag').value, o = window.opener && window.opener.TempletOrders ? window.opener.TempletOrders(flag) : null;
            if (!o || !o.Orders.length) { alert('没有可存为模板的医嘱！'); return; }
            var r = Web.oDOCT.oDoct_Templete_Add.GetSaveTempletSpec(o.VisitNo);
            if (r.error) { alert(r.error.Message); return; }
            if (r.value && r.value.charAt(0) != '{') { alert(r.value.split('$')[0]); return; }
            var spec = r.value ? JSON.parse(r.value).dtorder : [], d = [];
            o.Orders.forEach(function (x, i) {
                var p = spec.filter(function (s) { return s.OrderNo == x.OrderNo && s.OrderSubNo == x.OrderSubNo && s.OrderCode == x.OrderCode; })[0] || {};
                d.push((flag == '1' ? [x.OrderNo, x.OrderSubNo, x.OrderClass, x.OrderCode, x.OrderText, p.PriceSpec, p.Unit, x.Dosage, x.DosageUnit, x.Administration, x.Duration,
                    x.DurationUnit, x.Frequecy, x.FreqCounter, x.FreqInterval, x.FreqIntervalUnit, x.ItemSet] : [i + 1, x.OrderClass, x.OrderCode, p.PriceSpec, p.Unit]).map(nz).join(','));
            });
            var scope = $v('ck_Condition_1').checked ? 'Dept' : $v('ck_Condition_2').checked ? 'ALL' : 'Person';
            var m = [$v('txt_TempName').value, $v('drop_TempClass').value || o.Orders[0].OrderClass, $v('txt_Disage').value, $v('drop_TempHos').value, '', '', '',
                scope == 'Dept' ? $v('h_DeptID').value : '', scope == 'Person' ? $v('h_DoctorID').value : ''].map(nz).join(',');
            r = Web.oDOCT.oDoct_Templete_Add.SaveTemplet(m, d.join('|'), flag);
            if (r.error) { alert(r.error.Message); return; }
            if (r.value != '1') { alert(r.value.split('$')[0]); return; }
            alert('模板保存成功！');
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="h_FeeType" runat="server" />
        <asp:HiddenField ID="h_DeptID" runat="server" />
        <asp:HiddenField ID="h_DoctorID" runat="server" />
        <asp:HiddenField ID="h_EntrFlag" runat="server" />
        类别：<asp:DropDownList ID="drop_TempClass" runat="server" />
        <asp:DropDownList ID="drop_TempHos" runat="server">
            <asp:ListItem Value="1">门诊</asp:ListItem>
            <asp:ListItem Value="2">通用</asp:ListItem>
            <asp:ListItem Value="3">住院</asp:ListItem>
        </asp:DropDownList>
        <asp:RadioButtonList ID="ck_Condition" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Selected="True">个人模板</asp:ListItem>
            <asp:ListItem>科室模板</asp:ListItem>
            <asp:ListItem>全院模板</asp:ListItem>
        </asp:RadioButtonList>
        模板名称：<asp:TextBox ID="txt_TempName" runat="server" />
        诊断：<asp:TextBox ID="txt_Disage" runat="server" />
        <input type="button" id="btnSave" value="保存" onclick="SaveTemplet()" />
    </form>
</body>
</html>
