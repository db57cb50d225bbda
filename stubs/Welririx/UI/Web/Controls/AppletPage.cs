// Stand-in for the framework: the host's applet opener (Applet.aspx). ?view=X.ascx shows a user
// control view in a page of its own.
using System;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// The page behind Applet.aspx.
	/// </summary>
	public class AppletPage : Page
	{
		protected PlaceHolder phView;

		protected override void OnInit(EventArgs e)
		{
			string view = Request.QueryString["view"];
			if (!string.IsNullOrEmpty(view) && view.EndsWith(".ascx"))
			{
				phView.Controls.Add(LoadControl("~/" + view.TrimStart('/')));
			}
			base.OnInit(e);
		}
	}
}
