<%@ Control Language="C#" %>
<h3>Required Licenses</h3>
<wx:NavigationBar id="nbContractorLicenses" runat="server">
	<Items>
		<wx:NavigationItem ID="Add" Text="Add" Method="OnContractorLicensesAdd" />
	</Items>
</wx:NavigationBar>
<wx:Grid id="gContractorLicenseGrid" runat="server" Bind="LicenseGroups" KeyColumn="gcKey" AllowDelete="true" AllowSelect="true"
	OnRowSelected="OnContractorLicensesChange" OnRowDelete="OnContractorLicensesDelete">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="LicenseGroupKey" Hidden="true" />
		<wx:GridColumn ID="gcDescription" Bind="Description" HeaderText="Description" />
		<wx:GridColumn ID="gcCondition" Bind="AddOnConditionFormula.HandlerDisplayName" HeaderText="Add-on Condition" />
		<wx:GridColumn ID="gcProcessState" Bind="AddOnProcessState.Code" HeaderText="Add-on Milestone" />
		<wx:GridColumn ID="gcEffectiveDate" Bind="EffectiveDate" HeaderText="Effective Date" />
		<wx:GridColumn ID="gcExpireDate" Bind="ExpireDate" HeaderText="Expire Date" />
	</Columns>
</wx:Grid>
