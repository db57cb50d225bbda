<%@ Control Language="C#" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server" Application="CDR.Project">
	<label>Category <wx:EditBox id="ebCategoryName" runat="server" Bind="ApplicationTypeCategory.CategoryName" /></label>
	<wx:Button id="bSearch" runat="server" Text="Search" CallMethod="OnSearch" />
	<wx:Grid id="gdCategories" runat="server" KeyColumn="gcKey">
		<Columns>
			<wx:GridColumn ID="gcKey" Bind="ApplicationTypeCategory.ApplicationTypeCategoryKey" Hidden="true" />
			<wx:GridColumn ID="gcCategoryName" Bind="ApplicationTypeCategory.CategoryName" HeaderText="Category" />
		</Columns>
	</wx:Grid>
	<wx:NavigationBar id="nbSearch" runat="server">
		<Items>
			<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
		</Items>
	</wx:NavigationBar>
</wx:SearchGridLayout>
