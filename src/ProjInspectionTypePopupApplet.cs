using System;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup to pick inspection types of an application type (InitView(bool, int), 1 for any type); its
	/// rows carry the columns InspectionType.InspectionTypeKey (the key) and InspectionType.Code.
	/// </summary>
	public class ProjInspectionTypePopupApplet : ProjListPopupApplet
	{
		#region Constructor
		/// <summary>Makes the list of the inspection types, with its columns.</summary>
		public ProjInspectionTypePopupApplet()
			: base("InspectionType", "InspectionTypeKey", "InspectionType.InspectionTypeKey", new string[,] { { "InspectionType.InspectionTypeKey", "InspectionTypeKey", null }, { "InspectionType.Code", "Code", "Inspection Type" }, { "InspectionType.Description", "Description", "Description" } })
		{
		}
		#endregion
	}
}
