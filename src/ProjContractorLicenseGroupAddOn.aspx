<%@ Page Language="C#" Inherits="Welririx.CDR.Project.ProjContractorLicenseGroupAddOn" %>
<html>
<head runat="server"><title>Required Licenses</title></head>
<body>
<form id="Form1" runat="server">
	<wx:NavigationBar id="NBProjContractorLicenseGroupAddOn" runat="server">
		<Items>
			<wx:NavigationItem ID="Save" Text="Save" Method="OnSaveLicenseGroup" />
			<wx:NavigationItem ID="Close" Text="Close" Method="OnLicenseGroupClose" CausesValidation="false" />
		</Items>
	</wx:NavigationBar>
	<wx:GroupBox id="GroupBox1" runat="server" Text="Required Licenses">
		<label>Description <wx:EditBox id="EBDescription" runat="server" Bind="LicenseGroup.Description" Required="true" /></label><br />
		<label>Add-on Condition <wx:EditBox id="EBAddOnConditionFormula" runat="server" Bind="LicenseGroup.AddOnConditionFormula.HandlerDisplayName" /></label>
		<wx:Button id="bAddOnConditionFormula" runat="server" Text="..." CallMethod="OnContractorLicenseConditionFormulaPopup" SourceControl="EBAddOnConditionFormula" />
		<wx:EditBox id="ebAddOnCondHidden" runat="server" style="display:none" /><br />
		<label>Add-on Milestone <wx:EditBox id="EBAddOnProcessState" runat="server" Bind="LicenseGroup.AddOnProcessState.Code" /></label>
		<wx:Button id="bAddOnProcessState" runat="server" Text="..." CallMethod="OnApTypePopup" SourceControl="EBAddOnProcessState" /><br />
		<label>Effective Date <wx:EditBox id="EBEffectiveDate" runat="server" Bind="LicenseGroup.EffectiveDate" /></label><br />
		<label>Expire Date <wx:EditBox id="EBExpireDate" runat="server" Bind="LicenseGroup.ExpireDate" /></label><br />
		<label>Comments <wx:HTMLComments id="HTMLCComments" runat="server" Bind="LicenseGroup.Comments" /></label>
	</wx:GroupBox>
	<label>License Types</label>
	<wx:Grid id="gLicenseGroupTypes" runat="server" Bind="LicenseGroup.LicenseGroupTypes" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" AllowDelete="true"
		OnRowAdd="OnContractorLicenseTypeAdd" OnRowChange="OnContractorLicenseTypeChange" OnRowDelete="OnContractorLicenseTypeDelete">
		<Columns>
			<wx:GridColumn ID="gcKey" Bind="LicenseGroupTypeKey" Hidden="true" />
			<wx:GridColumn ID="GDColContractorLicenseType" Bind="ContractorLicenseType.Code" HeaderText="License Type" />
			<wx:GridColumn ID="GDColGroupNumber" Bind="GroupNumber" DataType="Int16" HeaderText="Group Number" />
		</Columns>
	</wx:Grid>
</form>
</body>
</html>
