<%@ Control Language="C#" %>
<%-- Stand-in for the framework: the view of the host's page wizard (Welririx.Core.AgencyUtils.CreateDetailPageWizard). --%>
<label>Page Name <wx:EditBox id="ebPageName" runat="server" /></label>
<wx:NavigationBar id="nbCreatePage" runat="server">
	<Items>
		<wx:NavigationItem ID="Create" Text="Create" Method="OnCreatePage" />
		<wx:NavigationItem ID="Cancel" Text="Cancel" Method="OnCancel" />
	</Items>
</wx:NavigationBar>
