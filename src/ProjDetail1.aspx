<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html>
<head runat="server"><title>Application Details</title></head>
<body>
<form id="Form1" runat="server">
	<wx:RadioButtonArray id="rbaProjDetail1" runat="server">
		<asp:ListItem Value="1" Text="Create a new page" />
		<asp:ListItem Value="2" Text="Edit the current page" />
		<asp:ListItem Value="3" Text="Select an existing page" />
		<asp:ListItem Value="4" Text="Use the same page" />
	</wx:RadioButtonArray>
	<wx:NavigationBar id="nbProjDetail1" runat="server">
		<Items>
			<wx:NavigationItem ID="Next" Text="Next" Method="OnNext" />
		</Items>
	</wx:NavigationBar>
</form>
</body>
</html>
