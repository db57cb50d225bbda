// Stand-in for the framework: the host's page wizard (agency utilities). It asks for the name of a
// new detail page and answers { namespace, class }, the namespace being the page folder it is given
// ("CDR/ProjectApplication/" gives "CDR.ProjectApplication"); Cancel answers nothing.
using System;
using System.Text.RegularExpressions;
using System.Web.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.AgencyUtils
{
	#region CreateDetailPageWizard
	/// <summary>
	/// The wizard that creates a detail page.
	/// </summary>
	public class CreateDetailPageWizard : ChildVisualApplet
	{
		#region Opening
		/// <summary>Opens the wizard.</summary>
		/// <param name="title">The wizard's title.</param>
		/// <param name="component">The component the page shows.</param>
		/// <param name="popupApplet">The popup that lists the pages.</param>
		/// <param name="path">The folder of the page ("CDR/ProjectApplication/").</param>
		/// <returns>Result.Success when the view is opened.</returns>
		public Result InitView(string title, string component, string popupApplet, string path)
		{
			SaveStateValue("Path", path);
			return OpenModalWindow("/" + typeof(CreateDetailPageView).FullName + ".ascx", 400, 200, title);
		}
		#endregion

		#region Browser-callable methods
		/// <summary>Creates the page named in ebPageName and answers its namespace and class.</summary>
		public Result OnCreatePage()
		{
			string name = Convert.ToString(GetControlValue("ebPageName")).Replace(" ", "");
			if (!Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$"))
			{
				return SetValidationMessage(GetDecoratedName("ebPageName"), "Enter a page name of letters and digits.");
			}
			return CloseModalView(new object[] { ((string)GetStateValue("Path")).Trim('/').Replace('/', '.'), name });
		}

		/// <summary>Closes the wizard without a page.</summary>
		public Result OnCancel()
		{
			return CloseModalView(new object[0]);
		}
		#endregion
	}
	#endregion

	#region CreateDetailPageView
	/// <summary>
	/// The view of the wizard: the page name and the Create and Cancel buttons.
	/// </summary>
	public class CreateDetailPageView : UserControl
	{
		protected override void OnInit(EventArgs e)
		{
			NavigationBar bar = new NavigationBar { ID = "nbCreatePage" };
			bar.Items.Add(new NavigationItem { ID = "Create", Text = "Create", Method = "OnCreatePage" });
			bar.Items.Add(new NavigationItem { ID = "Cancel", Text = "Cancel", Method = "OnCancel" });
			Controls.Add(new LiteralControl("<label>Page Name "));
			Controls.Add(new EditBox { ID = "ebPageName" });
			Controls.Add(new LiteralControl("</label>"));
			Controls.Add(bar);
			base.OnInit(e);
		}
	}
	#endregion
}
