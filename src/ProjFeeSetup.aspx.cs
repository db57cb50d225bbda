using System;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Code-behind of the fee type setup page; the process manager focuses its fee description
	/// when the page loads. Its other controls are found by id in the markup.
	/// </summary>
	public class ProjFeeSetup : Welririx.UI.Web.Controls.Page
	{
		protected internal Welririx.UI.Web.Controls.EditBox FeeDescription;
	}
}
