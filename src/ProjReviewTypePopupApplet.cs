using System;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup to pick review types of an application type (InitView(bool, int), 1 for any type); its
	/// rows carry the columns ReviewType.ReviewTypeKey (the key) and ReviewType.Code.
	/// </summary>
	public class ProjReviewTypePopupApplet : ProjListPopupApplet
	{
		#region Constructor
		/// <summary>Makes the list of the review types, with its columns.</summary>
		public ProjReviewTypePopupApplet()
			: base("ReviewType", "ReviewTypeKey", "ReviewType.ReviewTypeKey", new string[,] { { "ReviewType.ReviewTypeKey", "ReviewTypeKey", null }, { "ReviewType.Code", "Code", "Review Type" }, { "ReviewType.Description", "Description", "Description" } })
		{
		}
		#endregion
	}
}
