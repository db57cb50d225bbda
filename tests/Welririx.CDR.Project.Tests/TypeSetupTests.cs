/*
 * Configures application types and milestones through the process manager tree reached by
 * ProcessManagerTests.Open, then checks both the grids and the stored rows returned by
 * Browser.Data. Unique gives each run new descriptions, so lookups by description find the rows
 * this run created. Cell reads one column from a stored row; the tests use it to get generated
 * keys and build later queries. The tests cover licence groups and their licence type rows, status
 * code links, application, review and inspection detail types with their access groups, and the
 * wizard that picks a page class for a detail type. The tests delete what they create through the
 * UI and then check that the stored rows are gone.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.CDR.Project.Tests
{
	/// <summary>
	/// What the Process Manager sets up for an application type or a milestone: contractor licence groups,
	/// status codes, detail types and their pages.
	/// </summary>
	public class TypeSetupTests
	{
		private static string Unique(string prefix)
		{
			// The "N" format gives 32 hex digits without hyphens; the first six are upper-cased
			// and appended, for example "Trades " plus "3FA9C1".
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
		}

		/// <summary>The value of a column of the store's row ("COLUMN=value;...").</summary>
		private static string Cell(string row, string column)
		{
			// Takes the first ';'-separated cell that starts with the column name and "=", then
			// cuts that prefix off. For example, Cell("KEY=12;Description=X;", "Description")
			// gives "X". First throws if no cell matches.
			return row.Split(';').First(c => c.StartsWith(column + "=")).Substring(column.Length + 1);
		}

		private static Browser AddLicenseType(Browser browser, string type, string group)
		{
			// The "add" action inserts the new row from the grid's new-row fields, and returning
			// the Browser lets callers chain further posts.
			return browser.Post("gLicenseGroupTypes$new$GDColContractorLicenseType", type, "gLicenseGroupTypes$new$GDColGroupNumber", group, "gLicenseGroupTypes$act", "add");
		}

		[Fact]
		public void LicenceGroupsOfAnApplicationTypeAndOfAMilestone()
		{
			string name = Unique("Trades ");
			// Expands down to milestone PS@5 under type 3, so the later nodes LCAT_3@AT and
			// PSL_3@5 are rendered and can be selected.
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "3@AT", "TYPE_3@AT", "IPS_3@PS", "PS@5");
			browser.Post("trProcessManagerTree$act", "select|LCAT_3@AT");
			// The add opens a separate ProjectApplicationWorkflowApplet page, which is identified
			// by its title.
			browser.Post("__call", "OnContractorLicensesAdd");
			Assert.Matches("<title>\\s*ProjectApplicationWorkflowApplet\\s*</title>", browser.Html);
			// The milestone popup picks SUBMIT, which the store query further down finds as
			// AddOnProcessState 5.
			browser.Post("EBDescription", name, "__call", "OnApTypePopup").Post("gdList$sel", "SUBMIT", "__call", "OnSelect");
			AddLicenseType(browser, "ELECTRIC", "1");
			AddLicenseType(browser, "GENERAL", "2");
			// Adding the same type to the same group again is refused, so group 1 keeps one
			// ELECTRIC row.
			AddLicenseType(browser, "ELECTRIC", "1");
			Assert.Contains("ELECTRIC already present for group 1.", browser.Messages);
			AddLicenseType(browser, "PLUMB", "3");
			// A non-numeric group number is refused before 5 is accepted; the grid then reads 1,
			// 2, 5.
			browser.Post(browser.RowOf("GDColGroupNumber", "3") + "$GDColGroupNumber", "x", "gLicenseGroupTypes$act", "change");
			Assert.Contains("Group Number: the value is not valid.", browser.Messages);
			browser.Post(browser.RowOf("GDColGroupNumber", "3") + "$GDColGroupNumber", "5", "gLicenseGroupTypes$act", "change");
			Assert.Equal(new[] { "1", "2", "5" }, browser.Column("GDColGroupNumber"));
			// The key of the last row is taken from the last '$sel" value="...' attribute in the
			// HTML, which deletes the PLUMB row.
			browser.Post("gLicenseGroupTypes$sel", Regex.Matches(browser.Html, "\\$sel\" value=\"([^\"]*)\"").Cast<Match>().Last().Groups[1].Value, "gLicenseGroupTypes$act", "delete");
			Assert.Equal(new[] { "ELECTRIC", "GENERAL" }, browser.Column("GDColContractorLicenseType"));
			// An empty description blocks the save.
			browser.Post("EBDescription", "", "__call", "OnSaveLicenseGroup");
			Assert.Contains("A value is required.", browser.Messages);
			browser.Post("EBDescription", name, "__call", "OnSaveLicenseGroup");
			Assert.Contains(name, browser.Column("gcDescription"));
			// The key of the saved group is read from the store and then used to count its two
			// type rows.
			string group = Cell(Browser.Data("PROJLICGROUP", "Description = '" + name + "' AND AddOnProcessState = 5").Single(), "LicenseGroupKey");
			Assert.Equal(2, Browser.Data("PROJLICGROUPTYPE", "LicenseGroup = " + group).Length);

			// A second group with the same description is refused, and OnLicenseGroupClose then
			// leaves the page.
			browser.Post("__call", "OnContractorLicensesAdd");
			browser.Post("EBDescription", name, "__call", "OnSaveLicenseGroup");
			Assert.Contains("License Group " + name + " with Application type ELEC already exists.", browser.Messages);
			browser.Post("__call", "OnLicenseGroupClose");

			// Selecting the stored key in the grid reopens the group and loads its description
			// into the form.
			browser.Post("gContractorLicenseGrid$sel", group, "gContractorLicenseGrid$act", "select");
			Assert.Equal(name, browser.Value("EBDescription"));
			AddLicenseType(browser, "BOGUS", "1");
			Assert.Contains("Invalid value for Required License Type", browser.Messages);
			// For the existing group, the added PLUMB row is in the store right after the add,
			// before any save.
			AddLicenseType(browser, "PLUMB", "2");
			Assert.Single(Browser.Data("PROJLICGROUPTYPE", "LicenseGroup = " + group + " AND ContractorLicenseType = 'PLUMB' AND GroupNumber = 2"));
			string row = browser.RowOf("GDColGroupNumber", "2");
			// RowOf returns the first row with group 2, which is GENERAL; after the change to 3
			// the rows stay in place, so the order is 1, 3, 2.
			browser.Post(row + "$GDColGroupNumber", "3", "gLicenseGroupTypes$act", "change");
			Assert.Equal(new[] { "1", "3", "2" }, browser.Column("GDColGroupNumber"));
			browser.Post("EBDescription", name + " Renamed", "__call", "OnSaveLicenseGroup");
			Assert.Contains(name + " Renamed", browser.Column("gcDescription"));
			Assert.Single(Browser.Data("PROJLICGROUP", "Description = '" + name + " Renamed'"));
			browser.Post("gContractorLicenseGrid$sel", group, "gContractorLicenseGrid$act", "select");
			// After saving with the invalid milestone NOPE, the stored group still has
			// AddOnProcessState 5.
			browser.Post("EBAddOnProcessState", "NOPE", "__call", "OnSaveLicenseGroup");
			Assert.Single(Browser.Data("PROJLICGROUP", "LicenseGroupKey = " + group + " AND AddOnProcessState = 5"));

			// Deleting the group also removes its licence type rows.
			browser.Post("gContractorLicenseGrid$sel", group, "gContractorLicenseGrid$act", "delete");
			Assert.DoesNotContain(name + " Renamed", browser.Column("gcDescription"));
			Assert.Empty(Browser.Data("PROJLICGROUPTYPE", "LicenseGroup = " + group));

			// When the add starts from the milestone's licence node, the milestone field is
			// prefilled with SUBMIT.
			browser.Post("trProcessManagerTree$act", "select|PSL_3@5");
			browser.Post("__call", "OnContractorLicensesAdd");
			Assert.Equal("SUBMIT", browser.Value("EBAddOnProcessState"));
			Assert.Matches("<title>\\s*ProjectApplicationWorkflowApplet\\s*</title>", browser.Html);
			browser.Post("EBDescription", name);
			// The formula chosen in the popup is stored as AddOnConditionFormula, which the query
			// below filters on.
			browser.Post("__call", "OnContractorLicenseConditionFormulaPopup").Post("gridFormulas$sel", "901", "__call", "OnSelect");
			AddLicenseType(browser, "ELECTRIC", "1");
			browser.Post("__call", "OnSaveLicenseGroup");
			Assert.Equal(new[] { name }, browser.Column("gcDescription"));
			group = Cell(Browser.Data("PROJLICGROUP", "Description = '" + name + "' AND AddOnProcessState = 5 AND AddOnConditionFormula = 901").Single(), "LicenseGroupKey");
			// Back on the application type's node, the milestone group is listed together with its
			// milestone SUBMIT.
			browser.Post("trProcessManagerTree$act", "select|LCAT_3@AT");
			Assert.Contains("SUBMIT", browser.Column("gcProcessState"));
			browser.Post("gContractorLicenseGrid$sel", group, "gContractorLicenseGrid$act", "delete");
			Assert.Empty(Browser.Data("PROJLICGROUP", "LicenseGroupKey = " + group));
		}

		[Fact]
		public void StatusCodesOfAnApplicationType()
		{
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "TYPE_4@AT");
			browser.Post("trProcessManagerTree$act", "select|SCAT_4@AT");
			// The lookup on gcCode opens a search popup; searching "OP" narrows it to OPEN, and
			// selecting OPEN fills the new row's code field.
			browser.Post("gStatusCodes$act", "lookup|gcCode");
			Assert.Contains("OKWIRE", browser.Column("gcField"));
			browser.Post("ebSearch", "OP", "__call", "OnSearch");
			Assert.Equal(new[] { "OPEN" }, browser.Column("gcField"));
			browser.Post("gdSearch$sel", "OPEN", "__call", "OnSelect");
			Assert.Equal("OPEN", browser.Value("gStatusCodes$new$gcCode"));
			// The prefilled OPEN is added first and ISSUED is typed in second, giving two link
			// rows for type 4.
			browser.Post("gStatusCodes$act", "add");
			browser.Post("gStatusCodes$new$gcCode", "ISSUED", "gStatusCodes$act", "add");
			Assert.Equal(new[] { "OPEN", "ISSUED" }, browser.Column("gcCode"));
			Assert.Equal(2, Browser.Data("PROJSTATUSCODELINK", "ApplicationTypeKey = 4").Length);

			// A code already linked to the type is refused, and so is a code that does not exist.
			browser.Post("gStatusCodes$new$gcCode", "OPEN", "gStatusCodes$act", "add");
			Assert.Contains("The Status Code has already been defined for this Application Type", browser.Messages);
			browser.Post("gStatusCodes$new$gcCode", "NOSUCH", "gStatusCodes$act", "add");
			Assert.Contains("Invalid Status Code", browser.Messages);

			// Deleting both links empties the grid and the store.
			browser.Post("gStatusCodes$sel", "OPEN", "gStatusCodes$act", "delete");
			browser.Post("gStatusCodes$sel", "ISSUED", "gStatusCodes$act", "delete");
			Assert.Empty(browser.Column("gcCode"));
			Assert.Empty(Browser.Data("PROJSTATUSCODELINK", "ApplicationTypeKey = 4"));
		}

		[Fact]
		public void ApplicationDetailTypesOfAnApplicationTypeAndOfAMilestone()
		{
			string name = Unique("Crane ");
			// Expands down to milestone PS@3 under TYPE_2, so the milestone's detail node can be
			// selected further down.
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "TYPE_2@AT", "IPS_2@PS", "PS@3");
			browser.Post("trProcessManagerTree$act", "select|APPLICATIONDETAILS_2@APPLICATIONTYPE");
			Assert.Contains("Plans", browser.Column("gridColumn2"));
			browser.Post("__call", "OnCreateApplicationDetailType");
			// An unknown milestone is refused, and nothing is stored under the description.
			browser.Post("ebDescription", name, "ebProcessState", "NOPE", "__call", "OnSaveDetailType");
			Assert.Contains("Milestone NOPE is not a milestone of application type BLDG.", browser.Messages);
			Assert.Empty(Browser.Data("PROJAPPLDETAILTYPE", "Description = '" + name + "'"));
			// The formula popup puts the selected formula's description into ebConditionFormula,
			// and the milestone popup picks PLANREV.
			browser.Post("ebDescription", name, "ebOrderNo", "5", "__call", "OnConditionFormulaPopup");
			browser.Post("gridFormulas$sel", "901", "__call", "OnSelect");
			Assert.Equal("Requires Plans", browser.Value("ebConditionFormula"));
			browser.Post("__call", "OnProcessStatePopup").Post("gdList$sel", "PLANREV", "__call", "OnSelect");
			browser.Post("__call", "OnSaveDetailType");
			Assert.Contains(name, browser.Column("gridColumn2"));
			string row = Browser.Data("PROJAPPLDETAILTYPE", "Description = '" + name + "'").Single();
			// The stored row holds type 2, milestone key 3 for PLANREV, formula 901 and display
			// order 5.
			Assert.Equal(new[] { "2", "3", "901", "5" }, new[] { "ApplicationType", "AddOnProcessState", "AddOnConditionFormula", "DisplayOrder" }.Select(c => Cell(row, c)));
			string key = Cell(row, "PROJAPPLDETAILTYPEKEY");
			// Saving also creates an access group named after the detail type under parent 11001,
			// holding the items Add, the name itself and View. The item carrying the name has the
			// same ACCESSID as the detail type row.
			string group = Cell(Browser.Data("ACCESSGROUP", "AccessGroupName = '" + name + "' AND AccessGroupParent = 11001").Single(), "ACCESSGROUPKEY");
			Assert.Equal(new[] { "Add", name, "View" }, Browser.Data("ACCESSITEM", "AccessGroup = " + group).Select(i => Cell(i, "AccessName")).OrderBy(n => n));
			Assert.Equal(Cell(row, "ACCESSID"), Cell(Browser.Data("ACCESSITEM", "AccessGroup = " + group + " AND AccessName = '" + name + "'").Single(), "ACCESSID"));

			browser.Post("gridApplicationDetails$sel", key, "gridApplicationDetails$act", "select");
			Assert.Equal("PLANREV", browser.Value("ebProcessState"));
			// Blank milestone and formula fields are stored as empty values, and the display order
			// becomes 7.
			browser.Post("ebProcessState", "", "ebConditionFormula", "", "ebOrderNo", "7", "__call", "OnSaveDetailType");
			row = Browser.Data("PROJAPPLDETAILTYPE", "PROJAPPLDETAILTYPEKEY = " + key).Single();
			Assert.Equal(new[] { "", "", "7" }, new[] { "AddOnProcessState", "AddOnConditionFormula", "DisplayOrder" }.Select(c => Cell(row, c)));

			// A detail type created from the milestone's node starts with PLANREV prefilled, and
			// that node's grid lists only the new type.
			browser.Post("trProcessManagerTree$act", "select|APPLICATIONDETAILS_3@PROCESSSTATE");
			browser.Post("__call", "OnCreateApplicationDetailType");
			Assert.Equal("PLANREV", browser.Value("ebProcessState"));
			browser.Post("ebDescription", name, "__call", "OnSaveDetailType");
			Assert.Equal(new[] { name }, browser.Column("gridColumn2"));
			string milestoneKey = Cell(Browser.Data("PROJAPPLDETAILTYPE", "Description = '" + name + "' AND AddOnProcessState = 3 AND ApplicationType = 2").Single(), "PROJAPPLDETAILTYPEKEY");
			browser.Post("trProcessManagerTree$act", "select|APPLICATIONDETAILS_2@APPLICATIONTYPE");
			// Deleting the type-level row also removes its access group. The popup still lists the
			// name while the milestone-level row with that description exists.
			browser.Post("gridApplicationDetails$sel", key, "gridApplicationDetails$act", "delete");
			Assert.Empty(Browser.Data("PROJAPPLDETAILTYPE", "PROJAPPLDETAILTYPEKEY = " + key));
			Assert.Empty(Browser.Data("ACCESSGROUP", "ACCESSGROUPKEY = " + group));
			Assert.Contains(name, new Browser().Get("/Applet.aspx?open=Welririx.CDR.Project.ProjApplicationDetailsPopupApplet&args=2,ISSUED,true").Column("gcDescription"));
			browser.Post("gridApplicationDetails$sel", milestoneKey, "gridApplicationDetails$act", "delete");
			Assert.DoesNotContain(name, browser.Column("gridColumn2"));
		}

		[Fact]
		public void InspectionAndReviewDetailTypes()
		{
			string name = Unique("Crane ");
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "TYPE_2@AT", "IPS_2@PS", "PS@3");
			// A review type that is not a type of BLDG is refused; FIRE is accepted and stored as
			// ReviewType 3, with an access group under parent 903.
			browser.Post("trProcessManagerTree$act", "select|REVIEWDETAILS_2@APPLICATIONTYPE");
			browser.Post("__call", "OnCreateReviewDetailType");
			browser.Post("ebActivityType", "ELECREV", "ebDescription", name, "__call", "OnSaveDetailType");
			Assert.Contains("Review type ELECREV is not a type of application type BLDG.", browser.Messages);
			browser.Post("ebActivityType", "FIRE", "ebDescription", name, "__call", "OnSaveDetailType");
			Assert.Equal(new[] { name }, browser.Column("gridColumn2"));
			Assert.Equal(new[] { "FIRE" }, browser.Column("gridColumn3"));
			string key = Cell(Browser.Data("PROJREVDETAILTYPE", "Description = '" + name + "' AND ReviewType = 3").Single(), "ReviewDetailTypeKey");
			Assert.Single(Browser.Data("ACCESSGROUP", "AccessGroupName = '" + name + "' AND AccessGroupParent = 903"));
			browser.Post("gridReviewDetails$sel", key, "gridReviewDetails$act", "delete");
			Assert.Empty(Browser.Data("PROJREVDETAILTYPE", "ReviewDetailTypeKey = " + key));

			// An inspection type not added at milestone PLANREV is refused, while FRAMING is
			// accepted and stored as InspectionType 3.
			browser.Post("trProcessManagerTree$act", "select|INSPECTIONDETAILS_3@PROCESSSTATE");
			browser.Post("__call", "OnCreateInspectionDetailType");
			browser.Post("ebActivityType", "FOOTING", "ebDescription", name, "__call", "OnSaveDetailType");
			Assert.Contains("Inspection type FOOTING is not added on at milestone PLANREV.", browser.Messages);
			browser.Post("ebActivityType", "FRAMING", "ebDescription", name, "__call", "OnSaveDetailType");
			Assert.Equal(new[] { "FRAMING" }, browser.Column("gridColumn3"));
			key = Cell(Browser.Data("PROJINSPDETAILTYPE", "Description = '" + name + "' AND InspectionType = 3").Single(), "InspectionDetailTypeKey");
			// Selecting the row loads it for editing, so this save changes the description of the
			// existing row instead of adding one.
			browser.Post("gridInspectionDetails$sel", key, "gridInspectionDetails$act", "select");
			browser.Post("ebDescription", name + " Edited", "__call", "OnSaveDetailType");
			Assert.Equal(new[] { name + " Edited" }, browser.Column("gridColumn2"));
			browser.Post("gridInspectionDetails$sel", key, "gridInspectionDetails$act", "delete");
			Assert.Empty(browser.Column("gridColumn2"));
			Assert.Empty(Browser.Data("PROJINSPDETAILTYPE", "InspectionDetailTypeKey = " + key));
		}

		[Fact]
		public void ChooseTheDetailPageInTheWizard()
		{
			string name = Unique("Hoist");
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "TYPE_2@AT");
			browser.Post("trProcessManagerTree$act", "select|APPLICATIONDETAILS_2@APPLICATIONTYPE");
			browser.Post("__call", "OnCreateApplicationDetailType");
			// OnSelectPage opens the page wizard. Option 3 followed by picking detail row 2 sets
			// ClassName to the PlansDetail class.
			browser.Post("ebDescription", name, "__call", "OnSelectPage");
			browser.Post("rbaProjDetail1", "3", "__call", "OnNext");
			browser.Post("DetailTypeGrid$sel", "2", "DetailTypeGrid$act", "select").Post("__call", "OnSelect");
			Assert.Equal("Welririx.CDR.Project.Details.PlansDetail", browser.Value("ClassName"));

			browser.Post("__call", "OnSelectPage");
			// Option 4 reports the current detail type in a message and leaves ClassName empty.
			browser.Post("rbaProjDetail1", "4", "__call", "OnNext");
			Assert.Contains("Detail Type:\tPlans", browser.Messages);
			Assert.Equal("", browser.Value("ClassName"));

			browser.Post("__call", "OnSelectPage");
			// When the wizard is reopened, option 1 is the checked choice.
			Assert.Contains("value=\"1\" checked", browser.Html);
			browser.Post("rbaProjDetail1", "1", "__call", "OnNext");
			// The created class name is "CDR.ProjectApplication." plus the page name without its
			// space, so "Hoist3FA9C1 Page" gives "CDR.ProjectApplication.Hoist3FA9C1Page".
			browser.Post("ebPageName", name + " Page", "__call", "OnCreatePage");
			Assert.Equal("CDR.ProjectApplication." + name + "Page", browser.Value("ClassName"));

			browser.Post("__call", "OnSelectPage");
			// Option 2 shows the created page as the edited page; after OnClose, option 4 leaves
			// ClassName at that page class.
			browser.Post("rbaProjDetail1", "2", "__call", "OnNext");
			Assert.Contains("<p id=\"editedPage\">CDR.ProjectApplication." + name + "Page</p>", browser.Html);
			browser.Post("__call", "OnClose");
			browser.Post("rbaProjDetail1", "4", "__call", "OnNext");
			Assert.Equal("CDR.ProjectApplication." + name + "Page", browser.Value("ClassName"));

			browser.Post("__call", "OnSaveDetailType");
			// The saved row is found by both description and class name, which confirms the page
			// class was stored before the row is deleted.
			string key = Cell(Browser.Data("PROJAPPLDETAILTYPE", "Description = '" + name + "' AND ClassName = 'CDR.ProjectApplication." + name + "Page'").Single(), "PROJAPPLDETAILTYPEKEY");
			browser.Post("gridApplicationDetails$sel", key, "gridApplicationDetails$act", "delete");
			Assert.Empty(Browser.Data("PROJAPPLDETAILTYPE", "PROJAPPLDETAILTYPEKEY = " + key));
		}
	}
}
