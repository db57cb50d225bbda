<%@ Control Language="C#" Inherits="Welririx.CDR.Project.ProjStatusCodePopup" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server" Application="CDR.Project">
	<label>Code <wx:EditBox id="ebCode" runat="server" Bind="StatusCodeLink.StatusCode.Code" /></label><br />
	<label>Description <wx:EditBox id="ebDesc" runat="server" Bind="StatusCodeLink.StatusCode.Description" /></label><br />
	<label><wx:CheckBox id="cbEffectiveOnly" runat="server" /> Effective Only</label>
	<wx:Button id="bSearch" runat="server" Text="Search" CallMethod="OnSearch" />
	<wx:Grid id="gdSearch" runat="server" KeyColumn="gcCode">
		<Columns>
			<wx:GridColumn ID="gcCode" Bind="StatusCodeLink.StatusCode.Code" HeaderText="Code" />
			<wx:GridColumn ID="gcDescription" Bind="StatusCodeLink.StatusCode.Description" HeaderText="Description" />
			<wx:GridColumn ID="gcEffectiveDate" Bind="StatusCodeLink.StatusCode.EffectiveDate" HeaderText="Effective Date" />
			<wx:GridColumn ID="gcExpireDate" Bind="StatusCodeLink.StatusCode.ExpireDate" HeaderText="Expire Date" />
		</Columns>
	</wx:Grid>
	<wx:NavigationBar id="nbSearch" runat="server">
		<Items>
			<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
		</Items>
	</wx:NavigationBar>
</wx:SearchGridLayout>
