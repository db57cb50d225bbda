<%@ Control Language="C#" Inherits="Welririx.CDR.Project.ProjListPopup" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<wx:Grid id="gdList" runat="server" />
	<wx:NavigationBar id="nbList" runat="server">
		<Items>
			<wx:NavigationItem ID="Select" Text="Select" Method="OnSelect" />
		</Items>
	</wx:NavigationBar>
</wx:SearchGridLayout>
