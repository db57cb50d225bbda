/*
 * Drives the Process Manager tree through a scripted browser and checks the grids for inspection,
 * review and condition types, code violation group links and constraint settings. Each test starts
 * with Select, posts form fields and grid actions, then checks two things: what the page shows
 * (Value, Column, Messages) and what is stored (Browser.Data, read through Stored). Pick and Add
 * build the posts for lookup popups and new rows. The tests cover successful adds, changes and
 * deletes as well as the messages for duplicates, unknown milestones and types still in use.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.CDR.Project.Tests
{
	/// <summary>
	/// Inspection, review and condition types of an application type and of its milestones, their
	/// code violation groups and the constraints, maintained from the Process Manager's tree.
	/// </summary>
	public class ActivityTypeTests
	{
		/// <summary>Opens the manager on a node of application type BLDG (2) or of its milestone PLANREV (3).</summary>
		private static Browser Select(string node)
		{
			// The node passed in must be reachable once these nodes are open. Tests that need
			// other nodes (3@AT, PS@2) expand them with further tree posts.
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "TYPE_2@AT", "IPS_2@PS", "PS@3", "GRP_2@AT");
			return browser.Post("trProcessManagerTree$act", "select|" + node);
		}

		/// <summary>Picks a row in the popup the lookup button of a new-row cell opens.</summary>
		private static void Pick(Browser browser, string grid, string cell, string popupGrid, string key)
		{
			// The lookup action opens the popup for one new-row cell. Posting the popup grid's
			// $sel with a key and calling OnSelect closes it with that row. Without a selected
			// row, OnSelect leaves the popup open.
			browser.Post(grid + "$act", "lookup|" + cell);
			browser.Post(popupGrid + "$sel", key, "__call", "OnSelect");
		}

		/// <summary>Adds a row in a grid's new-row cells (column id, value pairs).</summary>
		private static void Add(Browser browser, string grid, params string[] cells)
		{
			// Two extra slots hold the action. For example, cells
			// {"gcType","ROOF9","gcDescription","Roof"} give six fields: grid$new$gcType, ROOF9,
			// grid$new$gcDescription, Roof, grid$act, add. cells must come in pairs, or cells[i +
			// 1] runs past the end.
			string[] fields = new string[cells.Length + 2];
			for (int i = 0; i < cells.Length; i += 2)
			{
				fields[i] = grid + "$new$" + cells[i];
				fields[i + 1] = cells[i + 1];
			}
			fields[cells.Length] = grid + "$act";
			fields[cells.Length + 1] = "add";
			browser.Post(fields);
		}

		/// <summary>The value of a column of the one stored row that meets the filter.</summary>
		private static string Stored(string table, string filter, string column)
		{
			// Browser.Data rows are read as "Column=value" pairs separated by ';'. Single throws
			// unless exactly one row meets the filter and exactly one pair starts with "column=".
			// For example, "Code=FRAMING9;AddOnProcessState=3" with AddOnProcessState gives "3".
			return Browser.Data(table, filter).Single().Split(';').Single(c => c.StartsWith(column + "=")).Substring(column.Length + 1);
		}

		/// <summary>
		/// Adds, renames, re-points, clears and deletes inspection types, and checks the access
		/// group kept alongside each type.
		/// </summary>
		[Fact]
		public void MaintainInspectionTypes()
		{
			const string grid = "gridInspectionTypes";
			Browser browser = Select("PSI_2@PS3");
			// Typed new-row values, an unsaved edit of the existing FRAMING row and a lookup go in
			// one post. The assertion below shows that all three survive the popup round trip.
			browser.Post(grid + "$new$gcType", "FRAMING9", grid + "$new$gcDescription", "Framing", browser.RowOf("gcType", "FRAMING") + "$gcDescription", "Framing typed",
				grid + "$act", "lookup|gcConditionFormula").Post("gridFormulas$sel", "901", "__call", "OnSelect");
			Assert.Equal(new[] { "FRAMING9", "Framing", "Framing typed" }, new[] { browser.Value(grid + "$new$gcType"), browser.Value(grid + "$new$gcDescription"), browser.Column("gcDescription")[0] });
			Pick(browser, grid, "gcMaxInspFormula", "gridFormulas", "903");
			Pick(browser, grid, "gcAssignGroupFormula", "gridFormulas", "904");
			Pick(browser, grid, "gcSchedCondFormula", "gridFormulas", "905");
			Pick(browser, grid, "gcFeeCode", "gdFeeTypes", "2");
			Pick(browser, grid, "gcProcessState", "gdList", "PLANREV");
			// The cells show the picked rows' display text, while the stored columns below hold
			// the keys. For example, picking PLANREV is stored as AddOnProcessState 3, and fee
			// type 2 shows as "Permit Fee".
			Assert.Equal("PLANREV", browser.Value(grid + "$new$gcProcessState"));
			Assert.Equal("Requires Plans", browser.Value(grid + "$new$gcConditionFormula"));
			Assert.Equal("Permit Fee", browser.Value(grid + "$new$gcMaxInspFee"));

			browser.Post(grid + "$act", "add");
			Assert.Contains("FRAMING9", browser.Column("gcType"));
			const string framing = "Code = 'FRAMING9'";
			Assert.Equal("3", Stored("PROJINSPECTIONTYPE", framing, "AddOnProcessState"));
			Assert.Equal("901", Stored("PROJINSPECTIONTYPE", framing, "AddOnConditionFormula"));
			Assert.Equal("903", Stored("PROJINSPECTIONTYPE", framing, "MaximumInspectionFormula"));
			Assert.Equal("904", Stored("PROJINSPECTIONTYPE", framing, "AssignmentGroupFormula"));
			Assert.Equal("905", Stored("PROJINSPECTIONTYPE", framing, "ScheduleConditionFormula"));
			Assert.Equal("2", Stored("PROJINSPECTIONTYPE", framing, "MaximumInspectionFee"));
			// Adding the type also adds an access group under parent 902 named by its code, with
			// exactly one Schedule access item.
			Assert.Equal("902", Stored("ACCESSGROUP", "AccessGroupName = 'FRAMING9'", "AccessGroupParent"));
			Assert.Single(Browser.Data("ACCESSITEM", "AccessName = 'Schedule' AND AccessGroup = " + Stored("ACCESSGROUP", "AccessGroupName = 'FRAMING9'", "ACCESSGROUPKEY")));

			// A second FRAMING9 under the same milestone is refused with a message, not added.
			Add(browser, grid, "gcType", "FRAMING9", "gcProcessState", "PLANREV");
			Assert.Contains("Inspection type FRAMING9 with Application type BLDG already exists.", browser.Messages);

			// When the type is added from the category node with no milestone, AddOnProcessState
			// is stored as 1, against 3 from the milestone node.
			browser = Select("ICAT_2@AT");
			Add(browser, grid, "gcType", "ROOF9", "gcDescription", "Roof");
			Assert.Equal("1", Stored("PROJINSPECTIONTYPE", "Code = 'ROOF9'", "AddOnProcessState"));
			string first = browser.RowOf("gcType", "FRAMING9"), second = browser.RowOf("gcType", "ROOF9");
			// Both rows change in one post. Renaming FRAMING9 to the existing FOOTING is refused,
			// while ROOF9 still becomes ROOFING9 with its group renamed. FRAMING9 keeps its stored
			// formula.
			browser.Post(first + "$gcType", "FOOTING", second + "$gcType", "ROOFING9", second + "$gcDescription", "Roof Sheathing", grid + "$act", "change");
			Assert.Contains("Inspection Type already exists", browser.Messages);
			Assert.Equal("Roof Sheathing", Stored("PROJINSPECTIONTYPE", "Code = 'ROOFING9'", "Description"));
			Assert.Equal("901", Stored("PROJINSPECTIONTYPE", framing, "AddOnConditionFormula"));
			Assert.Single(Browser.Data("ACCESSGROUP", "AccessGroupName = 'ROOFING9'"));
			Assert.Empty(Browser.Data("ACCESSGROUP", "AccessGroupName = 'ROOF9'"));

			string key = Stored("PROJINSPECTIONTYPE", "Code = 'ROOFING9'", "InspectionTypeKey");
			string row = browser.RowOf("gcType", "ROOFING9");
			// For an existing row, the lookup action takes the row index after the last "$r" of
			// the row name; for example, a name ending in $r4 gives 4. The picked formula is
			// stored only by the change post that follows.
			browser.Post(grid + "$act", "lookup|gcMaxInspFormula|" + row.Substring(row.LastIndexOf("$r") + 2)).Post("gridFormulas$sel", "903", "__call", "OnSelect");
			browser.Post(grid + "$act", "change");
			Assert.Equal("903", Stored("PROJINSPECTIONTYPE", "Code = 'ROOFING9'", "MaximumInspectionFormula"));
			// Clearing the milestone cell stores AddOnProcessState 1, the same value as adding
			// from the category node.
			browser.Post(browser.RowOf("gcType", "FRAMING9") + "$gcProcessState", "", grid + "$act", "change");
			Assert.Equal("1", Stored("PROJINSPECTIONTYPE", framing, "AddOnProcessState"));
			browser.Post(grid + "$sel", key, grid + "$act", "delete");
			Assert.DoesNotContain("ROOFING9", browser.Column("gcType"));
			Assert.Empty(Browser.Data("ACCESSGROUP", "AccessGroupName = 'ROOFING9'"));
			// Key 2 is FOOTING, which other records use, so the delete is refused and its row
			// stays.
			browser.Post(grid + "$sel", "2", grid + "$act", "delete");
			Assert.Contains("Inspection type FOOTING is in use by status checks, fee types, code violation groups and cannot be deleted.", browser.Messages);
			Assert.Single(Browser.Data("PROJINSPECTIONTYPE", "Code = 'FOOTING'"));
		}

		/// <summary>
		/// Same maintenance for review types, including rejecting a milestone that the application
		/// type does not have.
		/// </summary>
		[Fact]
		public void MaintainReviewTypes()
		{
			const string grid = "gridReviewTypes";
			Browser browser = Select("PSR_2@3");
			// Picks made before Add stay in the new-row cells and are saved with the added row.
			Pick(browser, grid, "gcConditionFormula", "gridFormulas", "902");
			Pick(browser, grid, "gcAssignGroupFormula", "gridFormulas", "906");
			Add(browser, grid, "gcType", "STRUCT9", "gcDescription", "Structural", "gcProcessState", "PLANREV");
			const string structural = "Code = 'STRUCT9'";
			Assert.Equal("3", Stored("PROJREVIEWTYPE", structural, "AddOnProcessState"));
			Assert.Equal("902", Stored("PROJREVIEWTYPE", structural, "AddOnConditionFormula"));
			Assert.Equal("906", Stored("PROJREVIEWTYPE", structural, "AssignmentGroupFormula"));
			Assert.Equal("903", Stored("ACCESSGROUP", "AccessGroupName = 'STRUCT9'", "AccessGroupParent"));

			Add(browser, grid, "gcType", "STRUCT9", "gcProcessState", "PLANREV");
			Assert.Contains("Review type STRUCT9 with Application type BLDG already exists.", browser.Messages);

			browser = Select("PCAT_2@AT");
			string row = browser.RowOf("gcType", "STRUCT9");
			browser.Post(row + "$gcProcessState", "NOSUCH", grid + "$act", "change");
			Assert.Contains("Milestone NOSUCH is not a milestone of application type BLDG.", browser.Messages);
			// Clearing the formula cell while renaming stores AddOnConditionFormula 1, and the
			// access group follows the new code.
			browser.Post(row + "$gcType", "STRUCTR9", row + "$gcProcessState", "PLANREV", row + "$gcConditionFormula", "", grid + "$act", "change");
			Assert.Equal("1", Stored("PROJREVIEWTYPE", "Code = 'STRUCTR9'", "AddOnConditionFormula"));
			Assert.Single(Browser.Data("ACCESSGROUP", "AccessGroupName = 'STRUCTR9'"));
			browser.Post(browser.RowOf("gcType", "STRUCTR9") + "$gcProcessState", "", grid + "$act", "change");
			Assert.Equal("1", Stored("PROJREVIEWTYPE", "Code = 'STRUCTR9'", "AddOnProcessState"));

			browser.Post(grid + "$sel", Stored("PROJREVIEWTYPE", "Code = 'STRUCTR9'", "ReviewTypeKey"), grid + "$act", "delete");
			Assert.Empty(Browser.Data("PROJREVIEWTYPE", "Code = 'STRUCTR9'"));
			Assert.Empty(Browser.Data("ACCESSGROUP", "AccessGroupName = 'STRUCTR9'"));
			browser.Post(grid + "$sel", "2", grid + "$act", "delete");
			Assert.Contains("Review type PLANCHK is in use by code violation groups and cannot be deleted.", browser.Messages);

			// Application type 3 is not opened by Select, so its nodes are expanded here. Its
			// review types get access groups under 912 instead of 903.
			browser.Post("trProcessManagerTree$act", "expand|3@AT");
			browser.Post("trProcessManagerTree$act", "expand|TYPE_3@AT");
			browser.Post("trProcessManagerTree$act", "select|PCAT_3@AT");
			Add(browser, grid, "gcType", "WIRING9", "gcDescription", "Wiring");
			Assert.Equal("912", Stored("ACCESSGROUP", "AccessGroupName = 'WIRING9'", "AccessGroupParent"));
			// Deletes a type added here and ELECREV, which already existed; each delete also
			// removes the type's access group.
			foreach (string code in new[] { "WIRING9", "ELECREV" })
			{
				browser.Post(grid + "$sel", Stored("PROJREVIEWTYPE", "Code = '" + code + "'", "ReviewTypeKey"), grid + "$act", "delete");
				Assert.Empty(Browser.Data("PROJREVIEWTYPE", "Code = '" + code + "'"));
				Assert.Empty(Browser.Data("ACCESSGROUP", "AccessGroupName = '" + code + "'"));
			}
		}

		/// <summary>
		/// Condition types have no access group. Their duplicate and in-use messages differ in
		/// wording from the other two grids.
		/// </summary>
		[Fact]
		public void MaintainConditionTypes()
		{
			const string grid = "gridConditionTypes";
			Browser browser = Select("CCAT_2@AT");
			// The formula is picked after FENCE9 is added, so only GRADE9, added next, gets 902.
			Add(browser, grid, "gcType", "FENCE9", "gcDescription", "Fence");
			Pick(browser, grid, "gcConditionFormula", "gridFormulas", "902");
			Add(browser, grid, "gcType", "GRADE9", "gcDescription", "Grading");
			Assert.Equal("902", Stored("PROJCONDITIONTYPE", "Code = 'GRADE9'", "AddOnConditionFormula"));

			string first = browser.RowOf("gcType", "FENCE9"), second = browser.RowOf("gcType", "GRADE9");
			// Changing both descriptions in one post leaves GRADE9's formula as it was.
			browser.Post(first + "$gcDescription", "Fence Height", second + "$gcDescription", "Grading Plan", grid + "$act", "change");
			Assert.Equal("Grading Plan", Stored("PROJCONDITIONTYPE", "Code = 'GRADE9'", "Description"));
			Assert.Equal("902", Stored("PROJCONDITIONTYPE", "Code = 'GRADE9'", "AddOnConditionFormula"));

			Add(browser, grid, "gcType", "FENCE9");
			Assert.Contains("Record already exists.", browser.Messages);

			browser.Post(grid + "$sel", Stored("PROJCONDITIONTYPE", "Code = 'FENCE9'", "ConditionTypeKey"), grid + "$act", "delete");
			Assert.Empty(Browser.Data("PROJCONDITIONTYPE", "Code = 'FENCE9'"));
			browser.Post(grid + "$sel", "3", grid + "$act", "delete");
			Assert.Contains("BOND is In Use.", browser.Messages);

			// Added from the milestone node, the type stores AddOnProcessState 3. Clearing the
			// cell later from the category node stores 1.
			browser = Select("PSC_2@PS3");
			Add(browser, grid, "gcType", "SIGNOFF9", "gcProcessState", "PLANREV");
			Assert.Contains("SIGNOFF9", browser.Column("gcType"));
			Assert.Equal("3", Stored("PROJCONDITIONTYPE", "Code = 'SIGNOFF9'", "AddOnProcessState"));
			browser = Select("CCAT_2@AT");
			browser.Post(browser.RowOf("gcType", "SIGNOFF9") + "$gcProcessState", "", grid + "$act", "change");
			Assert.Equal("1", Stored("PROJCONDITIONTYPE", "Code = 'SIGNOFF9'", "AddOnProcessState"));
		}

		/// <summary>
		/// Links inspection and review types to code violation groups and refuses a second link of
		/// the same pair.
		/// </summary>
		[Fact]
		public void LinkCodeViolationGroups()
		{
			const string inspections = "grInspTypeCVGrps", reviews = "grReviewTypeCVGrps";
			Browser browser = Select("VCAT_2@AT");
			Assert.Contains("FOOTING", browser.Column("gcInspType"));
			// Picking key 3 and then typing FRAMING name the same inspection type, so the second
			// add is a duplicate of this link.
			Pick(browser, inspections, "gcInspType", "gdList", "3");
			Add(browser, inspections, "gcCVGrp", "FIRE");
			const string link = "InspectionType = 3 AND CodeViolationGroup = 3";
			string key = Stored("PROJINSPTYPECVGROUP", link, "InspectionTypeCodeViolationGroupKey");
			Add(browser, inspections, "gcInspType", "FRAMING", "gcCVGrp", "FIRE");
			Assert.Contains("The Inspection Type FRAMING already exist in Code Violation Group FIRE.", browser.Messages);
			string row = browser.RowOf("gcCVGrp", "FIRE");
			// The typed date is stored with a midnight time, as "12/31/2030 00:00:00".
			browser.Post(row + "$gcExpDate", "12/31/2030", inspections + "$act", "change");
			Assert.Equal("12/31/2030 00:00:00", Stored("PROJINSPTYPECVGROUP", "InspectionTypeCodeViolationGroupKey = " + key, "ExpireDate"));

			browser.Post("trProcessManagerTree$act", "select|RCAT_2@AT");
			Add(browser, reviews, "gcReviewType", "FIRE", "gcCVGrp", "STRUCT");
			key = Stored("PROJREVTYPECVGROUP", "ReviewType = 3", "ReviewTypeCodeViolationGroupKey");
			row = browser.RowOf("gcReviewType", "FIRE");
			// Changing the group cell of an existing link to FIRE stores group key 3 on the same
			// link row.
			browser.Post(row + "$gcCVGrp", "FIRE", reviews + "$act", "change");
			Assert.Equal("3", Stored("PROJREVTYPECVGROUP", "ReviewTypeCodeViolationGroupKey = " + key, "CodeViolationGroup"));
			Add(browser, reviews, "gcReviewType", "FIRE", "gcCVGrp", "FIRE");
			Assert.Contains("The Review Type FIRE already exist in Code Violation Group FIRE.", browser.Messages);
		}

		/// <summary>
		/// A single setting choice can update several constraint rows, and changes made at one
		/// milestone leave the other milestone's rows alone.
		/// </summary>
		[Fact]
		public void ChangeConstraintSettings()
		{
			Browser browser = Select("CSCAT_2@AT");
			// One change of the Contractor row stores Setting 2 on both constraint 901 and
			// constraint 2.
			browser.Post(SettingOf(browser, "Contractor"), "Required", "gConstraintsGrid$act", "change");
			Assert.Equal("2", Stored("PROJCONSTRAINT", "ConstraintKey = 901", "Setting"));
			Assert.Equal("2", Stored("PROJCONSTRAINT", "ConstraintKey = 2", "Setting"));

			browser.Post("trProcessManagerTree$act", "select|PSCS_2@3");
			Assert.Contains("Square Footage", browser.Column("gcConstraint"));
			// Valuation at milestone 3 sets 903 and 904 to 4, while 902 and 905 stay 0.
			browser.Post(SettingOf(browser, "Valuation"), "NotPresent", "gConstraintsGrid$act", "change");
			Assert.Equal("4", Stored("PROJCONSTRAINT", "ConstraintKey = 903", "Setting"));
			Assert.Equal("4", Stored("PROJCONSTRAINT", "ConstraintKey = 904", "Setting"));
			Assert.Equal("0", Stored("PROJCONSTRAINT", "ConstraintKey = 902", "Setting"));
			Assert.Equal("0", Stored("PROJCONSTRAINT", "ConstraintKey = 905", "Setting"));

			// The Square Footage value is kept here to show that changing Valuation at milestone 2
			// leaves it unchanged.
			string squareFootage = Stored("PROJCONSTRAINT", "ConstraintKey = 4", "Setting");
			browser.Post("trProcessManagerTree$act", "expand|PS@2").Post("trProcessManagerTree$act", "select|PSCS_2@2");
			browser.Post(SettingOf(browser, "Valuation"), "Available", "gConstraintsGrid$act", "change");
			Assert.Equal("1", Stored("PROJCONSTRAINT", "ConstraintKey = 903", "Setting"));
			Assert.Equal(squareFootage, Stored("PROJCONSTRAINT", "ConstraintKey = 4", "Setting"));
		}

		/// <summary>The posted name of the setting choice of the constraint row with the name.</summary>
		private static string SettingOf(Browser browser, string constraint)
		{
			// Finds the select that directly follows the constraint's name cell and returns its
			// name attribute. When there is no match, Groups[1].Value is an empty string.
			return Regex.Match(browser.Html, constraint + "</td><td class=\"gcSetting\"><select name=\"([^\"]*)\"").Groups[1].Value;
		}
	}
}
