using System;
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
			get
			{
				foreach (System.Web.UI.Control control in AppletHost.AllControls(this))
				{
					if (control is EditBox && control.ID == "ebFeeDescription")
					{
						return (EditBox)control;
					}
				}
				return null;
			}
		}
	}
}
