<%@ Control Language="C#" %>
<h3>Status Checks</h3>
<wx:Grid id="gProjStatusChecks" runat="server" Bind="ApplicationProcessState.ProcessStateStatusChecks" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" AllowDelete="true" OnRowAdd="OnProjStatusCheckAdd" OnRowChange="OnProjStatusCheckChange" OnRowDelete="OnProjStatusCheckDelete">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="ProcessStateStatusCheckKey" Hidden="true" />
		<wx:GridColumn ID="gcCheckType" Bind="CheckType" HeaderText="Check Type" ReadOnly="true" />
		<wx:GridColumn ID="gcFormula" Bind="CheckFormula.HandlerDisplayName" HeaderText="Check Formula" ReadOnly="true" />
	</Columns>
</wx:Grid>
