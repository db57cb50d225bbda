<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html>
<head runat="server"><title>Application Type Category</title></head>
<body>
<form id="Form1" runat="server">
	<wx:NavigationBar id="nbChangeApplicationTypeCategory" runat="server">
		<Items>
			<wx:NavigationItem ID="Save" Text="Save" Method="OnSaveChangeApplicationTypeCategory" />
		</Items>
	</wx:NavigationBar>
	<label>Category <wx:EditBox id="ebCategory" runat="server" ReadOnly="true" Bind="ApplType.ApplicationTypeCategory.CategoryName" /></label>
	<wx:Button id="bCategory" runat="server" Text="..." CallMethod="OnCategoryPopup" />
</form>
</body>
</html>
