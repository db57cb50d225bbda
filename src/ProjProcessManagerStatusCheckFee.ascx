<%@ Control Language="C#" %>
<wx:Grid id="gCheckTypeFee" runat="server" Bind="ProcessStateStatusCheck.ProcessStateFeeStatusChecks" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" AllowDelete="true" OnRowDelete="OnCheckTypeGridDelete">
	<Columns>
		<wx:GridColumn ID="gcFeeTypeKey" Bind="FeeType.FeeTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcKey" Bind="ProcessStateFeeStatusCheckKey" Hidden="true" />
		<wx:GridColumn ID="gcFeeCode" Bind="FeeType.FeeLibraryType.FeeCode" HeaderText="Fee Code" OnLookup="OnFeeTypePopup" />
		<wx:GridColumn ID="gcFeeType" Bind="FeeType.FeeLibraryType.FeeDescription" HeaderText="Fee Type" />
		<wx:GridColumn ID="gcFeeStatus" Bind="FeeStatus" HeaderText="Fee Status" />
	</Columns>
</wx:Grid>
