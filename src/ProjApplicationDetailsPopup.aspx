<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html>
<head runat="server"><title>Application Detail Types</title></head>
<body>
<form id="Form1" runat="server">
	<wx:Grid id="DetailTypeGrid" runat="server" KeyColumn="gcKey" AllowSelect="true" OnRowSelected="OnRowSelected" OnDoubleClick="OnGridSelect">
		<Columns>
			<wx:GridColumn ID="gcKey" Bind="ApplicationDetailType.ApplicationDetailTypeKey" Hidden="true" />
			<wx:GridColumn ID="gcDescription" Bind="ApplicationDetailType.Description" HeaderText="Description" />
			<wx:GridColumn ID="gcCondition" Bind="ApplicationDetailType.AddOnConditionFormula.HandlerDisplayName" HeaderText="Add-on Condition" />
			<wx:GridColumn ID="gcProcessState" Bind="ApplicationDetailType.AddOnProcessState.Code" HeaderText="Add-on Milestone" />
			<wx:GridColumn ID="gcStartup" Bind="ApplicationDetailType.IsShownInStartApplication" HeaderText="In Start Application" />
			<wx:GridColumn ID="gcDisplayOrder" Bind="ApplicationDetailType.DisplayOrder" HeaderText="Order" />
			<wx:GridColumn ID="gcClassName" Bind="ApplicationDetailType.ClassName" HeaderText="Page" />
		</Columns>
	</wx:Grid>
	<wx:NavigationBar id="nbDetailTypes" runat="server">
		<Items>
			<wx:NavigationItem ID="NavBarSelectButton" Text="Select" Method="OnSelect" />
		</Items>
	</wx:NavigationBar>
</form>
</body>
</html>
