<%@ Control Language="C#" %>
<wx:Grid id="gridFeeTypeInspection" runat="server" Bind="FeeType.InspectionTypes" KeyColumn="gcKey">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="InspectionType.InspectionTypeKey" HeaderText="Key" />
		<wx:GridColumn ID="gcCode" Bind="InspectionType.Code" HeaderText="Code" />
		<wx:GridColumn ID="gcDescription" Bind="InspectionType.Description" HeaderText="Description" />
	</Columns>
</wx:Grid>
<wx:Button id="bAddInspectionType" runat="server" Text="Add" CallMethod="OnFeeInspectionTypePopup" SourceControl="gridFeeTypeInspection" />
