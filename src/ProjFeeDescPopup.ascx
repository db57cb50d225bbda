<%@ Control Language="C#" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server" Application="CDR.Project">
	<label>Fee Code <wx:EditBox id="ebFeeCode" runat="server" Bind="FeeType.FeeLibraryType.FeeCode" /></label><br />
	<label>Description <wx:EditBox id="ebFeeDescription" runat="server" Bind="FeeType.FeeLibraryType.FeeDescription" /></label><br />
	<wx:Button id="bSearch" runat="server" Text="Search" CallMethod="OnSearch" />
	<wx:Grid id="gdFeeTypes" runat="server" KeyColumn="gcFeeTypeKey" OnDoubleClick="OnSelect">
		<Columns>
			<wx:GridColumn ID="gcFeeCode" Bind="FeeType.FeeLibraryType.FeeCode" HeaderText="Fee Code" />
			<wx:GridColumn ID="gcFeeDescription" Bind="FeeType.FeeLibraryType.FeeDescription" HeaderText="Description" />
			<wx:GridColumn ID="gcFeeTypeKey" Bind="FeeType.FeeTypeKey" Hidden="true" />
		</Columns>
	</wx:Grid>
	<wx:NavigationBar id="nbSearch" runat="server">
		<Items>
			<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
		</Items>
	</wx:NavigationBar>
</wx:SearchGridLayout>
