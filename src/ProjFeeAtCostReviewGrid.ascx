<%@ Control Language="C#" %>
<wx:Grid id="gridFeeTypeReview" runat="server" Bind="FeeType.ReviewTypes" KeyColumn="gcKey">
	<Columns>
		<wx:GridColumn ID="gcKey" Bind="ReviewType.ReviewTypeKey" HeaderText="Key" />
		<wx:GridColumn ID="gcCode" Bind="ReviewType.Code" HeaderText="Code" />
		<wx:GridColumn ID="gcDescription" Bind="ReviewType.Description" HeaderText="Description" />
	</Columns>
</wx:Grid>
<wx:Button id="bAddReviewType" runat="server" Text="Add" CallMethod="OnFeeReviewTypePopup" SourceControl="gridFeeTypeReview" />
