<%@ Control Language="C#" %>
<wx:Grid id="gCheckTypeReview" runat="server" Bind="ProcessStateStatusCheck.ProcessStateReviewStatusChecks" KeyColumn="gcKey" AllowAdd="true" AllowChange="true" AllowDelete="true" OnRowDelete="OnCheckTypeGridDelete">
	<Columns>
		<wx:GridColumn ID="gcReviewTypeKey" Bind="ReviewType.ReviewTypeKey" Hidden="true" />
		<wx:GridColumn ID="gcKey" Bind="ProcessStateReviewStatusCheckKey" Hidden="true" />
		<wx:GridColumn ID="gcReviewType" Bind="ReviewType.Code" HeaderText="Review Type" OnLookup="OnProjectProcessStateCheckTypesPopup" />
		<wx:GridColumn ID="gcReviewDescription" Bind="ReviewType.Description" HeaderText="Description" ReadOnly="true" />
		<wx:GridColumn ID="gcReviewResult" Bind="ReviewResult.Code" HeaderText="Review Result" />
	</Columns>
</wx:Grid>
