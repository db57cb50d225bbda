/*
 * Drives the Process Manager through a Browser by posting tree actions ("select|", "menu|",
 * "expand|") and "__call" handler names, then checks the rendered HTML, the messages, and the
 * stored rows read back with Browser.Data. The tests cover fee groups (create, rename, delete),
 * the regular, at-cost, initial-deposit and additional-deposit kinds of fee type with their
 * formulas, milestones and linked inspection or review types, and editing, deleting and grouping
 * fee types. Most tests begin with OpenFees. Within a test, keys read by FeeTypeKey and the rows
 * saved by earlier posts feed later filters and node ids, so the order of steps matters.
 */
using Xunit;

namespace Welririx.CDR.Project.Tests
{
	/// <summary>
	/// Fee schedules, fee groups and the fee types of application types, in the Process Manager.
	/// </summary>
	public class FeeTests
	{
		#region Helpers
		/// <summary>Opens the manager at the BLDG application type and selects a fee node, showing its grid.</summary>
		private static Browser OpenFees(string feeNode)
		{
			// The node chain reaches milestone PS@3 under BLDG's milestones node IPS_2@PS, so the
			// fee nodes of application type 2 are in the tree before one is selected.
			Browser browser = ProcessManagerTests.Open("treeNodeApplicationTypes", "2@AT", "TYPE_2@AT", "IPS_2@PS", "PS@3");
			// The feeNode value picks which fee-type grid is shown. "REGULAR_2@APPLICATIONTYPE"
			// and "ATCOST_2@APPLICATIONTYPE" are examples.
			return browser.Post("trProcessManagerTree$act", "select|" + feeNode);
		}

		/// <summary>Clicks the button that calls the method and picks a row in the popup it opens.</summary>
		private static void Pick(Browser browser, string method, string grid, string key)
		{
			// The first post opens the popup and the second posts the row key to that popup's
			// "$sel" field with OnSelect, so the order cannot change. For example, Pick(browser,
			// "OnFeeGroupPopup", "gdSearch", "BLDGFEES") posts gdSearch$sel=BLDGFEES.
			browser.Post("__call", method).Post(grid + "$sel", key, "__call", "OnSelect");
		}

		/// <summary>The key of the one fee type that meets the filter.</summary>
		private static string FeeTypeKey(string filter)
		{
			// Takes the first matching row, then its first ";"-separated field, then the text
			// after "=". This relies on the key being the first column of the row string. It
			// throws if no row matches.
			return Browser.Data("PROJFEETYPE", filter)[0].Split(';')[0].Split('=')[1];
		}
		#endregion

		[Fact]
		public void CreateRenameAndDeleteFeeGroups()
		{
			Browser browser = ProcessManagerTests.Open("treeNodeFeeSchedules");
			Assert.Contains("value=\"select|BLDGFEES@FS\">BLDGFEES - Building Fees<", browser.Html);
			// No application type is open yet, so adding a fee type from a fee group is refused
			// and no fee form (ebFeeCode) is rendered.
			browser.Post("trProcessManagerTree$act", "menu|BLDGFEES@FS|OnAddFeeType");
			Assert.Contains("Open an application type before creating a fee type in a fee group.", browser.Messages);
			Assert.Null(browser.Value("ebFeeCode"));

			browser.Post("trProcessManagerTree$act", "menu|treeNodeFeeSchedules|OnAddFeeGroup");
			browser.Post("ebFeeGroup", "SIGNFEES", "ebDescription", "Sign Fees", "__call", "OnSaveFeeGroup");
			// The tree label is "code - description" and the node id is the code followed by
			// "@FS".
			Assert.Contains("value=\"select|SIGNFEES@FS\">SIGNFEES - Sign Fees<", browser.Html);

			browser.Post("trProcessManagerTree$act", "menu|SIGNFEES@FS|OnUpdateFeeGroup");
			browser.Post("ebDescription", "Signs and Banners", "__call", "OnSaveFeeGroup");
			Assert.Contains("value=\"select|SIGNFEES@FS\">SIGNFEES - Signs and Banners<", browser.Html);
			// Checks that the rename reached the stored row, not only the tree label.
			Assert.Contains("Description=Signs and Banners", Browser.Data("PROJFEEGROUP", "Code = 'SIGNFEES'")[0]);

			browser.Post("trProcessManagerTree$act", "menu|SIGNFEES@FS|OnDeleteFeeGroup");
			Assert.DoesNotContain("SIGNFEES@FS", browser.Html);
			Assert.Empty(Browser.Data("PROJFEEGROUP", "Code = 'SIGNFEES'"));

			// BLDGFEES still has fee types under it, so deletion is refused and its row stays.
			browser.Post("trProcessManagerTree$act", "menu|BLDGFEES@FS|OnDeleteFeeGroup");
			Assert.Contains("Remove the child nodes before deleting this fee group.", browser.Messages);
			Assert.Single(Browser.Data("PROJFEEGROUP", "Code = 'BLDGFEES'"));
		}

		[Fact]
		public void AddStandardFeeTypes()
		{
			Browser browser = OpenFees("REGULAR_2@APPLICATIONTYPE");
			browser.Post("__call", "OnAddRegularFeeType");
			browser.Submit("__call", "OnBillTypePopup");
			// Only asserts that no BillTypePopup is left in the page or the messages.
			Assert.DoesNotContain("BillTypePopup", browser.Html + browser.Messages);
			browser.Post("__call", "OnFeeLibraryPopup");
			// The library popup lists only library fees of the regular class, in this order.
			Assert.Equal(new[] { "ENERGY", "PERMIT", "PLANCHK", "REINSP", "TECH" }, browser.Column("gcFeeCode"));
			// Library row 60 fills the description "Reinspection Fee". Its code REINSP shows up in
			// the grid after saving.
			browser.Post("gdFeeLibrary$sel", "60", "__call", "OnSelect");
			Assert.Equal("Reinspection Fee", browser.Value("ebFeeDescription"));
			// Switching the value source to a calculation ID is what makes the value-formula popup
			// meaningful. Formula 62 is then picked and stored as ValueFormula.
			browser.Post("ddbFeeValue", "ValCalculationID", "__call", "OnFeeValueSelect");
			Pick(browser, "OnFeeValueCalcIDPopup", "gridFormulas", "62");
			Pick(browser, "OnFeeConditionFormulaPopup", "gridFormulas", "901");
			Assert.Equal("Requires Plans", browser.Value("ebConditionFormula"));
			// With the quantity set to a decimal value, "abc" is refused at save and "2" is
			// accepted.
			browser.Post("ddbFeeQty", "QtyDecimalValue", "__call", "OnFeeQtySelect");
			browser.Post("ebFeeQty", "abc", "__call", "OnSaveFeeType");
			Assert.Contains("The value is not valid.", browser.Messages);
			browser.Post("ebFeeQty", "2", "__call", "OnSaveFeeType");
			Assert.Contains("REINSP", browser.Column("gcFeeCode"));
			string fee = Browser.Data("PROJFEETYPE", "ApplicationType = 2 AND FeeLibraryType = 60")[0];
			Assert.Contains("Quantity=2;", fee);
			Assert.Contains("AddOnConditionFormula=901;", fee);
			Assert.Contains("ValueFormula=62;", fee);
			// Saving also creates an access group named "code - description" with parent 6151.
			Assert.Single(Browser.Data("ACCESSGROUP", "AccessGroupName = 'REINSP - Reinspection Fee' AND AccessGroupParent = 6151"));

			browser.Post("__call", "OnAddRegularFeeType");
			// DEPOSIT is typed directly but is not a library fee of the regular class. Next,
			// REINSP is refused because this application type already has that fee.
			browser.Post("ebFeeCode", "DEPOSIT", "__call", "OnSaveFeeType");
			Assert.Contains("The fee code is not a library fee of this fee type's class.", browser.Messages);
			browser.Post("ebFeeCode", "REINSP", "ebFeeDescription", "Reinspection Fee", "__call", "OnSaveFeeType");
			Assert.Contains("Fee Type Reinspection Fee already exists.", browser.Messages);
			// Closes the dialog without saving, so neither refused entry is stored.
			browser.Post("__call", "CloseModalView");

			// Selecting the regular node under milestone 3 makes the next add prefill that
			// milestone (PLANREV) and disable its field.
			browser.Post("trProcessManagerTree$act", "select|REGULAR_3*2@PROCESSSTATE");
			browser.Post("__call", "OnAddRegularFeeType");
			Assert.Equal("PLANREV", browser.Value("ebProcessState"));
			// The fee code is typed instead of picked from the library. The quantity source is
			// switched in the same post.
			browser.Post("ebFeeCode", "TECH", "ddbFeeQty", "QtyCalculationID", "__call", "OnFeeQtySelect");
			Pick(browser, "OnFeeQtyCalcIDPopup", "gridFormulas", "61");
			Assert.Contains("<option selected=\"selected\" value=\"QtyCalculationID\"", browser.Html);
			Assert.Matches("ebProcessState\" disabled=", browser.Html);
			browser.Post("__call", "OnSaveFeeType");
			// The grid under the milestone lists only the fee added there. The stored row carries
			// AddOnProcessState = 3.
			Assert.Equal(new[] { "TECH" }, browser.Column("gcFeeCode"));
			Assert.Contains("QuantityFormula=61;", Browser.Data("PROJFEETYPE", "ApplicationType = 2 AND FeeLibraryType = 61 AND AddOnProcessState = 3")[0]);
		}

		[Fact]
		public void AddAtCostAndDepositFeeTypes()
		{
			Browser browser = OpenFees("ATCOST_2@APPLICATIONTYPE");
			// Opening existing fee type 3 and saving it unchanged must produce no message at all.
			browser.Post("gridFeeTypes$sel", "3", "__call", "OnUpdateFeeType", "__args", "3");
			browser.Post("__call", "OnSaveFeeType");
			Assert.Equal(new[] { "INSPHR" }, browser.Column("gcFeeCode"));
			Assert.Equal("", browser.Messages.Trim());
			browser.Post("__call", "OnAddAtCostFeeType");
			browser.Post("__call", "OnFeeLibraryPopup");
			// The at-cost library lists a different set (INSPHR, STAFFHR) from the regular one.
			Assert.Equal(new[] { "INSPHR", "STAFFHR" }, browser.Column("gcFeeCode"));
			browser.Post("gdFeeLibrary$sel", "62", "__call", "OnSelect");
			// ddbTestUsedFor switches the form to inspection setup. This is why the next popups
			// are the inspection-type and inspection value-formula ones.
			browser.Post("ddbTestUsedFor", "Inspection", "__call", "SwapAtCostSetup");
			Pick(browser, "OnFeeInspectionTypePopup", "gdList", "3");
			browser.Post("ddbFeeValue", "ValCalculationID", "__call", "OnAtCostFeeQtyValueSwap");
			Pick(browser, "OnFeeInspectionValueCalcIDPopup", "gridFormulas", "64");
			browser.Post("__call", "OnSaveFeeType");
			// Library type 62 is used twice in this test, once with no milestone and later under
			// milestone 3. The AddOnProcessState filter tells the two apart.
			string key = FeeTypeKey("ApplicationType = 2 AND FeeLibraryType = 62 AND AddOnProcessState IS NULL");
			// The picked inspection type is stored as a link row keyed by the fee type, not inside
			// the fee type row.
			Assert.Single(Browser.Data("PROJFEEINSPTYPE", "FeeType = " + key + " AND InspectionType = 3"));
			Assert.Contains("ValueFormula=64;", Browser.Data("PROJFEETYPE", "FeeTypeKey = " + key)[0]);

			browser.Post("trProcessManagerTree$act", "select|ATCOST_3*2@PROCESSSTATE");
			browser.Post("__call", "OnAddAtCostFeeType");
			// The same library fee, now for review. It is linked through PROJFEEREVTYPE, and its
			// quantity formula is 67.
			browser.Post("ebFeeCode", "STAFFHR", "ddbTestUsedFor", "Review", "__call", "SwapAtCostSetup");
			Pick(browser, "OnFeeReviewTypePopup", "gdList", "3");
			browser.Post("ddbFeeQty", "QtyCalculationID", "__call", "OnAtCostFeeQtyValueSwap");
			Pick(browser, "OnFeeReviewQtyCalcIDPopup", "gridFormulas", "67");
			browser.Post("__call", "OnSaveFeeType");
			Assert.Equal(new[] { "STAFFHR" }, browser.Column("gcFeeCode"));
			key = FeeTypeKey("ApplicationType = 2 AND FeeLibraryType = 62 AND AddOnProcessState = 3");
			Assert.Single(Browser.Data("PROJFEEREVTYPE", "FeeType = " + key + " AND ReviewType = 3"));
			Assert.Contains("QuantityFormula=67;", Browser.Data("PROJFEETYPE", "FeeTypeKey = " + key)[0]);

			browser.Post("trProcessManagerTree$act", "select|INITIALDEPOSIT_2@APPLICATIONTYPE");
			browser.Post("__call", "OnAddInitialFeeType");
			browser.Post("ebFeeCode", "BONDDEP", "ddMinBalance", "QtyDecimalValue", "__call", "OnFeeMinBalanceSelect");
			// A minimum balance of 250 with milestone SUBMIT. The milestone is stored by key (2),
			// not by code.
			browser.Post("ebMinBalance", "250", "ebPayFeeMilestone", "SUBMIT", "__call", "OnSaveFeeType");
			Assert.Contains("BONDDEP", browser.Column("gcFeeCode"));
			string fee = Browser.Data("PROJFEETYPE", "ApplicationType = 2 AND FeeLibraryType = 63")[0];
			Assert.Contains("PayFeeMilestone=2;", fee);
			Assert.Contains("MinimumBalance=250;", fee);

			browser.Post("trProcessManagerTree$act", "select|ADDITIONALDEPOSIT_2@APPLICATIONTYPE");
			browser.Post("__call", "OnAddAdditionalFeeType");
			// These fields are posted without a handler call, before the initial-deposit popup is
			// opened.
			browser.Post("ebFeeCode", "TOPUP", "ebAdditionalDepositMilestone", "ISSUE");
			Pick(browser, "OnInitialDepositFeeTypePopup", "gdFeeTypes", "4");
			// Popup row 4 shows as "Initial Deposit" but is stored as
			// InitialDepositFeeLibraryType=5. The milestone ISSUE is stored as 4.
			Assert.Equal("Initial Deposit", browser.Value("ebInitialDepositFee"));
			browser.Post("__call", "OnSaveFeeType");
			Assert.Contains("TOPUP", browser.Column("gcFeeCode"));
			fee = Browser.Data("PROJFEETYPE", "ApplicationType = 2 AND FeeLibraryType = 64")[0];
			Assert.Contains("AdditionalDepositMilestone=4;", fee);
			Assert.Contains("InitialDepositFeeLibraryType=5;", fee);
		}

		[Fact]
		public void OpenChangeAndDeleteFeeTypes()
		{
			Browser browser = OpenFees("REGULAR_2@APPLICATIONTYPE");
			browser.Post("__call", "OnAddRegularFeeType");
			browser.Post("ebFeeCode", "PLANCHK", "__call", "OnSaveFeeType");
			string key = FeeTypeKey("ApplicationType = 2 AND FeeLibraryType = 3");
			// Saving PLANCHK creates its "code - description" access group.
			Assert.Single(Browser.Data("ACCESSGROUP", "AccessGroupName = 'PLANCHK - Plan Check Fee'"));

			// The key goes both to the grid selection and to __args of OnUpdateFeeType, which
			// opens this fee type for editing.
			browser.Post("gridFeeTypes$sel", key, "__call", "OnUpdateFeeType", "__args", key);
			Assert.Equal("PLANCHK", browser.Value("ebFeeCode"));
			browser.Post("ddbFeeQty", "QtyDecimalValue", "__call", "OnFeeQtySelect");
			Pick(browser, "OnApTypePopup", "gdList", "PLANREV");
			// Changing the code keeps the same key. The row then holds library type 65, quantity 3
			// and the PLANREV milestone (3), and the access group is renamed along with the code.
			browser.Post("ebFeeCode", "ENERGY", "ebFeeQty", "3", "__call", "OnSaveFeeType");
			Assert.Contains("ENERGY", browser.Column("gcFeeCode"));
			string fee = Browser.Data("PROJFEETYPE", "FeeTypeKey = " + key)[0];
			Assert.Contains("FeeLibraryType=65;", fee);
			Assert.Contains("Quantity=3;", fee);
			Assert.Contains("AddOnProcessState=3;", fee);
			Assert.Empty(Browser.Data("ACCESSGROUP", "AccessGroupName = 'PLANCHK - Plan Check Fee'"));
			Assert.Single(Browser.Data("ACCESSGROUP", "AccessGroupName = 'ENERGY - Energy Code Fee'"));

			// Deleting also removes the fee type's access group.
			browser.Post("gridFeeTypes$sel", key, "gridFeeTypes$act", "delete");
			Assert.DoesNotContain("ENERGY", browser.Column("gcFeeCode"));
			Assert.Empty(Browser.Data("PROJFEETYPE", "FeeTypeKey = " + key));
			Assert.Empty(Browser.Data("ACCESSGROUP", "AccessGroupName = 'ENERGY - Energy Code Fee'"));
			browser.Post("__call", "OnAddRegularFeeType").Post("ebFeeCode", "PLANCHK", "__call", "OnSaveFeeType");
			// Re-adding PLANCHK gives a new key rather than reusing the deleted one.
			Assert.NotEqual(key, FeeTypeKey("ApplicationType = 2 AND FeeLibraryType = 3"));

			browser.Post("trProcessManagerTree$act", "expand|3@AT");
			browser.Post("trProcessManagerTree$act", "expand|TYPE_60@AT");
			browser.Post("trProcessManagerTree$act", "select|REGULAR_60@APPLICATIONTYPE");
			// Each pair is a fee type key of application type 60 and the text naming what still
			// uses it. Each delete is refused and its row stays.
			foreach (string[] inUse in new[] { new[] { "60", "fees" }, new[] { "61", "fee status checks" }, new[] { "62", "inspection types" } })
			{
				browser.Post("gridFeeTypes$sel", inUse[0], "gridFeeTypes$act", "delete");
				Assert.Contains("The fee type cannot be deleted because " + inUse[1], browser.Messages);
				Assert.Single(Browser.Data("PROJFEETYPE", "FeeTypeKey = " + inUse[0]));
			}
		}

		[Fact]
		public void FeeTypesOfAFeeGroup()
		{
			Browser browser = OpenFees("REGULAR_2@APPLICATIONTYPE");
			browser.Post("__call", "OnAddRegularFeeType");
			// The fee group is picked by code, but it is stored by key, as FeeGroup=2.
			Pick(browser, "OnFeeGroupPopup", "gdSearch", "BLDGFEES");
			Assert.Equal("BLDGFEES", browser.Value("ebFeeGroup"));
			browser.Post("ebFeeCode", "TECH", "__call", "OnSaveFeeType");
			string key = FeeTypeKey("ApplicationType = 2 AND FeeLibraryType = 61 AND AddOnProcessState IS NULL");
			Assert.Contains("FeeGroup=2;", Browser.Data("PROJFEETYPE", "FeeTypeKey = " + key)[0]);

			browser.Post("trProcessManagerTree$act", "expand|treeNodeFeeSchedules");
			browser.Post("trProcessManagerTree$act", "expand|BLDGFEES@FS");
			// Under an expanded fee group, each fee type node's select value is its fee type key.
			// For example, existing PERMIT is key 2.
			Assert.Contains("value=\"select|" + key + "\">TECH - Technology Fee<", browser.Html);
			Assert.Contains("value=\"select|2\">PERMIT - Permit Fee<", browser.Html);
			browser.Post("trProcessManagerTree$act", "menu|" + key + "|OnUpdateFeeType");
			Assert.Equal("TECH", browser.Value("ebFeeCode"));
			Assert.Equal("BLDGFEES", browser.Value("ebFeeGroup"));
			browser.Post("__call", "CloseModalView");
			// A delete from the group's tree menu removes both the node and the stored row.
			browser.Post("trProcessManagerTree$act", "menu|" + key + "|OnDeleteFeeType");
			Assert.DoesNotContain("select|" + key + "\"", browser.Html);
			Assert.Empty(Browser.Data("PROJFEETYPE", "FeeTypeKey = " + key));

			// Adding from the group node prefills the group. An application type is open here,
			// unlike the refused add in CreateRenameAndDeleteFeeGroups.
			browser.Post("trProcessManagerTree$act", "menu|BLDGFEES@FS|OnAddFeeType");
			Assert.Equal("BLDGFEES", browser.Value("ebFeeGroup"));
			browser.Post("ebFeeCode", "TECH", "__call", "OnSaveFeeType");
			Assert.Contains("FeeGroup=2;", Browser.Data("PROJFEETYPE", "ApplicationType = 2 AND FeeLibraryType = 61 AND AddOnProcessState IS NULL")[0]);
		}
	}
}
