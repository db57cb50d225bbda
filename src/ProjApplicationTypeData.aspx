<%@ Page Language="C#" Inherits="Welririx.CDR.Project.ProjApplicationTypeData" %>
<html>
<head runat="server"><title>Application Type</title></head>
<body>
<form id="Form1" runat="server">
	<wx:NavigationBar id="nbCreateBldgApplType" runat="server" />
	<wx:NavigationBar id="nbCreateProjApplType" runat="server" />
	<wx:GroupBox id="GroupBox1" runat="server" Text="Application Type">
		<label>Application Type <wx:EditBox id="ebApplicationType" runat="server" /></label><br />
		<label>Description <wx:EditBox id="ebDescription" runat="server" /></label><br />
		<label>Application Number Prefix <wx:EditBox id="ebAPNoPrefix" runat="server" /></label><br />
		<label>Effective Date <wx:EditBox id="ebEffectiveDate" runat="server" /></label><br />
		<label>Expire Date <wx:EditBox id="ebExpireDate" runat="server" /></label><br />
		<label>Expire Date Formula <wx:EditBox id="ebExpireDateFormula" runat="server" /></label>
		<wx:EditBox id="ebExpDateFormulaHidden" runat="server" style="display:none" /><br />
		<label>Display Level <wx:DropDownBox id="ddbDPDisplayLevel" runat="server" /></label><br />
		<label>Bill Type <wx:DropDownBox id="ddlBillType" runat="server" /></label><br />
		<label><wx:CheckBox id="cbAutoFill" runat="server" /> Auto Fill</label><br />
		<label><wx:CheckBox id="cbUseEst" runat="server" /> Use Estimation</label>
	</wx:GroupBox>
	<wx:GroupBox id="gbStdOpProc" runat="server" Text="Standard Operating Procedure">
		<wx:HTMLComments id="htmlcStdOpProc" runat="server" />
	</wx:GroupBox>
</form>
</body>
</html>
