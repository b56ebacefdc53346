<%@ Page Language="C#" AutoEventWireup="true" Inherits="oDOCT.oDoct_PrePay_Deduct" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>门诊扣款作废</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 刷卡：按卡号取病人（oDoct_DeduHandler.aspx Flag=1，答“病人ID|姓名|性别|…”，无此卡时答提示），再列出其扣费
        function GetPatByCard() {
            var card = $v('txt_CardNo').value.trim();
            if (card == '') return;
            var xhr = new XMLHttpRequest();
            xhr.open('POST', 'oDoct_DeduHandler.aspx', false);
            xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            xhr.send('Flag=1&CardNo=' + encodeURIComponent(card));
            var patient = xhr.responseText.split('|');
            if (xhr.status != 200 || patient.length < 3) { alert(xhr.status != 200 ? '查询失败：' + xhr.status : xhr.responseText); return; }
            $v('txt_PatientID').value = patient[0];
            ShowDetail(patient[1], patient[2]);
        }
        // 列出病人的扣费（oDoct_PrePay_Deduct_Detail.aspx 按查询串过滤）
        function ShowDetail(name, sex) {
            $v('fraDetail').src = 'oDoct_PrePay_Deduct_Detail.aspx?PatientID=' + encodeURIComponent($v('txt_PatientID').value.trim())
                + '&VisitNo=' + encodeURIComponent($v('txt_VisitNo').value.trim()) + '&CardNo=' + encodeURIComponent($v('txt_CardNo').value.trim())
                + '&Name=' + encodeURIComponent(name || '') + '&Sex=' + encodeURIComponent(sex || '') + '&StartDate=&EndDate=';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        病人ID：<asp:TextBox ID="txt_PatientID" runat="server" />
        就诊号：<asp:TextBox ID="txt_VisitNo" runat="server" />
        卡号：<input id="txt_CardNo" type="text" onkeydown="if (event.keyCode == 13) { GetPatByCard(); return false; }" />
        <input id="btnSearch" type="button" value="查询" onclick="if ($v('txt_CardNo').value.trim() != '') GetPatByCard(); else ShowDetail();" />
        <iframe id="fraDetail" style="width:100%;height:400px"></iframe>
    </form>
</body>
</html>
