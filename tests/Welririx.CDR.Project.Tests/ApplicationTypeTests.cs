/*
 * Exercises creating, editing, cloning, moving and deleting application types and their categories
 * by posting the process manager tree's menu actions through `Browser`. Each test then checks
 * three places: the rendered tree HTML, the page's messages, and the host's data rows read with
 * `Browser.Data`. Tree nodes are addressed as key + "@AT" for a category and "TYPE_" + key + "@AT"
 * for a type. Each test creates names starting with T7, which it then looks up by name.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.CDR.Project.Tests
{
	/// <summary>
	/// Application types and their categories, maintained from the process manager's tree.
	/// </summary>
	public class ApplicationTypeTests
	{
		#region Helpers
		/// <summary>A column's value in a row of Browser.Data.</summary>
		private static string Cell(string row, string column)
		{
			// Rows come back as semicolon-separated column=value pairs. The (?:^|;) anchor stops a
			// column from matching the tail of a longer column name. For "A=1;XB=2;B=3", asking
			// for "B" gives "3", and a column that is absent gives "" because a failed match's
			// group value is empty.
			return Regex.Match(row, "(?:^|;)" + column + "=([^;]*)").Groups[1].Value;
		}

		/// <summary>The key of the access group with the name under the parent group.</summary>
		private static string Group(string name, string parent)
		{
			// `Single()` throws unless exactly one group matches, so a bare call to this helper
			// works as an assertion that the group exists once.
			return Cell(Browser.Data("ACCESSGROUP", "AccessGroupName = '" + name + "' AND AccessGroupParent = " + parent).Single(), "ACCESSGROUPKEY");
		}

		/// <summary>Creates an application type under a category node from the tree; answers its key.</summary>
		private static string CreateType(Browser browser, string categoryNode, string name)
		{
			// `Post` fails unless the tree renders a menu button with exactly this value, so this
			// also checks that the category offers the action.
			browser.Post("trProcessManagerTree$act", "menu|" + categoryNode + "|OnCreateApplicationType");
			// Only the name and description are filled in; every other field keeps what the create
			// form rendered.
			browser.Post("ebApplicationType", name, "ebDescription", name + " Permit", "__call", "OnSaveApplicationType");
			return Cell(Browser.Data("PROJAPPLTYPE", "ApplicationType = '" + name + "'").Single(), "PROJAPPLTYPEKEY");
		}
		#endregion

		[Fact]
		public void CreateAnApplicationTypeUnderACategory()
		{
			// Even without optional fields, saving a type must place it under its category and
			// create its access group, status code links and constraints.
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes");
			browser.Post("trProcessManagerTree$act", "menu|2@AT|OnCreateApplicationType");
			browser.Post("ebApplicationType", "T7CREATE", "ebDescription", "Created Type", "ebEffectiveDate", "01/15/2024", "ddbRespAccountHolder", "2", "__call", "OnSaveApplicationType");
			string row = Browser.Data("PROJAPPLTYPE", "ApplicationType = 'T7CREATE'").Single();
			string key = Cell(row, "PROJAPPLTYPEKEY");
			// The new tree node must be selectable under its new key and labelled "name -
			// description".
			Assert.Contains("select|TYPE_" + key + "@AT\">T7CREATE - Created Type<", browser.Html);
			Assert.Equal("2", Cell(row, "ApplicationTypeCategory"));
			// AutoFill was not posted, so this checks the value the create form starts with.
			Assert.Equal("True", Cell(row, "AutoFill"));
			Assert.Equal("2", Cell(row, "RespAccountHolder"));
			Assert.StartsWith("01/15/2024", Cell(row, "EffectiveDate"));
			// An empty result covers both a missing column and an empty value.
			Assert.Equal("", Cell(row, "StandardOperatingProcedure"));
			// Called only for its `Single()` check that the type's access group exists once under
			// group 1956.
			Group("T7CREATE", "1956");
			Assert.NotEmpty(Browser.Data("PROJSTATUSCODELINK", "ApplicationTypeKey = " + key));
			// Exactly two constraint rows are expected for a newly created type.
			Assert.Equal(2, Browser.Data("PROJCONSTRAINT", "ApplicationTypeKey = " + key).Length);

			browser.Post("trProcessManagerTree$act", "menu|2@AT|OnCreateApplicationType");
			// A second create with the same name must be refused with a message and must leave
			// only one row.
			browser.Post("ebApplicationType", "T7CREATE", "__call", "OnSaveApplicationType");
			Assert.Contains("Application type T7CREATE already exists.", browser.Messages);
			Assert.Single(Browser.Data("PROJAPPLTYPE", "ApplicationType = 'T7CREATE'"));
		}

		[Fact]
		public void OpenUpdateAndRenameAnApplicationType()
		{
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes");
			string key = CreateType(browser, "2@AT", "T7OPEN");
			browser.Post("trProcessManagerTree$act", "menu|TYPE_" + key + "@AT|OnOpenApplicationType");
			Assert.Equal("T7OPEN", browser.Value("ebApplicationType"));

			// The expiry formula popup lists formula display names in order; selecting the grid
			// row with key 7002 fills the box with that name.
			browser.Post("__call", "OnExpireDateFormulaPopup");
			Assert.Equal(new[] { "One Year After Issue", "Six Months After Submit" }, browser.Column("dispName"));
			browser.Post("gridFormulas$sel", "7002", "__call", "OnSelect");
			Assert.Equal("Six Months After Submit", browser.Value("ebExpireDateFormula"));

			browser.Post("ebApplicationType", "T7RENAMED", "ebDescription", "Renamed Type", "ebEffectiveDate", "02/01/2024", "ebExpireDate", "12/31/2030", "__call", "OnSaveApplicationType");
			Assert.Contains(">T7RENAMED - Renamed Type<", browser.Html);
			string row = Browser.Data("PROJAPPLTYPE", "PROJAPPLTYPEKEY = " + key).Single();
			Assert.Equal("T7RENAMED", Cell(row, "ApplicationType"));
			// The box shows the display name, but the saved row stores the formula's key.
			Assert.Equal("7002", Cell(row, "ExpirationDateFormula"));
			Assert.StartsWith("02/01/2024", Cell(row, "EffectiveDate"));
			Assert.StartsWith("12/31/2030", Cell(row, "ExpireDate"));
			// Renaming renames the access group and its item rather than adding one, so no group
			// keeps the old name.
			string group = Group("T7RENAMED", "1956");
			Assert.Single(Browser.Data("ACCESSITEM", "AccessName = 'T7RENAMED' AND AccessGroup = " + group));
			Assert.Empty(Browser.Data("ACCESSGROUP", "AccessGroupName = 'T7OPEN'"));
		}

		[Fact]
		public void CreateAnApplicationTypeBasedOnAnother()
		{
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "3@AT");
			string today = DateTime.Today.ToString("MM/dd/yyyy");
			string[] tables = { "PROJPROCESSSTATE", "PROJINSPECTIONTYPE", "PROJREVIEWTYPE", "PROJCONDITIONTYPE", "PROJFEETYPE", "PROJAPPLDETAILTYPE" };
			// For each copied table, counts the source type 7001's rows with no expiry date or one
			// not before today, using DataTable # date literals. The clone is expected to carry
			// exactly those counts.
			int[] unexpired = tables.Select(t => Browser.Data(t, "ApplicationType = 7001 AND (ExpireDate IS NULL OR ExpireDate >= #" + today + "#)").Length).ToArray();
			browser.Post("trProcessManagerTree$act", "menu|TYPE_7001@AT|OnCloneApplicationType");
			// The clone form starts with an empty name but keeps the source type's category.
			Assert.Equal("", browser.Value("ebApplicationType"));
			Assert.Equal("Residential", browser.Value("ebCategory"));
			browser.Post("ebApplicationType", "BLDG", "__call", "OnSaveApplicationType");
			// The name check applies to clones too, so reusing an existing type's name is refused.
			Assert.Contains("Application type BLDG already exists.", browser.Messages);
			browser.Post("ebApplicationType", "T7CLONE", "ebDescription", "Cloned Permit", "__call", "OnSaveApplicationType");
			// Filtering on category 3 checks that the clone landed in the source's category.
			string key = Cell(Browser.Data("PROJAPPLTYPE", "ApplicationType = 'T7CLONE' AND ApplicationTypeCategory = 3").Single(), "PROJAPPLTYPEKEY");
			Assert.Contains("select|TYPE_" + key + "@AT\">T7CLONE - Cloned Permit<", browser.Html);

			Assert.Equal(unexpired, tables.Select(t => Browser.Data(t, "ApplicationType = " + key).Length).ToArray());
			// Looks up one of the clone's process states by code and returns a column; `Single()`
			// asserts that the clone has exactly one state with that code.
			Func<string, string, string> state = (code, column) => Cell(Browser.Data("PROJPROCESSSTATE", "ApplicationType = " + key + " AND Code = '" + code + "'").Single(), column);
			// Links between states must point at the clone's own copied states, not at the source
			// type's states.
			Assert.Equal(state("ISSUE", "ProcessStateKey"), state("REVIEW", "DefaultNextState"));
			string frame = Cell(Browser.Data("PROJINSPECTIONTYPE", "ApplicationType = " + key + " AND Code = 'FRAME' AND AddOnProcessState = " + state("REVIEW", "ProcessStateKey")).Single(), "InspectionTypeKey");
			// The inspection type's add-on state and the status check's inspection link must both
			// be remapped to the copied rows.
			string check = Cell(Browser.Data("PROJPSSTATUSCHECK", "ProcessState = " + state("REVIEW", "ProcessStateKey")).Single(), "ProcessStateStatusCheckKey");
			Assert.Single(Browser.Data("PROJPSINSPCHECK", "ProcessStateStatusCheck = " + check + " AND InspectionType = " + frame));

			string group = Group("T7CLONE", "1956");
			// The clone gets a mirrored access group tree: each inspection, review, fee and detail
			// type sits under a named subgroup of the type's group.
			Group("FRAME", Group("Inspection", group));
			Group("PLAN", Group("Review", group));
			Group("PERMIT - Permit Fee", Group("Fee", group));
			string notes = Group("Site Notes", Group("Application Details", group));
			string item = Cell(Browser.Data("ACCESSITEM", "AccessName = 'Site Notes' AND AccessGroup = " + notes).Single(), "ACCESSID");
			// The copied application detail type must reference the access item created for it
			// under Site Notes.
			Assert.Equal(item, Cell(Browser.Data("PROJAPPLDETAILTYPE", "ApplicationType = " + key).Single(), "ACCESSID"));
		}

		[Fact]
		public void ChangeTheCategoryOfAnApplicationType()
		{
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes");
			string key = CreateType(browser, "2@AT", "T7MOVE");
			// The category form opens showing the current category's name: category 2 shows as
			// Building, category 3 as Residential.
			browser.Post("trProcessManagerTree$act", "menu|TYPE_" + key + "@AT|OnChangeApplicationTypeCategory");
			Assert.Equal("Building", browser.Value("ebCategory"));
			browser.Post("__call", "OnCategoryPopup");
			browser.Post("gdCategories$sel", "3", "__call", "OnSelect");
			Assert.Equal("Residential", browser.Value("ebCategory"));

			browser.Post("__call", "OnSaveChangeApplicationTypeCategory");
			Assert.Equal("3", Cell(Browser.Data("PROJAPPLTYPE", "PROJAPPLTYPEKEY = " + key).Single(), "ApplicationTypeCategory"));
			// Expanding both categories shows that the node left its old parent and shows up under
			// the new one.
			browser.Post("trProcessManagerTree$act", "expand|2@AT");
			Assert.DoesNotContain("select|TYPE_" + key + "@AT", browser.Html);
			browser.Post("trProcessManagerTree$act", "expand|3@AT");
			Assert.Contains("select|TYPE_" + key + "@AT\">T7MOVE - T7MOVE Permit<", browser.Html);
		}

		[Fact]
		public void DeleteAnApplicationType()
		{
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT");
			// Type 2 has child nodes and type 4 is used by project applications, so both deletes
			// are refused before any confirmation.
			browser.Post("trProcessManagerTree$act", "menu|TYPE_2@AT|OnDeleteApplicationType");
			Assert.Contains("Remove child nodes before deleting this application type.", browser.Messages);
			browser.Post("trProcessManagerTree$act", "menu|TYPE_4@AT|OnDeleteApplicationType");
			Assert.Contains("Project Applications are currently using this type.", browser.Messages);

			string key = CreateType(browser, "2@AT", "T7DELETE");
			browser.Post("trProcessManagerTree$act", "menu|TYPE_" + key + "@AT|OnDeleteApplicationType");
			Assert.Contains("Delete the selected application type?", browser.Messages);
			// Deletion only happens after the confirmation is answered Yes. It also removes the
			// type's access group and status code links.
			browser.Post("__answer", "Yes");
			Assert.DoesNotContain("select|TYPE_" + key + "@AT", browser.Html);
			Assert.Empty(Browser.Data("PROJAPPLTYPE", "PROJAPPLTYPEKEY = " + key));
			Assert.Empty(Browser.Data("ACCESSGROUP", "AccessGroupName = 'T7DELETE'"));
			Assert.Empty(Browser.Data("PROJSTATUSCODELINK", "ApplicationTypeKey = " + key));
			// The refused types 2 and 4 must still exist.
			Assert.NotEmpty(Browser.Data("PROJAPPLTYPE", "PROJAPPLTYPEKEY IN (2, 4)"));
		}

		[Fact]
		public void CreateRenameAndDeleteCategories()
		{
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes");
			browser.Post("trProcessManagerTree$act", "menu|treeNodeApplicationTypes|OnAddCategory");
			browser.Post("ebCatName", "T7 Cat A", "__call", "OnSaveCategory");
			// Categories added at the tree root are stored with `ParentCategory` 1.
			string first = Cell(Browser.Data("PROJAPPLTYPECAT", "CategoryName = 'T7 Cat A' AND ParentCategory = 1").Single(), "ApplicationTypeCategoryKey");
			Assert.Contains("select|" + first + "@AT\">T7 Cat A<", browser.Html);

			browser.Post("trProcessManagerTree$act", "menu|" + first + "@AT|OnUpdateCategory");
			Assert.Equal("T7 Cat A", browser.Value("ebCatName"));
			browser.Post("ebCatName", "T7 Cat A2", "__call", "OnSaveCategory");
			Assert.Contains("select|" + first + "@AT\">T7 Cat A2<", browser.Html);
			// `Post` returns the same browser, so calls can be chained. Saving a category under
			// its own unchanged name must not count as a duplicate.
			browser.Post("trProcessManagerTree$act", "menu|" + first + "@AT|OnUpdateCategory").Post("__call", "OnSaveCategory");
			Assert.Equal("", browser.Messages.Trim());

			browser.Post("trProcessManagerTree$act", "menu|treeNodeApplicationTypes|OnAddCategory");
			browser.Post("ebCatName", "T7 Cat A2", "__call", "OnSaveCategory");
			Assert.Contains("Category T7 Cat A2 already exists.", browser.Messages);
			// After the duplicate message the add form is still open, so a new name can be posted
			// on the same page.
			browser.Post("ebCatName", "T7 Cat B", "__call", "OnSaveCategory");
			string second = Cell(Browser.Data("PROJAPPLTYPECAT", "CategoryName = 'T7 Cat B'").Single(), "ApplicationTypeCategoryKey");
			CreateType(browser, second + "@AT", "T7INCAT");
			browser.Post("trProcessManagerTree$act", "menu|" + second + "@AT|OnDeleteCategory");
			// A category that holds a type cannot be deleted, while the empty one below is removed
			// after the Yes answer.
			Assert.Contains("Remove child nodes before deleting this category.", browser.Messages);

			browser.Post("trProcessManagerTree$act", "menu|" + first + "@AT|OnDeleteCategory");
			browser.Post("__answer", "Yes");
			Assert.Equal("", browser.Messages.Trim());
			Assert.DoesNotContain("select|" + first + "@AT", browser.Html);
			Assert.Empty(Browser.Data("PROJAPPLTYPECAT", "ApplicationTypeCategoryKey = " + first));
			Assert.Single(Browser.Data("PROJAPPLTYPECAT", "ApplicationTypeCategoryKey = " + second));
		}
	}
}
