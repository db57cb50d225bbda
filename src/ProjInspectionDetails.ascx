<%@ Control Language="C#" %>
<%@ Register TagPrefix="proj" TagName="DetailTypes" Src="~/ProjDetailTypesGrid.ascx" %>
<proj:DetailTypes id="ucDetailTypes" runat="server" Kind="Inspection" AddOn="false" />
