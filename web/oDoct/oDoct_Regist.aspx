<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Regist" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>门诊登记</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 保存：工作站的直接就诊登记（oDoct_OperatorHandler.ashx Flag 13），号别取查询串 RegistID，否则取打开本页的工作站所选
        function Save() {
            var m = /[?&]RegistID=([^&]*)/.exec(location.search), registID = m ? decodeURIComponent(m[1]) : "";
            if (registID == "" && window.opener && window.opener.document.getElementById("h_RegistID")) registID = window.opener.document.getElementById("h_RegistID").value;
            var f = { Flag: "13", str: [$v("txt_PatientID").value.trim(), $v("txt_Name").value.trim(), $v("drop_Sex").value, $v("txt_Age").value.trim() == "" ? "" : $v("txt_Age").value.trim() + $v("drop_AgeUnit").value].join("|"),
                RegistID: registID, FeeType: $v("drop_FeeType").value, Birthday: "", Nation: $v("ddlNation").value, Address: $v("txtAddress").value.trim() };
            var body = [];
            for (var k in f) body.push(k + "=" + encodeURIComponent(f[k]));
            var x = new XMLHttpRequest();
            x.open("POST", "oDoct_OperatorHandler.ashx", false);
            x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            x.send(body.join("&"));
            if (!/^Z\d+$/.test(x.responseText)) { alert(x.responseText); return false; }
            alert("登记成功！就诊号：" + x.responseText);
            window.returnValue = x.responseText;
            if (window.opener && window.opener.Flush) { window.opener.Flush(); window.close(); }
            return false;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_KeyDeptID" runat="server" />
        病人ID：<asp:TextBox ID="txt_PatientID" runat="server" />
        <cc1:AutoCompleteExtender ID="acPatientID" runat="server" TargetControlID="txt_PatientID" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetPatient" MinimumPrefixLength="1" />
        姓名：<asp:TextBox ID="txt_Name" runat="server" />
        性别：<asp:DropDownList ID="drop_Sex" runat="server"><asp:ListItem>男</asp:ListItem><asp:ListItem>女</asp:ListItem></asp:DropDownList>
        年龄：<asp:TextBox ID="txt_Age" runat="server" />
        <asp:DropDownList ID="drop_AgeUnit" runat="server"><asp:ListItem>岁</asp:ListItem><asp:ListItem>月</asp:ListItem><asp:ListItem>天</asp:ListItem></asp:DropDownList>
        费别：<asp:DropDownList ID="drop_FeeType" runat="server" />
        医保类型：<asp:DropDownList ID="drop_InsurType" runat="server" />
        民族：<asp:DropDownList ID="ddlNation" runat="server" />
        住址：<asp:TextBox ID="txtAddress" runat="server" />
        缴费：<asp:TextBox ID="txtPayFee" runat="server" />
        <input type="button" id="btn_Save" value="保存" onclick="Save()" />
    </form>
</body>
</html>
