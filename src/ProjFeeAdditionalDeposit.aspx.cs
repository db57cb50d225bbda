using System;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Code-behind of the additional deposit fee type page; the process manager finds its controls by id in the markup.
	/// </summary>
	public class ProjFeeAdditionalDeposit : Welririx.UI.Web.Controls.Page
	{
	}
}
