<%@ Control Language="C#" %>
<label>Quantity <wx:EditBox id="ebFeeQty" runat="server" Bind="FeeType.Quantity" /></label>
