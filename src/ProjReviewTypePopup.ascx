<%@ Control Language="C#" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server" Application="CDR.Project">
	<label>Code <wx:EditBox id="ebCode" runat="server" Bind="ReviewType.Code" /></label>
	<label>Description <wx:EditBox id="ebDescription" runat="server" Bind="ReviewType.Description" /></label>
	<wx:Button id="bSearch" runat="server" Text="Search" CallMethod="OnSearch" />
	<wx:Grid id="gdSearch" runat="server" KeyColumn="gcKey" OnDoubleClick="OnSelect">
		<Columns>
			<wx:GridColumn ID="gcKey" Bind="ReviewType.ReviewTypeKey" Hidden="true" />
			<wx:GridColumn ID="gcCode" Bind="ReviewType.Code" HeaderText="Code" />
			<wx:GridColumn ID="gcDescription" Bind="ReviewType.Description" HeaderText="Description" />
			<wx:GridColumn ID="gcApplType" Bind="ReviewType.ApplicationType.ApplicationType" HeaderText="Application Type" />
		</Columns>
	</wx:Grid>
	<wx:NavigationBar id="nbSearch" runat="server">
		<Items>
			<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
		</Items>
	</wx:NavigationBar>
</wx:SearchGridLayout>
