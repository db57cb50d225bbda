<%@ Page Language="C#" Inherits="Welririx.CDR.Project.ProjApplicationEditDetailsAddOn" %>
<html>
<head runat="server"><title>Application Details</title></head>
<body>
<form id="Form1" runat="server">
	<wx:NavigationBar id="nbDetail" runat="server" />
	<wx:GroupBox id="Groupbox2" runat="server" Text="Detail Type">
		<label>Description <wx:EditBox id="ebDescription" runat="server" /></label><br />
		<label>Add-on Condition <wx:EditBox id="ebConditionFormula" runat="server" /></label>
		<wx:EditBox id="ebConditionFormulaKey" runat="server" style="display:none" /><br />
		<label>Page Class <wx:EditBox id="ClassName" runat="server" /></label>
		<wx:Button id="bSelectPage" runat="server" Text="Select Page" /><br />

		<label>Display Order <wx:EditBox id="ebOrderNo" runat="server" /></label><br />
		<label>Add-on Milestone <wx:EditBox id="ebProcessState" runat="server" /></label><br />
		<label>Effective Date <wx:EditBox id="ebEffectiveDate" runat="server" /></label><br />
		<label>Expire Date <wx:EditBox id="ebExpireDate" runat="server" /></label><br />
		<label><wx:CheckBox id="cbStartup" runat="server" /> Shown in Start Application</label>
	</wx:GroupBox>
</form>
</body>
</html>
