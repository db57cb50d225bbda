/*
 * Runs add, change, rename and delete on the ProjStatusCodeApplet grid and checks each effect both
 * on the page and in the store through Browser.Data. Adding a code creates three ACCESSITEM rows
 * named after it: one in access group 4805 and two whose SourceId holds that row's id. Renaming
 * the code moves all three rows to the new name, and deleting the code removes them. The test also
 * checks the length limit, duplicate codes on add and on rename, and a code whose delete is
 * refused. The steps build on each other: FINAL is added, edited, renamed to CLOSED and finally
 * deleted.
 */
using System.Linq;
using Xunit;

namespace Welririx.CDR.Project.Tests
{
	/// <summary>
	/// Project status codes, maintained in the grid of ProjStatusCodeApplet.
	/// </summary>
	public class StatusCodeTests
	{
		[Fact]
		public void MaintainProjectStatusCodes()
		{
			Browser browser = new Browser().Get("/Applet.aspx?open=Welririx.CDR.Project.ProjStatusCodeApplet");
			Assert.Contains("OPEN", browser.Column("gcStatus"));
			// RowOf gives the field prefix of the row whose gcStatus is OKWIRE, and appending
			// "$gcDescription" names that row's description cell.
			browser.Post(browser.RowOf("gcStatus", "OKWIRE") + "$gcDescription", "Wiring Checked", "gStatusCode$act", "change");
			Assert.Contains("Description=Wiring Checked;", Browser.Data("PROJSTATUSCODE", "Code = 'OKWIRE'")[0]);

			browser.Post("gStatusCode$new$gcStatus", "FINAL", "gStatusCode$new$gcDescription", "Final", "gStatusCode$act", "add");
			Assert.Contains("FINAL", browser.Column("gcStatus"));
			string[] items = Browser.Data("ACCESSITEM", "AccessName = 'FINAL'");
			Assert.Equal(3, items.Length);
			Assert.Contains(items, i => i.Contains("AccessGroup=4805;"));
			// The first ';'-separated cell is "ACCESSID=<id>". Stripping the prefix from, for
			// example, "ACCESSID=57" gives "57", and exactly two rows must then contain
			// "SourceId=57;".
			string sourceId = items.Single(i => i.Contains("AccessGroup=4805;")).Split(';')[0];
			Assert.Equal(2, items.Count(i => i.Contains("SourceId=" + sourceId.Substring("ACCESSID=".Length) + ";")));

			string row = browser.RowOf("gcStatus", "FINAL");
			// The description and the expiry date are changed in the same post, and the date is
			// stored in the same text form it was posted in.
			browser.Post(row + "$gcDescription", "Final Status", row + "$gcExpireDate", "12/31/2030", "gStatusCode$act", "change");
			Assert.Contains("Final Status", browser.Column("gcDescription"));
			Assert.Contains("ExpireDate=12/31/2030", Browser.Data("PROJSTATUSCODE", "Code = 'FINAL'")[0]);

			row = browser.RowOf("gcStatus", "FINAL");
			// Changing the code cell renames the code: the three access items follow it, still
			// with one in group 4805, and none remain under FINAL.
			browser.Post(row + "$gcStatus", "CLOSED", "gStatusCode$act", "change");
			Assert.Contains("CLOSED", browser.Column("gcStatus"));
			Assert.Single(Browser.Data("ACCESSITEM", "AccessName = 'CLOSED' AND AccessGroup = 4805"));
			Assert.Equal(3, Browser.Data("ACCESSITEM", "AccessName = 'CLOSED'").Length);
			Assert.Empty(Browser.Data("ACCESSITEM", "AccessName = 'FINAL'"));

			// TOOLONGCODE has 11 characters, one over the limit of 10 given in the message.
			browser.Post("gStatusCode$new$gcStatus", "TOOLONGCODE", "gStatusCode$act", "add");
			Assert.Contains("Status code length exceeds maximum length of 10.", browser.Messages);
			browser.Post("gStatusCode$new$gcStatus", "OPEN", "gStatusCode$act", "add");
			Assert.Contains("Status Code already exists", browser.Messages);

			// Renaming ONLINE to the existing OPEN is refused. The checks that follow show that
			// OPEN still appears once and keeps its description, and that ONLINE can still be
			// edited.
			browser.Post(browser.RowOf("gcStatus", "ONLINE") + "$gcStatus", "OPEN", "gStatusCode$act", "change");
			Assert.Contains("Record already exists.", browser.Messages);
			Assert.Single(browser.Column("gcStatus"), "OPEN");
			browser.Post(browser.RowOf("gcStatus", "ONLINE") + "$gcDescription", "Online (edited)", "gStatusCode$act", "change");
			Assert.Contains("Description=Online (edited);", Browser.Data("PROJSTATUSCODE", "Code = 'ONLINE'")[0]);
			Assert.Contains("Description=Open;", Browser.Data("PROJSTATUSCODE", "Code = 'OPEN'")[0]);

			// The delete of OPEN is refused, and its three access items stay.
			browser.Post("gStatusCode$sel", "OPEN", "gStatusCode$act", "delete");
			Assert.Contains("cannot be deleted", browser.Messages);
			Assert.Contains("OPEN", browser.Column("gcStatus"));
			Assert.Equal(3, Browser.Data("ACCESSITEM", "AccessName = 'OPEN'").Length);

			// Deleting CLOSED removes the code and leaves no access items under either its current
			// name or its former name.
			browser.Post("gStatusCode$sel", "CLOSED", "gStatusCode$act", "delete");
			Assert.DoesNotContain("CLOSED", browser.Column("gcStatus"));
			Assert.Empty(Browser.Data("PROJSTATUSCODE", "Code = 'CLOSED'"));
			Assert.Empty(Browser.Data("ACCESSITEM", "AccessName IN ('CLOSED', 'FINAL')"));
		}
	}
}
