<%@ Page Language="C#" Inherits="Welririx.CDR.Project.ProjFeeGroup" %>
<html>
<head runat="server"><title>Fee Group</title></head>
<body>
<form id="Form1" runat="server">
	<wx:GroupBox id="gbFeeGroup" runat="server" Text="Fee Group">
		<label>Fee Group <wx:EditBox id="ebFeeGroup" runat="server" Bind="FeeGroup.Code" /></label><br />
		<label>Description <wx:EditBox id="ebDescription" runat="server" Bind="FeeGroup.Description" /></label>
	</wx:GroupBox>
	<wx:NavigationBar id="nbFeeGroup" runat="server">
		<Items>
			<wx:NavigationItem ID="Save" Text="Save" Method="OnSaveFeeGroup" />
			<wx:NavigationItem ID="Cancel" Text="Cancel" Method="CloseModalView" CausesValidation="false" />
		</Items>
	</wx:NavigationBar>
</form>
</body>
</html>
