<%@ Control Language="C#" %>
<%@ Register TagPrefix="proj" TagName="ReviewTypes" Src="ProjReviewTypesGrid.ascx" %>
<proj:ReviewTypes id="ucReviewTypes" runat="server" />
