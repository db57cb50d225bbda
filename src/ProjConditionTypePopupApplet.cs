using System;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup to pick condition types of an application type (InitView(bool, int), 1 for any type); its
	/// rows carry the columns ConditionType.ConditionTypeKey (the key) and ConditionType.Code.
	/// </summary>
	public class ProjConditionTypePopupApplet : ProjListPopupApplet
	{
		#region Constructor
		/// <summary>Makes the list of the condition types, with its columns.</summary>
		public ProjConditionTypePopupApplet()
			: base("ConditionType", "ConditionTypeKey", "ConditionType.ConditionTypeKey", new string[,] { { "ConditionType.ConditionTypeKey", "ConditionTypeKey", null }, { "ConditionType.Code", "Code", "Condition Type" }, { "ConditionType.Description", "Description", "Description" } })
		{
		}
		#endregion
	}
}
