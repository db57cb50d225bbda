<%@ Page Language="C#" Inherits="Welririx.CDR.Project.ProjContractorLicenseGroup" %>
<html>
<head runat="server"><title>Required Licenses</title></head>
<body>
<form id="Form1" runat="server">
	<wx:NavigationBar id="NBProjContractorLicenseGroup" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server" Text="Required Licenses">
		<label>Description <wx:EditBox id="EBDescription" runat="server" /></label><br />
		<label>Add-on Condition <wx:EditBox id="EBAddOnConditionFormula" runat="server" /></label>
		<wx:EditBox id="ebAddOnCondHidden" runat="server" style="display:none" /><br />
		<label>Add-on Milestone <wx:EditBox id="EBAddOnProcessState" runat="server" /></label><br />
		<label>Effective Date <wx:EditBox id="EBEffectiveDate" runat="server" /></label><br />
		<label>Expire Date <wx:EditBox id="EBExpireDate" runat="server" /></label><br />
		<label>Comments <wx:HTMLComments id="HTMLCComments" runat="server" /></label>
	</wx:GroupBox>
	<label>License Types</label>
	<wx:Grid id="gLicenseGroupTypes" runat="server" />
</form>
</body>
</html>
