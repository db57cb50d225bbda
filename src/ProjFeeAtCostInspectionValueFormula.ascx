<%@ Control Language="C#" %>
<label>Inspection Value Formula <wx:EditBox id="ebInspectionValueCalcID" runat="server" Bind="FeeType.ValueFormula.HandlerDisplayName" /></label>
<wx:Button id="bInspectionValueCalcID" runat="server" Text="..." CallMethod="OnFeeInspectionValueCalcIDPopup" SourceControl="ebInspectionValueCalcID" />
