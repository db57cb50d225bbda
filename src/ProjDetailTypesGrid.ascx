<%@ Control Language="C#" Inherits="Welririx.CDR.Project.ProjDetailTypesGrid" %>
<h3><asp:Literal id="ltTitle" runat="server" /></h3>
<wx:NavigationBar id="nbDetailTypes" runat="server">
	<Items>
		<wx:NavigationItem ID="Create" Text="Create" />
	</Items>
</wx:NavigationBar>
<wx:Grid id="gridDetails" runat="server" KeyColumn="gridColumn1" AllowDelete="true" AllowSelect="true">
	<Columns>
		<wx:GridColumn ID="gridColumn1" Hidden="true" />
		<wx:GridColumn ID="gridColumn2" Bind="Description" HeaderText="Description" />
		<wx:GridColumn ID="gridColumn3" HeaderText="Type" />
		<wx:GridColumn ID="gridColumn4" Bind="AddOnConditionFormula.HandlerDisplayName" HeaderText="Add-on Condition" />
		<wx:GridColumn ID="gridColumn5" Bind="AddOnProcessState.Code" HeaderText="Add-on Milestone" />
		<wx:GridColumn ID="gridColumn6" Bind="ClassName" HeaderText="Page" />
		<wx:GridColumn ID="gridColumn7" Bind="DisplayOrder" HeaderText="Order" />
		<wx:GridColumn ID="gridColumn8" Bind="IsShownInStartApplication" HeaderText="In Start Application" />
	</Columns>
</wx:Grid>
