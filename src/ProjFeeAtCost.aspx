<%@ Page Language="C#" Inherits="Welririx.CDR.Project.ProjFeeSetup" %>
<%@ Register TagPrefix="proj" TagName="FeeSetup" Src="~/ProjFeeSetupForm.ascx" %>
<html>
<head runat="server"><title>At Cost Fee Type</title></head>
<body>
<form id="Form1" runat="server">
	<proj:FeeSetup id="FeeSetup" runat="server" FeeClass="AtCostTimesMaterial" />
	<wx:NavigationBar id="nbFeeSetup" runat="server">
		<Items>
			<wx:NavigationItem ID="Save" Text="Save" Method="OnSaveFeeType" />
			<wx:NavigationItem ID="Cancel" Text="Cancel" Method="CloseModalView" CausesValidation="false" />
		</Items>
	</wx:NavigationBar>
</form>
</body>
</html>
