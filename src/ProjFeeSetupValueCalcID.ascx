<%@ Control Language="C#" %>
<label>Value Formula <wx:EditBox id="ebFeeValueCalcID" runat="server" Bind="FeeType.ValueFormula.HandlerDisplayName" /></label>
<wx:Button id="bFeeValueCalcID" runat="server" Text="..." CallMethod="OnFeeValueCalcIDPopup" SourceControl="ebFeeValueCalcID" />
