<%@ Page Language="C#" Inherits="ReportServerStandIn.HomePage" %>
<!DOCTYPE html>
<html>
<head><title>Home</title></head>
<body><p>Logged in as <%= Server.HtmlEncode(UserName) %></p></body>
</html>
