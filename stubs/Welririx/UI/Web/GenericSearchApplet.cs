// Stand-in for the framework: the host's generic search (OpenGenericSearchWindow, SystemPopupSearch).
// It lists the rows of the component a moniker names ("Welririx.CDR.Project.ProjectStatusCode"),
// showing one field ("ProjectStatusCode.Code"), searches them by the text typed for that field and
// closes with the result grid's state; the picked row's key is the field's value.
using System;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	#region GenericSearchApplet
	/// <summary>
	/// A search over the rows of any component.
	/// </summary>
	public class GenericSearchApplet : SearchApplet
	{
		#region Properties
		/// <summary>The field the search shows and returns ("Object.Property").</summary>
		public string Field
		{
			get { return (string)GetStateValue("Field"); }
		}

		/// <summary>The application the component belongs to: its moniker less "Welririx." and the class name.</summary>
		public string Application
		{
			get
			{
				string family = Moniker.GetFamilyName((string)GetStateValue("Moniker"));
				return family.StartsWith("Welririx.") ? family.Substring("Welririx.".Length) : family;
			}
		}
		#endregion

		#region Opening
		/// <summary>Opens the search of the component a moniker names, showing one of its fields.</summary>
		public Result InitView(string moniker, string field)
		{
			// A CDR moniker the framework has no component for names the Project module's
			// ("Welririx.CDR.FeeGroup").
			Type type = ServerApplication.FindType(moniker) ?? ServerApplication.FindType(Moniker.GetFamilyName(moniker) + ".Project." + Moniker.GetCompName(moniker));
			if (type == null)
			{
				return new Result(1, ResultSeverity.Error, "Unknown component " + moniker);
			}
			SaveStateValue("Moniker", type.FullName);
			SaveStateValue("Field", field);
			return InitView(true, true, "/" + typeof(GenericSearchView).FullName + ".ascx", new DBOperativeCollection());
		}
		#endregion
	}
	#endregion

	#region GenericSearchView
	/// <summary>
	/// The view of the generic search: the search field, the result grid and the Select button.
	/// </summary>
	public class GenericSearchView : UserControl
	{
		protected override void OnInit(EventArgs e)
		{
			Welririx.UI.Web.Controls.Page page = Page as Welririx.UI.Web.Controls.Page;
			GenericSearchApplet applet = page == null ? null : page.Owner as GenericSearchApplet;
			if (applet != null)
			{
				SearchGridLayout layout = new SearchGridLayout { ID = "SearchGridLayout1", Application = applet.Application };
				Grid grid = new Grid { ID = "gdSearch", KeyColumn = "gcField" };
				grid.Columns.Add(new GridColumn { ID = "gcField", Bind = applet.Field, HeaderText = applet.Field });
				NavigationBar bar = new NavigationBar { ID = "nbSearch" };
				bar.Items.Add(new NavigationItem { ID = "Select", Text = "Select", Method = "OnSelect" });
				layout.Controls.Add(new EditBox { ID = "ebSearch", Bind = applet.Field });
				layout.Controls.Add(new Welririx.UI.Web.Controls.Button { ID = "bSearch", Text = "Search", CallMethod = "OnSearch" });
				layout.Controls.Add(grid);
				layout.Controls.Add(bar);
				Controls.Add(layout);
			}
			base.OnInit(e);
		}
	}
	#endregion
}
