<%@ Control Language="C#" %>
<wx:Grid id="grReviewTypeGroupLink" runat="server" Bind="ReviewTypeGroupLinkCollection" KeyColumn="gcKey" AllowDelete="true" OnRowDelete="OnDeleteReviewTypeGroupLink">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="ReviewType.ReviewTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcReviewType" Bind="ReviewType.Code" HeaderText="Review Type" />
		<wx:GridColumn ID="gcDescription" Bind="ReviewType.Description" HeaderText="Description" />
	</Columns>
</wx:Grid>
<wx:Button id="bReviewTypePopup" runat="server" Text="Add Review Types..." CallMethod="OnReviewTypePopup" />
