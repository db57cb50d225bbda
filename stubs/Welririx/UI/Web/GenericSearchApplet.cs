// Stand-in for the framework: the host's generic search popup. It lists the rows of the component a
// moniker names ("Welririx.CDR.Project.ProjectStatusCode") by one field ("ProjectStatusCode.Code"),
// searches that field, and closes with the grid state of the picked row, whose key is the field.
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	/// <summary>
	/// The generic search of the system (SystemPopupSearch, OpenGenericSearchWindow).
	/// </summary>
	public class GenericSearchApplet : SearchApplet
	{
		#region Opening
		/// <summary>Opens the search over the rows of a component, by one of its fields, and lists them all.</summary>
		/// <param name="moniker">The component ("Welririx.CDR.Project.ProjectStatusCode").</param>
		/// <param name="field">The field shown and searched ("ProjectStatusCode.Code").</param>
		/// <returns>Result.Success when the view is opened.</returns>
		public Result InitView(string moniker, string field)
		{
			SaveStateValue("Moniker", moniker);
			SaveStateValue("Field", field);
			return InitView(true, true, "/GenericSearch.ascx", null);
		}
		#endregion

		#region Request cycle
		/// <summary>Points the view's layout, search field and result column at the component's field.</summary>
		protected override Result RetrieveStateSettings()
		{
			string family = Moniker.GetFamilyName((string)GetStateValue("Moniker"));
			string field = (string)GetStateValue("Field");
			foreach (SearchGridLayout layout in AppletHost.AllControls(VContext.Page).OfType<SearchGridLayout>())
			{
				layout.Application = family.StartsWith("Welririx.") ? family.Substring("Welririx.".Length) : family;
			}
			foreach (EditBox box in AppletHost.AllControls(VContext.Page).OfType<EditBox>())
			{
				box.Bind = field;
			}
			foreach (Grid grid in AppletHost.AllControls(VContext.Page).OfType<Grid>())
			{
				grid.Columns[0].Bind = field;
				grid.Columns[0].HeaderText = field.Substring(field.LastIndexOf('.') + 1);
			}
			return base.RetrieveStateSettings();
		}
		#endregion
	}
}
