<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>错误</title></head>
<body>
    <div id="msg"><%= Server.HtmlEncode(Request.QueryString["msg"] ?? "") %></div>
</body>
</html>
