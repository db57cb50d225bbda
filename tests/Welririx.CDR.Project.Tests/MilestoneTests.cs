/*
 * Drives the Process Manager tree to create, edit and delete milestones (process states), to add,
 * change and delete each kind of status check on milestone 3, and to attach application types to a
 * milestone. Stored pulls one column out of the "Column=value;" row strings that Browser.Data
 * returns. CreateMilestone and AddCheck wrap a dialog's open, fill and save, then read the new key
 * from the stored rows. Select and Pick find a popup's selection field in the page, so callers
 * need not name the popup grid. Returned keys feed later tree node ids such as "PS@<key>" and
 * later data filters.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.CDR.Project.Tests
{
	/// <summary>
	/// Milestones of application types, their status checks and the application types they are
	/// attached to, maintained from the Process Manager's tree.
	/// </summary>
	public class MilestoneTests
	{
		#region Helpers
		/// <summary>
		/// Tree node id of the milestones of application type BLDG (2).
		/// </summary>
		private const string BldgMilestones = "IPS_2@PS";

		/// <summary>Opens the manager with the milestones of BLDG (2) and of SIGN (4) expanded.</summary>
		private static Browser OpenMilestones()
		{
			return ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "TYPE_2@AT", BldgMilestones, "TYPE_4@AT");
		}

		/// <summary>A column's value in the first stored row that meets the filter.</summary>
		private static string Stored(string table, string filter, string column)
		{
			// The "(?:^|;)" anchor keeps a column name from matching inside a longer one. With row
			// "ProcessStateKey=12;Code=MS1B;", column "Code" yields "MS1B". No row, or an empty
			// value, yields "".
			return Regex.Match(Browser.Data(table, filter).FirstOrDefault() ?? "", "(?:^|;)" + column + "=([^;]*)").Groups[1].Value;
		}

		/// <summary>Creates a milestone from the Milestones node given; the fields are posted with the save.</summary>
		private static string CreateMilestone(Browser browser, string milestonesNode, params string[] fields)
		{
			browser.Post("trProcessManagerTree$act", "menu|" + milestonesNode + "|OnCreateProcessState");
			// fields alternate name and value, and fields[1] must be the milestone code, because
			// the new key is looked up by Code = fields[1]. The code is therefore passed first,
			// under ebProcessState.
			browser.Post(fields.Concat(new[] { "__call", "OnProcessStateSave" }).ToArray());
			return Stored("PROJPROCESSSTATE", "Code = '" + fields[1] + "'", "ProcessStateKey");
		}

		/// <summary>Adds a status check of a type in the status check dialog; rows posts its rows, and the new check's key is returned.</summary>
		private static string AddCheck(Browser browser, string checkType, Action rows)
		{
			// The dialog steps run in order: add a row, choose the check type, fill its detail
			// rows, save.
			browser.Post("gProjStatusChecks$act", "add");
			browser.Post("ddbStatusChecks", checkType, "__call", "OnStatusCheckOptionSelect");
			rows();
			browser.Post("__call", "OnProcessStateStatusCheckSave");
			// The new key is taken as the largest check key stored for milestone 3. For example,
			// keys 4, 7 and 9 give "9", so every caller has to work on milestone 3.
			return Browser.Data("PROJPSSTATUSCHECK", "ProcessState = 3").Select(r => int.Parse(Regex.Match(r, "ProcessStateStatusCheckKey=(\\d+)").Groups[1].Value)).Max().ToString();
		}

		/// <summary>Selects the row with the key in the popup shown and closes it.</summary>
		private static void Select(Browser browser, string key)
		{
			// Uses the first input in the page whose name ends in "$sel". In the formula popup
			// that is "gridFormulas$sel".
			browser.Post(Regex.Match(browser.Html, "name=\"([^\"]*\\$sel)\"").Groups[1].Value, key, "__call", "OnSelect");
		}

		/// <summary>Picks the row with the key in the popup a grid column's lookup ("grid|column") opens.</summary>
		private static void Pick(Browser browser, string lookup, string key)
		{
			// "gCheckTypeCond|gcConditionType" becomes a post of "lookup|gcConditionType" to
			// "gCheckTypeCond$act". The row is then chosen by key in the popup that opens.
			browser.Post(lookup.Substring(0, lookup.IndexOf('|')) + "$act", "lookup" + lookup.Substring(lookup.IndexOf('|')));
			Select(browser, key);
		}
		#endregion

		[Fact]
		public void CreateAMilestone()
		{
			Browser browser = OpenMilestones();
			browser.Post("trProcessManagerTree$act", "menu|" + BldgMilestones + "|OnCreateProcessState");
			// Each retry posts only the fields it changes, and the rest keep their earlier values.
			// PLANREV is a duplicate, OKWIRE is not a BLDG status, and BLDG already has an initial
			// milestone.
			browser.Post("ebProcessState", "PLANREV", "ebApplicationStatus", "OPEN", "__call", "OnProcessStateSave");
			Assert.Contains("Milestone PLANREV already exists.", browser.Messages);
			browser.Post("ebProcessState", "MS1B", "ebApplicationStatus", "OKWIRE", "__call", "OnProcessStateSave");
			Assert.Contains("Status code OKWIRE is not defined for this application type.", browser.Messages);
			browser.Post("ebApplicationStatus", "OPEN", "cbInitialProcessState", "on", "__call", "OnProcessStateSave");
			Assert.Contains("Application Type already has an Initial Milestone", browser.Messages);
			// Posting null clears the initial checkbox, and this save succeeds with display order
			// 9.
			browser.Post("cbInitialProcessState", null, "ebDisplayOrder", "9", "__call", "OnProcessStateSave");
			string second = Stored("PROJPROCESSSTATE", "Code = 'MS1B'", "ProcessStateKey");
			string first = CreateMilestone(browser, BldgMilestones, "ebProcessState", "MS1A", "ebDisplayOrder", "8");

			// MS1A (order 8) must appear before MS1B (order 9) in the tree. The lower bound 0 also
			// proves that MS1A is present.
			Assert.InRange(browser.Html.IndexOf(">MS1A<"), 0, browser.Html.IndexOf(">MS1B<"));
			Assert.Contains("value=\"menu|PS@" + second + "|OnEditProcessState\"", browser.Html);
			// Status OPEN is stored as key 2. The second milestone, saved with no status, stores
			// an empty value.
			Assert.Equal("2", Stored("PROJPROCESSSTATE", "ProcessStateKey = " + second, "ProjectApplicationStatus"));
			Assert.Equal("", Stored("PROJPROCESSSTATE", "ProcessStateKey = " + first, "ProjectApplicationStatus"));
			// Saving a milestone also writes constraint rows for it. The count for this milestone
			// with ApplicationTypeKey 1 must equal the count for milestone 1 with type 2.
			Assert.NotEmpty(Browser.Data("PROJCONSTRAINT", "Milestone = " + second));
			Assert.Equal(Browser.Data("PROJCONSTRAINT", "Milestone = 1 AND ApplicationTypeKey = 2").Length, Browser.Data("PROJCONSTRAINT", "Milestone = " + second + " AND ApplicationTypeKey = 1").Length);
			browser.Post("trProcessManagerTree$act", "expand|PS@" + second);
			browser.Post("trProcessManagerTree$act", "select|PSCS_2@" + second);
			// The constraint names are sorted before comparing, so their display order does not
			// matter.
			Assert.Equal(new[] { "Contractor", "Square Footage", "Valuation" }, browser.Column("gcConstraint").OrderBy(n => n));
		}

		[Fact]
		public void EditAMilestone()
		{
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "3@AT", "TYPE_3@AT", "IPS_3@PS");
			// OKWIRE is accepted here under application type 3, while the BLDG milestone above
			// refused it.
			string key = CreateMilestone(browser, "IPS_3@PS", "ebProcessState", "MS2", "ebApplicationStatus", "OKWIRE");
			browser.Post("trProcessManagerTree$act", "menu|PS@" + key + "|OnEditProcessState");
			Assert.Equal("OKWIRE", browser.Value("ebApplicationStatus"));

			browser.Post("__call", "OnNextStateFormulaPopup");
			Assert.Equal(new[] { "Plans Approved", "Fees Paid" }, browser.Column("dispName"));
			// Formula 802 is chosen by key and shown by name as "Fees Paid".
			Select(browser, "802");
			Assert.Equal("Fees Paid", browser.Value("ebNextStateFormula"));
			browser.Post("ebDescription", "Wiring checked", "ebDefaultNextState", "SUBMIT", "__call", "OnProcessStateSave");

			Assert.Contains(">MS2<", browser.Html);
			string row = Browser.Data("PROJPROCESSSTATE", "ProcessStateKey = " + key)[0];
			Assert.Contains("Description=Wiring checked;", row);
			// The default next milestone SUBMIT is stored by its key, which is 5 for this
			// application type.
			Assert.Contains("DefaultNextState=5;", row);
			Assert.Contains("NextStateFormula=802;", row);
		}

		[Fact]
		public void DeleteAMilestone()
		{
			Browser browser = OpenMilestones();
			// Milestone 3 is some default milestone, so deletion is refused and its row remains.
			browser.Post("trProcessManagerTree$act", "menu|PS@3|OnDeleteProcessState");
			Assert.Contains("Milestone is being used as a default milestone.", browser.Messages);
			Assert.Single(Browser.Data("PROJPROCESSSTATE", "ProcessStateKey = 3"));

			// A fresh milestone under SIGN's milestones has no such use and deletes cleanly.
			string key = CreateMilestone(browser, "IPS_4@PS", "ebProcessState", "MS3");
			Assert.Contains(">MS3<", browser.Html);
			browser.Post("trProcessManagerTree$act", "menu|PS@" + key + "|OnDeleteProcessState");
			Assert.DoesNotContain(">MS3<", browser.Html);
			Assert.Empty(Browser.Data("PROJPROCESSSTATE", "Code = 'MS3'"));
		}

		[Fact]
		public void AddAndDeleteAStatusCheckOfEachKind()
		{
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "TYPE_2@AT", BldgMilestones, "PS@3");
			// Opens the status check list of milestone 3, the milestone AddCheck reads keys from.
			browser.Post("trProcessManagerTree$act", "select|PSSTACHK_3");
			int before = browser.Column("gcCheckType").Count;
			string condition = AddCheck(browser, "1", () =>
			{
				// The condition-check dialog does not offer the Code Enforcement option. Posting
				// option 7 still leaves option 1 selected.
				Assert.DoesNotContain("Code Enforcement Case Status", browser.Html);
				browser.Post("ddbStatusChecks", "7", "__call", "OnStatusCheckOptionSelect");
				Assert.Contains("<option selected=\"selected\" value=\"1\"", browser.Html);
				browser.Post("gCheckTypeCond$new$gcConditionType", "NOPE", "gCheckTypeCond$act", "add");
				Assert.Contains("Invalid value for Condition Type", browser.Messages);
				browser.Post("gCheckTypeCond$new$gcConditionType", "SETBACK", "gCheckTypeCond$new$gcApproval", "NOPE", "gCheckTypeCond$act", "add");
				Assert.Contains("Invalid value for Approval Code", browser.Messages);
				// Both typed values were refused. The condition type is then picked through the
				// column lookup (row 2) and paired with APPROVED.
				Pick(browser, "gCheckTypeCond|gcConditionType", "2");
				browser.Post("gCheckTypeCond$new$gcApproval", "APPROVED", "gCheckTypeCond$act", "add");
			});
			// A not-approved check with condition type BOND, stored as ConditionType 3.
			string unapproved = AddCheck(browser, "2", () => browser.Post("gCheckTypeCond$new$gcConditionType", "BOND", "gCheckTypeCond$act", "add"));
			string fee = AddCheck(browser, "3", () =>
			{
				browser.Post("gCheckTypeFee$new$gcFeeCode", "PERMIT", "gCheckTypeFee$new$gcFeeType", "Permit Fee", "gCheckTypeFee$act", "add");
				// A fee row with no status is refused. The fee is then picked as row 2, and "Paid"
				// is stored as FeeStatus 2.
				Assert.Contains("Fee Status cannot be None", browser.Messages);
				Pick(browser, "gCheckTypeFee|gcFeeCode", "2");
				browser.Post("gCheckTypeFee$new$gcFeeStatus", "Paid", "gCheckTypeFee$act", "add");
			});
			string inspection = AddCheck(browser, "4", () =>
			{
				browser.Post("gCheckTypeInspection$new$gcInspectionType", "FOOTING", "gCheckTypeInspection$new$gcInspectionResult", "BOGUS", "gCheckTypeInspection$act", "add");
				Assert.Contains("Invalid value for Inspection Result", browser.Messages);
				Pick(browser, "gCheckTypeInspection|gcInspectionType", "2");
				browser.Post("gCheckTypeInspection$new$gcInspectionResult", "FAIL", "gCheckTypeInspection$act", "add");
			});
			string review = AddCheck(browser, "5", () =>
			{
				browser.Post("gCheckTypeReview$new$gcReviewType", "NOPE", "gCheckTypeReview$act", "add");
				Assert.Contains("Invalid value for Review Type", browser.Messages);
				Pick(browser, "gCheckTypeReview|gcReviewType", "3");
				browser.Post("gCheckTypeReview$new$gcReviewResult", "CORRECT", "gCheckTypeReview$act", "add");
			});
			string formula = AddCheck(browser, "8", () =>
			{
				browser.Post("__call", "OnNextStateFormulaPopup");
				Select(browser, "803");
			});
			// A contractor licence check has no detail rows. The dialog only has to mention
			// contractor licences.
			string licence = AddCheck(browser, "6", () => Assert.Contains("contractor licences", browser.Html));

			// New checks are listed after the existing ones, in the order added.
			Assert.Equal(new[] { "CheckConditionConditional", "CheckConditionNotApproved", "CheckFee", "CheckInspection", "CheckReview", "CheckFormula", "CheckContractorLicense" }, browser.Column("gcCheckType").Skip(before));
			Assert.Equal("APPROVED", Stored("PROJPSCONDCHECK", "ProcessStateStatusCheck = " + condition, "ApprovalCode"));
			Assert.Equal("3", Stored("PROJPSCONDCHECK", "ProcessStateStatusCheck = " + unapproved, "ConditionType"));
			Assert.Equal("2", Stored("PROJPSFEECHECK", "ProcessStateStatusCheck = " + fee + " AND FeeType = 2", "FeeStatus"));
			Assert.Equal("FAIL", Stored("PROJPSINSPCHECK", "ProcessStateStatusCheck = " + inspection + " AND InspectionType = 2", "InspectionResult"));
			Assert.Equal("CORRECT", Stored("PROJPSREVCHECK", "ProcessStateStatusCheck = " + review + " AND ReviewType = 3", "ReviewResult"));
			Assert.Equal("803", Stored("PROJPSSTATUSCHECK", "ProcessStateStatusCheckKey = " + formula, "CheckFormula"));

			foreach (string check in new[] { condition, unapproved, fee, inspection, review, formula, licence })
			{
				browser.Post("gProjStatusChecks$sel", check, "gProjStatusChecks$act", "delete");
			}
			Assert.Equal(before, browser.Column("gcCheckType").Count);
			// Each AddCheck returned the largest key at that moment, so the first new key is the
			// smallest. Checking ">=" it proves all seven are gone, and the detail rows go with
			// their checks.
			Assert.Empty(Browser.Data("PROJPSSTATUSCHECK", "ProcessStateStatusCheckKey >= " + condition));
			Assert.Empty(Browser.Data("PROJPSCONDCHECK", "ProcessStateStatusCheck IN (" + condition + ", " + unapproved + ")"));
			Assert.Empty(Browser.Data("PROJPSREVCHECK", "ProcessStateStatusCheck = " + review));
		}

		[Fact]
		public void ChangeTheStatusChecksOfAMilestone()
		{
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "TYPE_2@AT", BldgMilestones, "PS@3");
			browser.Post("trProcessManagerTree$act", "select|PSSTACHK_3");
			string fee = AddCheck(browser, "3", () =>
			{
				Pick(browser, "gCheckTypeFee|gcFeeCode", "2");
				browser.Post("gCheckTypeFee$new$gcFeeStatus", "Paid", "gCheckTypeFee$act", "add");
			});
			string inspection = AddCheck(browser, "4", () => browser.Post("gCheckTypeInspection$new$gcInspectionType", "FOOTING", "gCheckTypeInspection$new$gcInspectionResult", "FAIL", "gCheckTypeInspection$act", "add"));
			string formula = AddCheck(browser, "8", () => browser.Post("__call", "OnNextStateFormulaPopup").Post("gridFormulas$sel", "803", "__call", "OnSelect"));

			browser.Post("gProjStatusChecks$sel", inspection, "gProjStatusChecks$act", "change");
			// RowOf finds the row holding FAIL. Its result is changed to PASS inside the open
			// dialog, and the dialog is then saved.
			browser.Post(browser.RowOf("gcInspectionResult", "FAIL") + "$gcInspectionResult", "PASS", "gCheckTypeInspection$act", "change");
			Assert.Equal(new[] { "PASS" }, browser.Column("gcInspectionResult"));
			browser.Post("__call", "OnProcessStateStatusCheckSave");
			browser.Post("gProjStatusChecks$sel", formula, "gProjStatusChecks$act", "change");
			// The formula is entered by name. OnFormulaTextChange resolves "Bond Released" to
			// formula 804, as the stored check shows below.
			browser.Post("ebProjCheckFormula", "Bond Released", "__call", "OnFormulaTextChange");
			browser.Post("__call", "OnProcessStateStatusCheckSave");
			browser.Post("gProjStatusChecks$sel", fee, "gProjStatusChecks$act", "change");
			// The fee detail row is deleted by its own key, read from the stored row. The dialog
			// is then closed without a save, and the asserts show the deletion was already stored.
			browser.Post("gCheckTypeFee$sel", Stored("PROJPSFEECHECK", "ProcessStateStatusCheck = " + fee, "ProcessStateFeeStatusCheckKey"), "gCheckTypeFee$act", "delete");
			Assert.Empty(browser.Column("gcFeeStatus"));
			browser.Post("__call", "OnStatusCheckClose");
			Assert.Equal("PASS", Stored("PROJPSINSPCHECK", "ProcessStateStatusCheck = " + inspection, "InspectionResult"));
			Assert.Equal("804", Stored("PROJPSSTATUSCHECK", "ProcessStateStatusCheckKey = " + formula, "CheckFormula"));
			Assert.Empty(Browser.Data("PROJPSFEECHECK", "ProcessStateStatusCheck = " + fee));

			// Deletes the three checks this test added.
			foreach (string check in new[] { fee, inspection, formula })
			{
				browser.Post("gProjStatusChecks$sel", check, "gProjStatusChecks$act", "delete");
			}
		}

		[Fact]
		public void AChangeToARowOfACheckDeletedMeanwhileIsReported()
		{
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "TYPE_2@AT", BldgMilestones, "PS@3");
			browser.Post("trProcessManagerTree$act", "select|PSSTACHK_3");
			// Each entry: check type, detail grid, the column to change, its old and new values,
			// then extra field/value pairs needed to add the row.
			string[][] checks =
			{
				new[] { "2", "gCheckTypeCond", "gcConditionType", "BOND", "SETBACK" },
				new[] { "3", "gCheckTypeFee", "gcFeeStatus", "Paid", "Waived", "gcFeeCode", "PERMIT", "gcFeeType", "Permit Fee" },
				new[] { "4", "gCheckTypeInspection", "gcInspectionResult", "FAIL", "PASS", "gcInspectionType", "FOOTING" },
				new[] { "5", "gCheckTypeReview", "gcReviewResult", "CORRECT", "APPROVED", "gcReviewType", "FIRE" },
			};
			foreach (string[] c in checks)
			{
				// Fields at even positions from index 5 get the grid's "$new$" prefix. For the fee
				// entry this posts gCheckTypeFee$new$gcFeeCode=PERMIT and
				// gCheckTypeFee$new$gcFeeType=Permit Fee, then gcFeeStatus=Paid, then "add".
				string check = AddCheck(browser, c[0], () => browser.Post(c.Skip(5).Select((f, i) => i % 2 == 0 ? c[1] + "$new$" + f : f)
					.Concat(new[] { c[1] + "$new$" + c[2], c[3], c[1] + "$act", "add" }).ToArray()));
				browser.Post("gProjStatusChecks$sel", check, "gProjStatusChecks$act", "change");
				// A second Browser deletes the check while the first still has it open for change.
				Browser other = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "TYPE_2@AT", BldgMilestones, "PS@3");
				other.Post("trProcessManagerTree$act", "select|PSSTACHK_3").Post("gProjStatusChecks$sel", check, "gProjStatusChecks$act", "delete");
				// Changing a row of the now deleted check must report "Record not found.". The
				// dialog is closed so the next entry starts from the list.
				browser.Post(browser.RowOf(c[2], c[3]) + "$" + c[2], c[4], c[1] + "$act", "change");
				Assert.Contains("Record not found.", browser.Messages);
				browser.Post("__call", "OnStatusCheckClose");
			}
		}

		[Fact]
		public void AttachApplicationTypesToAMilestone()
		{
			Browser browser = OpenMilestones();
			browser.Post("trProcessManagerTree$act", "menu|PS@3|OnEditProcessState");
			// ELEC already has another initial milestone. BLDG already owns this milestone.
			// Neither refused row is left in the grid.
			browser.Post("gApplicationTypes$new$gcType", "ELEC", "gApplicationTypes$new$gcInitial", "Y", "gApplicationTypes$act", "add");
			Assert.Contains("Another milestone is already an initial state for this Application Type", browser.Messages);
			browser.Post("gApplicationTypes$new$gcType", "BLDG", "gApplicationTypes$new$gcInitial", "", "gApplicationTypes$act", "add");
			Assert.Contains("Found existing Application Type", browser.Messages);
			Assert.Empty(browser.Column("gcType"));

			// Each attached type gets its own stored milestone row with the same code (PLANREV).
			// Its description can be set on add and changed later.
			browser.Post("gApplicationTypes$new$gcType", "ELEC", "gApplicationTypes$new$gcDescription", "Plan Review", "gApplicationTypes$act", "add");
			browser.Post("gApplicationTypes$new$gcType", "SIGN", "gApplicationTypes$act", "add");
			Assert.Equal(new[] { "ELEC", "SIGN" }, browser.Column("gcType"));
			string key = Stored("PROJPROCESSSTATE", "Code = 'PLANREV' AND ApplicationType = 3", "ProcessStateKey");
			browser.Post(browser.RowOf("gcDescription", "Plan Review") + "$gcDescription", "Electrical plan review", "gApplicationTypes$act", "change");
			Assert.Equal("Electrical plan review", Stored("PROJPROCESSSTATE", "ProcessStateKey = " + key, "Description"));

			// Rows are deleted by the milestone key of each attached type. The ELEC row is then
			// gone from the table.
			browser.Post("gApplicationTypes$sel", key, "gApplicationTypes$act", "delete");
			browser.Post("gApplicationTypes$sel", Stored("PROJPROCESSSTATE", "Code = 'PLANREV' AND ApplicationType = 4", "ProcessStateKey"), "gApplicationTypes$act", "delete");
			Assert.Empty(browser.Column("gcType"));
			Assert.Empty(Browser.Data("PROJPROCESSSTATE", "ProcessStateKey = " + key));
			// Cancel returns to the tree with milestone 3 still there.
			browser.Post("__call", "OnProcessStateCancel");
			Assert.Contains("value=\"menu|PS@3|OnEditProcessState\"", browser.Html);
			browser.Post("trProcessManagerTree$act", "menu|PS@2|OnEditProcessState");
			// Milestone 2 is already attached to ELEC, so both adding ELEC and changing SIGN's row
			// to ELEC are refused. SIGN's row is then deleted.
			browser.Post("gApplicationTypes$new$gcType", "ELEC", "gApplicationTypes$act", "add");
			Assert.Contains("Record already exists.", browser.Messages);
			browser.Post("gApplicationTypes$new$gcType", "SIGN", "gApplicationTypes$act", "add");
			browser.Post(browser.RowOf("gcType", "SIGN") + "$gcType", "ELEC", "gApplicationTypes$act", "change");
			Assert.Contains("Record already exists.", browser.Messages);
			browser.Post("gApplicationTypes$sel", Stored("PROJPROCESSSTATE", "Code = 'SUBMIT' AND ApplicationType = 4", "ProcessStateKey"), "gApplicationTypes$act", "delete");
			Assert.Empty(Browser.Data("PROJPROCESSSTATE", "Code = 'SUBMIT' AND ApplicationType = 4"));
		}

		[Fact]
		public void PickTheDefaultNextMilestone()
		{
			Browser browser = OpenMilestones();
			// Expands and selects BLDG's VCAT node before creating the milestone.
			browser.Post("trProcessManagerTree$act", "expand|GRP_2@AT").Post("trProcessManagerTree$act", "select|VCAT_2@AT");
			browser.Post("trProcessManagerTree$act", "menu|" + BldgMilestones + "|OnCreateProcessState");
			// Opens the milestone popup for the default next milestone. Its first three codes are
			// pinned, and ISSUE is chosen by code.
			browser.Post("ebProcessState", "MS6", "__call", "OnProcessDefultMileStone");
			Assert.Equal(new[] { "SUBMIT", "PLANREV", "ISSUE" }, browser.Column("gcCode").Take(3));
			Select(browser, "ISSUE");
			Assert.Equal("ISSUE", browser.Value("ebDefaultNextState"));
			browser.Post("__call", "OnProcessStateSave");
			// ISSUE is stored by key, as DefaultNextState 4.
			Assert.Equal("4", Stored("PROJPROCESSSTATE", "Code = 'MS6'", "DefaultNextState"));
		}
	}
}
