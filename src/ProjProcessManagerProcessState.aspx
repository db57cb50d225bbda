<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="uc" TagName="AppTypeGrid" Src="ProjProcessManagerAppTypeGrid.ascx" %>
<html>
<head runat="server"><title>Milestone</title></head>
<body>
<form id="Form1" runat="server">
	<wx:NavigationBar id="nbProjProcessManagerProcessState" runat="server">
		<Items>
			<wx:NavigationItem ID="Save" Text="Save" Method="OnProcessStateSave" />
			<wx:NavigationItem ID="Cancel" Text="Cancel" Method="OnProcessStateCancel" CausesValidation="false" />
		</Items>
	</wx:NavigationBar>
	<wx:GroupBox id="gbProcessState" runat="server" Text="Milestone">
		<label>Milestone <wx:EditBox id="ebProcessState" runat="server" Bind="ApplicationProcessState.Code" Required="true" /></label><br />
		<label>Description <wx:EditBox id="ebDescription" runat="server" Bind="ApplicationProcessState.Description" /></label><br />
		<label>Application Status <wx:EditBox id="ebApplicationStatus" runat="server" Bind="ApplicationProcessState.ProjectApplicationStatus.Code" /></label>
		<wx:Button id="bApplicationStatus" runat="server" Text="..." CallMethod="OnRuleStatusSearch" SourceControl="ebApplicationStatus" /><br />
		<label><wx:CheckBox id="cbInitialProcessState" runat="server" Bind="ApplicationProcessState.IsInitialProcessState" /> Initial Milestone</label><br />
		<label><wx:CheckBox id="cbCompletedProcessState" runat="server" Bind="ApplicationProcessState.IsCompletedProcessState" /> Completed Milestone</label><br />
		<label>Default Next Milestone <wx:EditBox id="ebDefaultNextState" runat="server" Bind="ApplicationProcessState.DefaultNextState.Code" /></label>
		<wx:Button id="bDefaultNextState" runat="server" Text="..." CallMethod="OnProcessDefultMileStone" SourceControl="ebDefaultNextState" /><br />
		<label>Next Milestone Formula <wx:EditBox id="ebNextStateFormula" runat="server" Bind="ApplicationProcessState.NextStateFormula.HandlerDisplayName" /></label>
		<wx:Button id="bNextStateFormula" runat="server" Text="..." CallMethod="OnNextStateFormulaPopup" SourceControl="ebNextStateFormula" /><br />
		<label>Display Order <wx:EditBox id="ebDisplayOrder" runat="server" Bind="ApplicationProcessState.DisplayOrder" /></label>
	</wx:GroupBox>
	<uc:AppTypeGrid id="ucAppTypes" runat="server" />
</form>
</body>
</html>
