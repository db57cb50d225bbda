<%@ Control Language="C#" %>
<h3>Condition Types</h3>
<wx:Grid id="gridConditionTypes" runat="server" Bind="ConditionType" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" AllowDelete="true" OnRowAdd="OnCreateConditionType" OnRowChange="OnEditConditionType" OnRowDelete="OnDeleteConditionType">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="ConditionTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcType" Bind="Code" HeaderText="Condition Type" />
		<wx:GridColumn ID="gcDescription" Bind="Description" HeaderText="Description" />
		<wx:GridColumn ID="gcProcessState" Bind="AddOnProcessState.Code" HeaderText="Add-on Milestone" OnLookup="OnApTypePopup" />
		<wx:GridColumn ID="gcProcessStateKey" Bind="AddOnProcessState.ProcessStateKey" Hidden="true" />
		<wx:GridColumn ID="gcConditionFormula" Bind="AddOnConditionFormula.HandlerDisplayName" HeaderText="Add-on Condition" OnLookup="OnConditionFormulaRule" />
		<wx:GridColumn ID="gcConditionKey" Bind="AddOnConditionFormula.HandlerKey" Hidden="true" />
	</Columns>
</wx:Grid>
