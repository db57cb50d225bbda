<%@ Control Language="C#" %>
<h3>Application Types</h3>
<wx:Grid id="gApplicationTypes" runat="server" Bind="ApplicationProcessState.ApplicationTypeProcessStates" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" AllowDelete="true" OnRowDelete="OnProjApTypeProcessStateDelete">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="ProcessStateKey" Hidden="true" />
		<wx:GridColumn ID="gcType" Bind="ApplicationType.ApplicationType" HeaderText="Application Type" />
		<wx:GridColumn ID="gcDescription" Bind="Description" HeaderText="Description" />
		<wx:GridColumn ID="gcInitial" Bind="IsInitialProcessState" HeaderText="Initial" />
	</Columns>
</wx:Grid>
