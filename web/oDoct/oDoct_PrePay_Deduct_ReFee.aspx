<%@ Page Language="C#" AutoEventWireup="true" Inherits="oDOCT.oDoct_PrePay_Deduct_ReFee" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>预交金扣费退费</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        function Lines() { return document.querySelectorAll('#tb_Refee tr[recipesubno]'); }
        // 退费后数量改变：数量须在 0 与原数量之间；每项退费 =（原数量 − 退费后数量）× 单价，按舍入原则（保留的小数位数）取舍，并合计
        function UpdateMoney() {
            var digits = parseInt($v('h_System_Money').value, 10), total = 0, rows = Lines();
            if (isNaN(digits)) digits = 2;
            for (var i = 0; i < rows.length; i++) {
                var tr = rows[i], input = $v('txt_newAmount' + i), amount = parseFloat(tr.getAttribute('amount')), newAmount = Number(input.value);
                if (input.value.trim() == '' || isNaN(newAmount) || newAmount < 0 || newAmount > amount) {
                    alert('第 ' + tr.getAttribute('recipesubno') + ' 项退费后的数量须在 0 与 ' + amount + ' 之间！');
                    input.value = amount;
                    newAmount = amount;
                }
                var refund = Number(((amount - newAmount) * parseFloat(tr.getAttribute('price'))).toFixed(digits));
                if (tr.cells.length < 13) tr.insertCell(12);
                tr.cells[12].innerText = refund.toFixed(digits);
                total += refund;
            }
            $v('sp_Total').innerText = total.toFixed(digits);
        }
        // 退费：已配药/发药（Flag=22）或已在医保登记（Flag=23）的处方不能退；再按各项退费后的数量退费（Flag=21），成功后关闭
        function Post(data) {
            var xhr = new XMLHttpRequest(), body = [];
            for (var k in data) body.push(k + '=' + encodeURIComponent(data[k]));
            xhr.open('POST', 'oDoct_DeduHandler.aspx', false);
            xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            xhr.send(body.join('&'));
            if (xhr.status != 200) throw new Error('退费失败：' + xhr.status);
            return xhr.responseText;
        }
        function ReFee() {
            var query = new URLSearchParams(location.search), visitNo = query.get('VisitNo'), recipeNo = query.get('RecipeNo'), info = [], rows = Lines();
            for (var i = 0; i < rows.length; i++) info.push(rows[i].getAttribute('recipesubno') + ',' + $v('txt_newAmount' + i).value.trim());
            try {
                var msg = Post({ Flag: '22', RecipeNos: recipeNo, VisitNo: visitNo }) || Post({ Flag: '23', RecipeNo: recipeNo, VisitNo: visitNo });
                if (msg != '') { alert(msg); return; }
                msg = Post({ Flag: '21', PatientID: query.get('PatientID'), VisitNo: visitNo, deductionNo: query.get('DeductionNo'), RecipeNo: recipeNo, DeductionInfo: info.join(';') });
            } catch (e) { alert(e.message); return; }
            alert(msg);
            if (msg.indexOf('退费成功') != 0) return;
            window.returnValue = '1';
            if (window.opener && window.opener.RefreshList) window.opener.RefreshList();
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_System_Money" runat="server" />
        <table id="tb_Refee">
            <tr><th>处方号</th><th>序号</th><th>分类</th><th>项目</th><th>规格</th><th>单位</th><th>单价</th><th>数量</th><th>退费后数量</th><th>组套</th><th>费用</th><th>实收</th><th>退费</th></tr>
            <%= strRefeeInfo %>
        </table>
        退费合计：<span id="sp_Total">0.00</span>
        <input id="btnReFee" type="button" value="退费" onclick="ReFee()" />
    </form>
</body>
</html>
