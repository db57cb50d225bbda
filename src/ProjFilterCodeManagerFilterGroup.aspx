<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html>
<head runat="server"><title>Filter Group</title></head>
<body>
<form id="Form1" runat="server">
	<label>Group Name <wx:EditBox id="ebGroupName" runat="server" Bind="FilterGroup.Name" Required="true" /></label><br />
	<label><wx:CheckBox id="cbShowAllCode" runat="server" Bind="FilterGroup.ShowAllCode" /> Show all codes</label>
	<wx:NavigationBar id="nbFilterGroup" runat="server">
		<Items>
			<wx:NavigationItem ID="Save" Text="Save" Method="OnCreateGroupSave" />
			<wx:NavigationItem ID="Cancel" Text="Cancel" Method="CloseModalView" CausesValidation="false" />
		</Items>
	</wx:NavigationBar>
</form>
</body>
</html>
