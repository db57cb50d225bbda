using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// The base of the module's search popups for inspection and review results. The search
	/// fields and the result grid (gdSearch) of the view name paths of the object searched; the
	/// popup searches as it opens, from a typed code. Select returns the grid's state.
	/// </summary>
	public abstract class ProjCodeSearchPopupApplet : SearchApplet
	{
		#region Opening
		/// <summary>Opens the view; initialCode fills the code box (ebCode).</summary>
		protected Result OpenPopup(string view, string initialCode)
		{
			SaveStateValue("InitialCode", initialCode ?? "");
			return base.InitView(true, false, PagePath + "/" + view, null);
		}
		#endregion

		#region Overrides
		/// <summary>Shows the initial code and searches with it.</summary>
		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			EditBox code = FindControl("ebCode") as EditBox;
			if (code != null)
			{
				code.Text = (string)GetStateValue("InitialCode");
			}
			return result + OnSearch();
		}
		#endregion
	}

	/// <summary>
	/// Picks an inspection result, starting from the code of the one given.
	/// </summary>
	public class ProjInspectionResultCodePopupApplet : ProjCodeSearchPopupApplet
	{
		public Result InitView(IInspectionResult result)
		{
			return OpenPopup("ProjInspectionResultCodePopup.ascx", result.Code);
		}
	}

	/// <summary>
	/// Picks a review result, starting from the code of the one given.
	/// </summary>
	public class ProjReviewResultCodePopupApplet : ProjCodeSearchPopupApplet
	{
		public Result InitView(IReviewResult result)
		{
			return OpenPopup("ProjReviewResultCodePopup.ascx", result.Code);
		}
	}
}
