<%@ Control Language="C#" %>
<wx:Grid id="grInspectionTypeGroupLink" runat="server" Bind="InspectionTypeGroupLinkCollection" KeyColumn="gcKey" AllowDelete="true" OnRowDelete="OnDeleteInspectionTypeGroupLink">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="InspectionType.InspectionTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcInspectionType" Bind="InspectionType.Code" HeaderText="Inspection Type" />
		<wx:GridColumn ID="gcDescription" Bind="InspectionType.Description" HeaderText="Description" />
	</Columns>
</wx:Grid>
<wx:Button id="bInspectionTypePopup" runat="server" Text="Add Inspection Types..." CallMethod="OnInspectionTypePopup" />
