<%@ Control Language="C#" %>
<h3>Types</h3>
<wx:Grid id="gdTypes" runat="server" Bind="Types" KeyColumn="gcKey">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="PrimaryKey" Hidden="true" />
		<wx:GridColumn ID="gcCode" Bind="Code" HeaderText="Code" />
		<wx:GridColumn ID="gcDescription" Bind="Description" HeaderText="Description" />
	</Columns>
</wx:Grid>
<wx:NavigationBar id="nbTypes" runat="server">
	<Items>
		<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
		<wx:NavigationItem ID="Cancel" Text="Cancel" Method="CloseModalView" />
	</Items>
</wx:NavigationBar>
