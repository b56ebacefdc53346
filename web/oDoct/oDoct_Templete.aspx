<%@ Page Language="C#" AutoEventWireup="true" Inherits="oDOCT.oDoct_Templete" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>医嘱模板</title>
</head>
<body>
    <form id="form1" runat="server">
        <iframe id="frmTree" src="oDoct_TempleteListTree.aspx?SrcFlag=<%= SrcFlag %>"></iframe>
    </form>
</body>
</html>
