<%@ Control Language="C#" %>
<h3>Formulas</h3>
<wx:Grid id="gridFormulas" runat="server" Bind="EventHandlers" KeyColumn="gcKey" OnDoubleClick="OnSelect">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="HandlerKey" Hidden="true" />
		<wx:GridColumn ID="dispName" Bind="HandlerDisplayName" HeaderText="Formula" />
	</Columns>
</wx:Grid>
<wx:NavigationBar id="nbFormulas" runat="server">
	<Items>
		<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
		<wx:NavigationItem ID="Cancel" Text="Cancel" Method="OnCancel" />
	</Items>
</wx:NavigationBar>
