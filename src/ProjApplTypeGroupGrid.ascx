<%@ Control Language="C#" %>
<wx:Grid id="grApplTypeGroupLink" runat="server" Bind="ApplTypeGroupLinkCollection" KeyColumn="gcKey" AllowAdd="true" AllowDelete="true" OnRowDelete="OnDeleteApplTypeGroupLink">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="ApplicationType.ApplicationTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcApplType" Bind="ApplicationType.ApplicationType" HeaderText="Application Type" />
		<wx:GridColumn ID="gcDescription" Bind="ApplicationType.Description" HeaderText="Description" />
	</Columns>
</wx:Grid>
