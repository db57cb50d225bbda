// Stand-in for the framework: the host's page editor (content editor). It shows the page class it is
// given; Close ends it and answers nothing.
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Content.Editor
{
	/// <summary>
	/// The editor of a page.
	/// </summary>
	public class PageEditorApplet : ChildVisualApplet
	{
		#region Opening
		/// <summary>Opens the editor on a page class.</summary>
		/// <param name="modal">True to open over the caller's view.</param>
		/// <param name="className">The page's class ("Namespace.Class").</param>
		/// <param name="title">The editor's title.</param>
		/// <param name="description">What the page is for.</param>
		/// <returns>Result.Success when the view is opened.</returns>
		public Result InitView(bool modal, string className, string title, string description)
		{
			SaveStateValue("ClassName", className);
			SaveStateValue("Description", description);
			return OpenModalWindow("/PageEditor.ascx", 600, 400, title);
		}

		/// <summary>Shows the page being edited.</summary>
		protected override Result InitialLoad()
		{
			SetControlValue("ebClassName", GetStateValue("ClassName"));
			SetControlValue("ebDescription", GetStateValue("Description"));
			return base.InitialLoad();
		}
		#endregion

		#region Browser-callable methods
		/// <summary>Closes the editor.</summary>
		public Result OnClose()
		{
			return CloseModalView(new object[0]);
		}
		#endregion
	}
}
