<%@ Control Language="C#" %>
<h3>Formulas</h3>
<wx:Grid id="gdFormulas" runat="server" Bind="Formulas" KeyColumn="gcHandlerKey">
	<Columns>
		<wx:GridColumn ID="gcHandlerKey" Bind="HandlerKey" Hidden="true" />
		<wx:GridColumn ID="dispName" Bind="HandlerDisplayName" HeaderText="Formula" />
	</Columns>
</wx:Grid>
<wx:NavigationBar id="nbFormulas" runat="server">
	<Items>
		<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
		<wx:NavigationItem ID="Cancel" Text="Cancel" Method="CloseModalView" />
	</Items>
</wx:NavigationBar>
