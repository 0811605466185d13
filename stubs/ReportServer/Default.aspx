<%@ Page Language="C#" Inherits="ReportServerStandIn.HomePage" %>
<%-- Stand-in for the home page of Report Server and Report Manager: see HomePage.cs. --%>
<!DOCTYPE html>
<html>
<head><title>Home</title></head>
<body><p>Logged in as <%= Server.HtmlEncode(UserName) %></p></body>
</html>
