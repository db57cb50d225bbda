<%@ Control Language="C#" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server" Application="CDR.Project">
	<label>Code <wx:EditBox id="ebCode" runat="server" Bind="InspectionType.Code" /></label>
	<label>Description <wx:EditBox id="ebDescription" runat="server" Bind="InspectionType.Description" /></label>
	<wx:Button id="bSearch" runat="server" Text="Search" CallMethod="OnSearch" />
	<wx:Grid id="gdSearch" runat="server" KeyColumn="gcKey" OnDoubleClick="OnSelect">
		<Columns>
			<wx:GridColumn ID="gcKey" Bind="InspectionType.InspectionTypeKey" Hidden="true" />
			<wx:GridColumn ID="gcCode" Bind="InspectionType.Code" HeaderText="Code" />
			<wx:GridColumn ID="gcDescription" Bind="InspectionType.Description" HeaderText="Description" />
			<wx:GridColumn ID="gcApplType" Bind="InspectionType.ApplicationType.ApplicationType" HeaderText="Application Type" />
		</Columns>
	</wx:Grid>
	<wx:NavigationBar id="nbSearch" runat="server">
		<Items>
			<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
		</Items>
	</wx:NavigationBar>
</wx:SearchGridLayout>
