<%@ Control Language="C#" %>
<%-- The view of the host's fee library popup (stand-in: Welririx.CDR.FeeLibraryPopupApplet). --%>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server" Application="CDR">
	<label>Fee Code <wx:EditBox id="ebFeeCode" runat="server" Bind="FeeType.FeeCode" /></label><br />
	<label>Description <wx:EditBox id="ebFeeDescription" runat="server" Bind="FeeType.FeeDescription" /></label>
	<wx:Button id="bSearch" runat="server" Text="Search" CallMethod="OnSearch" />
	<wx:Grid id="gdFeeLibrary" runat="server" KeyColumn="gcFeeTypeKey">
		<Columns>
			<wx:GridColumn ID="gcFeeCode" Bind="FeeType.FeeCode" HeaderText="Fee Code" />
			<wx:GridColumn ID="gcFeeDescription" Bind="FeeType.FeeDescription" HeaderText="Description" />
			<wx:GridColumn ID="gcFeeTypeKey" Bind="FeeType.FeeTypeKey" Hidden="true" />
		</Columns>
	</wx:Grid>
	<wx:NavigationBar id="nbFeeLibrary" runat="server">
		<Items>
			<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
			<wx:NavigationItem ID="Cancel" Text="Cancel" Method="CloseModalView" />
		</Items>
	</wx:NavigationBar>
</wx:SearchGridLayout>
