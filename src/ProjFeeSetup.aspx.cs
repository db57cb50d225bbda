using System;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Code-behind of the fee type setup pages; the process manager focuses its fee description
	/// when the page loads. Its other controls are found by id in the markup.
	/// </summary>
	public class ProjFeeSetup : Welririx.UI.Web.Controls.Page
	{
		/// <summary>The fee description box of the page's fee setup form.</summary>
		protected internal Welririx.UI.Web.Controls.EditBox FeeDescription
		{
			get { return AppletHost.AllControls(this).OfType<EditBox>().FirstOrDefault(c => c.ID == "ebFeeDescription"); }
		}
	}
}
