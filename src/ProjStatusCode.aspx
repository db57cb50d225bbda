<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html>
<head runat="server"><title>Project Status Codes</title></head>
<body>
<form id="Form1" runat="server">
	<wx:Grid id="gStatusCode" runat="server" Bind="ProjectStatusCode" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" AllowDelete="true">
		<Columns>
			<wx:GridColumn ID="gcKey" Bind="Code" Hidden="true" />
			<wx:GridColumn ID="gcStatus" Bind="Code" HeaderText="Status" />
			<wx:GridColumn ID="gcDescription" Bind="Description" HeaderText="Description" />
			<wx:GridColumn ID="gcEffectiveDate" Bind="EffectiveDate" HeaderText="Effective Date" />
			<wx:GridColumn ID="gcExpireDate" Bind="ExpireDate" HeaderText="Expire Date" />
		</Columns>
	</wx:Grid>
	<wx:NavigationBar id="nbStatusCode" runat="server">
		<Items>
			<wx:NavigationItem ID="Close" Text="Close" Method="OnCloseStatusCode" />
		</Items>
	</wx:NavigationBar>
</form>
</body>
</html>
