<%@ Control Language="C#" %>
<%-- Stand-in for the framework: the view of the host's page editor (Welririx.Content.Editor.PageEditorApplet). --%>
<label>Page <wx:EditBox id="ebClassName" runat="server" ReadOnly="true" /></label><br />
<label>Description <wx:EditBox id="ebDescription" runat="server" ReadOnly="true" /></label>
<wx:NavigationBar id="nbPageEditor" runat="server">
	<Items>
		<wx:NavigationItem ID="Close" Text="Close" Method="OnClose" />
	</Items>
</wx:NavigationBar>
