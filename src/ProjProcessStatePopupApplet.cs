using System;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Popup to pick a milestone of an application type (InitView(bool, int), 1 for any type). The
	/// grid's key is the milestone's code; its rows carry ApplicationProcessState.ProcessStateKey and .Code.
	/// </summary>
	public class ProjProcessStatePopupApplet : ProjListPopupApplet
	{
		#region Constructor
		/// <summary>Makes the list of the milestones, with its columns.</summary>
		public ProjProcessStatePopupApplet()
			: base("ApplicationProcessState", "ProcessStateKey", "gcCode", new string[,] { { "gcKey", "ProcessStateKey", null }, { "gcCode", "Code", "Milestone" }, { "gcDescription", "Description", "Description" } })
		{
		}
		#endregion
	}
}
