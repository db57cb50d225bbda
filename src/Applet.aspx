<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.AppletPage" %>
<html>
<head runat="server"><title>Applet</title></head>
<body>
<form id="Form1" runat="server">
	<asp:PlaceHolder id="phView" runat="server" />
</form>
</body>
</html>
