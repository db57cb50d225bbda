<%@ Control Language="C#" %>
<wx:Grid id="grReviewResultGroupLink" runat="server" Bind="ReviewResultGroupLinkCollection" KeyColumn="gcReviewResult" AllowAdd="true" AllowDelete="true" OnRowDelete="OnDeleteReviewResultGroupLink">
	<Columns>
		<wx:GridColumn ID="gcReviewResult" Bind="ReviewResult.Code" HeaderText="Result" OnLookup="OnReviewResPopup" />
		<wx:GridColumn ID="gcDescription" Bind="ReviewResult.Description" HeaderText="Description" />
	</Columns>
</wx:Grid>
