/*
 * Drives two popup applets through the test Browser by posting form fields, with a "__call" field
 * naming the handler, and asserting on grid columns and on the page HTML. Each test keeps one
 * Browser, so each post acts on whatever page the previous request left open. The status-code test
 * narrows a prefix search with an effective-only flag and then returns a selected key. The
 * detail-type test varies the comma-separated args in the query string to change which rows
 * appear, keeps OnSelect disabled until a row is chosen, and checks what a selection or a close
 * returns.
 */
using Xunit;

namespace Welririx.CDR.Project.Tests
{
	/// <summary>
	/// The status-code search popup and the application detail type popup, opened from the start page.
	/// </summary>
	public class PopupTests
	{
		[Fact]
		public void SearchStatusCodesOfOneApplicationType()
		{
			// The args are passed comma-separated in the query string; posting ebCode "O" with
			// OnSearch lists only codes beginning with O.
			Browser browser = new Browser().Get("/Applet.aspx?open=Welririx.CDR.Project.ProjStatusCodePopupApplet&args=true,2");
			browser.Post("ebCode", "O", "__call", "OnSearch");
			Assert.Equal(new[] { "OLDHOLD", "ONLINE", "OPEN" }, browser.Column("gcCode"));

			// The same prefix with cbEffectiveOnly posted as "on" drops OLDHOLD and ONLINE,
			// leaving only OPEN.
			browser.Post("ebCode", "O", "cbEffectiveOnly", "on", "__call", "OnSearch");
			Assert.Equal(new[] { "OPEN" }, browser.Column("gcCode"));

			// A selection posts the row key in the grid's "$sel" field together with the OnSelect
			// call.
			browser.Post("gdSearch$sel", "OPEN", "__call", "OnSelect");
			Assert.Contains("Returned: SelectedKey=OPEN;", browser.Html);
		}

		[Fact]
		public void PickAnApplicationDetailType()
		{
			Browser browser = new Browser().Get("/Applet.aspx?open=Welririx.CDR.Project.ProjApplicationDetailsPopupApplet");
			Assert.Equal(new[] { "Photos", "Plans", "Wiring" }, browser.Column("gcDescription"));

			// With args=2 the rows change from Photos, Plans, Wiring to Notes, Photos, Plans.
			browser.Get("/Applet.aspx?open=Welririx.CDR.Project.ProjApplicationDetailsPopupApplet&args=2");
			Assert.Equal(new[] { "Notes", "Photos", "Plans" }, browser.Column("gcDescription"));
			// The first post marks row 4 through the grid's act field and the second calls
			// OnSelect, so the popup returns the bare key 4.
			browser.Post("DetailTypeGrid$sel", "4", "DetailTypeGrid$act", "select").Post("DetailTypeGrid$sel", "4", "__call", "OnSelect");
			Assert.Contains("Returned: 4<", browser.Html);
			// Posting "__close" leaves the popup, and the browser ends up on /Default.aspx.
			browser.Get("/Applet.aspx?open=Welririx.CDR.Project.ProjApplicationDetailsPopupApplet&args=2").Post("__close", "1");
			Assert.Equal("/Default.aspx", browser.Url);

			// With three args only Plans is listed, and the OnSelect button renders disabled until
			// a row is selected.
			browser.Get("/Applet.aspx?open=Welririx.CDR.Project.ProjApplicationDetailsPopupApplet&args=2,ISSUED,true");
			Assert.Equal(new[] { "Plans" }, browser.Column("gcDescription"));
			Assert.Contains("value=\"OnSelect\" disabled", browser.Html);

			browser.Post("DetailTypeGrid$sel", "2", "DetailTypeGrid$act", "select");
			Assert.DoesNotContain("value=\"OnSelect\" disabled", browser.Html);

			// With these args the result is a namespace, a class name and the key joined by " | ",
			// not the bare key.
			browser.Post("DetailTypeGrid$sel", "2", "__call", "OnSelect");
			Assert.Contains("Returned: Welririx.CDR.Project.Details | PlansDetail | 2", browser.Html);
		}
	}
}
