<%@ Control Language="C#" %>
<%-- Stand-in for the framework: the view of the host's generic search (Welririx.UI.Web.GenericSearchApplet);
     the applet points the search field and the column at the field it searches. --%>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<label>Search <wx:EditBox id="ebSearch" runat="server" /></label>
	<wx:Button id="bSearch" runat="server" Text="Search" CallMethod="OnSearch" />
	<wx:Grid id="gdSearch" runat="server" KeyColumn="gcValue">
		<Columns>
			<wx:GridColumn ID="gcValue" />
		</Columns>
	</wx:Grid>
	<wx:NavigationBar id="nbSearch" runat="server">
		<Items>
			<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
		</Items>
	</wx:NavigationBar>
</wx:SearchGridLayout>
