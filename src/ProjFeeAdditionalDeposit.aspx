<%@ Page Language="C#" Inherits="Welririx.CDR.Project.ProjFeeAdditionalDeposit" %>
<%@ Register TagPrefix="proj" TagName="FeeSetup" Src="~/ProjFeeSetupForm.ascx" %>
<html>
<head runat="server"><title>Additional Deposit Fee Type</title></head>
<body>
<form id="Form1" runat="server">
	<proj:FeeSetup id="FeeSetup" runat="server" FeeClass="AdditionalDeposit" />
	<wx:NavigationBar id="nbFeeSetup" runat="server">
		<Items>
			<wx:NavigationItem ID="Save" Text="Save" Method="OnSaveFeeType" />
			<wx:NavigationItem ID="Cancel" Text="Cancel" Method="CloseModalView" CausesValidation="false" />
		</Items>
	</wx:NavigationBar>
</form>
</body>
</html>
