<%@ Control Language="C#" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server" Application="Core">
	<label>Formula <wx:EditBox id="ebFormula" runat="server" Bind="EventHandler.HandlerDisplayName" /></label>
	<wx:Button id="bSearch" runat="server" Text="Search" CallMethod="OnSearch" />
	<wx:Grid id="gdFormulas" runat="server" KeyColumn="gcKey">
		<Columns>
			<wx:GridColumn ID="gcKey" Bind="EventHandler.HandlerKey" Hidden="true" />
			<wx:GridColumn ID="dispName" Bind="EventHandler.HandlerDisplayName" HeaderText="Formula" />
		</Columns>
	</wx:Grid>
	<wx:NavigationBar id="nbSearch" runat="server">
		<Items>
			<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
		</Items>
	</wx:NavigationBar>
</wx:SearchGridLayout>
