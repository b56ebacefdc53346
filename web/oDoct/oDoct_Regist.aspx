<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Regist" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>门诊登记</title>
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
    </form>
</body>
</html>
