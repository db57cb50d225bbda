<%@ Control Language="C#" %>
<label>Quantity Formula <wx:EditBox id="ebFeeQtyCalcID" runat="server" Bind="FeeType.QuantityFormula.HandlerDisplayName" /></label>
<wx:Button id="bFeeQtyCalcID" runat="server" Text="..." CallMethod="OnFeeQtyCalcIDPopup" SourceControl="ebFeeQtyCalcID" />
