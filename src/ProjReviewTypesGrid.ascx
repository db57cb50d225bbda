<%@ Control Language="C#" %>
<h3>Review Types</h3>
<wx:Grid id="gridReviewTypes" runat="server" Bind="ReviewType" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" AllowDelete="true" OnRowAdd="OnCreateReviewType" OnRowChange="OnEditReviewType" OnRowDelete="OnDeleteReviewType">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="ReviewTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcType" Bind="Code" HeaderText="Review Type" />
		<wx:GridColumn ID="gcDescription" Bind="Description" HeaderText="Description" />
		<wx:GridColumn ID="gcProcessState" Bind="AddOnProcessState.Code" HeaderText="Add-on Milestone" OnLookup="OnApTypePopup" />
		<wx:GridColumn ID="gcProcessStateKey" Bind="AddOnProcessState.ProcessStateKey" Hidden="true" />
		<wx:GridColumn ID="gcConditionFormula" Bind="AddOnConditionFormula.HandlerDisplayName" HeaderText="Add-on Condition" OnLookup="OnReviewConditionRule" />
		<wx:GridColumn ID="gcConditionKey" Bind="AddOnConditionFormula.HandlerKey" Hidden="true" />
		<wx:GridColumn ID="gcAssignGroupFormula" Bind="AssignmentGroupFormula.HandlerDisplayName" HeaderText="Assignment Group" OnLookup="OnAssignmentGroupFormulaPopup" />
		<wx:GridColumn ID="gcAssignGroupFormulaKey" Bind="AssignmentGroupFormula.HandlerKey" Hidden="true" />
	</Columns>
</wx:Grid>
