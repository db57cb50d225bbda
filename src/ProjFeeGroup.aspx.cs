using System;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Code-behind of the fee group page; the process manager finds its controls by id in the markup.
	/// </summary>
	public class ProjFeeGroup : Welririx.UI.Web.Controls.Page
	{
	}
}
