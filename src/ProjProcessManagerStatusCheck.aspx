<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html>
<head runat="server"><title>Status Check</title></head>
<body>
<form id="Form1" runat="server">
	<wx:NavigationBar id="nbProjProcessStateStatusCheck" runat="server">
		<Items>
			<wx:NavigationItem ID="Save" Text="Save" Method="OnProcessStateStatusCheckSave" />
			<wx:NavigationItem ID="Close" Text="Close" Method="OnStatusCheckClose" CausesValidation="false" />
		</Items>
	</wx:NavigationBar>
	<wx:GroupBox id="gbStatusCheck" runat="server" Text="Status Check">
		<label>Check Type <wx:DropDownBox id="ddbStatusChecks" runat="server" Bind="ProcessStateStatusCheck.CheckType">
			<asp:ListItem Value="0" Text="None" />
			<asp:ListItem Value="1" Text="Condition Approved" />
			<asp:ListItem Value="2" Text="Condition Not Approved" />
			<asp:ListItem Value="3" Text="Fee" />
			<asp:ListItem Value="4" Text="Inspection" />
			<asp:ListItem Value="5" Text="Review" />
			<asp:ListItem Value="6" Text="Contractor License" />
			<asp:ListItem Value="7" Text="Code Enforcement Case Status" />
			<asp:ListItem Value="8" Text="Formula" />
		</wx:DropDownBox></label>
		<wx:Button id="bStatusCheckOption" runat="server" Text="Show" CallMethod="OnStatusCheckOptionSelect" /><br />
		<label>Check Formula <wx:EditBox id="ebProjCheckFormula" runat="server" Bind="ProcessStateStatusCheck.CheckFormula.HandlerDisplayName" ChangeMethod="OnFormulaTextChange" /></label>
		<wx:Button id="bProjCheckFormula" runat="server" Text="..." CallMethod="OnNextStateFormulaPopup" SourceControl="ebProjCheckFormula" />
	</wx:GroupBox>
	<asp:PlaceHolder id="uccCheckTypeGridSwap" runat="server" />
</form>
</body>
</html>
