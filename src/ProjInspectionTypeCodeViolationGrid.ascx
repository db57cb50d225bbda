<%@ Control Language="C#" %>
<h3>Code Violation Groups of Inspection Types</h3>
<wx:Grid id="grInspTypeCVGrps" runat="server" Bind="InspectionTypeCodeViolationGroup" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" OnRowAdd="InspCVGrpAdd" OnRowChange="InspCVGrpUpdate">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="InspectionTypeCodeViolationGroupKey" Hidden="true" />
		<wx:GridColumn ID="gcInspType" Bind="InspectionType.Code" HeaderText="Inspection Type" OnLookup="CVInspTypePopup" />
		<wx:GridColumn ID="gcCVGrp" Bind="CodeViolationGroup.Code" HeaderText="Code Violation Group" />
		<wx:GridColumn ID="gcEffDate" Bind="EffectiveDate" HeaderText="Effective Date" />
		<wx:GridColumn ID="gcExpDate" Bind="ExpireDate" HeaderText="Expire Date" />
	</Columns>
</wx:Grid>
