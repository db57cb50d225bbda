<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html>
<head runat="server"><title>Project Process Manager</title></head>
<body>
<form id="Form1" runat="server">
	<table><tr>
		<td valign="top">
			<wx:Tree id="trProcessManagerTree" runat="server" OnExpand="LoadChildNodes" OnSelect="DisplayNodeGrid">
				<RootNodes>
					<wx:TreeNodeWeb NodeId="treeNodeApplicationTypes" Text="Application Types" Menu="Create Application Type:OnCreateApplicationType|Create Category:OnAddCategory" />
					<wx:TreeNodeWeb NodeId="treeNodeFeeSchedules" Text="Fee Schedules" Menu="Create Fee Group:OnAddFeeGroup" />
				</RootNodes>
			</wx:Tree>
		</td>
		<td valign="top"><asp:PlaceHolder id="uccTypes" runat="server" /></td>
	</tr></table>
	<wx:NavigationBar id="nbProcessManager" runat="server">
		<Items>
			<wx:NavigationItem ID="Close" Text="Close" Method="OnValidate" />
		</Items>
	</wx:NavigationBar>
</form>
</body>
</html>
