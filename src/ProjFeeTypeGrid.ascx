<%@ Control Language="C#" Inherits="Welririx.CDR.Project.ProjFeeTypeGrid" %>
<wx:Grid id="gridFeeTypes" runat="server" KeyColumn="gcFeeTypeKey" AllowDelete="true" OnRowDelete="OnDeleteFeeType" OnDoubleClick="OnUpdateFeeType" DoubleClickKey="true">
	<Columns>
		<wx:GridColumn ID="gcFeeTypeKey" Bind="FeeTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcFeeCode" Bind="FeeLibraryType.FeeCode" HeaderText="Fee Code" />
		<wx:GridColumn ID="gcFeeDescription" Bind="FeeLibraryType.FeeDescription" HeaderText="Description" />
		<wx:GridColumn ID="gcFeeClass" Bind="FeeClass" HeaderText="Class" />
		<wx:GridColumn ID="gcProcess1" Bind="AddOnProcessState.Code" HeaderText="Add-on Milestone" />
		<wx:GridColumn ID="gcCondition" Bind="AddOnConditionFormula.HandlerDisplayName" HeaderText="Add-on Condition" />
		<wx:GridColumn ID="gcEffectiveDate" Bind="EffectiveDate" HeaderText="Effective Date" />
		<wx:GridColumn ID="gcExpireDate" Bind="ExpireDate" HeaderText="Expire Date" />
	</Columns>
</wx:Grid>
<wx:Button id="bAddFeeType" runat="server" Text="Add" />
