<%@ Control Language="C#" %>
<h3>Constraints</h3>
<wx:Grid id="gConstraintsGrid" runat="server" KeyColumn="gcConstraintKey" AllowChange="true" OnRowChange="OnUpdateConstraint">
	<Columns>
		<wx:GridColumn ID="gcConstraintKey" Hidden="true" />
		<wx:GridColumn ID="gcApplTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcMilestoneKey" Hidden="true" />
		<wx:GridColumn ID="gcConstraint" HeaderText="Constraint" ReadOnly="true" />
		<wx:GridColumn ID="gcSetting" HeaderText="Setting" />
	</Columns>
</wx:Grid>
