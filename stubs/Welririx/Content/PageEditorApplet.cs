// Stand-in for the framework: the host's page editor (content editor). It shows the page class it is
// given; Close ends it and answers nothing.
using System;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Content.Editor
{
	#region PageEditorApplet
	/// <summary>
	/// The editor of a page.
	/// </summary>
	public class PageEditorApplet : ChildVisualApplet
	{
		/// <summary>The page being edited ("Namespace.Class").</summary>
		public string ClassName
		{
			get { return (string)GetStateValue("ClassName"); }
		}

		/// <summary>Opens the editor on a page class.</summary>
		/// <param name="modal">True to open over the caller's view.</param>
		/// <param name="className">The page's class ("Namespace.Class").</param>
		/// <param name="title">The editor's title.</param>
		/// <param name="description">What the page is for.</param>
		/// <returns>Result.Success when the view is opened.</returns>
		public Result InitView(bool modal, string className, string title, string description)
		{
			SaveStateValue("ClassName", className);
			return OpenModalWindow("/" + typeof(PageEditorView).FullName + ".ascx", 600, 400, title);
		}

		/// <summary>Closes the editor.</summary>
		public Result OnClose()
		{
			return CloseModalView(new object[0]);
		}
	}
	#endregion

	#region PageEditorView
	/// <summary>
	/// The view of the editor: the page and a Close button.
	/// </summary>
	public class PageEditorView : UserControl
	{
		protected override void OnInit(EventArgs e)
		{
			PageEditorApplet applet = ((Welririx.UI.Web.Controls.Page)Page).Owner as PageEditorApplet;
			Controls.Add(new LiteralControl("<p id=\"editedPage\">" + HttpUtility.HtmlEncode(applet == null ? "" : applet.ClassName) + "</p>"));
			Controls.Add(new Welririx.UI.Web.Controls.Button { ID = "bClose", Text = "Close", CallMethod = "OnClose" });
			base.OnInit(e);
		}
	}
	#endregion
}
