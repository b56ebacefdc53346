<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Index_New" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>门诊医生工作站</title>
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
        挂号号别：<asp:DropDownList ID="drp_Regist_RegistType" runat="server" />
        费别：<asp:DropDownList ID="drp_Regist_FeeType" runat="server" />
        民族：<asp:DropDownList ID="drp_Regist_Nation" runat="server" />
    </form>
</body>
</html>
