<%@ Page Language="C#" AutoEventWireup="true" Inherits="oDOCT.oDoct_PrePay_Deduct_ReFee" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>预交金扣费退费</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_System_Money" runat="server" />
        <table id="tb_Refee">
            <tr><th>处方号</th><th>序号</th><th>分类</th><th>项目</th><th>规格</th><th>单位</th><th>单价</th><th>数量</th><th>退费后数量</th><th>组套</th><th>费用</th><th>实收</th></tr>
            <%= strRefeeInfo %>
        </table>
    </form>
</body>
</html>
