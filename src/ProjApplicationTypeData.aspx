<%@ Page Language="C#" Inherits="Welririx.CDR.Project.ProjApplicationTypeData" %>
<html>
<head runat="server"><title>Application Type</title></head>
<body>
<form id="Form1" runat="server">
	<wx:NavigationBar id="nbCreateBldgApplType" runat="server" />
	<wx:NavigationBar id="nbCreateProjApplType" runat="server">
		<Items>
			<wx:NavigationItem ID="Save" Text="Save" Method="OnSaveApplicationType" />
		</Items>
	</wx:NavigationBar>
	<wx:GroupBox id="GroupBox1" runat="server" Text="Application Type">
		<label>Application Type <wx:EditBox id="ebApplicationType" runat="server" Required="true" Bind="ApplType.ApplicationType" /></label><br />
		<label>Description <wx:EditBox id="ebDescription" runat="server" Bind="ApplType.Description" /></label><br />
		<wx:EditBox id="ebCategory" runat="server" Visible="false" ReadOnly="true" ToolTip="Category" Bind="ApplType.ApplicationTypeCategory.CategoryName" /><br />
		<label>Application Number Prefix <wx:EditBox id="ebAPNoPrefix" runat="server" Bind="ApplType.APNoPrefix" /></label><br />
		<label>Effective Date <wx:EditBox id="ebEffectiveDate" runat="server" Bind="ApplType.EffectiveDate" /></label><br />
		<label>Expire Date <wx:EditBox id="ebExpireDate" runat="server" Bind="ApplType.ExpireDate" /></label><br />
		<label>Expire Date Formula <wx:EditBox id="ebExpireDateFormula" runat="server" Bind="ApplType.ExpirationDateFormula.HandlerDisplayName" /></label>
		<wx:Button id="bExpireDateFormula" runat="server" Text="..." CallMethod="OnExpireDateFormulaPopup" SourceControl="ebExpireDateFormula" />
		<wx:EditBox id="ebExpDateFormulaHidden" runat="server" style="display:none" Bind="ApplType.ExpirationDateFormula.HandlerKey" /><br />
		<label>Display Level <wx:DropDownBox id="ddbDPDisplayLevel" runat="server" Bind="ApplType.DynamicPORTALDisplayLevel">
			<asp:ListItem Value="0" Text="Hidden" />
			<asp:ListItem Value="1" Text="View" />
			<asp:ListItem Value="2" Text="Apply" />
		</wx:DropDownBox></label><br />
		<label>Responsible Account Holder <wx:DropDownBox id="ddbRespAccountHolder" runat="server" Bind="ApplType.RespAccountHolder">
			<asp:ListItem Value="0" Text="None" />
			<asp:ListItem Value="1" Text="Applicant" />
			<asp:ListItem Value="2" Text="Owner" />
			<asp:ListItem Value="3" Text="Contractor" />
		</wx:DropDownBox></label><br />
		<wx:EditBox id="ebBillType" runat="server" Visible="false" ToolTip="Bill Type" />
		<wx:DropDownBox id="ddlBillType" runat="server" style="display:none" ToolTip="Bill Type" />
		<wx:DropDownBox id="ddbAccountType" runat="server" Visible="false" ToolTip="Account Type" />
		<label><wx:CheckBox id="cbAutoFill" runat="server" Bind="ApplType.AutoFill" /> Auto Fill</label><br />
		<label><wx:CheckBox id="cbUseEst" runat="server" Bind="ApplType.UseEstimation" /> Use Estimation</label>
	</wx:GroupBox>
	<wx:GroupBox id="gbStdOpProc" runat="server" Text="Standard Operating Procedure">
		<wx:HTMLComments id="htmlcStdOpProc" runat="server" Bind="ApplType.StandardOperatingProcedure" />
	</wx:GroupBox>
</form>
</body>
</html>
