<%@ Control Language="C#" %>
<wx:Grid id="grOccupancyTypeGroupLink" runat="server" Bind="OccupancyTypeGroupLinkCollection" KeyColumn="gcOccupancyType" AllowAdd="true" AllowDelete="true" OnRowDelete="OnDeleteOccupancyTypeGroupLink">
	<Columns>
		<wx:GridColumn ID="gcOccupancyType" Bind="OccupancyType.Code" HeaderText="Occupancy Type" />
		<wx:GridColumn ID="gcDescription" Bind="OccupancyType.Description" HeaderText="Description" />
	</Columns>
</wx:Grid>
