using System;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup to pick a fee type of an application type; its rows carry FeeType.FeeTypeKey (the key),
	/// FeeType.FeeLibraryType.FeeCode (column gcFeeCode) and FeeType.FeeLibraryType.FeeDescription.
	/// </summary>
	public class ProjFeeDescPopupApplet : ProjListPopupApplet
	{
		public ProjFeeDescPopupApplet()
			: base("FeeType", "FeeTypeKey", "gcFeeTypeKey", new string[,] { { "gcFeeTypeKey", "FeeTypeKey", null }, { "gcFeeCode", "FeeLibraryType.FeeCode", "Fee Code" }, { "gcFeeDescription", "FeeLibraryType.FeeDescription", "Description" } })
		{
		}

		/// <summary>Opens the list of the fee types of the given fee type's application type.</summary>
		public Welririx.Core.Result InitView(IFeeType feeType)
		{
			return InitView(false, feeType.ApplicationType.ApplicationTypeKey);
		}
	}
}
