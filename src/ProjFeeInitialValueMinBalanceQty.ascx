<%@ Control Language="C#" %>
<label>Minimum Balance <wx:EditBox id="ebMinBalance" runat="server" Bind="FeeType.MinimumBalance" /></label>
