using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// The base of the module's search popups for inspection and review types and results. The
	/// search fields and the result grid (gdSearch) of the view name paths of the object searched;
	/// the popup searches as it opens, from a typed code, and may keep to one application type and
	/// let the user pick several rows. Select returns the grid's state.
	/// </summary>
	public abstract class ProjCodeSearchPopupApplet : SearchApplet
	{
		#region Opening
		/// <summary>
		/// Opens the view. applicationTypePath names the object's application type, which must be
		/// applicationTypeKey unless that is 1 (any); initialCode fills the code box (ebCode).
		/// </summary>
		protected Result OpenPopup(string view, bool multiSelect, string applicationTypePath, int applicationTypeKey, string initialCode)
		{
			SaveStateValue("MultiSelect", multiSelect);
			SaveStateValue("ApplicationTypePath", applicationTypePath);
			SaveStateValue("ApplicationTypeKey", applicationTypeKey);
			SaveStateValue("InitialCode", initialCode ?? "");
			return base.InitView(true, false, PagePath + "/" + view, null);
		}
		#endregion

		#region Overrides
		/// <summary>Lets the result grid take several rows when the popup was opened so.</summary>
		protected override Result RetrieveStateSettings()
		{
			Grid grid = FindControl("gdSearch") as Grid;
			if (grid != null)
			{
				grid.MultiSelect = true.Equals(GetStateValue("MultiSelect"));
			}
			return base.RetrieveStateSettings();
		}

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

		/// <summary>Keeps the search to the objects of the application type given, if any.</summary>
		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			int applicationTypeKey = Converter.CastToInt(GetStateValue("ApplicationTypeKey"));
			if (applicationTypeKey > 1)
			{
				wheres.Add(new IDOperativeByCommonID("CDR.Project", (string)GetStateValue("ApplicationTypePath"), ComparisonOperator.Equal, applicationTypeKey));
			}
			return base.PerformSearch(wheres, substitute);
		}
		#endregion
	}

	/// <summary>
	/// Picks inspection types (of an application type, or of any when the key is 1).
	/// </summary>
	public class ProjInspectionTypePopupApplet : ProjCodeSearchPopupApplet
	{
		public Result InitView(bool multiSelect, int applicationTypeKey)
		{
			return OpenPopup("ProjInspectionTypePopup.ascx", multiSelect, "InspectionType.ApplicationType", applicationTypeKey, "");
		}
	}

	/// <summary>
	/// Picks review types (of an application type, or of any when the key is 1).
	/// </summary>
	public class ProjReviewTypePopupApplet : ProjCodeSearchPopupApplet
	{
		public Result InitView(bool multiSelect, int applicationTypeKey)
		{
			return OpenPopup("ProjReviewTypePopup.ascx", multiSelect, "ReviewType.ApplicationType", applicationTypeKey, "");
		}
	}

	/// <summary>
	/// Picks an inspection result, starting from the code of the one given.
	/// </summary>
	public class ProjInspectionResultCodePopupApplet : ProjCodeSearchPopupApplet
	{
		public Result InitView(IInspectionResult result)
		{
			return OpenPopup("ProjInspectionResultCodePopup.ascx", false, null, 1, result.Code);
		}
	}

	/// <summary>
	/// Picks a review result, starting from the code of the one given.
	/// </summary>
	public class ProjReviewResultCodePopupApplet : ProjCodeSearchPopupApplet
	{
		public Result InitView(IReviewResult result)
		{
			return OpenPopup("ProjReviewResultCodePopup.ascx", false, null, 1, result.Code);
		}
	}
}
