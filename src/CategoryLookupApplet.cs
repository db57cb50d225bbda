using System;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup that picks an application type category; it answers with the grid state of the
	/// categories, whose selected key is the category picked.
	/// </summary>
	public class CategoryLookupApplet : SearchApplet
	{
		#region Opening
		/// <summary>
		/// Opens the lookup with every category listed.
		/// </summary>
		/// <param name="modal">True to open the lookup over the caller's view.</param>
		/// <returns>Result.Success when the view is opened.</returns>
		public Result InitView(bool modal)
		{
			return InitView(modal, true, PagePath + "/ProjCategoryLookup.ascx", null);
		}
		#endregion
	}
}
