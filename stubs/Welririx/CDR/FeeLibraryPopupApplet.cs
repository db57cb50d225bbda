// Stand-in for the framework's common CDR layer: the fee library popup. It searches the library fee
// types of one product family and fee class by code and description (its view, FeeLibraryPopup.ascx,
// lies in the web root) and closes with the result grid's state: the picked library fee's key.
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.CDR
{
	/// <summary>
	/// Picks a library fee type of a product family and class.
	/// </summary>
	public class FeeLibraryPopupApplet : SearchApplet
	{
		#region Opening
		/// <summary>Lists the library fee types of the family and class; the code and description given fill the search fields.</summary>
		public Result InitView(int productFamily, ApplicationFeeType feeClass, string code, string description)
		{
			SaveStateValue("ProductFamily", productFamily);
			SaveStateValue("FeeClass", feeClass);
			SetControlValue("ebFeeCode", code);
			SetControlValue("ebFeeDescription", description);
			return InitView(false, true, "/FeeLibraryPopup.ascx", null);
		}
		#endregion

		#region Search
		/// <summary>Searches within the family and class.</summary>
		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			wheres.Add(new IDOperativeByCommonID("CDR", "FeeType.CDRProductFamily", ComparisonOperator.Equal, GetStateValue("ProductFamily")));
			wheres.Add(new IDOperativeByCommonID("CDR", "FeeType.FeeClass", ComparisonOperator.Equal, GetStateValue("FeeClass")));
			return base.PerformSearch(wheres, substitute);
		}
		#endregion
	}
}
