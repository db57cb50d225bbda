using System;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Members the other pieces of the process manager name but do not hold: the names the review
	/// type code violation group grid uses (as its inspection twin in
	/// ProjProcessManagerApplet.FeeLibraryAndCodeViolationGroups.cs does) and the close
	/// handler of the category lookup.
	/// </summary>
	public partial class ProjProcessManagerApplet
	{
		#region Review type code violation groups
		private const string m_ReviewTypeCVGroupMoniker = "Welririx.CDR.Project.ReviewTypeCodeViolationGroup";
		private const string m_CodeViolationGroupMoniker = "Welririx.CDR.Project.CodeViolationGroup";
		private const string m_ReviewTypeMoniker = "Welririx.CDR.Project.ReviewType";
		private const string m_ReviewCVGrpGridControlName = "grReviewTypeCVGrps";
		private const string m_ReviewCVGrpReviewTypeCVGrpKeyGridColumn = "gcKey";
		private const string m_ReviewCVGrpEffDateGridColumn = "gcEffDate";
		private const string m_ReviewCVGrpExpDateGridColumn = "gcExpDate";
		private const string m_ReviewCVGrpReviewTypeGridColumn = "gcReviewType";
		private const string m_ReviewCVGrpCVGrpGridColumn = "gcCVGrp";
		#endregion

		#region Category lookup
		/// <summary>
		/// Takes the category picked in the category lookup into the application type being edited.
		/// </summary>
		public Result OnCategoryPopupClose(params object[] values)
		{
			GridState grid = values.Length > 0 ? values[0] as GridState : null;
			IApplicationType appType = (IApplicationType)CompList.GetByID(m_AppTypeCompId);
			if (grid == null || grid.SelectedKey == null || appType == null)
			{
				return Result.Success;
			}
			appType.ApplicationTypeCategory.ApplicationTypeCategoryKey = Converter.CastToInt(grid.SelectedKey);
			return appType.ApplicationTypeCategory.LoadByKey();
		}
		#endregion
	}
}
