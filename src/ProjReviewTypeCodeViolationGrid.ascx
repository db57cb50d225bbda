<%@ Control Language="C#" %>
<h3>Code Violation Groups of Review Types</h3>
<wx:Grid id="grReviewTypeCVGrps" runat="server" Bind="ReviewTypeCodeViolationGroup" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" OnRowAdd="ReviewCVGrpAdd" OnRowChange="ReviewCVGrpUpdate">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="ReviewTypeCodeViolationGroupKey" Hidden="true" />
		<wx:GridColumn ID="gcReviewType" Bind="ReviewType.Code" HeaderText="Review Type" OnLookup="CVReviewTypePopup" />
		<wx:GridColumn ID="gcCVGrp" Bind="CodeViolationGroup.Code" HeaderText="Code Violation Group" />
		<wx:GridColumn ID="gcEffDate" Bind="EffectiveDate" HeaderText="Effective Date" />
		<wx:GridColumn ID="gcExpDate" Bind="ExpireDate" HeaderText="Expire Date" />
	</Columns>
</wx:Grid>
