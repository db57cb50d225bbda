<%@ Control Language="C#" %>
<%@ Register TagPrefix="proj" TagName="InspectionTypes" Src="ProjInspectionTypesGrid.ascx" %>
<proj:InspectionTypes id="ucInspectionTypes" runat="server" />
