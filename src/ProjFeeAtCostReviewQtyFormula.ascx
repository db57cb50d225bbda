<%@ Control Language="C#" %>
<label>Review Quantity Formula <wx:EditBox id="ebReviewQtyCalcID" runat="server" Bind="FeeType.QuantityFormula.HandlerDisplayName" /></label>
<wx:Button id="bReviewQtyCalcID" runat="server" Text="..." CallMethod="OnFeeReviewQtyCalcIDPopup" SourceControl="ebReviewQtyCalcID" />
