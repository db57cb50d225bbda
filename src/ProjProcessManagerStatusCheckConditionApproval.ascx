<%@ Control Language="C#" %>
<wx:Grid id="gCheckTypeCond" runat="server" Bind="ProcessStateStatusCheck.ProcessStateConditionStatusChecks" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" AllowDelete="true" OnRowDelete="OnCheckTypeGridDelete">
	<Columns>
		<wx:GridColumn ID="gcConditionTypeKey" Bind="ConditionType.ConditionTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcKey" Bind="ProcessStateConditionStatusCheckKey" Hidden="true" />
		<wx:GridColumn ID="gcConditionType" Bind="ConditionType.Code" HeaderText="Condition Type" OnLookup="OnProjectProcessStateCheckTypesPopup" />
		<wx:GridColumn ID="gcConditionDescription" Bind="ConditionType.Description" HeaderText="Description" ReadOnly="true" />
		<wx:GridColumn ID="gcApproval" Bind="ApprovalCode.Code" HeaderText="Approval Code" />
	</Columns>
</wx:Grid>
