<%@ Control Language="C#" Inherits="Welririx.CDR.Project.ProjFeeSetupForm" %>
<wx:GroupBox id="gbFeeType" runat="server" Text="Fee Type">
	<label>Fee Code <wx:EditBox id="ebFeeCode" runat="server" Bind="FeeType.FeeLibraryType.FeeCode" Required="true" /></label>
	<wx:Button id="bFeeLibrary" runat="server" Text="..." CallMethod="OnFeeLibraryPopup" /><br />
	<label>Description <wx:EditBox id="ebFeeDescription" runat="server" Bind="FeeType.FeeLibraryType.FeeDescription" /></label><br />
	<label>Add-on Milestone <wx:EditBox id="ebProcessState" runat="server" Bind="FeeType.AddOnProcessState.Code" /></label>
	<wx:Button id="bProcessState" runat="server" Text="..." CallMethod="OnApTypePopup" SourceControl="ebProcessState" /><br />
	<label>Add-on Condition <wx:EditBox id="ebConditionFormula" runat="server" Bind="FeeType.AddOnConditionFormula.HandlerDisplayName" /></label>
	<wx:Button id="bConditionFormula" runat="server" Text="..." CallMethod="OnFeeConditionFormulaPopup" SourceControl="ebConditionFormula" /><br />
	<label>Fee Group <wx:EditBox id="ebFeeGroup" runat="server" Bind="FeeType.FeeGroup.Code" /></label>
	<wx:Button id="bFeeGroup" runat="server" Text="..." CallMethod="OnFeeGroupPopup" SourceControl="ebFeeGroup" /><br />
	<label>Effective Date <wx:EditBox id="ebEffectiveDate" runat="server" Bind="FeeType.EffectiveDate" /></label><br />
	<label>Expire Date <wx:EditBox id="ebExpireDate" runat="server" Bind="FeeType.ExpireDate" /></label>
	<wx:EditBox id="ebPenaltyAssessmentCode" runat="server" Visible="false" />
	<wx:CheckBox id="cbDelinquencyExempt" runat="server" Visible="false" />
</wx:GroupBox>
<wx:GroupBox id="gbAtCost" runat="server" Text="Charged For">
	<label>Used For <wx:DropDownBox id="ddbTestUsedFor" runat="server" Bind="FeeType.UsedFor">
		<asp:ListItem Value="None" Text="" />
		<asp:ListItem Value="Inspection" Text="Inspection" />
		<asp:ListItem Value="Review" Text="Review" />
	</wx:DropDownBox></label>
	<wx:EditBox id="ebUsedFor" runat="server" style="display:none" />
	<wx:Button id="bUsedFor" runat="server" Text="Show" CallMethod="SwapAtCostSetup" />
	<asp:PlaceHolder id="uccSwapInspectionReview" runat="server" />
</wx:GroupBox>
<wx:GroupBox id="gbAmount" runat="server" Text="Amount">
	<label>Quantity <wx:DropDownBox id="ddbFeeQty" runat="server">
		<asp:ListItem Value="QtyDecimalValue" Text="Number" />
		<asp:ListItem Value="QtyCalculationID" Text="Formula" />
	</wx:DropDownBox></label>
	<wx:Button id="bFeeQty" runat="server" Text="Show" CallMethod="OnFeeQtySelect" />
	<asp:PlaceHolder id="uccQtySwap" runat="server" /><br />
	<label>Value <wx:DropDownBox id="ddbFeeValue" runat="server">
		<asp:ListItem Value="ValDecimalValue" Text="Number" />
		<asp:ListItem Value="ValCalculationID" Text="Formula" />
	</wx:DropDownBox></label>
	<wx:Button id="bFeeValue" runat="server" Text="Show" CallMethod="OnFeeValueSelect" />
	<asp:PlaceHolder id="uccValueSwap" runat="server" />
</wx:GroupBox>
<wx:GroupBox id="gbInitialDeposit" runat="server" Text="Initial Deposit">
	<label>Minimum Balance <wx:DropDownBox id="ddMinBalance" runat="server">
		<asp:ListItem Value="QtyDecimalValue" Text="Number" />
		<asp:ListItem Value="QtyCalculationID" Text="Formula" />
	</wx:DropDownBox></label>
	<wx:Button id="bMinBalance" runat="server" Text="Show" CallMethod="OnFeeMinBalanceSelect" />
	<asp:PlaceHolder id="uccMinBal" runat="server" /><br />
	<label>Pay Fee Milestone <wx:EditBox id="ebPayFeeMilestone" runat="server" Bind="FeeType.PayFeeMilestone.Code" /></label>
	<wx:Button id="bPayFeeMilestone" runat="server" Text="..." CallMethod="OnProcessStateInitialFeePopup" SourceControl="ebPayFeeMilestone" />
</wx:GroupBox>
<wx:GroupBox id="gbAdditionalDeposit" runat="server" Text="Additional Deposit">
	<label>Deposit Milestone <wx:EditBox id="ebAdditionalDepositMilestone" runat="server" Bind="FeeType.AdditionalDepositMilestone.Code" /></label><br />
	<label>Initial Deposit Fee <wx:EditBox id="ebInitialDepositFee" runat="server" Bind="FeeType.InitialDepositFeeLibraryType.FeeDescription" /></label>
	<wx:Button id="bInitialDepositFee" runat="server" Text="..." CallMethod="OnInitialDepositFeeTypePopup" SourceControl="ebInitialDepositFee" />
</wx:GroupBox>
