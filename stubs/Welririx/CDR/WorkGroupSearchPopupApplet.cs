// Stand-in for the framework: the host's search popup of the work groups (the filter groups that
// join application types and work types) of an application family ("CDR.Project"). Its view is
// WorkGroupSearchPopup.ascx in the web root; Select returns the result grid's state, keyed by name.
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.CDR
{
	/// <summary>
	/// Searches the work groups of a family and returns the picked one.
	/// </summary>
	public class WorkGroupSearchPopupApplet : SearchApplet
	{
		public Result InitView(string family)
		{
			SaveStateValue("Family", family);
			return InitView(true, true, "/WorkGroupSearchPopup.ascx", null);
		}

		/// <summary>Keeps the search to the family's work groups.</summary>
		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			string family = (string)GetStateValue("Family");
			Type groupType = ServerApplication.FindType("Welririx." + family + ".CDRFilterCodeGroupType");
			wheres.Add(new IDOperativeByCommonID(family, "FilterGroup.GroupType", ComparisonOperator.Equal, Enum.Parse(groupType, "ApplTypeAndWorkTypeGroup")));
			return base.PerformSearch(wheres, substitute);
		}
	}
}
