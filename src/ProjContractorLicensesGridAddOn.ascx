<%@ Control Language="C#" %>
<%@ Register TagPrefix="proj" TagName="LicenseGroups" Src="~/ProjContractorLicensesGrid.ascx" %>
<proj:LicenseGroups id="ucLicenseGroups" runat="server" />
