using System;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup listing the review types of an application type (1: of every type); the inspection type
	/// popup over the review types.
	/// </summary>
	public class ProjReviewTypePopupApplet : ProjInspectionTypePopupApplet
	{
		#region Properties
		/// <summary>The collection of the types listed.</summary>
		protected override string TypesMoniker
		{
			get { return "Welririx.CDR.Project.ReviewTypeCollection"; }
		}
		#endregion
	}
}
