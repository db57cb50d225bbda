using System;
using System.Web.UI;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Code-behind of the pick-list popup view: the popup that shows it gives the grid its columns
	/// (ProjListPopupApplet.SetUpView) before the request reads the grid.
	/// </summary>
	public abstract class ProjListPopup : System.Web.UI.UserControl
	{
		#region Controls
		protected SearchGridLayout SearchGridLayout1;
		protected Grid gdList;
		#endregion

		#region Events
		/// <summary>Has the popup that shows the view give its grid the columns.</summary>
		protected override void OnInit(EventArgs e)
		{
			Welririx.UI.Web.Controls.Page page = Page as Welririx.UI.Web.Controls.Page;
			ProjListPopupApplet applet = page == null ? null : page.Owner as ProjListPopupApplet;
			if (applet != null)
			{
				applet.SetUpView(SearchGridLayout1, gdList);
			}
			base.OnInit(e);
		}
		#endregion
	}
}
