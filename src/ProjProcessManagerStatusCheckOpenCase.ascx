<%@ Control Language="C#" %>
<wx:Grid id="gOpenCheckTypeStatus" runat="server" Bind="ProcessStateStatusCheck.ProcessStateCaseStatusCheck" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" AllowDelete="true" OnRowDelete="OnCheckTypeGridDelete">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="ProcessStateCaseStatusCheckKey" Hidden="true" />
		<wx:GridColumn ID="gcStatus" Bind="CaseInfoStatus" HeaderText="Case Status" OnLookup="OnCaseStatusCodePopup" />
	</Columns>
</wx:Grid>
