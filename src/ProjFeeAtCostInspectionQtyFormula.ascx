<%@ Control Language="C#" %>
<label>Inspection Quantity Formula <wx:EditBox id="ebInspectionQtyCalcID" runat="server" Bind="FeeType.QuantityFormula.HandlerDisplayName" /></label>
<wx:Button id="bInspectionQtyCalcID" runat="server" Text="..." CallMethod="OnFeeInspectionQtyCalcIDPopup" SourceControl="ebInspectionQtyCalcID" />
