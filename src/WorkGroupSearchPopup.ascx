<%@ Control Language="C#" %>
<%-- The view of the host's work group search popup (stand-in: Welririx.CDR.WorkGroupSearchPopupApplet). --%>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server" Application="CDR.Project">
	<label>Name <wx:EditBox id="ebName" runat="server" Bind="FilterGroup.Name" /></label>
	<wx:Button id="bSearch" runat="server" Text="Search" CallMethod="OnSearch" />
	<wx:Grid id="gdSearch" runat="server" KeyColumn="gcName" OnDoubleClick="OnSelect">
		<Columns>
			<wx:GridColumn ID="gcName" Bind="FilterGroup.Name" HeaderText="Work Group" />
			<wx:GridColumn ID="gcShowAll" Bind="FilterGroup.ShowAllCode" HeaderText="All Codes" />
		</Columns>
	</wx:Grid>
	<wx:NavigationBar id="nbSearch" runat="server">
		<Items>
			<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
		</Items>
	</wx:NavigationBar>
</wx:SearchGridLayout>
