<%@ Control Language="C#" %>
<%@ Register TagPrefix="proj" TagName="ConditionTypes" Src="ProjConditionTypesGrid.ascx" %>
<proj:ConditionTypes id="ucConditionTypes" runat="server" />
