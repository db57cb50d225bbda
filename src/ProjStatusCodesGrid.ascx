<%@ Control Language="C#" %>
<h3>Status Codes</h3>
<wx:Grid id="gStatusCodes" runat="server" Bind="ApplType.StatusCodes" KeyColumn="gcCode" AllowAdd="true" AllowDelete="true"
	OnRowAdd="OnAddStatusCode" OnRowDelete="OnDeleteStatusCode">
	<Columns>
		<wx:GridColumn ID="gcCode" Bind="StatusCode.Code" HeaderText="Status" OnLookup="OnStatusCodePopup" />
		<wx:GridColumn ID="gcDescription" Bind="StatusCode.Description" HeaderText="Description" ReadOnly="true" />
	</Columns>
</wx:Grid>
