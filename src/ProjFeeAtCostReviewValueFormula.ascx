<%@ Control Language="C#" %>
<label>Review Value Formula <wx:EditBox id="ebReviewValueCalcID" runat="server" Bind="FeeType.ValueFormula.HandlerDisplayName" /></label>
<wx:Button id="bReviewValueCalcID" runat="server" Text="..." CallMethod="OnFeeReviewValueCalcIDPopup" SourceControl="ebReviewValueCalcID" />
