<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html>
<head runat="server"><title>Application Type Category</title></head>
<body>
<form id="Form1" runat="server">
	<wx:NavigationBar id="nbApplicationTypeCat" runat="server">
		<Items>
			<wx:NavigationItem ID="Save" Text="Save" Method="OnSaveCategory" />
		</Items>
	</wx:NavigationBar>
	<label>Category <wx:EditBox id="ebCatName" runat="server" Required="true" Bind="ApplicationTypeCategory.CategoryName" /></label>
</form>
</body>
</html>
