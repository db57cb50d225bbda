<%@ Control Language="C#" %>
<h3>Inspection Types</h3>
<wx:Grid id="gridInspectionTypes" runat="server" Bind="InspectionType" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" AllowDelete="true" OnRowAdd="OnCreateInspectionType" OnRowChange="OnEditInspectionType" OnRowDelete="OnDeleteInspectionType">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="InspectionTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcType" Bind="Code" HeaderText="Inspection Type" />
		<wx:GridColumn ID="gcDescription" Bind="Description" HeaderText="Description" />
		<wx:GridColumn ID="gcProcessState" Bind="AddOnProcessState.Code" HeaderText="Add-on Milestone" OnLookup="OnApTypePopup" />
		<wx:GridColumn ID="gcProcessStateKey" Bind="AddOnProcessState.ProcessStateKey" Hidden="true" />
		<wx:GridColumn ID="gcConditionFormula" Bind="AddOnConditionFormula.HandlerDisplayName" HeaderText="Add-on Condition" OnLookup="OnInspectionConditionRule" />
		<wx:GridColumn ID="gcConditionKey" Bind="AddOnConditionFormula.HandlerKey" Hidden="true" />
		<wx:GridColumn ID="gcMaxInspFormula" Bind="MaximumInspectionFormula.HandlerDisplayName" HeaderText="Maximum Inspections" OnLookup="OnMaxInspConditionPopup" />
		<wx:GridColumn ID="gcMaxInspFormulaKey" Bind="MaximumInspectionFormula.HandlerKey" Hidden="true" />
		<wx:GridColumn ID="gcFeeCode" Bind="MaximumInspectionFee.FeeCode" HeaderText="Maximum Inspection Fee" OnLookup="OnMaxInspFeePopup" />
		<wx:GridColumn ID="gcMaxInspFee" Bind="MaximumInspectionFee.FeeDescription" HeaderText="Fee Description" />
		<wx:GridColumn ID="gcFeeTypeKey" Bind="MaximumInspectionFee.FeeTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcAssignGroupFormula" Bind="AssignmentGroupFormula.HandlerDisplayName" HeaderText="Assignment Group" OnLookup="OnAssignmentGroupFormulaPopup" />
		<wx:GridColumn ID="gcAssignGroupFormulaKey" Bind="AssignmentGroupFormula.HandlerKey" Hidden="true" />
		<wx:GridColumn ID="gcSchedCondFormula" Bind="ScheduleConditionFormula.HandlerDisplayName" HeaderText="Schedule Condition" OnLookup="OnScheduleConditionFormulaPopup" />
		<wx:GridColumn ID="gcSchedCondFormulaKey" Bind="ScheduleConditionFormula.HandlerKey" Hidden="true" />
	</Columns>
</wx:Grid>
