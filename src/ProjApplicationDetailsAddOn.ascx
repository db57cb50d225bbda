<%@ Control Language="C#" %>
<%@ Register TagPrefix="proj" TagName="DetailTypes" Src="~/ProjDetailTypesGrid.ascx" %>
<proj:DetailTypes id="ucDetailTypesAddOn" runat="server" Kind="Application" AddOn="true" />
