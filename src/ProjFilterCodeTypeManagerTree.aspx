<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html>
<head runat="server"><title>Filter Code Type Manager</title></head>
<body>
<form id="Form1" runat="server">
	<wx:Tree id="trFilterGroupTree" runat="server" OnExpand="MakeTree" OnSelect="LoadGrid" />
	<asp:Panel id="uccFilterCodeType" runat="server" />
	<wx:NavigationBar id="nbFilterCodeType" runat="server">
		<Items>
			<wx:NavigationItem ID="Close" Text="Close" Method="OnFilterSetupClosed" />
		</Items>
	</wx:NavigationBar>
</form>
</body>
</html>
