<%@ Control Language="C#" %>
<%@ Register TagPrefix="uc" TagName="ConditionGrid" Src="ProjProcessManagerStatusCheckConditionApproval.ascx" %>
<uc:ConditionGrid id="ucConditions" runat="server" />
