<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<html>
<head runat="server"><title>Inspection or Review Details</title></head>
<body>
<form id="Form1" runat="server">
	<wx:NavigationBar id="nbDetail" runat="server">
		<Items>
			<wx:NavigationItem ID="Save" Text="Save" Method="OnSaveDetailType" />
			<wx:NavigationItem ID="Cancel" Text="Cancel" Method="OnCancelDetailType" CausesValidation="false" />
		</Items>
	</wx:NavigationBar>
	<wx:GroupBox id="Groupbox2" runat="server" Text="Detail Type">
		<label>Type <wx:EditBox id="ebActivityType" runat="server" Bind="Owner.Code" Required="true" /></label><br />
		<label>Description <wx:EditBox id="ebDescription" runat="server" Bind="DetailType.Description" Required="true" /></label><br />
		<label>Add-on Condition <wx:EditBox id="ebConditionFormula" runat="server" Bind="DetailType.AddOnConditionFormula.HandlerDisplayName" /></label>
		<wx:Button id="bConditionFormula" runat="server" Text="..." CallMethod="OnConditionFormulaPopup" />
		<wx:EditBox id="ebConditionFormulaKey" runat="server" Bind="DetailType.AddOnConditionFormula.HandlerKey" style="display:none" /><br />
		<label>Page Class <wx:EditBox id="ClassName" runat="server" Bind="DetailType.ClassName" /></label><br />
		<label>Display Order <wx:EditBox id="ebOrderNo" runat="server" Bind="DetailType.DisplayOrder" /></label><br />
		<label>Add-on Milestone <wx:EditBox id="ebProcessState" runat="server" Bind="DetailType.AddOnProcessState.Code" /></label>
		<wx:Button id="bProcessState" runat="server" Text="..." CallMethod="OnProcessStatePopup" /><br />
		<label>Effective Date <wx:EditBox id="ebEffectiveDate" runat="server" Bind="DetailType.EffectiveDate" /></label><br />
		<label>Expire Date <wx:EditBox id="ebExpireDate" runat="server" Bind="DetailType.ExpireDate" /></label><br />
		<label><wx:CheckBox id="cbStartup" runat="server" Bind="DetailType.IsShownInStartApplication" /> Shown in Start Application</label>
	</wx:GroupBox>
</form>
</body>
</html>
