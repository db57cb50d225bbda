/*
 * Tests the Filter Code Type Manager applet and the filter code popup applet, each opened in a new
 * Browser from an Applet.aspx URL. Tree nodes are addressed by text ids: categories as
 * "CAT_<category>Root", groups as "GROUP_<name>¯<category>", and member leaves as
 * "CODE_<group>¯<member kind><category>". MaintainGroupMembers runs one refuse/add/delete sequence
 * over every member grid through Members, with Typed, Lookup or Picked supplying how a member is
 * entered. PickAFilterCode pins the code lists the popup shows for several comma-separated args.
 */
using System;
using Xunit;

namespace Welririx.CDR.Project.Tests
{
	/// <summary>
	/// Filter codes: the groups of the Filter Code Type Manager and the filter code popup.
	/// </summary>
	public class FilterCodeTests
	{
		/// <summary>
		/// Every tree action in this class is posted to this field.
		/// </summary>
		private const string Tree = "trFilterGroupTree$act";

		private static Browser Manager()
		{
			return new Browser().Get("/Applet.aspx?open=Welririx.CDR.Project.ProjFilterCodeTypeManagerApplet");
		}

		private static Browser Popup(string args)
		{
			return new Browser().Get("/Applet.aspx?open=Welririx.CDR.Project.ProjFilterCodePopupApplet&args=" + args);
		}

		[Fact]
		public void MaintainFilterGroups()
		{
			Browser browser = Manager();
			// Each entry is "category|group". Expanding a category root must render the node of
			// one of its groups.
			foreach (string node in new[] { "AW|Residential Work", "WO|Residential Occupancy", "IR|Building Inspections", "RR|Plan Review" })
			{
				string[] part = node.Split('|');
				browser.Post(Tree, "expand|CAT_" + part[0] + "Root");
				Assert.Contains("id=\"node_GROUP_" + part[1] + "¯" + part[0] + "\"", browser.Html);
			}

			// Closing the create dialog without saving must leave the tree as it was. An existing
			// group node is checked for this.
			browser.Post(Tree, "menu|CAT_AWRoot|OnCreateGroup").Post("__call", "CloseModalView");
			Assert.Contains("id=\"node_GROUP_Plan Review¯RR\"", browser.Html);
			browser.Post(Tree, "menu|CAT_AWRoot|OnCreateGroup").Post("ebGroupName", "Shop Work", "__call", "OnCreateGroupSave");
			Assert.Contains("id=\"node_GROUP_Shop Work¯AW\"", browser.Html);
			// A group created under the AW category is stored with GroupType 1.
			Assert.Single(Browser.Data("PROJFILTERGROUP", "Name = 'Shop Work' AND GroupType = 1"));

			browser.Post(Tree, "menu|GROUP_Shop Work¯AW|OnModifyGroup");
			Assert.Equal("Shop Work", browser.Value("ebGroupName"));
			// "Electrical Work" is already a group name, so the rename is refused. The next rename
			// replaces the node id, and the old name leaves the page.
			browser.Post("ebGroupName", "Electrical Work", "__call", "OnCreateGroupSave");
			Assert.Contains("Duplicate group name found.", browser.Messages);
			browser.Post("ebGroupName", "Store Work", "__call", "OnCreateGroupSave");
			Assert.Contains("id=\"node_GROUP_Store Work¯AW\"", browser.Html);
			Assert.DoesNotContain("Shop Work", browser.Html);

			browser.Post(Tree, "menu|GROUP_Store Work¯AW|OnDeleteGroup");
			// Delete asks for confirmation first. Nothing is removed until "Yes" is posted as the
			// answer.
			Assert.Contains("Do you want to remove this group?", browser.Messages);
			browser.Post("__answer", "Yes");
			Assert.DoesNotContain("Store Work", browser.Html);
			Assert.Empty(Browser.Data("PROJFILTERGROUP", "Name = 'Store Work'"));

			browser.Post(Tree, "menu|GROUP_Residential Work¯AW|OnDeleteGroup").Post("__answer", "Yes");
			// A group still used by a Work-Occupancy type is refused even after the confirmation.
			Assert.Contains("This group is being used by Work-Occupancy Type.", browser.Messages);
			Assert.Single(Browser.Data("PROJFILTERGROUP", "Name = 'Residential Work'"));
		}

		[Fact]
		public void MaintainGroupMembers()
		{
			Browser browser = Manager();
			// Arguments: the member leaf, the grid and column, how to add the member, the grid key
			// used to delete it, and the table and filter that must find exactly one stored row.
			// Then come pairs of a refused value and its message. Here ELEC is stored as
			// ApplicationType = 3 and is deleted by key "3".
			Members(browser, "Residential Work¯ApplicationTypeAW", "grApplTypeGroupLink", "gcApplType", Typed("ELEC"), "3",
				"PROJAPPLTYPEGROUPLINK", "FilterGroup = 1 AND ApplicationType = 3", "XXX", "Invalid application type.", "BLDG", "Duplicate found.");
			Members(browser, "Residential Work¯WorkTypeAW", "grWorkTypeGroupLink", "gcWorkType", Typed("REPAIR"), "REPAIR",
				"PROJWORKTYPEGROUPLINK", "FilterGroup = 1 AND WorkType = 'REPAIR'", "XXX", "Invalid work type.", "NEW", "Duplicate found.");
			// "Plan Review" is refused because it is not an ApplicationType/WorkType group. Typing
			// "Elec" and looking up picks "Electrical Work", which is stored as ApplWorkGroup = 2.
			Members(browser, "Residential Occupancy¯WorkTypeWO", "grApplWorkGroupLink", "gcApplType", Lookup("Elec", "Electrical Work"), "2",
				"PROJAPPLWORKGROUPLINK", "WorkOccGroup = 3 AND ApplWorkGroup = 2", "XXX", "Invalid group link.",
				"Plan Review", "Enter an ApplicationType/WorkType group.", "Residential Work", "Duplicate found.");
			Members(browser, "Residential Occupancy¯OccupancyTypeWO", "grOccupancyTypeGroupLink", "gcOccupancyType", Typed("A1"), "A1",
				"PROJOCCTYPEGROUPLINK", "FilterGroup = 3 AND OccupancyType = 'A1'", "XXX", "Invalid occupancy type.", "R3", "Duplicate found.");
			// The popup-entered members get no refused pairs. The duplicate is checked next by
			// picking key 2 from the popup.
			Members(browser, "Building Inspections¯InspectionTypeIR", "grInspectionTypeGroupLink", "gcInspectionType", Picked("OnInspectionTypePopup", "4"), "4",
				"PROJINSPTYPEGROUPLINK", "FilterGroup = 4 AND InspectionType = 4");
			browser.Post("__call", "OnInspectionTypePopup").Post("gdList$sel", "2", "__call", "OnSelect");
			Assert.Contains("Duplicate found.", browser.Messages);
			Members(browser, "Building Inspections¯ResultIR", "grInspectionResultGroupLink", "gcInspectionResult", Lookup("NO", "NOACCESS"), "NOACCESS",
				"PROJINSPRESULTGROUPLINK", "FilterGroup = 4 AND InspectionResult = 'NOACCESS'", "XXX", "Invalid inspection result.", "PASS", "Duplicate found.");
			Members(browser, "Plan Review¯ReviewTypeRR", "grReviewTypeGroupLink", "gcReviewType", Picked("OnReviewTypePopup", "3"), "3",
				"PROJREVTYPEGROUPLINK", "FilterGroup = 5 AND ReviewType = 3");
			Members(browser, "Plan Review¯ResultRR", "grReviewResultGroupLink", "gcReviewResult", Lookup("D", "DENIED"), "DENIED",
				"PROJREVRESULTGROUPLINK", "FilterGroup = 5 AND ReviewResult = 'DENIED'", "XXX", "Invalid review result.", "APPROVED", "Duplicate found.");
		}

		/// <summary>Selects a group's member leaf, has the refused members refused with their messages, adds a member and deletes it.</summary>
		private static void Members(Browser browser, string leaf, string grid, string column, Func<string, string, Action<Browser>> add, string key,
			string table, string filter, params string[] refused)
		{
			// The category is the last two characters of the leaf. For example, "Residential
			// Work¯ApplicationTypeAW" gives "AW".
			string category = leaf.Substring(leaf.Length - 2);
			// The group is expanded only when the leaf is not already in the page. The second call
			// for Residential Work therefore skips it, and the group name is the text before "¯".
			if (!browser.Html.Contains("select|CODE_" + leaf + "\""))
			{
				browser.Post(Tree, "expand|CAT_" + category + "Root").Post(Tree, "expand|GROUP_" + leaf.Split('¯')[0] + "¯" + category);
			}
			browser.Post(Tree, "select|CODE_" + leaf);
			// The refused array is read as value/message pairs. Each value is entered the way
			// Typed enters it, then its message is checked.
			for (int i = 0; i < refused.Length; i += 2)
			{
				Typed(refused[i])(grid, column)(browser);
				Assert.Contains(refused[i + 1], browser.Messages);
			}
			// Adding must grow the grid by exactly one row and store exactly one row. Deleting
			// must restore both the count and the empty table.
			int count = browser.Column(column).Count;
			add(grid, column)(browser);
			Assert.Equal(count + 1, browser.Column(column).Count);
			Assert.Single(Browser.Data(table, filter));
			browser.Post(grid + "$sel", key, grid + "$act", "delete");
			Assert.Equal(count, browser.Column(column).Count);
			Assert.Empty(Browser.Data(table, filter));
		}

		private static Func<string, string, Action<Browser>> Typed(string member)
		{
			// Curried so that Members can supply the grid and column later. The value goes into
			// the grid's new-row cell, and the same post runs "add".
			return (grid, column) => browser => browser.Post(grid + "$new$" + column, member, grid + "$act", "add");
		}

		/// <summary>Picks the member in the column's lookup popup, from typed text, then adds the new row.</summary>
		private static Func<string, string, Action<Browser>> Lookup(string typed, string member)
		{
			return (grid, column) => browser =>
			{
				// Typing partial text and running "lookup|column" opens the search popup. The
				// chosen member must land in the new-row cell before "add" is posted.
				browser.Post(grid + "$new$" + column, typed, grid + "$act", "lookup|" + column).Post("gdSearch$sel", member, "__call", "OnSelect");
				Assert.Equal(member, browser.Value(grid + "$new$" + column));
				browser.Post(grid + "$act", "add");
			};
		}

		/// <summary>Picks the member (by key) in the type popup the method opens.</summary>
		private static Func<string, string, Action<Browser>> Picked(string method, string key)
		{
			// Grid and column are ignored: OnSelect in the type popup adds the row by itself, with
			// no separate "add".
			return (grid, column) => browser => browser.Post("__call", method).Post("gdList$sel", key, "__call", "OnSelect");
		}

		[Fact]
		public void PickAFilterCode()
		{
			Browser browser = Popup("WorkType,BLDG,");
			Assert.Equal(new[] { "NEW", "ADD", "ALTER" }, browser.Column("gcCode"));
			browser.Post("ebCode", "a", "__call", "OnSearch");
			// The filter "a" keeps ADD and ALTER, so case does not matter in the code search.
			Assert.Equal(new[] { "ADD", "ALTER" }, browser.Column("gcCode"));
			// DEMO shows only with the code cleared and cbEffectiveOnly unchecked (null), since
			// the first list lacks it.
			browser.Post("ebCode", "", "ebDescription", "demo", "cbEffectiveOnly", null, "__call", "OnSearch");
			Assert.Equal(new[] { "DEMO" }, browser.Column("gcCode"));
			browser.Post("gFilterCodePopup$sel", "DEMO", "__call", "OnSelect");
			// Selecting a row writes a "Returned:" line into the page with the chosen code first.
			Assert.Contains("Returned: DEMO |  | 1", browser.Html);

			Assert.Equal(new[] { "NEW", "ADD", "ALTER", "REPAIR" }, Popup("WorkType,ELEC,").Column("gcCode"));
			Assert.Equal(new[] { "R3", "B" }, Popup("BLDG,NEW,").Column("gcCode"));
			Assert.Equal(new[] { "R3", "B" }, Popup("OccupantLoadType,BLDG,").Column("gcCode"));
			Assert.Equal(new[] { "PASS", "FAIL" }, Popup("InspectionResult,2,").Column("gcCode"));
			Assert.Equal(new[] { "APPROVED", "CORRECT" }, Popup("ReviewResult,2,").Column("gcCode"));
		}

		[Fact]
		public void MaintainFilterCodesInThePopup()
		{
			Browser browser = Popup("OccupancyType,,");
			int count = browser.Column("gcCode").Count;
			browser.Post("gFilterCodePopup$new$gcCode", "M", "gFilterCodePopup$new$gcDescription", "Mercantile", "gFilterCodePopup$act", "add");
			Assert.Contains("M", browser.Column("gcCode"));
			Assert.Single(Browser.Data("PROJOCCUPANCYTYPE", "Code = 'M' AND Description = 'Mercantile'"));
			browser.Post("gFilterCodePopup$new$gcCode", "U", "gFilterCodePopup$act", "add");
			browser.Post("gFilterCodePopup$new$gcCode", " ", "gFilterCodePopup$act", "add");
			Assert.Contains("Enter a code.", browser.Messages);
			// New codes are appended after the existing ones in the order added. The blank code "
			// " is refused with "Enter a code." and adds no row.
			Assert.Equal(new[] { "M", "U" }, browser.Column("gcCode").GetRange(count, 2));

			string row = browser.RowOf("gcCode", "M");
			// RowOf gives the field prefix of the row holding M. The description and the expire
			// date are changed through that prefix in one "change" post.
			browser.Post(row + "$gcDescription", "Mercantile Store", row + "$gcExpireDate", "12/31/2030", "gFilterCodePopup$act", "change");
			Assert.Contains("Mercantile Store", browser.Column("gcDescription"));
			Assert.Contains("ExpireDate=12/31/2030", Browser.Data("PROJOCCUPANCYTYPE", "Code = 'M'")[0]);

			// Deletes U first, then M, leaving the list as it was. M must also be gone from the
			// table.
			browser.Post("gFilterCodePopup$sel", "U", "gFilterCodePopup$act", "delete");
			browser.Post("gFilterCodePopup$sel", "M", "gFilterCodePopup$act", "delete");
			Assert.DoesNotContain("M", browser.Column("gcCode"));
			Assert.Empty(Browser.Data("PROJOCCUPANCYTYPE", "Code = 'M'"));
		}
	}
}
