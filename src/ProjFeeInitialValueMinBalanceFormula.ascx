<%@ Control Language="C#" %>
<label>Minimum Balance Formula <wx:EditBox id="ebMinBalanceCalcID" runat="server" Bind="FeeType.MinimumBalanceFormula.HandlerDisplayName" /></label>
<wx:Button id="bMinBalanceCalcID" runat="server" Text="..." CallMethod="OnFeeMinBalanceValueCalcIDPopup" SourceControl="ebMinBalanceCalcID" />
