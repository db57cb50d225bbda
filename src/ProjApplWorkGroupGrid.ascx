<%@ Control Language="C#" %>
<wx:Grid id="grApplWorkGroupLink" runat="server" Bind="ApplWorkGroupLinkCollection" KeyColumn="gcKey" AllowAdd="true" AllowDelete="true" OnRowDelete="OnDeleteApplWorkGroupLink">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="ApplWorkGroup.FilterGroupKey" Hidden="true" />
		<wx:GridColumn ID="gcApplType" Bind="ApplWorkGroup.Name" HeaderText="Work Group" OnLookup="OnWorkGroupPopup" />
	</Columns>
</wx:Grid>
