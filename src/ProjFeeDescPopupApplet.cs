using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup search for a fee type of an application type (the one of the fee type it is opened
	/// with), by library fee code and description. It returns its grid's state, whose columns bind
	/// "FeeType.FeeTypeKey", "FeeType.FeeLibraryType.FeeCode" (gcFeeCode) and
	/// "FeeType.FeeLibraryType.FeeDescription".
	/// </summary>
	public class ProjFeeDescPopupApplet : SearchApplet
	{
		#region Opening
		/// <summary>Opens the search over the fee types of the fee type's application type, and lists them.</summary>
		public Result InitView(IFeeType feeType)
		{
			SaveStateValue("ApplTypeKey", feeType == null ? 0 : feeType.ApplicationType.ApplicationTypeKey);
			return InitView(true, true, PagePath + "/ProjFeeDescPopup.ascx", null);
		}
		#endregion

		#region Search
		/// <summary>Limits the search to the fee types whose library fee is of the Project family (the one its callers
		/// look library fees up in) and to those of the application type, when one was given.</summary>
		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			int applTypeKey = Converter.CastToInt(GetStateValue("ApplTypeKey"));
			wheres.Add(new IDOperativeByCommonID("CDR.Project", "FeeType.FeeLibraryType.CDRProductFamily", ComparisonOperator.Equal, (int)CDRProductFamily.Project));
			if (applTypeKey > 1)
			{
				wheres.Add(new IDOperativeByCommonID("CDR.Project", "FeeType.ApplicationType", ComparisonOperator.Equal, applTypeKey));
			}
			return base.PerformSearch(wheres, substitute);
		}
		#endregion
	}
}
