<%@ Control Language="C#" %>
<%@ Register TagPrefix="proj" TagName="FeeTypes" Src="~/ProjFeeTypeGrid.ascx" %>
<proj:FeeTypes id="FeeTypes" runat="server" FeeTypes="" AddMethod="" Milestone="false" />
