<%@ Control Language="C#" Inherits="Welririx.CDR.Project.ProjStatusCodePopup" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<label>Code <wx:EditBox id="ebCode" runat="server" /></label><br />
	<label>Description <wx:EditBox id="ebDesc" runat="server" /></label><br />
	<label><wx:CheckBox id="cbEffectiveOnly" runat="server" /> Effective Only</label>
	<wx:Grid id="gdSearch" runat="server" />
</wx:SearchGridLayout>
