<%@ Control Language="C#" %>
<wx:Grid id="grWorkTypeGroupLink" runat="server" Bind="WorkTypeGroupLinkCollection" KeyColumn="gcWorkType" AllowAdd="true" AllowDelete="true" OnRowDelete="OnDeleteWorkTypeGroupLink">
	<Columns>
		<wx:GridColumn ID="gcWorkType" Bind="WorkType.Code" HeaderText="Work Type" />
		<wx:GridColumn ID="gcDescription" Bind="WorkType.Description" HeaderText="Description" />
	</Columns>
</wx:Grid>
