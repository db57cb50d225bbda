<%@ Control Language="C#" %>
<label>Value <wx:EditBox id="ebFeeValue" runat="server" Bind="FeeType.Value" /></label>
