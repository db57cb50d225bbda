<%@ Control Language="C#" %>
<wx:Grid id="gCheckTypeInspection" runat="server" Bind="ProcessStateStatusCheck.ProcessStateInspStatusChecks" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" AllowDelete="true" OnRowDelete="OnCheckTypeGridDelete">
	<Columns>
		<wx:GridColumn ID="gcInspectionTypeKey" Bind="InspectionType.InspectionTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcKey" Bind="ProcessStateInspectionStatusCheckKey" Hidden="true" />
		<wx:GridColumn ID="gcInspectionType" Bind="InspectionType.Code" HeaderText="Inspection Type" OnLookup="OnProjectProcessStateCheckTypesPopup" />
		<wx:GridColumn ID="gcInspectionDescription" Bind="InspectionType.Description" HeaderText="Description" ReadOnly="true" />
		<wx:GridColumn ID="gcInspectionResult" Bind="InspectionResult.Code" HeaderText="Inspection Result" />
	</Columns>
</wx:Grid>
