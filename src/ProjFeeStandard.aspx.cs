using System;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Code-behind of the standard fee type page: the fee setup page with the standard fee's
	/// controls, found by id in the markup.
	/// </summary>
	public class ProjFeeStandard : ProjFeeSetup
	{
	}
}
