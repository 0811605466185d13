<%@ Page Language="C#" AutoEventWireup="true" Inherits="EVDELIN.Reports.Extensions.Security.UI.EVDELINLogin" %>
<!DOCTYPE html>
<html>
<head><title>Log in</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Panel ID="pnlForm" runat="server" Visible="false">
            <asp:Button ID="btnSubmit" runat="server" Text="Log in with my certificate" OnClick="btnSubmit_Click" />
        </asp:Panel>
        <asp:Label ID="lblMessage" runat="server" Visible="false" />
    </form>
</body>
</html>
