/*
 * Opens the process manager applet and walks its tree by posting "expand|id" and "select|id"
 * actions to the tree's act field. It then checks each rendered node by its id, its caption and
 * its "menu|id|handler" entries. Node ids join a key-bearing prefix to a suffix, for example
 * "TYPE_2@AT", "IPS_2@PS" or "PS@2". Open is shared with TypeSetupTests, which passes the chain of
 * nodes to expand before selecting one.
 */
using Xunit;

namespace Welririx.CDR.Project.Tests
{
	/// <summary>
	/// The Project Process Manager: its tree of application types, activities, fees and milestones.
	/// </summary>
	public class ProcessManagerTests
	{
		/// <summary>Opens the manager and expands the given nodes in turn.</summary>
		internal static Browser Open(params string[] expand)
		{
			// Each id in expand gets one post, in the order given, and callers list a parent
			// before its children.
			Browser browser = new Browser().Get("/Applet.aspx?open=Welririx.CDR.Project.ProjProcessManagerApplet");
			foreach (string node in expand)
			{
				browser.Post("trProcessManagerTree$act", "expand|" + node);
			}
			return browser;
		}

		/// <summary>
		/// Only the presence of the listed menus is checked, so a node that has extra menus still
		/// passes.
		/// </summary>
		private static void AssertNode(Browser browser, string nodeId, string text, params string[] menus)
		{
			Assert.Contains("value=\"select|" + nodeId + "\">" + text + "<", browser.Html);
			foreach (string menu in menus)
			{
				Assert.Contains("value=\"menu|" + nodeId + "|" + menu + "\"", browser.Html);
			}
		}

		[Fact]
		public void BrowseTheProcessManagerTree()
		{
			Browser browser = Open();
			AssertNode(browser, "treeNodeApplicationTypes", "Application Types", "OnCreateApplicationType", "OnAddCategory");
			AssertNode(browser, "treeNodeFeeSchedules", "Fee Schedules", "OnAddFeeGroup");

			// Expanding the root reveals both categories (2@AT, with category menus) and types
			// directly under it (TYPE_4@AT).
			browser.Post("trProcessManagerTree$act", "expand|treeNodeApplicationTypes");
			AssertNode(browser, "2@AT", "Building", "OnCreateApplicationType", "OnAddCategory", "OnUpdateCategory", "OnDeleteCategory");
			AssertNode(browser, "TYPE_4@AT", "SIGN - Sign Permit");

			browser.Post("trProcessManagerTree$act", "expand|2@AT");
			AssertNode(browser, "3@AT", "Residential");
			AssertNode(browser, "TYPE_2@AT", "BLDG - Building Permit", "OnOpenApplicationType", "OnCloneApplicationType", "OnChangeApplicationTypeCategory", "OnDeleteApplicationType");

			browser.Post("trProcessManagerTree$act", "expand|TYPE_2@AT");
			// An expanded application type shows one child per setup area; only the ids are
			// checked here, not the captions.
			foreach (string node in new[] { "CAF_2@AT", "ICAT_2@AT", "PCAT_2@AT", "CCAT_2@AT", "AF_2@AT", "REGULAR_2@APPLICATIONTYPE", "ATCOST_2@APPLICATIONTYPE", "INITIALDEPOSIT_2@APPLICATIONTYPE", "ADDITIONALDEPOSIT_2@APPLICATIONTYPE", "CSCAT_2@AT", "DETAILSGROUP_2@APPLICATIONTYPE", "GRP_2@AT", "SCAT_2@AT", "LCAT_2@AT", "IPS_2@PS" })
			{
				Assert.Contains("value=\"select|" + node + "\"", browser.Html);
			}

			// Expanding the initial process state lists its milestones as "PS@key" nodes, each
			// with edit and delete menus.
			browser.Post("trProcessManagerTree$act", "expand|IPS_2@PS");
			AssertNode(browser, "PS@2", "SUBMIT", "OnEditProcessState", "OnDeleteProcessState");
			AssertNode(browser, "PS@4", "ISSUE");
			// Selecting that node shows a placeholder message instead of a settings form.
			browser.Post("trProcessManagerTree$act", "select|IPS_2@PS");
			Assert.Contains("There is nothing to set for this item.", browser.Html);

			browser.Post("trProcessManagerTree$act", "select|TYPE_2@AT");
			Assert.Contains("<h3>Application Types</h3>", browser.Html);
		}
	}
}
