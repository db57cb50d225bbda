<%@ Control Language="C#" %>
<wx:Grid id="grInspectionResultGroupLink" runat="server" Bind="InspectionResultGroupLinkCollection" KeyColumn="gcInspectionResult" AllowAdd="true" AllowDelete="true" OnRowDelete="OnDeleteInspectionResultGroupLink">
	<Columns>
		<wx:GridColumn ID="gcInspectionResult" Bind="InspectionResult.Code" HeaderText="Result" OnLookup="OnInspectionResPopup" />
		<wx:GridColumn ID="gcDescription" Bind="InspectionResult.Description" HeaderText="Description" />
	</Columns>
</wx:Grid>
